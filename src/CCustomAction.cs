/*
 * Counts how often each action from the custom action table has been done and rewarded, resetting
 * daily actions on the first access of a new day, and runs the action itself: a rewarded ad, a
 * Facebook login or invite, or opening an app or URL. Rewards come from the shop entry tied to the
 * action, are added through CBonus and are capped by maxReward. Each counter change is written
 * straight to a text file and the counters are also copied to and from the cloud dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Facebook.Unity;

public class CCustomAction : MonoBehaviour, IPermanentData {
	public static CCustomAction instance = null;

	public delegate void AfterSetProfileCallback();
	public AfterSetProfileCallback afterSetProfileCallback;

	public Dictionary<string, CCustomActionCounter> actionCounterDict = new Dictionary<string, CCustomActionCounter>();

	private string filename = "CustomAction.dat";
	private bool isPermanentDataLoaded = false;

	void Awake() {
		if (instance == null) {
			instance = this;
			LoadData();
		}
	}

	/// <summary>
	/// Each query goes through here, so a daily counter read after midnight is reset first; action
	/// and reward counts reset separately. The action must be in the table and in
	/// actionCounterDict, or the lookups throw.
	/// </summary>
	CCustomActionCounter GetCounter(string action) {
		CCustomActionCounter counter = actionCounterDict[action];
		if (DCustomAction.customActionTable[new CCustomActionKey(action)].isDaily) {
			if (counter.lastUpdate.Date != DateTime.Now.Date) {
				counter.lastUpdate = DateTime.Now;
				counter.counter = 0;
			}
			if (counter.rewardLastUpdate.Date != DateTime.Now.Date) {
				counter.rewardLastUpdate = DateTime.Now;
				counter.rewardCounter = 0;
			}
		}
		return counter;
	}

	public bool CanDoAction(string action) {
		CCustomActionValue value = DCustomAction.customActionTable[new CCustomActionKey(action)];
		// A maxAction of 0 or less means no limit.
		if (value.maxAction > 0 && GetCounter(action).counter >= value.maxAction) {
			return false;
		}
		if (action == "VideoAds") {
			return CAdsManager.instance.IsRVAdsAvailable();
		}
		return true;
	}

	public int GetRemainingReward(string action) {
		return DCustomAction.customActionTable[new CCustomActionKey(action)].maxReward - GetCounter(action).rewardCounter;
	}

	public bool HasRemainingReward(string action) {
		return GetRemainingReward(action) > 0;
	}

	public void UpdateActionData(string action, int count) {
		CCustomActionCounter counter = GetCounter(action);
		counter.counter += count;
		counter.lastUpdate = DateTime.Now;
		SaveData();
	}

	public void UpdateActionReward(string action, int count) {
		CCustomActionCounter counter = GetCounter(action);
		counter.rewardCounter += count;
		counter.rewardLastUpdate = DateTime.Now;
		SaveData();
	}

	public void DoAction(string action) {
		CCustomActionValue value = DCustomAction.customActionTable[new CCustomActionKey(action)];
		switch (action) {
			case "VideoAds":
				break;
			case "VideoAdsGem":
				CAdsManager.instance.rvAdsCallback = HandleVideoAdsGemResult;
				CAdsManager.instance.ShowRVAds();
				// Returns before counting: HandleVideoAdsGemResult counts only a completed ad, so
				// a failed one uses no try.
				return;
			case "FBLogin":
				FacebookLogin(true);
				break;
			case "InviteFb":
				if (FB.IsLoggedIn) {
					FB.AppRequest(CLocalization.instance.GetStringWithID(900000040), callback: HandleInviteResult);
				} else {
					// Without a session the invite isn't sent; the login can still earn the
					// FBLogin reward.
					FacebookLogin(false);
				}
				break;
			default:
				COpenAppOrUrl.instance.OpenAppOrUrl(value.appUrl, value.webUrl);
				break;
		}
		UpdateActionData(action, 1);
	}

	private void GiveShopReward(string action) {
		// The reward counter moves only while a reward is left, so maxReward caps how often the
		// shop bonus is granted.
		if (HasRemainingReward(action)) {
			CBonus.instance.AddBonusFromJsON(DShopMaster.GetShopMasterValueByAction(action).bonusJSON);
			UpdateActionReward(action, 1);
		}
	}

	private void HandleVideoAdsGemResult(string adState) {
		if (adState.Equals("incentivized_result_complete")) {
			UpdateActionData("VideoAdsGem", 1);
			GiveShopReward("VideoAdsGem");
		} else {
			CAdsManager.instance.RVAdsFetch();
			// Any other state fetches a new ad and shows one message for "failed" and another for
			// everything else.
			CUIMenu.instance.ShowErrorMessagePopupWithMessage(adState.Equals("failed") ? 329000001 : 329000002);
		}
	}

	private void HandleInviteResult(IAppRequestResult result) {
		// Rewarded once per request that reached at least one recipient, however many were
		// invited.
		if (string.IsNullOrEmpty(result.Error) && !result.Cancelled && result.To != null && result.To.Any()) {
			GiveShopReward("InviteFb");
		}
	}

	public void FacebookLogin(bool isSetProfile) {
		// Each successful login may earn the FBLogin reward; the profile step follows only when
		// asked.
		FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, (ILoginResult result) => {
			if (FB.IsLoggedIn) {
				GiveShopReward("FBLogin");
			}
			if (FB.IsLoggedIn && isSetProfile) {
				StartCoroutine(SetProfile());
			}
		});
	}

	// the profile comes a frame after login; callers set afterSetProfileCallback after FacebookLogin
	private IEnumerator SetProfile() {
		yield return null;
		if (afterSetProfileCallback != null) {
			afterSetProfileCallback();
		}
	}

	#region Save Load

	public void InitData() {
		actionCounterDict.Clear();
		// Only actions in the table get counters, so only they can be counted or loaded.
		foreach (CCustomActionKey key in DCustomAction.customActionTable.Keys) {
			actionCounterDict.Add(key.action, new CCustomActionCounter());
		}
	}

	public void SaveData() {
		if (isPermanentDataLoaded) {
			if (!CConst.IsPathLoaded()) CConst.LoadPath();
			string fullPath = CConst.internalPath + "/" + filename;
			string tmpPath = CConst.internalPath + "/tmp" + filename;
			bool fileExist = File.Exists(fullPath);
			try {
				// Each line is the action, "=" and the counter's own string; an existing file is
				// replaced through the tmp copy.
				File.WriteAllLines(fileExist ? tmpPath : fullPath, actionCounterDict.Select(p => p.Key + "=" + p.Value.ActionCounterToString()));
				if (fileExist) {
					File.Replace(tmpPath, fullPath, null);
				}
			} catch {}
		}
	}

	public void LoadData() {
		if (!CConst.IsPathLoaded()) CConst.LoadPath();
		string fullPath = CConst.internalPath + "/" + filename;
		try {
			if (!File.Exists(fullPath)) throw new Exception();
			// Reset first so table actions missing from the file start fresh; lines for unknown
			// actions are skipped.
			InitData();
			foreach (string line in File.ReadAllLines(fullPath)) {
				string[] pair = line.Split('=');
				if (actionCounterDict.ContainsKey(pair[0])) {
					actionCounterDict[pair[0]] = CCustomActionCounter.StringToActionCounter(pair[1]);
				}
			}
		} catch {
			// Any read or parse error resets every counter and writes a new file.
			InitData();
			isPermanentDataLoaded = true;
			SaveData();
		}
		isPermanentDataLoaded = true;
	}

	public void SaveCloudData(ref Dictionary<string, string> data) {
		foreach (KeyValuePair<string, CCustomActionCounter> pair in actionCounterDict) {
			data["CustomAction_" + pair.Key] = pair.Value.ActionCounterToString();
		}
	}

	public void LoadCloudData(Dictionary<string, string> data) {
		// Keys are copied to a list because assigning entries while enumerating the dictionary's
		// keys would throw; actions missing from the cloud keep their local counters.
		foreach (string action in actionCounterDict.Keys.ToList()) {
			if (data.ContainsKey("CustomAction_" + action)) {
				actionCounterDict[action] = CCustomActionCounter.StringToActionCounter(data["CustomAction_" + action]);
			}
		}
	}
	#endregion
}
