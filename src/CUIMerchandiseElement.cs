/*
 * A single merchandise row with one upgrade button. SetButton1Display reads the item's max level
 * and its next-level price, then sets the button's look and the button1Enabled flag. The pointer
 * handlers share button1IsDrag: dragging scrolls the list through CUITravel and cancels the press.
 * A clean release asks CUITravel.Button1Press to buy, and on success plays the light effect and a
 * pulse on the level text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CUIMerchandiseElement : MonoBehaviour
{
	/// <summary>
	/// Key for both merchandise tables and the argument passed to CUITravel.Button1Press, so it
	/// must match a master table entry.
	/// </summary>
	public string name;
	public Image icon;
	public Text nameText;
	public Text levelText;
	public Text descText;
	
	//bawah
	[Header("Bagian Bawah")]
	public Text button1IncomeText;
	public Text button1PriceText;
	public Text button1MaxText;

	public Image button1Image;
	public Image button1HeartImage;

	/// <summary>
	/// Set by On1Drag and cleared on each pointer down, so a press that turns into a scroll does
	/// not trigger a purchase on release.
	/// </summary>
	private bool button1IsDrag = false;

	private bool button1Enabled = false;

	public CUILightEffect _lightEffect;

	private Coroutine _txtCoroutine;
	private Vector3 _txtBigScale = Vector3.one * 1.25f;
	private float _txtDuration = 0.25f;

	private WaitForEndOfFrame _weof = new WaitForEndOfFrame();
	
	public void SetButton1Display(int currLevel)
	{
		int maxLevel = DMerchandiseMaster.merchandiseMasterTable[new CMerchandiseMasterKey(name)].maxLevel;
		
		if (currLevel < maxLevel)
		{
			// The price shown is for the next level, e.g. at currLevel 3 the level 4 entry is
			// read.
			CMerchandiseValue tempMerchandiseValue = DMerchandise.merchandiseTable[new CMerchandiseKey(name, currLevel+1)];
			
			button1HeartImage.enabled = true;
			button1IncomeText.enabled = true;
			button1PriceText.enabled = true;
			
			if (CMerchandise.instance.merchandisePoint >= tempMerchandiseValue.price)
			{
				button1Image.sprite = CConst.instance.buttonPurpleActive;
				
				button1HeartImage.sprite = CConst.instance.redMerchandisePoint;
				
				button1IncomeText.color = CConst.instance.whiteEnabled;
				
				button1PriceText.color = CConst.instance.purpleButtonYellow;
				
				button1Enabled = true;
			}
			else
			{
				button1Image.sprite = CConst.instance.buttonPurpleInactive;
				
				button1HeartImage.sprite = CConst.instance.purpleMerchandisePoint;
				
				button1IncomeText.color = CConst.instance.purpleButtonDisabledDark;
				
				button1PriceText.color = CConst.instance.purpleButtonDisabledLight;
				
				button1Enabled = false;
			}

			button1MaxText.enabled = false;
		}
		else
		{
			// At or above max level the price and heart are hidden and a localized, upper-cased
			// "MAX" label is shown instead.
			button1Image.sprite = CConst.instance.buttonPurpleInactive;
			
			button1HeartImage.enabled = false;
			button1IncomeText.enabled = false;
			button1PriceText.enabled = false;
			
			button1MaxText.enabled = true;
			button1MaxText.text = CLocalization.instance.GetStringWithID(EStringID.MAX, "Max").ToUpper();
			
			button1Enabled = false;
		}
	}
	
	public void OnPointer1Down()
	{
		button1IsDrag = false;

		// Only a pressable button gets the dimmed pressed tint.
		if (button1Enabled)
		{
			button1Image.color = CConst.instance.whiteDisabled;
			
			button1HeartImage.color = CConst.instance.whiteDisabled;
		}
	}
	
	public void OnPointer1Up()
	{
		// Short-circuit means Button1Press is not called at all after a drag; its return value
		// decides whether the effects play.
		if(!button1IsDrag && CUITravel.instance.Button1Press(name))
		{
			_lightEffect.StartEffect();
			StartTextAnim();
		} 

		// Tints are restored on every release, whether or not the purchase happened.
		button1Image.color = CConst.instance.whiteEnabled;
			
		button1HeartImage.color = CConst.instance.whiteEnabled;
	}

	public void On1Drag(BaseEventData data)
	{
		button1IsDrag = true;
		PointerEventData currentPointerData = (PointerEventData)data;
		Vector2 newDelta = currentPointerData.delta;
		// Horizontal movement is discarded so only vertical scrolling reaches the list.
		newDelta.x = 0f;
		
		CUITravel.instance.MoveContentManually(newDelta);
	}

	void StopTextAnim()
	{
		if(_txtCoroutine != null)
		{
			StopCoroutine(_txtCoroutine);
		}

		levelText.transform.localScale = Vector3.one;
		_txtCoroutine = null;
	}

	void StartTextAnim()
	{
		// Stopping first resets the scale to one, so rapid repeated purchases restart the pulse
		// from normal size.
		StopTextAnim();
		_txtCoroutine = StartCoroutine(TextScaleAnim());
	}

	/// <summary>
	/// Two 0.25 s phases: grow from the current scale toward 1.25, then shrink from wherever phase
	/// one ended back toward one.
	/// </summary>
	IEnumerator TextScaleAnim()
	{
		float currentTick = 0;
		Vector3 currentScale = levelText.transform.localScale;
		while (currentTick < _txtDuration)
		{
			levelText.transform.localScale = Vector3.Lerp(currentScale,_txtBigScale,currentTick/_txtDuration);
			currentTick += Time.deltaTime;
			yield return _weof;
		}

		currentTick = 0;
		currentScale = levelText.transform.localScale;
		Vector3 targetScale = Vector3.one;
		while (currentTick < _txtDuration)
		{
			levelText.transform.localScale = Vector3.Lerp(currentScale,targetScale,currentTick/_txtDuration);
			currentTick += Time.deltaTime;
			yield return _weof;
		}
		yield break;
	}
	
}
