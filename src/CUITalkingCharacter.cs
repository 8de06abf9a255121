/*
 * Shows a character speech bubble with a scale animation, holds it for a duration, then animates
 * it out. ShowTalking takes text from the talk table by id, and ShowTalkingWithCustomValue takes
 * raw text. Both stop any running sequence and start a chain of coroutines: show pulse, wait, hide
 * pulse. talkingState tracks the phase for callers. EndTalkingLogic resets the state and
 * unregisters the condition talk for certain ids. An optional callback runs after the animated
 * hide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CUITalkingCharacter : MonoBehaviour 
{
	#region Public Declaration
	public Text talkingText;
	#endregion

	#region Private Declaration
	public TalkingCharacterHideCallback _talkingCharacterHideCallback;
	private Coroutine activeCoroutine;
	/// <summary>
	/// Id of the talk on screen. It is 0 for custom text, so EndTalkingLogic's switch takes no
	/// action for it.
	/// </summary>
	private int currentActiveId = 0;

	private int talkingState = -2; /* -2 : inactive
									 -1 : ready for deactivate
									  0 : inactive but have talking
									  1 : begin talking
									  2 : start-wait for endtime*/
	private float talkShowDuration = 5f;
	private string currentText = string.Empty;

	private int currentTextIndex = 0;
	private float currentShowTick;
	public float showTalkBigDuration, bigScaleAddition;
	public float showTalkSmallDuration, smallScaleReduce;
	public float showTalkNormalDuration;
	#endregion

	#region Event Method
	void Awake()
	{
		//Get the Show Duration from constant parameter.
		if(!DConstant.GetFloatValueOf("TALK_SHOW_DURATION", out talkShowDuration))
			talkShowDuration = 5f;
	}
	#endregion

	#region PublicMethod
	public int GetTalkingState()
	{
		return talkingState;
	}

	public void ShowTalking(int id)
	{
		currentActiveId = id;
		CTalkingCharaValue talkingCharaValue = DTalkingChara.talkingCharaTable[id];
		currentText = CLocalization.instance.GetStringWithID(talkingCharaValue.dialog, string.Empty);

		if(activeCoroutine != null)
		{
			// Stopping the stored handle ends whatever phase is running, because each phase stores
			// the coroutine it starts in activeCoroutine.
			StopCoroutine(activeCoroutine);
			activeCoroutine = null;
		}
		
		talkingState = 1;//start talking
		
		gameObject.SetActive(true);
		// Table talks stay for the constant duration, read in Awake with a default of 5 seconds;
		// custom talks pass their own.
		activeCoroutine = StartCoroutine(ShowTalkEnumerate(talkShowDuration));
	}

	public void ShowTalkingWithCustomValue(string txt,float duration)
	{
		currentActiveId = 0;
		currentText = txt;
		
		
		
		if(activeCoroutine != null)
		{
			StopCoroutine(activeCoroutine);
			activeCoroutine = null;
		}
		
		talkingState = 1;//start talking
		
		gameObject.SetActive(true);
		activeCoroutine = StartCoroutine(ShowTalkEnumerate(duration));
	}
	
	string GetTalkingText()
	{
		return currentText;
	}

	IEnumerator ShowTalkEnumerate(float talkDuration)
	{
		talkingText.enabled = true;
		talkingText.text = GetTalkingText();
		
		transform.localScale = Vector3.one;
		currentShowTick = 0f;
		
		//Normal -> Big
		while(currentShowTick < showTalkBigDuration)
		{
			// The three loops grow to 1 + big, fall through 1 to 1 − small, then return to 1. For
			// example, with big 0.2 and small 0.1 the scale goes 1 → 1.2 → 0.9 → 1.
			transform.localScale = (1f + bigScaleAddition * currentShowTick / showTalkBigDuration) * Vector3.one;
			currentShowTick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}
		
		currentShowTick = 0f;
		
		//Big -> Small
		while(currentShowTick < showTalkSmallDuration)
		{
			transform.localScale = (1f + bigScaleAddition - (bigScaleAddition + smallScaleReduce) * currentShowTick / showTalkSmallDuration) * Vector3.one;
			currentShowTick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}
		
		currentShowTick = 0f;
		
		//Small -> Normal
		while(currentShowTick < showTalkNormalDuration)
		{			
			transform.localScale = (1f - smallScaleReduce + smallScaleReduce * currentShowTick / showTalkNormalDuration) * Vector3.one;
			currentShowTick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}
		
		transform.localScale = Vector3.one;
		
		talkingState = 2;//end talking
		
		//Delay Talking
		activeCoroutine = StartCoroutine(DelayTalkEnumerate(talkDuration));
	}

	IEnumerator DelayTalkEnumerate(float talkDuration)
	{
		yield return new WaitForSeconds(talkDuration);

		talkingState = -1;//talk, but should deactivate
		
		activeCoroutine = StartCoroutine(HideTalkEnumerate());
	}

	IEnumerator HideTalkEnumerate()
	{
		gameObject.SetActive(true);
		transform.localScale = Vector3.one;
		currentShowTick = 0f;
		
		//Normal -> Big
		while(currentShowTick < showTalkBigDuration)
		{
			transform.localScale = Vector3.one * (1f + bigScaleAddition * currentShowTick / showTalkBigDuration);
			currentShowTick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}
		
		currentShowTick = 0f;
		
		//Big -> Zero
		while(currentShowTick < showTalkSmallDuration)
		{			
			// This second phase shrinks from 1 + big all the way to 0 instead of dipping below 1.
			transform.localScale = Vector3.one * (1f + bigScaleAddition - (1f + bigScaleAddition) * currentShowTick / showTalkSmallDuration);
			currentShowTick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}
		
		//Close Popup
		EndTalkingLogic();
		
		gameObject.SetActive(false);
		activeCoroutine = null;
		
		// The callback runs only after this animated hide, not after InstantHideTalking.
		if(_talkingCharacterHideCallback != null)
			_talkingCharacterHideCallback();
	}

	private void EndTalkingLogic()
	{
		talkingState = -2;//inactive
		
		switch(currentActiveId)
		{
		case 105://travel reminder
			CTravel.instance.DisableNewDestTalkNotif();
			CTalkingCharacter.instance.UnregisterConditionTalk(currentActiveId);
			break;
		case 109://enter lobby lvl 1
		case 110://enter lobby lvl 25
		case 111://enter lobby lvl 50
			CTalkingCharacter.instance.UnregisterConditionTalk(currentActiveId);
			break;
		default:
			break;
		}

		currentActiveId = 0;
		currentText = string.Empty;
	}//end EndTalkingLogic
	
	/// <summary>
	/// Skips the hide animation and the callback. Deactivating the GameObject also halts coroutines
	/// running on it.
	/// </summary>
	public void InstantHideTalking()
	{
		EndTalkingLogic();
		gameObject.SetActive(false);
	}
	#endregion
}
