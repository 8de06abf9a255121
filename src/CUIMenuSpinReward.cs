/*
 * Shows a reward popup for one wheel result chosen by rewardType. On show, InitializePopup
 * localizes its fixed labels once, builds the reward key, fills the icon and texts from the spin
 * reward tables and queues the key. Callers read and clear that queue through the accessors.
 * Spin-again pops back one menu, while accept and close clear the whole menu stack.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CUIMenuSpinReward : MonoBehaviour
{
    public GameObject spinRewardPopup;
    public Animator animator;

    public Image closeButtonImage;
    public Text congratulationLabel;

    public int rewardType;
    public Image rewardImage;
    public Text rewardText1;
    public Text rewardText2;

    public Image spinButtonImage;
    public Image spinButtonGemIcon;
    public Text spinButtonText;

    public Image acceptButtonImage;
    public Text acceptButtonText;

    int spinAgainGemCost = 0;
    Queue<CSpinRewardKey> spinRewardQueue = new Queue<CSpinRewardKey>();

    /// <summary>
    /// Must be called before ShowSpinRewardPopup, since InitializePopup reads rewardType.
    /// </summary>
    public void SetRewardType(int type)
    {
        rewardType = type;
    }

    public Queue<CSpinRewardKey> GetSpinRewardQueue()
    {
        return spinRewardQueue;
    }

    public void ClearSpinRewardQueue()
    {
        spinRewardQueue.Clear();
    }

    public void ShowSpinRewardPopup()
    {
        spinRewardPopup.SetActive(true);
        InitializePopup();
        animator.Play("SpinReward-Popup");
    }

    void InitializePopup()
    {
        // Labels are filled only on the first show; the localized flag 313010 stops later shows
        // from redoing it.
        if (!CLocalization.instance.CheckHasLocalized(313010))
        {
            congratulationLabel.text = CLocalization.instance.GetStringWithID(900000006).ToUpper();
            acceptButtonText.text = CLocalization.instance.GetStringWithID(900000030).ToUpper();
            CLocalization.instance.SetHasLocalized(313010);
        }

        spinAgainGemCost = CWheelSpin.instance.GetSpinGemCost();
        // Builds a two-digit key from the zero-based type: 0 gives "Spin01", 8 gives "Spin09", 9
        // gives "Spin10".
        string keyNumber = rewardType < 9 ? string.Format("0{0}", rewardType + 1) : (rewardType + 1).ToString();
        string keyStr = "Spin" + keyNumber;
        CSpriteRespository rewardRepository = DSpinRewardMaster.GetSpinRewardIcon(keyStr);
        rewardRepository.ApplySpriteRepository(ref rewardImage);

        CSpinRewardKey keyObj = new CSpinRewardKey(keyStr);
        CSpinRewardValue spinValue = DSpinRewardMaster.spinRewardTable[keyObj];
        // Every show enqueues one key and nothing here dequeues, so keys build up until
        // ClearSpinRewardQueue is called.
        spinRewardQueue.Enqueue(keyObj);
        rewardText1.text = CLocalization.instance.GetStringWithID(spinValue.text1);
        rewardText2.text = spinValue.GetFinalText();

        spinButtonText.text = string.Format("{0} {1} ", CLocalization.instance.GetStringWithID(313010001), spinAgainGemCost);
        spinButtonText.color = CConst.instance.whiteEnabled;
        spinButtonGemIcon.sprite = CConst.instance.gemActive;
    }

    public void SpinAgainPointerDown()
    {
        spinButtonImage.color = CConst.instance.whiteDisabled;
        spinButtonGemIcon.color = CConst.instance.whiteDisabled;
    }

    public void SpinAgainClicked()
    {
        spinButtonImage.color = CConst.instance.whiteEnabled;
        spinButtonGemIcon.color = CConst.instance.whiteEnabled;

        CSound.instance.PlaySfx("Button-Click", 0f, false);
        // Goes back one step in the menu stack.
        CUIMenu.instance.PopMenu();
    }

    public void AcceptPointerDown()
    {
        acceptButtonImage.color = CConst.instance.whiteDisabled;
    }

    /// <summary>
    /// Accept and close both clear the entire menu stack, not only this popup.
    /// </summary>
    public void AcceptPointerUp()
    {
        acceptButtonImage.color = CConst.instance.whiteEnabled;

        CSound.instance.PlaySfx("Button-Click", 0f, false);
        CUIMenu.instance.ClearMenu();
    }

    public void CloseSpinRewardPointerDown()
    {
        closeButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void CloseSpinRewardClicked()
    {
        closeButtonImage.color = CConst.instance.whiteEnabled;

        CSound.instance.PlaySfx("Button-Click", 0f, false);
        CUIMenu.instance.ClearMenu();
    }
    
    public void PlayHideAnim()
    {
        animator.Play("SpinReward-Hide");
    }

    public void HideSpinRewardPopup()
    {
        spinRewardPopup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        HideSpinRewardPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }
}
