/*
 * Runs the gem-purchase popup. InitializeBuyGemPopup localizes the texts, sets the backdrop's
 * visibility and initializes each shop element. ShowBuyGemPopup then shows the popup and plays its
 * animation. Releasing the close button pops the menu through CUIMenu, and ProcessingStackMenu
 * hides the popup and hands control back to the menu stack.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIMenuBuyGem : MonoBehaviour
{
	public Image closeImage;
	public Image blockingImage;
	public CBuyGemElement[] buyGemElements;
	public Text popupTitle;
	public Text popupDesc;
	public GameObject popup;
	public Animator animator;

    public void InitializeBuyGemPopup(bool showBlocking = true)
    {
        // The texts are localized once, and group 328000 is then marked done so later calls skip
        // this block.
        if (!CLocalization.instance.CheckHasLocalized(328000))
        {
            popupTitle.text = CLocalization.instance.GetStringWithID(328000001);
            popupDesc.text = CConverter.MakeLineBreak(CLocalization.instance.GetStringWithID(328000002));
            CLocalization.instance.SetHasLocalized(328000);
        }

        // Only the alpha changes, so the backdrop is fully shown or invisible while keeping its
        // colour.
        Color color = blockingImage.color;
        if (showBlocking == true)
        {
            color.a = 1f;
        }
        else
        {
            color.a = 0f;
        }
        blockingImage.color = color;

        // Each element loads its own shop data on every initialization.
        for (int ii = 0; ii < buyGemElements.Length; ii++)
        {
            buyGemElements[ii].InitializeShopData();
        }
    }

    public void ShowBuyGemPopup()
    {
        popup.SetActive(true);
        animator.Play("BuyGem-Popup");
    }

    public void CloseButtonPointerDown()
    {
        closeImage.color = CConst.instance.whiteDisabled;
    }

    public void CloseButtonPointerUp()
    {
        closeImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");
        CUIMenu.instance.PopMenu();
    }

    public void PlayHideAnim()
    {
        animator.Play("BuyGem-Hide");
    }

    public void HideBuyGemPopup()
    {
        popup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        HideBuyGemPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }
}
