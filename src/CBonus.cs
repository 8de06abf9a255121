/*
 * Keeps every bonus that changes the game's rates: permanent ones per chat or perk id, per
 * merchandise and per souvenir, running temporary ones keyed by source and id, and a queue of lp+,
 * lp- and gem+ rewards shown one at a time. Bonus JSON enters through AddBonusFromJsON, which
 * sorts each entry into the pending queue, a timed bonus or a permanent one. Timed bonuses that
 * the bonus panel doesn't hold are counted down in Update and taken back through
 * RemoveTemporaryBonus. Rate queries add the temporary and permanent parts of one bonus type, and
 * changes made with updateUI set, like merchandise and souvenir changes, end in
 * UpdateUIContentForBonusChange so incomes and displays are recomputed. All lists are saved
 * together to a binary file, while only merchandise and souvenir values go to the cloud.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Linq;

public class CBonus : MonoBehaviour, IPermanentData {
	public static CBonus instance = null;

	public CUIResourceAnimation uiResourceAnimation;

	/// <summary>
	/// Per chat or perk id, the permanent value plus the effect of any temporary bonus of the same
	/// id still running, since AddTemporaryBonus and RemoveTemporaryBonus also add to and take from
	/// it.
	/// </summary>
	public Dictionary<string, double> perkBonusList = new Dictionary<string, double>();
	public Dictionary<string, double> chatBonusList = new Dictionary<string, double>();
	/// <summary>
	/// Merchandise values are overwritten by ChangeMerchandiseBonus, while souvenir values below
	/// are accumulated by UpdateSouvenirBonus; both are read through permanentBonusDict.
	/// </summary>
	public Dictionary<string, double> merchandiseBonusList = new Dictionary<string, double>();
	public Dictionary<string, double> souvenirBonusList = new Dictionary<string, double>();
	// "source|id" of running temporary bonuses to their effect by bonus type
	private Dictionary<string, Dictionary<string, double>> temporaryBonusList = new Dictionary<string, Dictionary<string, double>>();
	// temporary bonuses without a bonus notification type (perks), ticked here
	private List<CBonusNotificationData> timedBonusList = new List<CBonusNotificationData>();

	/// <summary>
	/// Rewards waiting to be shown; the head stays in the list while it is animated and leaves only
	/// through DequeuePendingBonus.
	/// </summary>
	private List<CBonusPendingData> pendingBonusList = new List<CBonusPendingData>();
	/// <summary>
	/// Within this class only StopProcessingPendingBonus sets it back to true, so after an
	/// animation ends it must be reset from outside before Update starts the next one.
	/// </summary>
	public bool startNextAnimation = true;
	/// <summary>
	/// Starts true, so queued rewards begin to show from the first Update.
	/// </summary>
	private bool isProcessingPendingBonus = true;

	// bonus type to the souvenir and merchandise bonuses that raise it
	private Dictionary<string, string[]> permanentBonusDict = new Dictionary<string, string[]>() {
		{ "tap", new string[] { "svnBonus1", "svnBonus5", "svnBonus9", "Bunbu T-Shirt", "Bunbu Notebook" } },
		{ "viewer", new string[] { "svnBonus2", "svnBonus6", "svnBonus9", "Bunbu Pin", "Bunbu Poster" } },
		{ "souvenir", new string[] { "svnBonus9", "Bunbu Sticker" } },
		{ "crit-chance", new string[] { "svnBonus3", "Bunbu Pillow" } },
		{ "crit-mult", new string[] { "svnBonus7", "Bunbu Tote Bag", "Bunbu Postcard" } },
		{ "love-bottle", new string[] { "svnBonus4" } },
		{ "tap-auto", new string[0] }
	};

	/// <summary>
	/// The temporary bonus type that raises each bonus type; love-bottle maps to "-", so for it
	/// only the permanent entries count unless a temporary bonus uses that literal type.
	/// </summary>
	private Dictionary<string, string> bonusUpTypeDict = new Dictionary<string, string>() {
		{ "tap", "bn-tap-up" }, { "viewer", "bn-viewer-up" }, { "souvenir", "bn-souvenir-up" }, { "crit-chance", "bn-critchance-up" },
		{ "crit-mult", "bn-critmult-up" }, { "tap-auto", "bn-tap-auto" }, { "love-bottle", "-" }
	};

	/// <summary>
	/// Only these three bonus types can be lowered; GetTotalDecreaseByBonusType gives 0 for the
	/// rest.
	/// </summary>
	private Dictionary<string, string> bonusDownTypeDict = new Dictionary<string, string>() {
		{ "tap", "bn-tap-down" }, { "viewer", "bn-viewer-down" }, { "souvenir", "bn-souvenir-down" }
	};

	private string filename = "Bonus.dat";
	private bool isPermanentDataLoaded = false;

	/// <summary>
	/// One snapshot of all seven lists, written and read as a whole by BinaryFormatter, which also
	/// needs the element types to be serializable.
	/// </summary>
	[Serializable]
	private class CBonusDataHandler {
		public Dictionary<string, double> perkBonusList;
		public Dictionary<string, double> chatBonusList;
		public Dictionary<string, double> merchandiseBonusList;
		public Dictionary<string, double> souvenirBonusList;
		public Dictionary<string, Dictionary<string, double>> temporaryBonusList;
		public List<CBonusNotificationData> timedBonusList;
		public List<CBonusPendingData> pendingBonusList;
	}

	/// <summary>
	/// Only the first instance becomes the singleton and loads the file; a later copy leaves both
	/// alone.
	/// </summary>
	void Awake() {
		if (instance == null) {
			instance = this;
			LoadData();
		}
	}

	void Update() {
		if (isProcessingPendingBonus && startNextAnimation) {
			StartNextPendingBonus();
		}

		// Walks backward so RemoveAt doesn't shift the entries still to be visited; tick is in
		// seconds, the duration given to AddTemporaryBonus.
		for (int i = timedBonusList.Count - 1; i >= 0; --i) {
			timedBonusList[i].tick -= Time.deltaTime;
			if (timedBonusList[i].tick <= 0f) {
				CBonusNotificationData data = timedBonusList[i];
				timedBonusList.RemoveAt(i);
				// The entry is removed before its whole effect is taken back, so it is never
				// ticked again, and the displays are refreshed.
				RemoveTemporaryBonus(data.source, data.id, data.effect, true);
			}
		}
	}

	#region Pending Bonus

	/// <summary>
	/// Only queues the reward for the animation; nothing is credited here.
	/// </summary>
	public void AddPendingBonus(string source, string id, string uiBonusType, double value) {
		CBonusPendingData data = new CBonusPendingData();
		data.source = source;
		data.id = id;
		data.type = uiBonusType;
		data.value = value;
		pendingBonusList.Add(data);
	}

	public void StartProcessPendingBonus() {
		isProcessingPendingBonus = true;
		StartNextPendingBonus();
	}

	public void StopProcessingPendingBonus() {
		isProcessingPendingBonus = false;
		if (!startNextAnimation) {
			// the shown bonus stays first in the queue and is shown again
			uiResourceAnimation.gameObject.SetActive(false);
			startNextAnimation = true;
		}
	}

	public void DequeuePendingBonus() {
		if (pendingBonusList.Count > 0) {
			pendingBonusList.RemoveAt(0);
		}
	}

	private void StartNextPendingBonus() {
		// Both checks keep a single animation running; the head isn't removed here.
		if (startNextAnimation && pendingBonusList.Count > 0) {
			startNextAnimation = false;
			uiResourceAnimation.InitAnimation(pendingBonusList[0]);
		}
	}

	#endregion

	#region Bonus

	/// <summary>
	/// Only chat and perk have a per-id list; for any other source, including the "bonus" default
	/// of AddBonusFromJsON, this gives null and AddToList records nothing.
	/// </summary>
	private Dictionary<string, double> GetSourceList(string source) {
		if (source == "chat") return chatBonusList;
		if (source == "perk") return perkBonusList;
		return null;
	}

	/// <summary>
	/// Creates a missing key at 0 before adding and snaps a result within 1e-9 of zero to exactly
	/// 0, so adding and then taking back the same effects leaves zero: 0.1 + 0.2 - 0.3 leaves about
	/// 5.6e-17, which becomes 0 and lets RemoveTemporaryBonus drop the entry. With value 0 it only
	/// makes sure the key exists.
	/// </summary>
	private void AddToList(Dictionary<string, double> list, string key, double value) {
		if (list == null) return;
		if (!list.ContainsKey(key)) list.Add(key, 0d);
		list[key] += value;
		if (Math.Abs(list[key]) < 1e-9) list[key] = 0d;
	}

	/// <summary>
	/// Records the effect twice, under "source|id" by bonus type for rate queries and in the
	/// source's per-id list, then leaves the timing to this class when the type lacks the "bn-"
	/// prefix or to the bonus panel when it has it. Calling it again for the same source and id
	/// adds both effects into one entry.
	/// </summary>
	public void AddTemporaryBonus(string source, string id, string bonusNotifType, int duration, double effect, bool updateUI) {
		string key = source + "|" + id;
		if (!temporaryBonusList.ContainsKey(key)) temporaryBonusList.Add(key, new Dictionary<string, double>());
		AddToList(temporaryBonusList[key], bonusNotifType, effect);
		AddToList(GetSourceList(source), id, effect);

		CBonusNotificationData data = new CBonusNotificationData();
		data.type = bonusNotifType;
		data.source = source;
		data.id = id;
		data.effect = effect;
		// tick counts down in Update while duration keeps the full length.
		data.tick = duration;
		data.duration = duration;
		if (!bonusNotifType.StartsWith("bn-")) {
			timedBonusList.Add(data);
		} else {
			CUIBonusNotification.instance.AddTemporaryBonus(data);
			if (updateUI) {
				CUIBonusBaloon.instance.UpdateBonusBaloonWithType(bonusNotifType);
			}
		}

		if (updateUI) {
			UpdateUIContentForBonusChange();
		}
	}

	/// <summary>
	/// effectSum is taken from the type entries in proportion to their shares: with 0.2 under
	/// bn-tap-up and 0.1 under bn-viewer-up, removing 0.3 takes 0.2 and 0.1 and the key disappears,
	/// while removing 0.15 takes 0.1 and 0.05. A total of 0 takes nothing from the types, but the
	/// source list is lowered either way.
	/// </summary>
	public void RemoveTemporaryBonus(string source, string id, double effectSum, bool updateUI) {
		string key = source + "|" + id;
		if (temporaryBonusList.ContainsKey(key)) {
			// taken from each bonus type of this source and id by its share
			Dictionary<string, double> typeList = temporaryBonusList[key];
			double total = typeList.Values.Sum();
			foreach (string type in typeList.Keys.ToList()) {
				AddToList(typeList, type, (total == 0d) ? 0d : -effectSum * typeList[type] / total);
			}
			// The key is kept while any type still has a value, which AddToList's snap to zero
			// makes reliable.
			if (typeList.Values.All(v => v == 0d)) temporaryBonusList.Remove(key);
		}
		AddToList(GetSourceList(source), id, -effectSum);

		if (updateUI) {
			UpdateUIContentForBonusChange();
		}
	}

	/// <summary>
	/// Each entry needs "type" and "value"; source defaults to "bonus" and id to the type.
	/// overrideDict only replaces keys the entry already has and never adds new ones.
	/// </summary>
	public void AddBonusFromJsON(string bonusJson, Dictionary<string, object> overrideDict = null) {
		foreach (Dictionary<string, object> bonus in CJSONUtil.GetListFromJSON(bonusJson)) {
			if (overrideDict != null) {
				foreach (KeyValuePair<string, object> pair in overrideDict) {
					if (bonus.ContainsKey(pair.Key)) bonus[pair.Key] = pair.Value;
				}
			}
			string type = bonus["type"].ToString();
			string source = bonus.ContainsKey("source") ? bonus["source"].ToString() : "bonus";
			string id = bonus.ContainsKey("id") ? bonus["id"].ToString() : type;
			double value = Convert.ToDouble(bonus["value"]);
			// A "mult" value is scaled by the current total rate: 60 with a rate of 10 becomes
			// 600.
			if (bonus.ContainsKey("calType") && bonus["calType"].ToString() == "mult") {
				value *= CGame.instance.GetTotalRate();
			}

			// lp+ and gem+ are queued for the reward animation, lp- is queued negated, an entry
			// with a duration becomes a temporary bonus with a UI refresh, and anything else is a
			// permanent per-id bonus with no refresh here.
			if (type == "lp+" || type == "gem+") {
				AddPendingBonus(source, id, type, value);
			} else if (type == "lp-") {
				AddPendingBonus(source, id, type, -value);
			} else if (bonus.ContainsKey("duration")) {
				AddTemporaryBonus(source, id, type, Convert.ToInt32(bonus["duration"]), value, true);
			} else {
				AddToList(GetSourceList(source), id, value);
			}
		}
	}

	/// <summary>
	/// Parses the whole JSON and is true when any entry has the type; every entry must have a
	/// "type" key.
	/// </summary>
	private bool BonusJSONHasType(string bonusJson, string type) {
		return CJSONUtil.GetListFromJSON(bonusJson).Any(b => b["type"].ToString() == type);
	}

	public bool BonusJSONIsGemOffer(string bonusJson) {
		return BonusJSONHasType(bonusJson, "gem+");
	}

	public bool BonusJSONIsLoveOffer(string bonusJson) {
		return BonusJSONHasType(bonusJson, "lp+");
	}

	/// <summary>
	/// Overwrites the stored value, unlike UpdateSouvenirBonus which adds to it.
	/// </summary>
	public void ChangeMerchandiseBonus(string merchandiseId, double value) {
		merchandiseBonusList[merchandiseId] = value;
		UpdateUIContentForBonusChange();
	}

	public void UpdateSouvenirBonus(string bonusId, double value) {
		AddToList(souvenirBonusList, bonusId, value);
		UpdateUIContentForBonusChange();
	}

	/// <summary>
	/// Income is recalculated before the displays redraw, so they show the new rates.
	/// </summary>
	public void UpdateUIContentForBonusChange() {
		CGame.instance.CalculateViewerIncomePerSecond();
		CUIPlayer.instance.UpdateAllDisplay();
		CUIViewer.instance.UpdateAllDisplay();
		CUISouvenir.instance.UpdateAllDisplay();
	}

	#endregion

	#region Rates

	/// <summary>
	/// Sums the type across every running source and id.
	/// </summary>
	private double GetTemporaryBonus(string bonusNotifType) {
		return temporaryBonusList.Values.Where(t => t.ContainsKey(bonusNotifType)).Sum(t => t[bonusNotifType]);
	}

	// summed raise of a bonus type ("tap", "viewer", "souvenir", "crit-chance", "crit-mult", "tap-auto", "love-bottle")
	public double GetTotalBonusByBonusType(string bonusType) {
		// Temporary raise plus each souvenir and merchandise entry listed for the type, a key
		// being counted from both lists if it is in both: bn-tap-up at 0.5 and svnBonus1 at 0.1
		// give 0.6 for tap. An unknown bonusType throws from the dictionary lookups.
		double total = GetTemporaryBonus(bonusUpTypeDict[bonusType]);
		foreach (string key in permanentBonusDict[bonusType]) {
			if (souvenirBonusList.ContainsKey(key)) total += souvenirBonusList[key];
			if (merchandiseBonusList.ContainsKey(key)) total += merchandiseBonusList[key];
		}
		return total;
	}

	// summed decrease of a bonus type
	public double GetTotalDecreaseByBonusType(string bonusType) {
		return bonusDownTypeDict.ContainsKey(bonusType) ? GetTemporaryBonus(bonusDownTypeDict[bonusType]) : 0d;
	}

	// superstar's bonus of a bonus type, held by the bonus panel while superstar lasts
	private double GetSuperstarBonus(string bonusType) {
		return CUIBonusNotification.instance.bonusNotificationList.Where(b => b.isSuperstarEffect && b.type == bonusUpTypeDict[bonusType]).Sum(b => b.effect);
	}

	public string GetTotalBonusTextByBonusType(string bonusType) {
		// The text shows the combined multiplier minus 1: a raise of 0.5, a superstar raise of 0.2
		// and a decrease of 0.3 give 1.5 × 1.2 × 0.7 − 1 = 0.26, and a decrease of 1 or more
		// clamps its factor to 0, giving −1.
		double value = (1d + GetTotalBonusByBonusType(bonusType)) * (1d + GetSuperstarBonus(bonusType))
			* Math.Max(0d, 1d - GetTotalDecreaseByBonusType(bonusType)) - 1d;
		// A net change this close to zero shows no text.
		if (Math.Abs(value) < 1e-9) {
			return string.Empty;
		}
		return DBonusMaster.GetBonusStringFormat(bonusType, value);
	}

	#endregion

	#region Save Load

	/// <summary>
	/// Adds each master-table key at 0 without changing a stored value, so ids absent from a loaded
	/// file still appear in the lists; only shop ids starting with "perks" count as perks.
	/// </summary>
	private void InitKeys() {
		foreach (CChatKey key in DChat.chatTable.Keys) AddToList(chatBonusList, key.id, 0d);
		foreach (CShopMasterKey key in DShopMaster.shopTable.Keys.Where(k => k.id.StartsWith("perks"))) AddToList(perkBonusList, key.id, 0d);
		foreach (CMerchandiseMasterKey key in DMerchandiseMaster.merchandiseMasterTable.Keys) AddToList(merchandiseBonusList, key.id, 0d);
		foreach (CSouvenirBonusValue value in DSouvenirBonus.souvenirBonusTable) AddToList(souvenirBonusList, value.bonusId, 0d);
	}

	/// <summary>
	/// Clears queued and running bonuses too, then rebuilds the zeroed keys.
	/// </summary>
	public void InitData() {
		perkBonusList.Clear();
		chatBonusList.Clear();
		merchandiseBonusList.Clear();
		souvenirBonusList.Clear();
		temporaryBonusList.Clear();
		timedBonusList.Clear();
		pendingBonusList.Clear();
		InitKeys();
	}

	public void SaveData() {
		// Nothing is written until LoadData has run, so an early save can't replace the file with
		// empty lists.
		if (isPermanentDataLoaded) {
			if (!CConst.IsPathLoaded()) CConst.LoadPath();
			string fullPath = CConst.internalPath + "/" + filename;
			string tmpPath = CConst.internalPath + "/tmp" + filename;
			bool fileExist = File.Exists(fullPath);
			try {
				CBonusDataHandler data = new CBonusDataHandler();
				data.perkBonusList = perkBonusList;
				data.chatBonusList = chatBonusList;
				data.merchandiseBonusList = merchandiseBonusList;
				data.souvenirBonusList = souvenirBonusList;
				data.temporaryBonusList = temporaryBonusList;
				data.timedBonusList = timedBonusList;
				data.pendingBonusList = pendingBonusList;
				using FileStream file = File.Create(fileExist ? tmpPath : fullPath);
				new BinaryFormatter().Serialize(file, data);
				// Closed here because the using declaration disposes only at the end of the try
				// block, after File.Replace needs the tmp file released.
				file.Close();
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
			// A missing file takes the same path as a broken one, into the catch.
			if (!File.Exists(fullPath)) throw new Exception();
			using FileStream file = File.Open(fullPath, FileMode.Open);
			CBonusDataHandler data = (CBonusDataHandler)new BinaryFormatter().Deserialize(file);
			file.Close();
			perkBonusList = data.perkBonusList;
			chatBonusList = data.chatBonusList;
			merchandiseBonusList = data.merchandiseBonusList;
			souvenirBonusList = data.souvenirBonusList;
			temporaryBonusList = data.temporaryBonusList;
			timedBonusList = data.timedBonusList;
			pendingBonusList = data.pendingBonusList;
			// Keys from the master tables are added to the loaded lists.
			InitKeys();
		} catch {
			InitData();
			// The flag is set before saving because SaveData writes nothing without it, so the
			// defaults are written at once.
			isPermanentDataLoaded = true;
			SaveData();
		}
		isPermanentDataLoaded = true;
	}

	// the cloud carries the lasting bonuses; running ones end on a cloud load, as the bonus panel's do
	public void SaveCloudData(ref Dictionary<string, string> data) {
		// "R" keeps the doubles exact through the string round trip.
		foreach (KeyValuePair<string, double> pair in merchandiseBonusList) data.Add("merchandiseBonus_" + pair.Key, pair.Value.ToString("R"));
		foreach (KeyValuePair<string, double> pair in souvenirBonusList) data.Add("souvenirBonus_" + pair.Key, pair.Value.ToString("R"));
	}

	public void LoadCloudData(Dictionary<string, string> data) {
		// InitData runs first, so everything not in the cloud data is reset and the master keys
		// come back at 0 before the cloud values overwrite them.
		InitData();
		// Substring(17) here and Substring(14) below cut off the two prefixes, whose lengths these
		// are.
		foreach (string key in data.Keys.Where(k => k.StartsWith("merchandiseBonus_"))) merchandiseBonusList[key.Substring(17)] = Convert.ToDouble(data[key]);
		foreach (string key in data.Keys.Where(k => k.StartsWith("souvenirBonus_"))) souvenirBonusList[key.Substring(14)] = Convert.ToDouble(data[key]);
	}
	#endregion
}
