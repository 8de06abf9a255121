/*
 * Shows the superstar popup. Fixed texts are localized once, then each box is refreshed with the
 * player's current superstar bonus rates, box i showing level i + 1. Cancel pops one menu from
 * CUIMenu's stack, and RunBoxEntranceAnimation starts one box's wobble by index.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUISuperstarPopup : MonoBehaviour
{
    public GameObject popup;
    public Animator animator;
    public Text popupTitle;
    public Text popupDescription;
    public Image buttonCancelImage;
    public CUISuperstarBox[] superstarBoxes;

    double ssTapBonus = 0.0f;
    double ssViewerBonus = 0.0f;
    double ssCritMultBonus = 0.0f;

    public void ShowSuperstarPopup()
    {
        popup.SetActive(true);
        InitializePopup();
        animator.Play("Superstar-Popup");
    }

    void InitializePopup()
    {
        // Title and description are filled only on the first show, guarded by the localized flag
        // 310000.
        if (!CLocalization.instance.CheckHasLocalized(310000))
        {
            popupTitle.text = CLocalization.instance.GetStringWithID(900000015).ToUpper();
            popupDescription.text = CConverter.MakeLineBreak(CLocalization.instance.GetStringWithID(310000001));
            CLocalization.instance.SetHasLocalized(310000);
        }

        ssTapBonus = CGame.instance.GetSuperstarTapBonusRate();
        ssViewerBonus = CGame.instance.GetSuperstarViewerBonusRate();
        ssCritMultBonus = CGame.instance.GetSuperstarCritMultBonusRate();

        for (int index = 0; index < superstarBoxes.Length; index += 1)
        {
            // Rates are passed in tap, crit multiplier, viewer order to match UpdateBonusValue's
            // parameters.
            superstarBoxes[index].UpdateBonusValue(index + 1, ssTapBonus, ssCritMultBonus, ssViewerBonus);
        }

        // Resets the cancel button to its undimmed colour on every show.
        buttonCancelImage.color = CConst.instance.whiteEnabled;
    }

    public void PlayHideAnim()
    {
        animator.Play("Superstar-Hide");
    }

    public void HideSuperstarPopup()
    {
        popup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        HideSuperstarPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }

    public void ButtonCancelPointerDown()
    {
        buttonCancelImage.color = CConst.instance.whiteDisabled;
    }

    public void ButtonCancelPointerUp()
    {
        buttonCancelImage.color = CConst.instance.whiteEnabled;

        CSound.instance.PlaySfx("Button-Click", 0f, false);
        CUIMenu.instance.PopMenu();
    }

    /// <summary>
    /// The index is zero-based, so index 0 is the box showing level 1.
    /// </summary>
    public void RunBoxEntranceAnimation(int index)
    {
        superstarBoxes[index].EntranceAnimation();
    }
}
