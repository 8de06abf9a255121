/*
 * Holds the player's one active mission. It builds the mission from the mission table, counts its
 * target down as progress comes in, pays its reward and rolls a replacement. It also stores the
 * mission in a binary file and in a cloud dictionary. Awake makes the first instance the shared
 * one and loads the file. GenerateMission and UpdateMissionTarget each save at once and refresh
 * the bottom UI. CollectMissionReward queues the bonus and then calls GenerateRandomMission, which
 * ends in GenerateMission. SaveData does nothing until LoadData has set isPermanentDataLoaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class CMission : MonoBehaviour, IPermanentData
{
	public static CMission instance = null;

	public CMissionElement activeMission = new CMissionElement();

	private bool isPermanentDataLoaded = false;
	private string filename = "Mission.dat";

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			LoadData();
		}
	}

	public void GenerateMission(string missionId, int difficulty)
	{
		// Indexing the table throws if the (id, difficulty) pair has no row, so callers must pass
		// a pair that exists.
		CMissionValue value = DMission.missionTable[new CMissionKey(missionId, difficulty)];
		CMissionElement mission = new CMissionElement();
		mission.missionId = missionId;
		mission.difficulty = difficulty;
		mission.message = value.message.ToString();
		mission.target = value.target;
		// currentTarget starts at the full target and UpdateMissionTarget counts it down, while
		// target keeps the original amount.
		mission.currentTarget = value.target;
		mission.rewardType = value.rewardType;
		mission.rewardValue = value.rewardValue;
		mission.generateTime = DateTime.UtcNow;
		// Only these two ids get a checkValue, and it is the name that GetMissionText puts in
		// place of [Name].
		if (missionId == "Mission2")
		{
			mission.checkValue = CViewerList.instance.GetViewerForMission(value.target);
		}
		else if (missionId == "Mission5")
		{
			mission.checkValue = CSouvenirList.instance.GetSouvenirForMission(value.target);
		}
		activeMission = mission;
		SaveData();
		CUIBot.instance.UpdateMissionDisplay(false);
	}

	private void GenerateRandomMission()
	{
		// Rows with difficulty 0 are never picked at random, and the current id is left out so the
		// same mission is not rolled twice in a row.
		List<CMissionKey> candidates = DMission.missionTable.Keys.Where(k => k.difficulty > 0 && k.id != activeMission.missionId).ToList();
		while (candidates.Count > 0)
		{
			CMissionKey key = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			// Removing the picked key means each candidate is tried at most once; if every one is
			// rejected, the loop ends and activeMission stays as it was.
			candidates.Remove(key);
			// A Mission2 or Mission5 row is skipped when its list returns an empty string for that
			// target.
			if (key.id == "Mission2" && CViewerList.instance.GetViewerForMission(DMission.missionTable[key].target) == string.Empty)
			{
				continue;
			}
			if (key.id == "Mission5" && CSouvenirList.instance.GetSouvenirForMission(DMission.missionTable[key].target) == string.Empty)
			{
				continue;
			}
			GenerateMission(key.id, key.difficulty);
			return;
		}
	}

	public void UpdateMissionTarget(int amount)
	{
		// The count is clamped at zero, so a currentTarget of 3 with an amount of 5 gives 0, not
		// -2.
		activeMission.currentTarget = Math.Max(activeMission.currentTarget - amount, 0);
		SaveData();
		CUIBot.instance.UpdateMissionDisplay(false);
	}

	public bool IsMissionCompleted()
	{
		// A mission with an empty id never counts as completed, whatever IsMissionDone reports.
		return activeMission.missionId != string.Empty && activeMission.IsMissionDone();
	}

	public void CollectMissionReward()
	{
		// Type 0 queues an "lp+" bonus of rewardValue times the total rate, so rewardValue 60 at
		// rate 5 gives 300; every other type queues "gem+" with rewardValue unscaled.
		if (activeMission.rewardType == 0)
		{
			CBonus.instance.AddPendingBonus("mission", activeMission.missionId, "lp+", activeMission.rewardValue * CGame.instance.GetTotalRate());
		}
		else
		{
			CBonus.instance.AddPendingBonus("mission", activeMission.missionId, "gem+", activeMission.rewardValue);
		}
		CBonus.instance.StartProcessPendingBonus();
		// The new mission is rolled after the bonus is queued, while activeMission still holds the
		// finished mission, so that mission's id is excluded.
		GenerateRandomMission();
	}

	public string GetMissionText()
	{
		// message holds a localization id as text; Convert.ToInt32 throws if it is not numeric.
		string text = CLocalization.instance.GetStringWithID(Convert.ToInt32(activeMission.message));
		return text.Replace("[Amount]", activeMission.currentTarget.ToString()).Replace("[Name]", activeMission.checkValue);
	}

	public int GetInstantCostByActiveDifficulty()
	{
		return DMission.missionTable[new CMissionKey(activeMission.missionId, activeMission.difficulty)].instantCost;
	}

	public void InitData()
	{
		activeMission = new CMissionElement();
	}

	[Serializable]
	private class CMissionDataHandler
	{
		public CMissionElement activeMission;
	}

	/// <summary>
	/// When the file already exists, the data is written to a tmp file that File.Replace then swaps
	/// in; the first save writes straight to the path. Any exception is swallowed.
	/// </summary>
	public void SaveData()
	{
		if (isPermanentDataLoaded)
		{
			if (!CConst.IsPathLoaded())
			{
				CConst.LoadPath();
			}

			string path = CConst.internalPath + "/" + filename;
			string tmpPath = CConst.internalPath + "/" + "tmp" + filename;
			bool fileExists = File.Exists(path);
			string savePath = fileExists ? tmpPath : path;

			try
			{
				BinaryFormatter formatter = new BinaryFormatter();
				using FileStream stream = File.Create(savePath);
				CMissionDataHandler data = new CMissionDataHandler();
				data.activeMission = activeMission;
				formatter.Serialize(stream, data);
				stream.Close();

				if (fileExists)
				{
					File.Replace(tmpPath, path, null);
				}
			}
			catch
			{
			}
		}
	}

	public void LoadData()
	{
		if (!CConst.IsPathLoaded())
		{
			CConst.LoadPath();
		}
		string path = CConst.internalPath + "/" + filename;

		try
		{
			if (!File.Exists(path))
			{
				// A missing file takes the same catch path as an unreadable one.
				throw new Exception();
			}

			BinaryFormatter formatter = new BinaryFormatter();
			using FileStream stream = File.Open(path, FileMode.Open);
			CMissionDataHandler data = (CMissionDataHandler)formatter.Deserialize(stream);
			stream.Close();

			activeMission = data.activeMission;
		}
		catch
		{
			InitData();
			// The flag is raised before SaveData so that the defaults get written instead of
			// skipped.
			isPermanentDataLoaded = true;
			SaveData();
		}

		isPermanentDataLoaded = true;
	}

	public void SaveCloudData(ref Dictionary<string, string> data)
	{
		// Dictionary.Add throws if "mission" is already present, so this may run once per
		// dictionary.
		data.Add("mission", JsonUtility.ToJson(activeMission));
	}

	public void LoadCloudData(Dictionary<string, string> data)
	{
		// A missing key keeps the local mission; this only changes memory and does not write the
		// file.
		if (data.ContainsKey("mission"))
		{
			activeMission = JsonUtility.FromJson<CMissionElement>(data["mission"]);
		}
	}
}
