/*
 * Decides what the talking character shows. Condition talks are queued by id without duplicates
 * and shown oldest first, one at a time, when the talk UI's state is -2 and the menu stack is
 * empty. A custom talk overrides the queue: it shows a text and, each time the UI hides it, waits
 * repeatInterval seconds before showing it again. This repeats until InstantHideTalkUI clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTalkingCharacter : MonoBehaviour
{
	public enum TALKINGCHARA_INDEX
	{
		OFFER = 107
	}

	public static CTalkingCharacter instance = null;

	public CUITalkingCharacter uiTalkingCharacterScript;

	private List<int> conditionTalkList = new List<int>();

	private bool isCustomTalk;
	private bool waitCustomRepeat;
	private string customText;
	private float customDuration;
	private float customRepeatInterval;
	private float currentRepeatTick;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	void Update()
	{
		if (isCustomTalk)
		{
			if (waitCustomRepeat)
			{
				currentRepeatTick -= Time.deltaTime;
				if (currentRepeatTick <= 0f)
				{
					waitCustomRepeat = false;
					uiTalkingCharacterScript.ShowTalkingWithCustomValue(customText, customDuration);
				}
			}
			// While a custom talk is active the queue is not served, even between repeats.
			return;
		}

		if (conditionTalkList.Count > 0 && uiTalkingCharacterScript.GetTalkingState() == -2 && CUIMenu.instance.GetStackCount() == 0)
		{
			int id = conditionTalkList[0];
			conditionTalkList.RemoveAt(0);
			uiTalkingCharacterScript.ShowTalking(id);
		}
	}

	public void RegisterConditionTalk(int id)
	{
		if (!conditionTalkList.Contains(id))
		{
			conditionTalkList.Add(id);
		}
	}

	public void UnregisterConditionTalk(int id)
	{
		conditionTalkList.Remove(id);
	}

	public void ShowTakUIWithCustomValue(string text, float duration, float repeatInterval)
	{
		isCustomTalk = true;
		waitCustomRepeat = false;
		customText = text;
		customDuration = duration;
		customRepeatInterval = repeatInterval;

		// The hide callback starts the repeat wait, and InstantHideTalkUI removes it so the
		// repeats stop.
		uiTalkingCharacterScript._talkingCharacterHideCallback = CustomTalkHidden;
		uiTalkingCharacterScript.ShowTalkingWithCustomValue(text, duration);
	}

	private void CustomTalkHidden()
	{
		if (isCustomTalk)
		{
			waitCustomRepeat = true;
			currentRepeatTick = customRepeatInterval;
		}
	}

	public void InstantHideTalkUI()
	{
		isCustomTalk = false;
		waitCustomRepeat = false;
		uiTalkingCharacterScript._talkingCharacterHideCallback = null;
		uiTalkingCharacterScript.InstantHideTalking();
	}
}
