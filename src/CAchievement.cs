/*
 * Tracks each achievement's progress and star level, decides when a reward can be collected, and
 * saves progress to a local binary file and to a cloud key-value map. Awake makes the first
 * instance the singleton and loads the file. InitData seeds an entry for each id in
 * DAchievement.achievementTable, so every table id is present in achievementList. Each change
 * calls RefreshCompletedKeys, which rebuilds the set of achievements whose next star has been
 * reached; the size of that set is the notification count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class CAchievement : MonoBehaviour, IPermanentData
{
	public static CAchievement instance = null;
	private const int MAX_STAR_VALUE = 5;

	public Dictionary<string, CAchievementProgress> achievementList = new Dictionary<string, CAchievementProgress>();
	/// <summary>
	/// Rebuilt on every change by RefreshCompletedKeys; its values are the same progress objects
	/// that achievementList holds.
	/// </summary>
	public Dictionary<CAchievementKey, CAchievementProgress> achCompletedKeys = new Dictionary<CAchievementKey, CAchievementProgress>(new CAchievementComparer());

	/// <summary>
	/// SaveData does nothing until LoadData has run, so defaults are never written over a file that
	/// has not been read yet.
	/// </summary>
	private bool isPermanentDataLoaded = false;
	private string filename = "Achievement.dat";

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			LoadData();
		}
	}

	public void UpdateAchievement(string achKey, double amount)
	{
		// Throws KeyNotFoundException for an id that is not in the list, and does not save.
		achievementList[achKey].progress += amount;
		RefreshCompletedKeys();
	}

	public void CollectAchievementReward(string achKey)
	{
		CAchievementProgress achProgress = achievementList[achKey];
		CAchievementValue value = DAchievement.achievementTable[new CAchievementKey(achKey)];
		// starValue indexes the next tier in amounts and rewards, and the cap is checked first so
		// amounts is never read at index 5. For example, star 2 with progress 120 and amounts[2]
		// of 100 grants rewards[2] and moves the star to 3.
		if (achProgress.starValue >= MAX_STAR_VALUE || achProgress.progress < value.amounts[achProgress.starValue])
		{
			return;
		}

		CBonus.instance.AddPendingBonus("achievement", achKey, "gem+", value.rewards[achProgress.starValue]);
		CBonus.instance.StartProcessPendingBonus();
		achProgress.starValue++;
		RefreshCompletedKeys();
		SaveData();
	}

	public int NotificationAvailableCount()
	{
		return achCompletedKeys.Count;
	}

	private void RefreshCompletedKeys()
	{
		achCompletedKeys.Clear();
		foreach (KeyValuePair<CAchievementKey, CAchievementValue> item in DAchievement.achievementTable)
		{
			CAchievementProgress achProgress = achievementList[item.Key.id];
			if (achProgress.starValue < MAX_STAR_VALUE && achProgress.progress >= item.Value.amounts[achProgress.starValue])
			{
				achCompletedKeys.Add(item.Key, achProgress);
			}
		}
	}

	public void InitData()
	{
		achievementList.Clear();
		foreach (KeyValuePair<CAchievementKey, CAchievementValue> item in DAchievement.achievementTable)
		{
			achievementList.Add(item.Key.id, new CAchievementProgress(item.Value.defaultValue));
		}
	}

	[Serializable]
	private class CAchievementDataHandler
	{
		public Dictionary<string, CAchievementProgress> achievementList;
	}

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
			// The first save writes straight to the file. Later saves write a temp file and
			// File.Replace swaps it in, so a failed write leaves the old file in place.
			string savePath = fileExists ? tmpPath : path;

			// Any exception is swallowed, and the save is skipped.
			try
			{
				BinaryFormatter formatter = new BinaryFormatter();
				using FileStream stream = File.Create(savePath);
				CAchievementDataHandler data = new CAchievementDataHandler();
				data.achievementList = achievementList;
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

		// Defaults are set first and saved entries overlay them, so table ids that are absent from
		// the file keep their defaults.
		InitData();
		try
		{
			if (!File.Exists(path))
			{
				// A missing file takes the same path as an unreadable one: reset to defaults and
				// write them out.
				throw new Exception();
			}

			BinaryFormatter formatter = new BinaryFormatter();
			using FileStream stream = File.Open(path, FileMode.Open);
			CAchievementDataHandler data = (CAchievementDataHandler)formatter.Deserialize(stream);
			stream.Close();

			foreach (KeyValuePair<string, CAchievementProgress> item in data.achievementList)
			{
				achievementList[item.Key] = item.Value;
			}
		}
		catch
		{
			InitData();
			// The flag is set before SaveData because SaveData skips the write while it is false.
			isPermanentDataLoaded = true;
			SaveData();
		}

		isPermanentDataLoaded = true;
		RefreshCompletedKeys();
	}

	public void SaveCloudData(ref Dictionary<string, string> data)
	{
		foreach (KeyValuePair<string, CAchievementProgress> item in achievementList)
		{
			// Each entry becomes achievement_<id> mapped to star|progress, for example
			// achievement_Ach02 to 3|150; Add throws if data already holds that key.
			data.Add(string.Format("achievement_{0}", item.Key), string.Format("{0}|{1}", item.Value.starValue, item.Value.progress));
		}
	}

	public void LoadCloudData(Dictionary<string, string> data)
	{
		string[] keyCollection = data.Keys.Where(s => s.StartsWith("achievement_")).ToArray();
		for (int i = 0; i < keyCollection.Length; i++)
		{
			// The id is everything after the first underscore; values[0] is the star level and
			// values[1] the progress, and ids absent from data keep their current values.
			string id = keyCollection[i].Substring(keyCollection[i].IndexOf("_") + 1);
			string[] values = data[keyCollection[i]].Split('|');
			CAchievementProgress achProgress = new CAchievementProgress(Convert.ToDouble(values[1]));
			achProgress.starValue = Convert.ToInt32(values[0]);
			achievementList[id] = achProgress;
		}
		RefreshCompletedKeys();
	}
}
