/*
 * Shows a scrollable list of statistics, each row a CUIStatisticElement that formats one value
 * from CStatistic. Opening the popup refreshes CStatistic and every row, with scrolling disabled
 * until SetActiveScrollRect turns it back on. While the component updates, the two play-time
 * statistics are rewritten about once a second from CGame's session and total time spans, and only
 * their rows are redrawn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUIMenuStatistic : MonoBehaviour
{
    public GameObject statisticPopup;
    public Animator animator;

    public Text popupTitle;

    public Text currentLabel;
    public Text allTimeLabel;
    public ScrollRect statisticScrollRect;
    public Image closeButtonImage;

    public CUIStatisticElement[] statisticElements;
    float updatePlayTimeTick = 0f;
    /// <summary>
    /// Keys of the play-time rows; Start looks up one element per key, in this order, keeping the
    /// first match.
    /// </summary>
    string[] playTimeStatistic = { "stat001", "stat016" };
    List<CUIStatisticElement> playTimeStats = new List<CUIStatisticElement>();

    void Start()
    {
        // A key with no matching element is skipped, so playTimeStats may hold fewer than two
        // entries.
        for (int i = 0; i < playTimeStatistic.Length; i++)
        {
            for (int j = 0; j < statisticElements.Length; j++)
            {
                if (statisticElements[j].statisticKey == playTimeStatistic[i])
                {
                    playTimeStats.Add(statisticElements[j]);
                    break;
                }
            }
        }
    }

    public void ShowStatisticPopup()
    {
        statisticScrollRect.enabled = false;
        statisticPopup.SetActive(true);
        InitializeStatisticPopup();
        animator.Play("Statistic-Popup");
    }

    public void SetActiveScrollRect()
    {
        statisticScrollRect.enabled = true;
    }

    void InitializeStatisticPopup()
    {
        if(!CLocalization.instance.CheckHasLocalized(314000))
        {
            popupTitle.text = CConverter.ToTitleCase(CLocalization.instance.GetStringWithID(900000019, string.Empty));
            currentLabel.text = CLocalization.instance.GetStringWithID(900000004, string.Empty).ToUpper();
            allTimeLabel.text = CLocalization.instance.GetStringWithID(314000001, string.Empty).ToUpper();

            CLocalization.instance.SetHasLocalized(314000);
        }

        // Refreshed before the rows below read from it.
        CStatistic.instance.RefreshStatisticData();

        for (int i = 0; i < statisticElements.Length; i++)
        {
            statisticElements[i].UpdateData();
        }
    }

    public void CloseStatisticPointerDown()
    {
        closeButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void CloseStatisticClicked()
    {
        closeButtonImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);
        CUIMenu.instance.PopMenu();
    }

    public void PlayHideAnim()
    {
        animator.Play("Statistic-Hide");
    }

    public void HideStatisticPopup()
    {
        statisticPopup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        HideStatisticPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }
    

    void Update()
    {
        // The tick is reset to 0 rather than reduced by one second, and the frame that does the
        // update adds no time, so updates come slightly more than a second apart.
        if (updatePlayTimeTick >= 1f)
        {
            CGame.instance.UpdatePlayTime();

            // Stored as total seconds.
            CStatistic.instance.statisticData["stat001"] = CGame.instance.sessionTimeSpan.TotalSeconds;
            CStatistic.instance.statisticData["stat016"] = CGame.instance.fullTimeSpan.TotalSeconds; 

            for (int i = 0; i < playTimeStats.Count; i++)
            {                
                playTimeStats[i].UpdateData();
            }

            updatePlayTimeTick = 0f;
        }
        else
            updatePlayTimeTick += Time.deltaTime;
    }
}
