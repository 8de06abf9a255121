/*
 * Runs the help menu popup. Opening it activates the panel, fills the title and seven topic
 * labels, resets every button tint and plays the show animation. Each topic button dims on press.
 * On release it plays a click, selects help group 10 to 70 on CHelp, pushes "HelpDetail" onto the
 * CUIMenu stack and starts the hide animation. Closing pops the menu instead. ProcessingStackMenu
 * deactivates the panel and hands control back to CUIMenu to act on its stack.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIMenuHelpPopup : MonoBehaviour
{
	public GameObject popup;
	public Animator animator;
	public Image closeButtonImage;
	public Text popupTitle;
	public Image button1Image;
    public Image button1IconImage;
	public Text button1Text;
	public Image button2Image;
    public Image button2IconImage;
	public Text button2Text;
	public Image button3Image;
    public Image button3IconImage;
	public Text button3Text;
	public Image button4Image;
    public Image button4IconImage;
	public Text button4Text;
	public Image button5Image;
    public Image button5IconImage;
	public Text button5Text;
	public Image button6Image;
    public Image button6IconImage;
	public Text button6Text;
	public Image button7Image;
	public Image button7IconImage;
	public Image button7Icon2Image;
	public Text button7Text;

	/// <summary>
	/// Initialization runs after the panel is activated and before the animation starts, so the
	/// popup first appears with localized labels and undimmed buttons.
	/// </summary>
	public void ShowHelpPopup()
	{
		popup.SetActive(true);
		InitializePopup();
        animator.Play("Help-Popup");
	}

	private void InitializePopup()
	{
		// Labels are written only while group 319000 is unmarked. SetHasLocalized then records it,
		// so later openings skip the lookups and keep the texts already assigned.
		if(!CLocalization.instance.CheckHasLocalized(319000))
		{
			// The title goes through ToTitleCase, while every button label is forced to upper
			// case.
			popupTitle.text = CConverter.ToTitleCase(CLocalization.instance.GetStringWithID(900000026));
			button1Text.text = CLocalization.instance.GetStringWithID(900000008).ToUpper();
			button2Text.text = CLocalization.instance.GetStringWithID(900000065).ToUpper();
			button3Text.text = CLocalization.instance.GetStringWithID(900000009).ToUpper();
			button4Text.text = CLocalization.instance.GetStringWithID(900000010).ToUpper();
			button5Text.text = CLocalization.instance.GetStringWithID(900000011).ToUpper();
			button6Text.text = CLocalization.instance.GetStringWithID(900000012).ToUpper();
			button7Text.text = CLocalization.instance.GetStringWithID(900000013).ToUpper();

			CLocalization.instance.SetHasLocalized(319000);
		}

		// Tints are reset on every opening, outside the localization check, so a button left
		// dimmed by a press that never got its release shows normally again.
		Color activeColor = CConst.instance.whiteEnabled;

		button1Image.color = button1IconImage.color = activeColor;
		button2Image.color = button2IconImage.color = activeColor;
		button3Image.color = button3IconImage.color = activeColor;
		button4Image.color = button4IconImage.color = activeColor;
		button5Image.color = button5IconImage.color = activeColor;
		button6Image.color = button6IconImage.color = activeColor;
		// Button 7 carries a second icon, so three images share the tint here and in its press and
		// release handlers.
		button7Image.color = button7IconImage.color = button7Icon2Image.color = activeColor;
	}

	public void CloseHelpPointerDown()
	{
		closeButtonImage.color = CConst.instance.whiteDisabled;
	}

	/// <summary>
	/// Restores the tint, plays the click and asks CUIMenu to pop this menu; unlike the topic
	/// buttons, it pushes no detail page.
	/// </summary>
	public void CloseHelpClicked()
	{
		closeButtonImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");

		CUIMenu.instance.PopMenu();
	}

	public void PlayHideAnim()
	{
		animator.Play("Help-Hide");
	}

	public void HideHelpPopup()
	{
		popup.SetActive(false);
	}

	/// <summary>
	/// Hides the panel first, then lets CUIMenu process its stack, which after a topic release
	/// holds the "HelpDetail" entry.
	/// </summary>
	public void ProcessingStackMenu()
	{
		HideHelpPopup();
		CUIMenu.instance.ProcessingStackMenu();
	}

	/// <summary>
	/// Press state for topic 1: the background and the icon dim together to the shared disabled
	/// white, and the matching PointerUp restores both.
	/// </summary>
	public void button1PointerDown()
	{
		button1Image.color = CConst.instance.whiteDisabled;
        button1IconImage.color = CConst.instance.whiteDisabled;
	}

	/// <summary>
	/// Release for topic 1. The group is set on CHelp first, then "HelpDetail" is queued, then the
	/// hide animation starts, so group 10 is already selected while the entry sits on the stack.
	/// Topics 2 to 7 repeat this with groups 20 to 70.
	/// </summary>
	public void button1PointerUp()
	{
		button1Image.color = CConst.instance.whiteEnabled;
        button1IconImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		CHelp.instance.SetActiveGroup(10);
		CUIMenu.instance.AddStack("HelpDetail");
		PlayHideAnim();
	}

	public void button2PointerDown()
	{
		button2Image.color = CConst.instance.whiteDisabled;
        button2IconImage.color = CConst.instance.whiteDisabled;
	}

	public void button2PointerUp()
	{
		button2Image.color = CConst.instance.whiteEnabled;
        button2IconImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		CHelp.instance.SetActiveGroup(20);
		CUIMenu.instance.AddStack("HelpDetail");
		PlayHideAnim();
	}

	public void button3PointerDown()
	{
		button3Image.color = CConst.instance.whiteDisabled;
        button3IconImage.color = CConst.instance.whiteDisabled;
	}

	public void button3PointerUp()
	{
		button3Image.color = CConst.instance.whiteEnabled;
        button3IconImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		CHelp.instance.SetActiveGroup(30);
		CUIMenu.instance.AddStack("HelpDetail");
		PlayHideAnim();
	}

	public void button4PointerDown()
	{
		button4Image.color = CConst.instance.whiteDisabled;
        button4IconImage.color = CConst.instance.whiteDisabled;
	}

	public void button4PointerUp()
	{
		button4Image.color = CConst.instance.whiteEnabled;
        button4IconImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		CHelp.instance.SetActiveGroup(40);
		CUIMenu.instance.AddStack("HelpDetail");
		PlayHideAnim();
	}

	public void button5PointerDown()
	{
		button5Image.color = CConst.instance.whiteDisabled;
        button5IconImage.color = CConst.instance.whiteDisabled;
	}

	public void button5PointerUp()
	{
		button5Image.color = CConst.instance.whiteEnabled;
        button5IconImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		CHelp.instance.SetActiveGroup(50);
		CUIMenu.instance.AddStack("HelpDetail");
		PlayHideAnim();
	}

	public void button6PointerDown()
	{
		button6Image.color = CConst.instance.whiteDisabled;
        button6IconImage.color = CConst.instance.whiteDisabled;
	}

	public void button6PointerUp()
	{
		button6Image.color = CConst.instance.whiteEnabled;
        button6IconImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		CHelp.instance.SetActiveGroup(60);
		CUIMenu.instance.AddStack("HelpDetail");
		PlayHideAnim();
	}

	public void button7PointerDown()
	{
		button7Image.color = CConst.instance.whiteDisabled;
        button7IconImage.color = CConst.instance.whiteDisabled;
        button7Icon2Image.color = CConst.instance.whiteDisabled;
	}

	/// <summary>
	/// Same as the other topics, using group 70 and restoring the extra second icon along with the
	/// rest.
	/// </summary>
	public void button7PointerUp()
	{
		button7Image.color = CConst.instance.whiteEnabled;
        button7IconImage.color = CConst.instance.whiteEnabled;
        button7Icon2Image.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		CHelp.instance.SetActiveGroup(70);
		CUIMenu.instance.AddStack("HelpDetail");
		PlayHideAnim();
	}
}
