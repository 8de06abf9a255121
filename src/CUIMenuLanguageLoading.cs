/*
 * Language choice shown during loading. It activates its parent canvas along with the popup,
 * starts from the active language and lets the checkboxes move the selection. Unlike the menu
 * version, OK applies and saves the selection unconditionally. Hiding deactivates both objects and
 * tells the loader to continue with LoadingStep.START_ANIM.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIMenuLanguageLoading : MonoBehaviour
{
	public GameObject popup;
	public Animator animator;
	public GameObject parentCanvas;
	public Text popupTitle;
	public Image buttonOKImage;
	public Text buttonOKText;
	public UpdateLoadingStepFunction delegateFunction;
	public CUILanguageCheckbox[] checkBoxes;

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
		parentCanvas.SetActive(true);
		popup.SetActive(true);
		currentActiveLanguage = CLocalization.instance.activeLanguage;
		UpdateCheckBoxes(currentActiveLanguage);
        animator.Play("Language-Popup");
	}

	public void LocalizaLanguagePopup()
	{
		popupTitle.text = CLocalization.instance.GetStringWithID(331000001, currentActiveLanguage);
		buttonOKText.text = CLocalization.instance.GetStringWithID(900000034, currentActiveLanguage).ToUpper();
	}

	public void PlayHideAnim()
	{
		CLocalization.instance.activeLanguage = currentActiveLanguage;
		PlayerPrefs.SetString("ACTIVE_LANGUAGE", CLocalization.instance.activeLanguage);
		PlayerPrefs.Save();
        animator.Play("Language-Hide");
	}

	public void HideLanguagePopup()
	{
		popup.SetActive(false);
		parentCanvas.SetActive(false);
		// delegateFunction must be assigned before the popup hides, since it is invoked without a
		// null check.
		delegateFunction(LoadingStep.START_ANIM);
	}

	public void ProcessingStackMenu()
	{
		HideLanguagePopup();
	}

	public void ButtonOKPointerDown()
	{
		// Builds the pressed tint: white times 0.6 gives (0.6, 0.6, 0.6, 0.6), then alpha is reset
		// to 1 so the button greys without turning translucent.
		Color c = Color.white;
		c *= 0.6f;
		c.a = 1f;
		buttonOKImage.color = c;
	}

	public void ButtonOKPointerUp()
	{
		buttonOKImage.color = Color.white;
		CSound.instance.PlaySfx("Button-Click");

        PlayHideAnim();
	}

	public void UpdateCheckBoxes(string value)
	{
		currentActiveLanguage = value;
		for(int i = 0; i < checkBoxes.Length; i++)
		{
			checkBoxes[i].SetActiveMark(checkBoxes[i].languageValue == value);
		}
		LocalizaLanguagePopup();
	}
}
