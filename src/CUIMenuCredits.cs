/*
 * Shows the credits popup and plays its popup animation. Its six role labels are filled from
 * localized strings only while the credits group is not yet marked as localized. The close button
 * dims on pointer down and is restored on click, which also plays a click sound and pops the menu.
 * HideCreditsPopup and ProcessingStackMenu deactivate the popup and return control to CUIMenu's
 * stack handling.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIMenuCredits : MonoBehaviour
{
    public GameObject creditsPopup;
    public Animator animator;
    public Image closeButtonImage;
    public Text gameDesignText;
    public Text programmerText;
    public Text mainCharacterDesignText;
    public Text environmentDesignText;
    public Text GUIArtistText;
    public Text musicSFXText;

    public void ShowCreditsPopup()
    {
        creditsPopup.SetActive(true);
        LocalizePopup();

        animator.Play("Credits-Popup");
    }

    void LocalizePopup()
    {
        // The labels are written once; after SetHasLocalized, every later opening keeps the texts
        // set the first time.
        if (!CLocalization.instance.CheckHasLocalized(320000))
        {
            gameDesignText.text = CLocalization.instance.GetStringWithID(320000001);
            programmerText.text = CLocalization.instance.GetStringWithID(320000002);
            mainCharacterDesignText.text = CLocalization.instance.GetStringWithID(320000003);
            environmentDesignText.text = CLocalization.instance.GetStringWithID(320000004);
            GUIArtistText.text = CLocalization.instance.GetStringWithID(320000005);
            musicSFXText.text = CLocalization.instance.GetStringWithID(320000006);

            CLocalization.instance.SetHasLocalized(320000);
        }
    }

    public void CloseCreditsPointerDown()
    {
        closeButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void CloseCreditsClicked()
    {
        closeButtonImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);
        CUIMenu.instance.PopMenu();
    }

    public void PlayHideAnim()
    {
        animator.Play("Credits-Hide");
    }

    public void HideCreditsPopup()
    {
        creditsPopup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        HideCreditsPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }
}
