/*
 * Keeps the player's level and stores it in a binary file and a cloud dictionary. It also starts
 * the travel animation after a scene change and gathers analytics fields to send as one event.
 * Raising the level informs the mini-game notifier, advances a Mission1 target and saves at once.
 * Awake makes the first instance shared and loads the file, and SaveData is a no-op until that
 * load has finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CPlayer : MonoBehaviour, IPermanentData
{
	public static CPlayer instance = null;

	public int level;
	public CAnalyticDictionary<string, object> analyticDict = new CAnalyticDictionary<string, object>();
	public Animator playerAnimator;

	/// <summary>
	/// Set in Start when the scene was entered by travel, and cleared only by
	/// TravelAnimationFinish.
	/// </summary>
	private bool runTravelAnimation;

	private bool isPermanentDataLoaded;
	private string filename = "Player.dat";

	[Serializable]
	class CPlayerDataHandler
	{
		public int level;
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			LoadData();
		}
	}

	void Start()
	{
		if (CPersistentDynamicData.hasTravel)
		{
			runTravelAnimation = true;
			playerAnimator.Play("Player-Travel");
		}
	}

	public void TravelAnimationFinish()
	{
		runTravelAnimation = false;
		// Clearing the shared travel flag stops the animation from replaying the next time this
		// scene starts.
		CPersistentDynamicData.hasTravel = false;
	}

	public bool GetRunTravelAnimationState()
	{
		return runTravelAnimation;
	}

	public void UpdatePlayerLevel(int value)
	{
		int levelBefore = level;
		level += value;
		// The notifier receives both the old and the new level, so it can react to any requirement
		// crossed by this change.
		CUIMiniGameNotif.Instance.CheckMiniGameNotifLevelReq(levelBefore, level);
		// The same value that raised the level is taken off a Mission1 target, so gaining 2 levels
		// lowers that target by 2.
		if (CMission.instance.activeMission.missionId == "Mission1")
		{
			CMission.instance.UpdateMissionTarget(value);
		}
		SaveData();
	}

	public double GetCheckUpgradeTapPrice()
	{
		// At the top level no further upgrade exists and 0 is returned; with a maximum of 50,
		// level 49 returns the price of level 50 and level 50 returns 0.
		if (level + 1 > DPlayer.maxPlayerLevel)
			return 0d;
		return DPlayer.playerTable[new CPlayerKey(level + 1)].price;
	}

	public void SendAnalyticData()
	{
		// An event is sent only if something was collected, and the dictionary is cleared
		// afterwards so each field is sent once.
		if (analyticDict.Count > 0)
		{
			CAnalytics.instance.SendCustomEvent("Player Tab", analyticDict);
			analyticDict.Clear();
		}
	}

	#region PERMANENT DATA HANDLING
	public void InitData()
	{
		level = 1;
	}

	/// <summary>
	/// Saves through a tmp file and File.Replace when an old file exists; failures are swallowed.
	/// </summary>
	public void SaveData()
	{
		if (!isPermanentDataLoaded)
			return;

		if (!CConst.IsPathLoaded()) CConst.LoadPath();
		string path = CConst.internalPath + "/" + filename;
		string tmpPath = CConst.internalPath + "/tmp" + filename;
		bool hadOldFile = File.Exists(path);

		try
		{
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			using FileStream file = File.Create(hadOldFile ? tmpPath : path);
			CPlayerDataHandler data = new CPlayerDataHandler();
			data.level = level;
			bf.Serialize(file, data);
			file.Close();

			if (hadOldFile)
				File.Replace(tmpPath, path, null);
		}
		catch { }
	}

	public void LoadData()
	{
		if (!CConst.IsPathLoaded()) CConst.LoadPath();
		string path = CConst.internalPath + "/" + filename;

		try
		{
			if (!File.Exists(path))
				throw new Exception();

			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			using FileStream file = File.Open(path, FileMode.Open);
			CPlayerDataHandler data = (CPlayerDataHandler)bf.Deserialize(file);
			file.Close();

			level = data.level;
		}
		catch
		{
			InitData();
			// The flag is raised first so that SaveData actually writes the default level 1.
			isPermanentDataLoaded = true;
			SaveData();
		}

		isPermanentDataLoaded = true;
	}

	public void SaveCloudData(ref Dictionary<string, string> data)
	{
		data.Add("playerLevel", level.ToString());
	}

	public void LoadCloudData(Dictionary<string, string> data)
	{
		// Unlike the mission data, this indexer requires the "playerLevel" key and throws when it
		// is absent.
		level = System.Convert.ToInt32(data["playerLevel"]);
	}
	#endregion
}
