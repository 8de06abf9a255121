/*
 * Persists finished mini-game results until the main game consumes them. EndMiniGame copies the
 * game's ID, points and reward IDs into a record, writes the whole list to MiniGame.dat and loads
 * the Gameplay scene. ProcessSavedData later grants each reward as a bonus, sends one analytics
 * event per record and empties the list. The lazily created singleton loads the file on first
 * access. A notification timer is stored in the same file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class CMiniGame : MonoBehaviour, IPermanentData
{
	private static CMiniGame _instance = null;
	private List<CMiniGameSavedData> _savedData = new List<CMiniGameSavedData>();

	private float _notifTick = 0;
	
	public float NotifTick
	{
		get
		{
			return _notifTick;
		}
	}

	private bool _isPermanentDataLoaded = false;
	//File name
	private string _filename = "MiniGame.dat";

	public static CMiniGame Instance
	{	
		get
		{
			// A new host object is created and loaded whenever no live instance exists.
			if (_instance == null || _instance.gameObject == null) 
			{
				GameObject temp = new GameObject();
				_instance = temp.AddComponent<CMiniGame>();
				temp.name = "(Singleton) Minigame";
				_instance.LoadData();
			}
			return _instance;
		}
	}

	private void SaveMiniGamePoints(CBaseMiniGame miniGame, List<int> rewards)
	{
		CMiniGameSavedData data = new CMiniGameSavedData();
		data.MiniGameID = miniGame.MiniGameID;
		data.Points = miniGame.Points;
		data.Rewards = new List<int>();
		// The rewards are copied into a new list, so later changes to the caller's list do not
		// alter the saved record.
		foreach(int id in rewards)
		{
			data.Rewards.Add(id);
		}

		_savedData.Add(data);

		SaveData();
	}

  public void EndMiniGame(CBaseMiniGame miniGame, List<int> rewards)
		{
			SaveMiniGamePoints(miniGame, rewards);		
			UnityEngine.SceneManagement.SceneManager.LoadScene("Gameplay");		
		}

		public int ProcessSavedData()
		{
			int count = 0;

			for(int i = 0, dataCount = _savedData.Count; i < dataCount; i++)
			{
				for(int j = 0, rewardCount = _savedData[i].Rewards.Count; j < rewardCount; j++)
				{
					// Each reward ID is used as a key into DRewardJSON.rewardJSONTable, and that
					// entry's JSON string is passed to the bonus system.
					CRewardJSONValue bonus = DRewardJSON.rewardJSONTable[_savedData[i].Rewards[j]];
					CBonus.instance.AddBonusFromJsON(bonus.jsonString, null);
				}

		    CAnalytics.instance.SendCustomEvent("MINI_GAME_SCORE_" + _savedData[i].MiniGameID, new Dictionary<string, object>
		      {
		          { "score", _savedData[i].Points}
		      });
		      
				count++;
			}

			// The list is cleared in memory only, and the count returned is the number of records
			// processed.
			_savedData.Clear();
			return count;
		}

    public void ResetNotifTick()
		{
			_notifTick = 0;
		}

		public void AddDeltaTimeToNotifTick()
		{
			_notifTick += Time.deltaTime;
		}

		//IPermanentData Functions
		public void InitData()
		{
		}

		public void LoadCloudData(Dictionary<string, string> data)
		{
		}

		public void SaveCloudData(ref Dictionary<string, string> data)
		{
		}

	/// <summary>
	/// Both a missing file and any read error go to the catch block. There the loaded flag is set
	/// before SaveData, because SaveData writes nothing until loading has finished. This writes a
	/// file from the current in-memory state.
	/// </summary>
	public void LoadData()
	{
		if(!CConst.IsPathLoaded())
		{
			CConst.LoadPath();
		}

		string destination = CConst.internalPath + "/" + _filename;

		try
		{
			if(!File.Exists(destination))
			{
				throw new System.Exception();
			}

			using FileStream file = File.Open(destination, FileMode.Open);
			CMiniGameDataHandler data = ReadDataHandler(file);
			file.Close();

			_savedData = data.SavedPoints;
			_notifTick = data.NotifTick;
		}
		catch
		{
			InitData();
			_isPermanentDataLoaded = true;
			SaveData();
		}

		_isPermanentDataLoaded = true;
	}

	public void SaveData()
	{
		// The flag keeps a save from overwriting the file before it has been read.
		if(_isPermanentDataLoaded)
		{
			if(!CConst.IsPathLoaded())
			{
				CConst.LoadPath();
			}						

			string fullPath = CConst.internalPath + "/" + _filename;
			string tempPath = CConst.internalPath + "/" + "tmp" + _filename;
			bool fileExists = File.Exists(fullPath);
			// When a file already exists, the new data goes to a tmp-prefixed file first and
			// File.Replace swaps it in afterwards, so the old file is replaced only after a full
			// write. Any exception is swallowed.
			string des = fileExists ? tempPath : fullPath;

			try
			{
				using FileStream file = File.Create(des);
				CMiniGameDataHandler data = new CMiniGameDataHandler();
				data.SavedPoints = _savedData;
				data.NotifTick = _notifTick;
				WriteDataHandler(file, data);                
				file.Close();

				if(fileExists)
				{
					File.Replace(tempPath, fullPath, null);
				}			
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Reads the layout that WriteDataHandler writes, in the same order: a float tick, an int
	/// record count, then for each record an int ID, float points, an int reward count and that
	/// many int IDs.
	/// </summary>
	private static CMiniGameDataHandler ReadDataHandler(Stream stream)
	{
		BinaryReader reader = new BinaryReader(stream);
		CMiniGameDataHandler data = new CMiniGameDataHandler();
		data.NotifTick = reader.ReadSingle();
		int dataCount = reader.ReadInt32();
		for(int i = 0; i < dataCount; i++)
		{
			CMiniGameSavedData savedData = new CMiniGameSavedData();
			savedData.MiniGameID = reader.ReadInt32();
			savedData.Points = reader.ReadSingle();
			savedData.Rewards = new List<int>();
			int rewardCount = reader.ReadInt32();
			for(int j = 0; j < rewardCount; j++)
			{
				savedData.Rewards.Add(reader.ReadInt32());
			}
			data.SavedPoints.Add(savedData);
		}
		return data;
	}

	private static void WriteDataHandler(Stream stream, CMiniGameDataHandler data)
	{
		BinaryWriter writer = new BinaryWriter(stream);
		writer.Write(data.NotifTick);
		writer.Write(data.SavedPoints.Count);
		foreach(CMiniGameSavedData savedData in data.SavedPoints)
		{
			writer.Write(savedData.MiniGameID);
			writer.Write(savedData.Points);
			// A null reward list is written as a count of 0 and reads back as an empty list.
			int rewardCount = savedData.Rewards == null ? 0 : savedData.Rewards.Count;
			writer.Write(rewardCount);
			for(int j = 0; j < rewardCount; j++)
			{
				writer.Write(savedData.Rewards[j]);
			}
		}
		writer.Flush();
	}

	[System.Serializable]
	private class CMiniGameDataHandler
	{
		public float NotifTick;
		/// <summary>
		/// Initialized inline because ReadDataHandler adds to it directly.
		/// </summary>
		public List<CMiniGameSavedData> SavedPoints = new List<CMiniGameSavedData>();
	}
}
