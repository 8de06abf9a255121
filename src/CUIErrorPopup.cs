/*
 * Runs a modal error popup. InitializeErrorContent sets the message, ShowErrorPopup shows it with
 * a localized OK label and an intro animation, and releasing OK pops the menu through CUIMenu.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIErrorPopup : MonoBehaviour
{
	public GameObject popup;
	public Animator animator;
    public Image okButtonImage;
    public Text okButtonText;
    public Text errorMessageText;

    public void InitializeErrorContent(string errorMessage)
    {
        errorMessageText.text = errorMessage;
    }

    public void ShowErrorPopup()
    {
        popup.SetActive(true);
        okButtonText.text = CLocalization.instance.GetStringWithID(900000034).ToUpper();
        animator.Play("Error-Popup");
    }

    public void OkButtonPointerDown()
    {
        okButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void OkButtonPointerUp()
    {
        okButtonImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");
        CUIMenu.instance.PopMenu();
    }

    public void PlayHideAnim()
    {
        animator.Play("Error-Hide");
    }

    public void HideErrorPopup()
    {
        popup.SetActive(false);
    }

    /// <summary>
    /// Hides the popup, then lets CUIMenu process its menu stack.
    /// </summary>
    public void ProcessingStackMenu()
    {
        HideErrorPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }
}
