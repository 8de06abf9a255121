/*
 * Keeps a map of named statistic counters and saves it to a binary file and a cloud dictionary.
 * LoadData first creates a zero entry for every id in the statistic table and then lays the saved
 * values over them. RefreshStatisticData writes three entries from the game's play time and rate
 * before they are read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class CStatistic : MonoBehaviour, IPermanentData
{
	public static CStatistic instance = null;

	public Dictionary<string, double> statisticData = new Dictionary<string, double>();

	private bool isPermanentDataLoaded = false;
	private string filename = "Statistic.dat";

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			LoadData();
		}
	}

	public void AddStatisticData(string key, double value)
	{
		// Adding with += reads the old value first, so the key must already exist or Dictionary
		// throws; UpdateStatisticData can create new keys.
		statisticData[key] += value;
	}

	public void UpdateStatisticData(string key, double value)
	{
		statisticData[key] = value;
	}

	public void RefreshStatisticData()
	{
		// The play time is updated first so that both time spans are current when they are copied.
		CGame.instance.UpdatePlayTime();
		statisticData["stat001"] = CGame.instance.sessionTimeSpan.TotalSeconds;
		statisticData["stat016"] = CGame.instance.fullTimeSpan.TotalSeconds;
		statisticData["stat020"] = CGame.instance.GetTotalRate();
	}

	public void InitData()
	{
		statisticData.Clear();
		foreach (CStatisticKey key in DStatistic.statisticTable.Keys)
		{
			statisticData.Add(key.id, 0d);
		}
	}

	[Serializable]
	private class CStatisticDataHandler
	{
		public Dictionary<string, double> statisticData;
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
			string savePath = fileExists ? tmpPath : path;

			try
			{
				BinaryFormatter formatter = new BinaryFormatter();
				using FileStream stream = File.Create(savePath);
				CStatisticDataHandler data = new CStatisticDataHandler();
				data.statisticData = statisticData;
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

		// Defaults are set before reading, so ids added to the table since the last save still get
		// a zero entry.
		InitData();
		try
		{
			if (!File.Exists(path))
			{
				throw new Exception();
			}

			BinaryFormatter formatter = new BinaryFormatter();
			using FileStream stream = File.Open(path, FileMode.Open);
			CStatisticDataHandler data = (CStatisticDataHandler)formatter.Deserialize(stream);
			stream.Close();

			foreach (KeyValuePair<string, double> item in data.statisticData)
			{
				// Saved values overwrite the defaults one by one, and saved ids that are no longer
				// in the table are kept as well.
				statisticData[item.Key] = item.Value;
			}
		}
		catch
		{
			InitData();
			// If reading fails, the map is rebuilt from the table and written at once, with the
			// flag raised so that SaveData does not skip the write.
			isPermanentDataLoaded = true;
			SaveData();
		}

		isPermanentDataLoaded = true;
	}

	public void SaveCloudData(ref Dictionary<string, string> data)
	{
		foreach (KeyValuePair<string, double> item in statisticData)
		{
			// The "R" format keeps each double exact, so it parses back to the same value.
			data.Add(string.Format("statistic_{0}", item.Key), item.Value.ToString("R"));
		}
	}

	public void LoadCloudData(Dictionary<string, string> data)
	{
		string[] keyCollection = data.Keys.Where(s => s.StartsWith("statistic_")).ToArray();
		for (int i = 0; i < keyCollection.Length; i++)
		{
			// The id is everything after the first underscore, so "statistic_stat001" becomes
			// "stat001".
			string id = keyCollection[i].Substring(keyCollection[i].IndexOf("_") + 1);
			statisticData[id] = Convert.ToDouble(data[keyCollection[i]]);
		}
	}
}
