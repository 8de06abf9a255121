/*
 * Shows the active mission from CMission with its reward and a single action button whose meaning
 * depends on state. When the target has reached zero the button claims the reward, when an instant
 * cost exists it skips the mission for gems, and otherwise it stays inactive. Skipping takes two
 * taps: the first arms a confirmation that a coroutine cancels after about three seconds.
 * InitializeMissionPopup must run before the button handlers, since it caches missionElement and
 * resets the confirmation state they read. The stack methods hide the popup before handing control
 * back to CUIMenu.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class CUIMenuMission : MonoBehaviour
{
    public GameObject missionPopup;
    public Animator animator;

    public Image closeButtonImage;

    public Text rewardLabel;
    public Text missionText;

    public Image rewardBg;
    public Image rewardIcon;
    public Text txt1;
    public Image img1;
    public LayoutElement img1LayoutElement;
    public Text txt2;

    public Image buttonImage;
    public Text buttonText;
    public Image buttonIconImage;
    public CShakeRotate buttonShakeScript;

    CMissionElement missionElement;
    public CSpriteRespository[] spriteRepository;

    /// <summary>
    /// Gem price to finish the mission at once, refreshed by UpdateButtonDisplay; zero or below
    /// means skipping is not offered.
    /// </summary>
    int instantGemCost = -1;
    /// <summary>
    /// 0 while waiting for the first skip tap and 1 after it, so the next tap inside the timeout
    /// completes the mission.
    /// </summary>
    int confirmToComplete = 0;

    Coroutine checkConfirmCoroutine = null;

    #region Popup

    public void ShowMissionPopup()
    {
        InitializeMissionPopup();
        missionPopup.SetActive(true);
        animator.Play("Mission-Popup");
    }

    public void InitializeMissionPopup()
    {
        // Static label text is set only when this group ID is not yet marked, then marked so later
        // openings skip it.
        if (!CLocalization.instance.CheckHasLocalized(312000))
        {
            rewardLabel.text = CLocalization.instance.GetStringWithID(900000005, string.Empty).ToUpper();
            CLocalization.instance.SetHasLocalized(312000);
        }

        missionElement = CMission.instance.activeMission;

        UpdateMissionText();

        // rewardType is used directly as an index into spriteRepository, so each reward type needs
        // a sprite at that position.
        spriteRepository[missionElement.rewardType].ApplySpriteRepository(ref rewardIcon);

        // Reward type 0 scales with the total rate; for example a rewardValue of 10 at a total
        // rate of 250 shows +2500 before formatting. Other types show the raw value.
        double rewardMultiplier = missionElement.rewardType == 0 ? CGame.instance.GetTotalRate() : 1d;
        txt1.text = string.Format("+{0} ", CConverter.ToFormatString(missionElement.rewardValue * rewardMultiplier, 2, false));

        spriteRepository[missionElement.rewardType].ApplySpriteRepository(ref img1);
        img1LayoutElement.preferredHeight = missionElement.rewardType == 0 ? 35 : 40;
        txt2.gameObject.SetActive(false);
        txt2.text = string.Empty;

        // Any pending skip confirmation is dropped each time the popup is set up.
        confirmToComplete = 0;
        UpdateButtonDisplay();
    }

    void UpdateMissionText()
    {
        // A target of zero or less counts as completed, the same test the button and claim
        // handlers use.
        bool missionCompleted = CMission.instance.activeMission.currentTarget <= 0;

        if (missionCompleted)
        {
            missionText.text = CLocalization.instance.GetStringWithID(312000003, string.Empty);
            spriteRepository.Where(s => s.name == "Circle-Active").First().ApplySpriteRepository(ref rewardBg);
        }
        else
        {
            missionText.text = CMission.instance.GetMissionText();
            spriteRepository.Where(s => s.name == "Circle-Active").First().ApplySpriteRepository(ref rewardBg);
        }
    }

    void UpdateButtonDisplay()
    {
        // Shake is only switched on by the first skip tap, so every redraw turns it off.
        buttonShakeScript.enabled = false;

        instantGemCost = CMission.instance.GetInstantCostByActiveDifficulty();

        // Completed mission gives an active claim button, no instant cost gives an inactive claim
        // button, and otherwise the skip button shows the gem cost with a gem icon.
        if (missionElement.currentTarget <= 0)
        {
            buttonImage.sprite = CConst.instance.buttonGreenv2Active;
            buttonText.text = CLocalization.instance.GetStringWithID(900000029, string.Empty).ToUpper();
            buttonText.color = CConst.instance.whiteEnabled;
            buttonIconImage.gameObject.SetActive(false);
        }
        else if (instantGemCost <= 0)
        {
            buttonImage.sprite = CConst.instance.buttonGreenv2Inactive;
            buttonText.text = CLocalization.instance.GetStringWithID(900000029, string.Empty).ToUpper();
            buttonText.color = CConst.instance.purpleButtonDisabledDark;
            buttonIconImage.gameObject.SetActive(false);
        }
        else
        {
            buttonText.text = string.Format("{0} {1}", 
                CLocalization.instance.GetStringWithID(312000001, string.Empty), 
                instantGemCost);
            buttonIconImage.gameObject.SetActive(true);
            buttonImage.sprite = CConst.instance.buttonGreenv2Active;
            buttonText.color = CConst.instance.whiteEnabled;
            buttonIconImage.sprite = CConst.instance.gemActive;
        }
    }

    public void CloseMissionPointerDown()
    {
        closeButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void CloseMissionClicked()
    {
        closeButtonImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);
        CUIMenu.instance.PopMenu();
    }

    public void PlayHideAnim()
    {
        animator.Play("Mission-Hide");
    }
    #endregion

    public void ClaimRewardPointerDown()
    {
        // Only the claim state gets pressed feedback here; the skip button is not dimmed.
        if (missionElement.currentTarget <= 0)
        {
            buttonImage.color = CConst.instance.whiteDisabled;
        }
    }

    public void ClaimRewardClicked()
    {
        buttonImage.color = CConst.instance.whiteEnabled;

        if (missionElement.currentTarget <= 0)
        {
            // Collect mission
            CSound.instance.PlaySfx("Button-Click", 0f, false);
            CMission.instance.CollectMissionReward();
            // Layer -1 with normalized time 0 restarts the update animation from its start even if
            // it is already playing.
            animator.Play("Mission-UpdateMission", -1, 0f);
        }
        else if (instantGemCost > 0)
        {
            // Without enough gems the buy-gem branch below runs instead of the confirmation.
            if (CGame.instance.gem >= instantGemCost)
            {
                // Player have enough gem
                if (confirmToComplete == 0)
                {
                    // Need a confirmation
                    CSound.instance.PlaySfx("Button-Click", 0f, false);
                    confirmToComplete = 1;
                    buttonText.text = string.Format("{0} ", CLocalization.instance.GetStringWithID(312000002, string.Empty));
                    buttonShakeScript.enabled = true;
                    // Any earlier timer is stopped first so only one three-second window runs at a
                    // time.
                    StopCheckConfirmCoroutine();
                    checkConfirmCoroutine = StartCoroutine(CheckConfirmCoroutine());
                } 
                else
                {
                    // Complete Mission
                    CSound.instance.PlaySfx("Mission-Complete", 0f, false);

                    // Tag analytics
                    CAnalytics.instance.SendCustomEvent("Mission Skip",
                        new Dictionary<string, object>
                        {
                            {missionElement.missionId , missionElement.difficulty},
                            {"skipCost" , instantGemCost }
                        });

                    // Play Animation
                    RunCompleteAnimation();

                    // Set current target to -1
                    CMission.instance.UpdateMissionTarget(missionElement.currentTarget);
                    // Called after UpdateMissionTarget so the text and button read the updated
                    // target.
                    UpdateMissionText();
                    UpdateButtonDisplay();

                    // Update mission display
                    CUIBot.instance.UpdateMissionDisplay(true);

                    // Sustract gem value
                    CGame.instance.UpdateGemValue(-instantGemCost);

                    // Stop confirmation
                    StopCheckConfirmCoroutine();
                }
            }
            else
            {
                // Queues the buy-gem menu on the CUIMenu stack and processes the stack straight
                // away.
                CUIMenu.instance.uiBuyGemPopupScript.InitializeBuyGemPopup(true);
                CUIMenu.instance.AddStack("BuyGem");
                CUIMenu.instance.ProcessingStackMenu();
            }
        }
    }

    void StopCheckConfirmCoroutine()
    {
        if (checkConfirmCoroutine != null)
        {
            StopCoroutine(checkConfirmCoroutine);
            checkConfirmCoroutine = null;
        }
    }

    /// <summary>
    /// Adds frame time until three seconds pass, then drops the confirmation and redraws the
    /// button, which also stops the shake. The handle is cleared at the end so
    /// StopCheckConfirmCoroutine does not try to stop a finished coroutine.
    /// </summary>
    IEnumerator CheckConfirmCoroutine()
    {
        float time = 0f;

        while (time < 3f)
        {
            time += Time.deltaTime;
            yield return CConst.instance.waitForEndofFrame;
        }

        confirmToComplete = 0;
        UpdateButtonDisplay();

        checkConfirmCoroutine = null;

        yield break;
    }

    #region Animation

    /// <summary>
    /// Plays the completion animation only when the mission target has reached zero.
    /// </summary>
    public void CheckRunCompleteAnimation()
    {
        if (missionElement.currentTarget <= 0)
        {
            RunCompleteAnimation();
        }
    }

    void RunCompleteAnimation()
    {
        animator.Play("Mission-Complete");
    }
    #endregion

    #region Stack
    public void HideMissionPopup()
    {
        missionPopup.SetActive(false);
    }

    /// <summary>
    /// Hides this popup first, then lets CUIMenu process the next entry on its menu stack.
    /// </summary>
    public void ProcessingStackMenu()
    {
        HideMissionPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }
    #endregion
}
