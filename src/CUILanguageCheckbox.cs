/*
 * A tappable language option: a popup assigns checkBoxChangedDelegate, and a release passes this
 * box's languageValue to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUILanguageCheckbox : MonoBehaviour {

	public string languageValue;
	public Image checkBox;
	public Image markIcon;

	public CheckBoxChanged checkBoxChangedDelegate;
	private Color whiteDisabled = new Color(0.6f, 0.6f, 0.6f, 1f);

	public void SetActiveMark(bool value)
	{
		markIcon.enabled = value;
	}

	public void MarkPointerDown()
	{
		checkBox.color = whiteDisabled;
	}

	public void MarkPointerUp()
	{
		checkBox.color = Color.white;
		CSound.instance.PlaySfx("Button-Click");
		// Without an assigned handler, a release only restores the tint and plays the click.
		if(checkBoxChangedDelegate != null)
		{
			checkBoxChangedDelegate(languageValue);
		}
	}
}
