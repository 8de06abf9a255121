/*
 * Shows a confirm-exit popup in which Yes calls Application.Quit and No pops the menu. Its labels
 * are filled only while the 327000 flag in CLocalization is unset, so later shows skip the lookups
 * for as long as that flag stays set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CUIExitConfirmation : MonoBehaviour
{
    public GameObject exitPopup;
    public Animator animator;
    public Text descLabel;
    public Image buttonYesImage;
    public Text buttonYesText;
    public Image buttonNoImage;
    public Text buttonNoText;

    public void ShowExitConfirmPopup()
    {
        exitPopup.SetActive(true);
        LocalizeExitPopup();
        animator.Play("ExitConfirm-Popup");
    }

    public void LocalizeExitPopup()
    {
        // The flag is set only after all three labels are filled. Yes and No are upper-cased after
        // lookup.
        if(!CLocalization.instance.CheckHasLocalized(327000))
        {
            this.descLabel.text = CLocalization.instance.GetStringWithID(327000001);
            this.buttonYesText.text = CLocalization.instance.GetStringWithID(900000032).ToUpper();
            this.buttonNoText.text = CLocalization.instance.GetStringWithID(900000033).ToUpper();
            CLocalization.instance.SetHasLocalized(327000);
        }
    }

    public void PlayHideAnim()
    {
        animator.Play("ExitConfirm-Hide");
    }

    public void HideCreditsPopup()
    {
        // Only deactivates the exit popup object, whatever its name says.
        exitPopup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        // Hides the popup first, then lets CUIMenu continue with its stack.
        this.HideCreditsPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }

    public void ButtonYesPointerDown()
    {
        this.buttonYesImage.color = CConst.instance.whiteDisabled;
    }

    public void ButtonYesPointerUp()
    {
        this.buttonYesImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");
        // Application.Quit is ignored in the Unity editor, so there the popup stays open with its
        // color restored.
        Application.Quit();
    }

    public void ButtonNoPointerDown()
    {
        this.buttonNoImage.color = CConst.instance.whiteDisabled;
    }

    public void ButtonNoPointerUp()
    {
        this.buttonNoImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");
        CUIMenu.instance.PopMenu();
    }
}
