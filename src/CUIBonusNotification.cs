/*
 * Keeps the list of active temporary bonus notifications and counts each entry's tick down every
 * frame. When entries run out, it tells CBonus to remove their effect and refreshes the top-bar
 * icons and balloons. New bonuses are also queued on CUIBonusHiglight for their entrance
 * animation. Three lookup tables link bonus categories, notification types and top-bar icon
 * indices. Non-superstar entries persist in a binary file through IPermanentData, while loading
 * cloud data just clears the list.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Linq;

public class CUIBonusNotification : MonoBehaviour, IPermanentData {
	/// <summary>
	/// Single instance set in Awake; any later copy destroys its own GameObject.
	/// </summary>
	public static CUIBonusNotification instance = null;

	public CUIBonusHiglight bonusHighlightScript;

	/// <summary>
	/// SaveData does nothing until LoadData has run or fallen back.
	/// </summary>
	private bool isPermanentDataLoaded = false;

	[System.Serializable]
	private class CUIBonusNotificationDataHandler {
		public List<CBonusNotificationData> bonusNotificationList = new List<CBonusNotificationData>();
	}

	public List<CBonusNotificationData> bonusNotificationList = new List<CBonusNotificationData>();
	/// <summary>
	/// Cleared and refilled each Update with the entries whose tick reached zero.
	/// </summary>
	private List<CBonusNotificationData> readyToDeleteList = new List<CBonusNotificationData>();

	// bonus type to list of bonus notifications
	private Dictionary<string, List<string>> _bonusNotificationDict = new Dictionary<string, List<string>>() {
		{ "tap", new List<string>() {
				"bn-tap-up",
				"bn-tap-down"
			}
		},
		{ "tap-auto", new List<string>() {
				"bn-tap-auto"
			}
		},
		{ "viewer", new List<string>() {
				"bn-viewer-up",
				"bn-viewer-down"
			}
		},
		{ "souvenir", new List<string>() {
				"bn-souvenir-up",
				"bn-souvenir-down"
			}
		},
		{ "crit-mult", new List<string>() {
				"bn-critmult-up"
			}
		},
		{ "crit-chance", new List<string>() {
				"bn-critchance-up"
			}
		}
	};

	private Dictionary<string, int> _bonusNotifToTopIconDict = new Dictionary<string, int>() {
		{ "bn-tap-up", 0 },
		{ "bn-tap-down", 0 },
		{ "bn-tap-auto", 0 },
		{ "bn-viewer-up", 1 },
		{ "bn-viewer-down", 1 },
		{ "bn-souvenir-up", 1 },
		{ "bn-souvenir-down", 1 },
		{ "bn-critchance-up", 2 },
		{ "bn-critmult-up", 2 }
	};

	private Dictionary<int, List<string>> _topIconToBonusNotifDict = new Dictionary<int, List<string>>() {
		{ 0, new List<string>() {
				"bn-tap-up",
				"bn-tap-down",
				"bn-tap-auto"
			}
		},
		{ 1, new List<string>() {
				"bn-viewer-up",
				"bn-viewer-down",
				"bn-souvenir-up",
				"bn-souvenir-down"
			}
		},
		{ 2, new List<string>() {
				"bn-critmult-up",
				"bn-critchance-up"
			}
		},
	};

	private string filename = "UIBonus.dat";

	void Awake() {
		if (instance == null) {
			instance = this;
			LoadData();
		} else {
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Removes only superstar entries of this type; timed entries of the same type stay.
	/// </summary>
	public void RemoveSuperstarBonus(string type) {
		bonusNotificationList.RemoveAll(b => b.isSuperstarEffect && b.type == type);
	}

	// bonus popup entrance
	public void AddTemporaryBonus(CBonusNotificationData bonusNotificationData) {
		bonusHighlightScript.AddBonusElement(bonusNotificationData.type);

		bonusNotificationList.Add(bonusNotificationData);
		UpdateTopIconByTopIndex(GetTopIconIndex(bonusNotificationData.type));
	}

	private void RemoveElementBonus(string type) {
		bonusNotificationList.RemoveAll(b => b.type == type);
	}

	/// <summary>
	/// Sums the effect of every entry from this source, whatever its type. It then passes the total
	/// to CBonus and removes all entries of bonusType.
	/// </summary>
	public void RemoveTutorialBonus(string source, string bonusType, string id) {
		double inputCount =  bonusNotificationList.Where(b => b.source == source).Select(b => b.effect).Sum();

		CBonus.instance.RemoveTemporaryBonus(source, id, inputCount, true);
		RemoveElementBonus(bonusType);
	}

	private void RemoveAllElementBonus() {
		bonusNotificationList.Clear();
	}
		
	/// <summary>
	/// Nothing counts down while the tutorial shows. Entries whose master row sets isPauseWhenPopup
	/// also freeze while a menu is open.
	/// </summary>
	private void Update() {
		if (CTutorial.instance.IsShowing()) {
			return;
		}

		bool isStackZero = CUIMenu.instance.GetStackCount() <= 0;

		readyToDeleteList.Clear();
		for (int i = 0, iLen = bonusNotificationList.Count; i < iLen; ++i) {
			CBonusMasterValue value = DBonusMaster.bonusMasterTable[bonusNotificationList[i].type];

			if (!isStackZero && value.isPauseWhenPopup) {
				continue;
			}

			bonusNotificationList[i].tick -= Time.deltaTime;

			if (bonusNotificationList[i].tick <= 0f) {
				readyToDeleteList.Add(bonusNotificationList[i]);
			}
		}

		// Expired entries are grouped by id, then by source, with one RemoveTemporaryBonus call
		// per pair carrying the summed effect. For example, entries (id A, source X, 5), (A, X, 3)
		// and (A, Y, 2) give the calls (X, A, 8) and (Y, A, 2).
		if (readyToDeleteList.Count > 0) {
			List<string> readyToDeleteTypesList = readyToDeleteList.Select(b => b.type).Distinct().ToList();

			List<string> readyToDeleteIdsList = readyToDeleteList.Select(b => b.id).Distinct().ToList();
			int readyToDeleteTypesListLen = readyToDeleteTypesList.Count;
			int readyToDeleteIdsListLen = readyToDeleteIdsList.Count;

			for (int i = 0; i < readyToDeleteIdsListLen; ++i) {
				List<string> readyToDeleteSourcesList = readyToDeleteList.Where(b => b.id == readyToDeleteIdsList[i]).Select(b => b.source).Distinct().ToList();

				foreach (string source in readyToDeleteSourcesList) {
					double inputCount = readyToDeleteList.Where(b => b.id == readyToDeleteIdsList[i] && b.source == source).Select(b => b.effect).Sum();

					CBonus.instance.RemoveTemporaryBonus(source, readyToDeleteIdsList[i], inputCount, false);
				}
			}

			// Superstar entries are kept here even at zero tick; only RemoveSuperstarBonus, the
			// clears or loading drop them.
			bonusNotificationList.RemoveAll(b => !b.isSuperstarEffect && b.tick <= 0f);

			// The icons and balloons are refreshed after the removal so they reflect only the
			// remaining entries.
			for (int i = 0; i < readyToDeleteTypesListLen; ++i) {
				UpdateTopIconByTopIndex(GetTopIconIndex(readyToDeleteTypesList[i]));

				CUIBonusBaloon.instance.UpdateBonusBaloonWithType(readyToDeleteTypesList[i]);
			}

			CBonus.instance.UpdateUIContentForBonusChange();
		}
	}

	/// <summary>
	/// For a category key, returns the tick and duration of the non-superstar entry with the least
	/// time left. Unknown categories or no matching entry give 0 and 0.
	/// </summary>
	public void GetBonusTickByBonusType(string bonusType, out float tick, out float duration) {
		tick = 0f;
		duration = 0f;

		if (_bonusNotificationDict.ContainsKey(bonusType)) {
			tick = float.MaxValue;
			duration = float.MaxValue;

			List<string> bonusNotifList = _bonusNotificationDict[bonusType];
			for (int i = 0, iLen = bonusNotificationList.Count; i < iLen; ++i) {
				if (bonusNotificationList[i].isSuperstarEffect) {
					continue;
				}

				if (bonusNotifList.Contains(bonusNotificationList[i].type)) {
					if (tick > bonusNotificationList[i].tick) {
						tick = bonusNotificationList[i].tick;
						duration = bonusNotificationList[i].duration;
					}
				}
			}

			if (tick == float.MaxValue && duration == float.MaxValue) {
				tick = 0f;
				duration = 0f;
			}
		}
	}

	private int GetTopIconIndex(string bonusType) {
		if (_bonusNotifToTopIconDict.ContainsKey(bonusType)) {
			return _bonusNotifToTopIconDict[bonusType];
		}

		return -1;
	}

	/// <summary>
	/// True when any non-superstar entry has a type grouped under this top-bar index.
	/// </summary>
	public bool GetAnyTemporaryBonusOnIndex(int index) {
		if (!_topIconToBonusNotifDict.ContainsKey(index)) {
			return false;
		}

		List<string> bonusNotifList = _topIconToBonusNotifDict[index];
		return bonusNotificationList.Where(b => bonusNotifList.Contains(b.type) && !b.isSuperstarEffect).Any();
	}

	private void UpdateTopIconByTopIndex(int index) {
		if (!_topIconToBonusNotifDict.ContainsKey(index)) {
			return;
		}

		CUITop.instance.UpdateTopIconAnimations(index, GetAnyTemporaryBonusOnIndex(index));
	}

	public void ResetForTravel() {
		RemoveAllElementBonus();
	}

	/// <summary>
	/// Interface Implementations 
	/// </summary>

	public void InitData() {
		bonusNotificationList.Clear();
	}

	/// <summary>
	/// When the file exists, the data is written to a tmp file that File.Replace then swaps in, so
	/// a failed write leaves the previous file in place. Errors are swallowed, and superstar
	/// entries are never saved.
	/// </summary>
	public void SaveData() {
		if (isPermanentDataLoaded) {
			if (!CConst.IsPathLoaded()) {
				CConst.LoadPath();
			}

			string oldFileName = CConst.internalPath + "/" + filename;
			string tmpFileName = CConst.internalPath + "/tmp" + filename;

			bool isOldFileExist = File.Exists(oldFileName);

			string path = (isOldFileExist) ? tmpFileName : oldFileName;

			try {
				BinaryFormatter bf = new BinaryFormatter();
				using FileStream file = File.Create(path);

				CUIBonusNotificationDataHandler data = new CUIBonusNotificationDataHandler();
				data.bonusNotificationList = bonusNotificationList.Where(b => !b.isSuperstarEffect).ToList();

				bf.Serialize(file, data);
				file.Close();

				if (isOldFileExist) {
					File.Replace(tmpFileName, oldFileName, null);
				}
			} catch { }
		}
	}

	/// <summary>
	/// Keeps the superstar entries already in memory and appends the saved ones. A missing file or
	/// any failure clears the list and writes a fresh file. The flag is set before that SaveData
	/// call so the save is not skipped.
	/// </summary>
	public void LoadData() {
		if (!CConst.IsPathLoaded()) {
			CConst.LoadPath();
		}

		string path = CConst.internalPath + "/" + filename;

		try {
			if (File.Exists(path)) {
				BinaryFormatter bf = new BinaryFormatter();
				using FileStream file = File.Open(path, FileMode.Open);

				CUIBonusNotificationDataHandler data = (CUIBonusNotificationDataHandler)(bf.Deserialize(file));
				file.Close();

				bonusNotificationList = bonusNotificationList.Where(b => b.isSuperstarEffect).Union(data.bonusNotificationList).ToList();
			} else {
				throw new System.Exception();
			}
		} catch {
			InitData();
			isPermanentDataLoaded = true;
			SaveData();
		}

		isPermanentDataLoaded = true;
	}

	// we need to clear bonuses from menu when cloud value loaded
	// so we overide cloud load instead of local load for this one
	public void SaveCloudData(ref Dictionary<string, string> data) {

	}

	/// <summary>
	/// Clears every entry, superstar ones included, without notifying CBonus.
	/// </summary>
	public void LoadCloudData(Dictionary<string, string> data) {
		RemoveAllElementBonus();
	}
}
