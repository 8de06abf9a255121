/*
 * Lets the player pick a language but defers applying it. Awake wires every checkbox to
 * UpdateCheckBoxes. Opening records the active language as both initial and current, and taps only
 * move the current value. PlayHideAnim applies the choice, and only if it differs from the initial
 * one.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIMenuLanguage : MonoBehaviour
{
	public GameObject popup;
	public Animator animator;
	public Text popupTitle;
	public Image buttonCancelImage;
	public Image buttonOKImage;
	public Text buttonOKText;
	public CUILanguageCheckbox[] checkBoxes;

	private string initialActiveLanguage = string.Empty;
	private string currentActiveLanguage = string.Empty;

	void Awake()
	{
		for(int i = 0; i < checkBoxes.Length; i++)
		{
			checkBoxes[i].checkBoxChangedDelegate = UpdateCheckBoxes;
		}
	}

	public void ShowLanguagePopup()
	{
		popup.SetActive(true);
		initialActiveLanguage = CLocalization.instance.activeLanguage;
		currentActiveLanguage = initialActiveLanguage;
		UpdateCheckBoxes(currentActiveLanguage);
        animator.Play("Language-Popup");
	}

	public void LocalizeLanguagePopup()
	{
		// Uses the candidate language rather than the active one, so the title and OK label
		// preview the selection before it is applied.
		popupTitle.text = CLocalization.instance.GetStringWithID(331000001, currentActiveLanguage);
		buttonOKText.text = CLocalization.instance.GetStringWithID(900000034, currentActiveLanguage).ToUpper();
	}

	public void PlayHideAnim()
	{
		if(initialActiveLanguage != currentActiveLanguage)
		{
			// Applying saves the value under ACTIVE_LANGUAGE, reloads DLocalization data, resets
			// localize content groups and refreshes CUIBot and the balloon if it is shown.
			CLocalization.instance.activeLanguage = currentActiveLanguage;
			PlayerPrefs.SetString("ACTIVE_LANGUAGE", CLocalization.instance.activeLanguage);
			PlayerPrefs.Save();
			DLocalization.UpdateData(CLocalization.instance.activeLanguage);
			CLocalization.instance.ResetLocalizeContentGroups();
			CUIBot.instance.UpdateMissionDisplay(false);
			CUIBot.instance.RefreshContent();
			if(CUIBonusBaloon.instance.IsShown) { CUIBonusBaloon.instance.LocalizeBaloonText(); }
        }
        animator.Play("Language-Hide");
	}

	public void HideLanguagePopup()
	{
		popup.SetActive(false);
	}

	public void ProcessingStackMenu()
	{
		HideLanguagePopup();
		CUIMenu.instance.ProcessingStackMenu();
	}

	public void ButtonCancelPointerDown()
	{
		buttonCancelImage.color = CConst.instance.whiteDisabled;
	}

	public void ButtonCancelPointerUp()
	{
        // Resetting the current value first means a later PlayHideAnim sees no change and applies
        // nothing.
        currentActiveLanguage = initialActiveLanguage;
		buttonCancelImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");

        CUIMenu.instance.PopMenu();
	}

	public void ButtonOKPointerDown()
	{
		buttonOKImage.color = CConst.instance.whiteDisabled;
	}

	public void ButtonOKPointerUp()
	{
		buttonOKImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");

        CUIMenu.instance.PopMenu();
	}

	public void UpdateCheckBoxes(string value)
	{
		currentActiveLanguage = value;
		for(int i = 0; i < checkBoxes.Length; i++)
		{
			// Boxes whose languageValue equals the value are marked and the rest cleared; if no
			// box matches, every box is left unmarked.
			checkBoxes[i].SetActiveMark(checkBoxes[i].languageValue == value);
		}
		LocalizeLanguagePopup();
	}
}
