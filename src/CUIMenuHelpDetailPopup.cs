/*
 * Shows one page of help content from CHelp, with the title, description and icon taken from
 * DHelp. A row of bullets marks the current page, and left and right arrows step between pages.
 * CHelp owns the active index: each arrow moves it, then RefreshDetailDisplay reads the index,
 * length and ID again and replays the page animation. Showing activates the popup, sets up the
 * bullets and draws the current page before the show animation plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIMenuHelpDetailPopup : MonoBehaviour
{
    public GameObject popup;
    public Animator animator;
    public Image closeButtonImage;
    public Text helpTitle;
    public Text helpDescription;
    public Image helpIcon;
    public Image leftArrow;
    public Image rightArrow;
    /// <summary>
    /// If there are more pages than bullets, the extra pages have no bullet to mark them.
    /// </summary>
    public Image[] bullets;
    public Color bulletActiveColor;
    public Color bulletInactiveColor;

    public void ShowHelpDetailPopup()
    {
        popup.SetActive(true);
        InitializePopup();
        animator.Play("HelpDetail-Popup");
    }

    private void InitializePopup()
    {
        int helpContentLength = CHelp.instance.GetContentLength();
        for(int i=0; i<bullets.Length; i++)
        {
            // With 4 bullets and 3 pages, bullets 0 to 2 are shown and bullet 3 is hidden. All
            // bullets start inactive until the refresh colors the current one.
            bullets[i].gameObject.SetActive(i < helpContentLength);
            bullets[i].color = bulletInactiveColor;
        }

        this.RefreshDetailDisplay();
    }

    // Should be called when popup is on show or press arrow
    private void RefreshDetailDisplay(bool isFirstTime = true)
    {
        int activeIndex = CHelp.instance.GetActiveIndex();
        int contentLength = CHelp.instance.GetContentLength();

        // Update bullets
        for(int i=0; i<bullets.Length; i++)
        {
            bullets[i].color = i == activeIndex ? bulletActiveColor : bulletInactiveColor;
        }

        // Update display
        int activeHelpId = CHelp.instance.GetActiveId();
        // Only positive IDs are looked up in DHelp.helpTable. Otherwise the previous title,
        // description and icon stay on screen.
        if(activeHelpId > 0)
        {
            CHelpValue helpValue = DHelp.helpTable[activeHelpId];
            helpTitle.text = CLocalization.instance.GetStringWithID(helpValue.title);
            helpDescription.text = CLocalization.instance.GetStringWithID(helpValue.description);

            CSpriteRespository spriteRepository = DHelp.GetPopupIconWithId(activeHelpId);
            // The icon changes only when DHelp has a sprite repository for this ID; otherwise the
            // last icon remains.
            if(spriteRepository != null)
                spriteRepository.ApplySpriteRepository(ref helpIcon);
        }

        // Update arrows
        leftArrow.gameObject.SetActive(!(activeIndex == 0));
        // The left arrow hides on the first page and the right arrow on the last, so a single page
        // hides both. Arrow presses pass false, which restarts "HelpDetail-Showing" from time 0.
        rightArrow.gameObject.SetActive(!(activeIndex == (contentLength - 1)));

        // Show animation
        if(!isFirstTime)
            animator.Play("HelpDetail-Showing", -1, 0f);
    }

    public void CloseHelpDetailPointerDown()
    {
        this.closeButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void CloseHelpDetailClicked()
    {
        this.closeButtonImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");
        CUIMenu.instance.PopMenu();
    }

    public void PlayHideAnim()
    {
        animator.Play("HelpDetail-Hide");
    }

    public void HideHelpDetailPopup()
    {
        popup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        this.HideHelpDetailPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }

    // Left Arrow
    public void LeftArrowPointerDown()
    {
        leftArrow.color = CConst.instance.whiteDisabled;
    }

    public void LeftArrowPointerUp()
    {
        leftArrow.color = CConst.instance.whiteEnabled;
        // CHelp applies the step, and no bounds check is made here: the arrows are simply hidden
        // at the ends.
        CHelp.instance.UpdateActiveIndex(-1);
        this.RefreshDetailDisplay(false);
    }

    // Right Arrow
    public void RightArrowPointerDown()
    {
        rightArrow.color = CConst.instance.whiteDisabled;
    }

    public void RightArrowPointerUp()
    {
        rightArrow.color = CConst.instance.whiteEnabled;
        // The index moves before the refresh, so the display reads the new page.
        CHelp.instance.UpdateActiveIndex(+1);
        this.RefreshDetailDisplay(false);
    }
}
