/*
 * Drives the timed chat offers. Update counts play time while no menu, tutorial mask or job offer
 * blocks it, then GenerateChatMessage rolls a chat type, person, duration and effect into
 * chatElement and lights the chat icon. ShowChatPopup opens the popup and marks the chat
 * unhandled. ApplyChatEffect marks it handled and turns chatElement into a pending or temporary
 * bonus scaled by its multiplier. selectedKey, chatElement, chatHandled and chatHistoryInt are
 * kept as JSON by LoadData and SaveData, so a chat left unhandled is shown again by Start on the
 * next launch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class CChatElement{
	public string type;
	public string uiBonusType;
	public int duration;
	public int durationAddition;
	public double effect;
	public double effectAddition;
	public string personName;
	public string text1;
	public string text2;
	public double totalRate;
}

public class CChat : MonoBehaviour, IPermanentData {
	public static CChat instance = null;
	public string selectedKey = string.Empty;
	public CChatElement chatElement = new CChatElement();
	/// <summary>
	/// False from ShowChatPopup until ApplyChatEffect; a saved false with a non-empty selectedKey
	/// makes Start reopen the popup.
	/// </summary>
	private bool chatHandled = true;
	private float chatShowInterval;
	private float delayChatAndOfferQueue;
	/// <summary>
	/// Seconds counted toward chatShowInterval; ShowChatPopup resets it to zero.
	/// </summary>
	private float chatShowTick;
	/// <summary>
	/// The last two chat outcomes as two decimal digits, 1 for a good chat and 2 for a bad one,
	/// with the newest in the ones place.
	/// </summary>
	private int chatHistoryInt;
	public bool isShowPopup = false;
	/// <summary>
	/// True while the chat icon is lit and waiting to be opened; while it is true, Update stops
	/// counting and repeats the idle talk instead.
	/// </summary>
	private bool hasShown = false;
	public CUIChat uiChatScript = null;
	int chatGemCost;
	public CUIChatPopup uiChatPopupScript;
	private float talkingIdleChatDelay = 10f;
	private float currentTalkingIdleChatDelay = 10f;

	// Save and Load
	private string filename = "Chat.dat";
	private bool isPermanentDataLoaded = false;

	[Serializable]
	class CChatDataHandler{
		public string selectedKey = string.Empty;
		public CChatElement chatElement = new CChatElement();
		public bool chatHandled = true;
		public int chatHistoryInt = 0;
	}

	private void Awake(){
		if(instance == null){
			instance = this;
			// Only the first instance loads, and LoadData must run before SaveData can write
			// anything, because SaveData is skipped until isPermanentDataLoaded is set.
			LoadData();
			LoadConstData();
		}
	}

	private void LoadConstData(){
		float floatValue;
		int intValue;

		// Missing constants fall back to 120 s between chats, a 15 s offer grace and a cost of 3
		// gems.
		if(!DConstant.GetFloatValueOf("CHAT_SHOW_INTERVAL", out floatValue)){ floatValue = 120f; }
		chatShowInterval = floatValue;

		if(!DConstant.GetFloatValueOf("DELAY_CHAT_OFFER_QUEUE", out floatValue)){ floatValue = 15f; }
		this.delayChatAndOfferQueue = floatValue;
		
		if(DConstant.GetIntValueOf("CHAT_GEM_COST", out intValue)){
			chatGemCost = intValue;
		} else {
			chatGemCost = 3;
		}
	}

	// Use this for initialization
	private void Start () {
		//reinit chat (if last time waiting for user to see the chat) upon app launch, so that they can see the chat again
		if(!chatHandled && selectedKey != string.Empty && !CTutorial.instance.GetMaskValueDictionary(4118)){
			ShowChatPopup();
		}
		// The idle talk delay comes from the parameter of talking character entry 106 and falls
		// back to 10 s when it does not parse as a float.
		CTalkingCharaValue talkingCharaValue = DTalkingChara.talkingCharaTable[106];
		if(!(float.TryParse(talkingCharaValue.parameter, out talkingIdleChatDelay))) {
			talkingIdleChatDelay = 10f;
		}
		currentTalkingIdleChatDelay = talkingIdleChatDelay;
	}

	public int GetChatGemCost(){
		return chatGemCost;
	}

	public bool IsShowing(){
		return uiChatScript.IsActiveInHierarchy() || uiChatPopupScript.gameObject.activeInHierarchy;
	}

	// Update is called once per frame
	private void Update () {
		// Nothing counts or repeats while any menu is stacked, and that includes the chat popup
		// pushed by ShowChatPopup.
		if(CUIMenu.instance.GetStackCount() > 0) return;
		if(CTutorial.instance.GetMaskValueDictionary(4118)) return;
		if(!hasShown){
			bool isShowingOffer = CJobOffer.instance.IsShowing();
			if(!isShowPopup){
				//count down only when not showing anything
				if(isShowingOffer){
					//grace time for offer popup
					if(chatShowInterval - chatShowTick < delayChatAndOfferQueue){
						// While an offer is open and fewer than delayChatAndOfferQueue seconds
						// remain, the tick is pushed back by that delay. With interval 120, delay
						// 15 and tick 110, 10 s remain, so the tick becomes 95.
						chatShowTick -= delayChatAndOfferQueue;
					}
				}else{
					chatShowTick += Time.deltaTime;
				}
			}
			// The chat is generated only while no offer is showing, so the two never appear
			// together; the idle talk timer restarts at its full delay.
			if(chatShowTick >= chatShowInterval && !isShowingOffer){
				GenerateChatMessage();
				uiChatScript.SetActiveChatIcon(true);
				hasShown = true;
				currentTalkingIdleChatDelay = talkingIdleChatDelay;
			}	
		}else{
			// While the icon waits, talk 106 is registered every talkingIdleChatDelay seconds;
			// ApplyChatEffect unregisters it.
			if (currentTalkingIdleChatDelay <= 0) {
				CTalkingCharacter.instance.RegisterConditionTalk(106);
				currentTalkingIdleChatDelay = talkingIdleChatDelay;
			}
			currentTalkingIdleChatDelay -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Fills placeholders from chatElement, so it must run after the numbers are final. [Amount] is
	/// effect times the table's displayMult, formatted to 2 places, and [Duration] is the raw
	/// integer.
	/// </summary>
	string ReplaceText(string value, CChatValue chatValue){
		if(value.Contains("[Amount]")){
			value = value.Replace("[Amount]", CConverter.ToFormatString(chatElement.effect * chatValue.displayMult, 2, false));
		}
		if(value.Contains("[Duration]")){
			value = value.Replace("[Duration]", chatElement.duration.ToString());
		}
		if(value.Contains("[TotalRate]")){
			value = value.Replace("[TotalRate]", CConverter.ToFormatString(chatElement.totalRate, 2, false));
		}
		return value;
	}

	public void UpdateChatMessage(bool forceUpdate = false){
		// Without forceUpdate, the texts are rebuilt only while localization flag 325020 is unset;
		// setting the flag afterwards stops later unforced calls from rebuilding them.
		if(forceUpdate || !CLocalization.instance.CheckHasLocalized(325020)){
			CChatValue chatValue = DChat.chatTable[new CChatKey(chatElement.type)];
			chatElement.text1 = ReplaceText(CLocalization.instance.GetStringWithID(chatValue.txt1, string.Empty), chatValue);
			chatElement.text2 = ReplaceText(CLocalization.instance.GetStringWithID(chatValue.txt2, string.Empty), chatValue);
			CLocalization.instance.SetHasLocalized(325020);
		}
	}

	void GenerateChatMessage(string desiredKey = ""){
		if(desiredKey == string.Empty){
			List<string> pickChatIdList = null;
			// The pool depends on the last two outcomes. Because each digit is 1 or 2, only 11
			// (two good chats) and 22 (two bad chats) pass this test: 11 picks from list 2, 22
			// from list 1, and anything else from list 0.
			if(chatHistoryInt > 10 && chatHistoryInt % 11 == 0){
				int lastDigit = chatHistoryInt % 10;
				if(lastDigit == 1){
					pickChatIdList = DChat.GetChatIdList(2);
				}else if(lastDigit == 2){
					pickChatIdList = DChat.GetChatIdList(1);
				}else{
					pickChatIdList = DChat.GetChatIdList(0);
				}
			}else{
				pickChatIdList = DChat.GetChatIdList(0);
			}
			//select random key
			int chatIndex = UnityEngine.Random.Range(0, pickChatIdList.Count);
			// The integer form of Random.Range excludes the upper bound, so any index it returns
			// is valid for a non-empty list.
			selectedKey = pickChatIdList[chatIndex];
		}
		else{
			selectedKey = desiredKey;
		}

		CChatValue chatValue = DChat.chatTable[new CChatKey(selectedKey)];
		CChatPersonValue personValue = DChatPerson.GetRandomPerson();
		chatElement.type = selectedKey;
		// Duration and effect are rolled within the table's bounds using its rounding, and each
		// merchandise bonus then adds a fraction of them. For example, duration 30 with a 0.1
		// bonus gives durationAddition ceil(3.0) = 3.
		chatElement.duration = CCalcUtil.GetRandomWithRounding(chatValue.minDuration, chatValue.maxDuration, chatValue.durationRounding);
		chatElement.durationAddition = 0;
		if(CBonus.instance.merchandiseBonusList["Bunbu Phone Case"] > 0){
			chatElement.durationAddition = Mathf.CeilToInt((float)(chatElement.duration * CBonus.instance.merchandiseBonusList["Bunbu Phone Case"]));
		}
		chatElement.effect = CCalcUtil.GetRandomWithRounding(chatValue.minEffect, chatValue.maxEffect, chatValue.effectRounding);
		chatElement.effectAddition = 0;
		if(CBonus.instance.merchandiseBonusList["Bunbu Keychain"] > 0){
			chatElement.effectAddition = chatElement.effect * CBonus.instance.merchandiseBonusList["Bunbu Keychain"];
		}
		chatElement.uiBonusType = chatValue.uiBonusType;
		// lp+ and lp- fold the addition into totalRate (the total rate times the adjusted effect)
		// and leave effect and duration raw. gem+ truncates effect and adds the rounded-up
		// addition, so 5.0 and 0.4 become 6. Every other type applies both additions directly:
		// added for good chats, subtracted for bad ones.
		if(chatElement.uiBonusType == "lp+"){
			chatElement.totalRate = CGame.instance.GetTotalRate() * (chatElement.effect + chatElement.effectAddition);
		}else if(chatElement.uiBonusType == "lp-"){
			chatElement.totalRate = CGame.instance.GetTotalRate() * (chatElement.effect - chatElement.effectAddition);
		}else if(chatElement.uiBonusType == "gem+"){
			int randomAmount = (int)chatElement.effect + Mathf.CeilToInt((float)chatElement.effectAddition);
			chatElement.effect = randomAmount;
		}else{
			if(chatValue.isGood){
				chatElement.duration += chatElement.durationAddition;
				chatElement.effect += chatElement.effectAddition;
			}else{
				chatElement.duration -= chatElement.durationAddition;
				chatElement.effect -= chatElement.effectAddition;
			}
		}
		
		// The texts are rebuilt only after the numbers settle, so the placeholders show the
		// adjusted values.
		UpdateChatMessage(true);

		chatElement.personName = personValue.name;

		int historyNumber = chatValue.isGood ? 1 : 2;
		// Shifts the outcome into the two-digit history. For example, 11 followed by a bad chat
		// gives 112 % 100 = 12.
		chatHistoryInt = (chatHistoryInt * 10 + historyNumber) % 100;
	}

	/// <summary>
	/// Opens the popup through the menu stack and restarts the cycle: the tick resets, the icon
	/// wait ends, and the chat stays unhandled until ApplyChatEffect.
	/// </summary>
	public void ShowChatPopup(){
		CUIMenu.instance.AddStack("Chat");
		CUIMenu.instance.ProcessingStackMenu();
		
		this.chatShowTick = 0.0f;
		this.hasShown = false;
		this.isShowPopup = true;
		this.chatHandled = false;
	}

	/// <summary>
	/// Forces the tutorial chat key, then overrides the rolled duration to 5 with no merchandise
	/// addition and rebuilds the text so it shows 5.
	/// </summary>
	public void GenerateTutorialChat(){
		GenerateChatMessage("Booming Topic");
		chatElement.duration = 5;
		chatElement.durationAddition = 0;
		UpdateChatMessage(true);
		uiChatScript.SetActiveChatIcon(true);
		hasShown = true;
		CUIBonusNotification.instance.RemoveTutorialBonus("chat", "bn-tap-up", "Booming Topic");
	}

	// Apply chat effect
	public void ApplyChatEffect(double multiplier, bool usingGem = false){
		// Counts the chat as handled and logs the choice as accept, or as ads or gem when the
		// multiplier exceeds 1, before any bonus is granted.
		CTalkingCharacter.instance.UnregisterConditionTalk(106);
		CAchievement.instance.UpdateAchievement("Ach06", 1);
		CStatistic.instance.AddStatisticData("stat027", 1);
		if(CMission.instance.activeMission.missionId == "Mission3"){
			CMission.instance.UpdateMissionTarget(1);
		}

		chatHandled = true;
		string action = "accept";
		if(multiplier > 1){
			action = usingGem ? "gem" : "ads";
		}
		CAnalytics.instance.SendCustomEvent("cht_"+ chatElement.type, new Dictionary<string, object>(){
			{"action", action}
		});

		// A zero multiplier still counts and logs the chat but grants nothing.
		if(multiplier == 0) return;
		// lp types pay totalRate as a pending bonus, negated for lp-, and gem+ pays effect; every
		// other type becomes a temporary bonus lasting duration with effect times multiplier.
		if(chatElement.uiBonusType == "lp+"){
			CBonus.instance.AddPendingBonus("chat", chatElement.type, chatElement.uiBonusType, chatElement.totalRate * multiplier);
		}else if(chatElement.uiBonusType == "lp-"){
			CBonus.instance.AddPendingBonus("chat", chatElement.type, chatElement.uiBonusType, -chatElement.totalRate * multiplier);
		}else if(chatElement.uiBonusType == "gem+"){
			CBonus.instance.AddPendingBonus("chat", chatElement.type, chatElement.uiBonusType, chatElement.effect * multiplier);
		}else{
			CBonus.instance.AddTemporaryBonus("chat", chatElement.type, chatElement.uiBonusType, chatElement.duration, chatElement.effect * multiplier, true);
		}
	}

	/// <summary>
	/// Update chat icon visibility
	/// </summary>
	/// <param name="visibility">Show or hide</param>
	public void UpdateChatIconVisibility(bool visibility){
		// Showing relights the icon only while a generated chat waits; hiding always turns it off.
		if(visibility){
			if(this.hasShown){
				uiChatScript.SetActiveChatIcon(true);
			}
		}else{
			uiChatScript.SetActiveChatIcon(false);
		}
	}

	#region Save Load

	public void InitData(){
		selectedKey = string.Empty;
		chatElement = new CChatElement();
		chatHandled = true;
		chatHistoryInt = 0;
	}

	public void SaveData(){
		// Skipped until LoadData has run, so defaults written before loading cannot overwrite the
		// stored file.
		if(this.isPermanentDataLoaded){
			if(!CConst.IsPathLoaded()) CConst.LoadPath();
			string fullPath = CConst.internalPath + "/" + filename;
			string tmpPath = CConst.internalPath + "/tmp" + filename;
			bool fileExist = File.Exists(fullPath);
			// When a save already exists, the JSON goes to a tmp file first and File.Replace swaps
			// it in, so the existing file is replaced only after a complete write; any exception
			// is ignored and leaves the old file in place.
			string finalFilePath = fileExist ? tmpPath : fullPath;
			try{
				CChatDataHandler data = new CChatDataHandler();
				data.selectedKey = this.selectedKey;
				data.chatElement = this.chatElement;
				data.chatHandled = this.chatHandled;
				data.chatHistoryInt = this.chatHistoryInt;
				File.WriteAllText(finalFilePath, JsonUtility.ToJson(data));
				if(fileExist){
					File.Replace(tmpPath, fullPath, null);
				}
			}catch{}
		}
	}

	public void LoadData() {
		if(!CConst.IsPathLoaded()) CConst.LoadPath();
		string fullPath = CConst.internalPath + "/" + filename;
		try{
			// A missing file is thrown into the same fallback as an unreadable one. Defaults are
			// set, the flag is raised early so SaveData is not skipped, and a fresh file is
			// written.
			if(!File.Exists(fullPath)) throw new Exception();
			CChatDataHandler data = JsonUtility.FromJson<CChatDataHandler>(File.ReadAllText(fullPath));
			this.selectedKey = data.selectedKey;
			this.chatElement = data.chatElement;
			this.chatHandled = data.chatHandled;
			this.chatHistoryInt = data.chatHistoryInt;
		}catch{
			InitData();
			isPermanentDataLoaded = true;
			SaveData();
		}
		isPermanentDataLoaded = true;
	}

	public void SaveCloudData(ref Dictionary<string,string> data){}
	public void LoadCloudData(Dictionary<string,string> data){}
	#endregion
}
