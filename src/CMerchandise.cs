/*
 * Tracks owned merchandise as a name-to-level map plus a point balance, and keeps CBonus in step
 * with it. Adding or upgrading an item pushes the DMerchandise value for its new level, and
 * removing one pushes 0. New items are drawn at random from the DMerchandiseMaster ids not yet
 * owned, skipping the exclude list when possible. The reveal price for the next item is cached and
 * recomputed after the owned set changes. State is saved to a binary file through a temporary copy
 * and flattened to string pairs for cloud save.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CMerchandise : MonoBehaviour, IPermanentData
{
	public static CMerchandise instance = null;
	public Dictionary<string, int> ownedMerchandise = new Dictionary<string, int>();
	public double merchandisePoint;
	public CAnalyticDictionary<string, object> analyticDict = new CAnalyticDictionary<string, object>();
	
	private bool refreshRevealCost = true;
	private double revealMerchandiseCost;
	/// <summary>
	/// Taken after Awake's load, so it reflects whether points were saved at startup.
	/// </summary>
	private bool haveMerchandisePointOnAwake;
	private bool monoHasStarted = false;
	private List<string> excludedMerchandiseId = new List<string>();
	
	private bool isPermanentDataLoaded;

	void Awake () 
	{
		if (instance == null)
		{
			instance = this;
			LoadData();
		}

		// Runs for every instance, not only the first, and reads the points of this component.
		haveMerchandisePointOnAwake = merchandisePoint > 0d;
		monoHasStarted = true;
	}

	public void AddMerchandisePoint(int addition)
	{
		merchandisePoint += addition;
	}

	public bool HaveMerchandisePointOnAwake()
	{
		return haveMerchandisePointOnAwake;
	}

	public bool GetMonoHasStarted()
	{
		return monoHasStarted;
	}
	
	public void UpgradeMerchandise(string name, int value) 
	{
		// The item must already be owned. The bonus comes from the table row for the new level;
		// for example, level 2 plus 1 reads the row for (name, 3).
		ownedMerchandise[name] += value;
		analyticDict.UpdateParam(name, ownedMerchandise[name]);
		
		// Add corresponding merchandise bonus
		CMerchandiseValue merchandiseVal = DMerchandise.merchandiseTable[new CMerchandiseKey(name, ownedMerchandise[name])];
		
		CBonus.instance.ChangeMerchandiseBonus(name, merchandiseVal.currValue);
	}
	
	public void AddExcludeMerchandise(string merchId)
	{
		excludedMerchandiseId.Add(merchId);
	}
	
	public void ClearExcludeMerchandise()
	{
		excludedMerchandiseId.Clear();
	}
	
	public void RemoveMerchandise(string merchandiseName)
	{
		if (ownedMerchandise.ContainsKey(merchandiseName))
		{
			ownedMerchandise.Remove(merchandiseName);
			// The owned count has changed, so the cached reveal price is stale.
			refreshRevealCost = true;
			
			// Remove merchandise bonus
			CBonus.instance.ChangeMerchandiseBonus(merchandiseName, 0);
		}
	}

	public string AddNewMerchandise(string desiredMerchandise = "")
	{
		string merchandiseName = string.Empty;

		if (desiredMerchandise == string.Empty)
		{
			// Candidates are the master ids not yet owned. If none are left, everything is sold
			// out and an empty name is returned with nothing changed.
			var merchList = DMerchandiseMaster.merchandiseMasterTable.Keys.Select(k => k.id).ToArray();
			var restMerchList = new List<string>();
			for (int i = 0; i < merchList.Length; i++)
			{
				if (!ownedMerchandise.ContainsKey(merchList[i]))
				{
					restMerchList.Add(merchList[i]);
				}
			}

			// Selling out
			if (restMerchList.Count == 0)
			{
				return string.Empty;
			}
			
			// select not excluded merchandise
			var filteredNotExcludedMerch = new List<string>();
			for (int i = 0; i<restMerchList.Count; i++)
			{
				if (!excludedMerchandiseId.Contains(restMerchList[i]))
				{
					filteredNotExcludedMerch.Add(restMerchList[i]);
				}
			}

			// If every remaining id is excluded, the list is cleared and any unowned id may be
			// drawn. For example, with A owned and both B and C excluded, B or C is picked.
			if (filteredNotExcludedMerch.Count == 0)
			{
				ClearExcludeMerchandise();
				int rand = UnityEngine.Random.Range(0, restMerchList.Count);
				merchandiseName = restMerchList[rand];
			}
			else
			{
				// Random.Range with ints excludes the upper bound, so every index in the list can
				// be drawn.
				int rand = UnityEngine.Random.Range(0, filteredNotExcludedMerch.Count);
				merchandiseName = filteredNotExcludedMerch[rand];
			}
		}
		else
		{
			// A desired name skips the owned and exclude checks, and an already owned one is reset
			// to level 1.
			merchandiseName = desiredMerchandise;
		}

		if (ownedMerchandise.ContainsKey(merchandiseName))
		{
			ownedMerchandise[merchandiseName] = 1;
		}
		else
		{
			ownedMerchandise.Add(merchandiseName, 1);
		}

		refreshRevealCost = true;

		// Add corresponding merchandise bonus
		CMerchandiseValue merchandiseVal = DMerchandise.merchandiseTable[new CMerchandiseKey(merchandiseName, 1)];
		
		CBonus.instance.ChangeMerchandiseBonus(merchandiseName, merchandiseVal.currValue);

		return merchandiseName;
	}

	public double GetMerchandiseRevealPrice()
	{
		if (refreshRevealCost)
		{
			// Looks up the price row for the count after one more reveal: owning 2 items reads row
			// 3. A missing row gives double.MaxValue.
			int curMerchandiseCnt = GetMerchandiseCount() + 1;
			CMerchandiseRevealValue merchandiseVal = null;
			if (DMerchandiseReveal.merchandiseRevealTable.TryGetValue(new CMerchandiseRevealKey(curMerchandiseCnt), out merchandiseVal))
			{
				revealMerchandiseCost = merchandiseVal.price;
			}
			else
			{
				revealMerchandiseCost = double.MaxValue;
			}
			
			// Cached until an add, a removal or a cloud load sets the flag again; upgrades keep
			// the count the same, so they do not.
			refreshRevealCost = false;
		}

		return revealMerchandiseCost;
	}

	public int GetMerchandiseCount()
	{
		return ownedMerchandise.Count;
	}

	public bool IsOwnMerchandise()
	{
		foreach (KeyValuePair<string, int> val in ownedMerchandise)
		{
			// True as soon as any entry has a level above 0.
			if (val.Value > 0)
			{
				return true;
			}
		}

		return false;
	}

	public void SendAnalyticData()
	{
		if (analyticDict.Count > 0)
		{
			CAnalytics.instance.SendCustomEvent("Travel Tab", analyticDict);
			// Cleared after sending, so each event carries only the changes since the previous
			// one.
			analyticDict.Clear();
		}
	}

	public void InitData()
	{
		merchandisePoint = 0;
		ownedMerchandise.Clear();
	}

	#region Serialize-Deserialize
	[Serializable]
	private class CMerchandiseDataHandler
	{
		public double merchandisePoint;
		public Dictionary<string, int> ownedMerchandise = new Dictionary<string, int>();
	}

	private string filename = "Merchandise.dat";
	
	public void SaveData()
	{
		if (isPermanentDataLoaded)
		{
			if (!CConst.IsPathLoaded())	CConst.LoadPath();
			
			string path = CConst.internalPath + "/" + filename;
			string tempPath = CConst.internalPath + "/tmp" + filename;
			
			bool fileExists = System.IO.File.Exists(path);
			string savePath = fileExists ? tempPath : path;
			
			try
			{
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
					new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				using System.IO.FileStream file =
					System.IO.File.Create(savePath);
					
				CMerchandiseDataHandler data = new CMerchandiseDataHandler();
				data.merchandisePoint = merchandisePoint;
				// The live dictionary is serialized as it is.
				data.ownedMerchandise = ownedMerchandise;
				
				bf.Serialize(file, data);
				file.Close();
				
				if (fileExists)
				{
					System.IO.File.Replace(tempPath, path, null);
				}
			}
			catch
			{
				// Save data failed!
			}
		}
	}
	
	public void LoadData()
	{
		if (!CConst.IsPathLoaded())	CConst.LoadPath();
		
		string path = CConst.internalPath + "/" + filename;

		try
		{
			if (!System.IO.File.Exists(path))
				throw new Exception();
				
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			using System.IO.FileStream file =
				System.IO.File.Open(path, System.IO.FileMode.Open);
				
			CMerchandiseDataHandler data = (CMerchandiseDataHandler)bf.Deserialize(file);
			file.Close();
			
			merchandisePoint = data.merchandisePoint;
			// Replaces the dictionary object itself, so code still holding the old one will not
			// see later changes.
			ownedMerchandise = data.ownedMerchandise;
		}
		catch
		{
			// Load data failed
			InitData();
			isPermanentDataLoaded = true;
			SaveData();
		}
		
		isPermanentDataLoaded = true;
	}
	#endregion
	
	#region Cloud

	public void SaveCloudData(ref Dictionary<string, string> data)
	{
		foreach (KeyValuePair<string, int> val in ownedMerchandise)
		{
			// Each item becomes ownedMerch_ followed by its name, mapped to its level; Add throws
			// if the target map already holds that key.
			data.Add(string.Format("ownedMerch_{0}", val.Key), val.Value.ToString());
		}
		
		data.Add("merchandisePoint", merchandisePoint.ToString());
	}
	
	public void LoadCloudData(Dictionary<string, string> data)
	{
		string[] merchKeys = data.Keys.Where(m => m.StartsWith("ownedMerch_")).ToArray();
		int merchKeysCount = merchKeys.Length;
		
		ownedMerchandise.Clear();
		for (int i=0; i<merchKeysCount; i++)
		{
			// 11 is the length of the ownedMerch_ prefix.
			string name = merchKeys[i].Substring(11);
			ownedMerchandise.Add(name, Convert.ToInt32(data[merchKeys[i]]));
		}
		
		// Points keep their current value when the key is absent.
		if (data.ContainsKey("merchandisePoint"))
		{
			merchandisePoint = Convert.ToDouble(data["merchandisePoint"]);
		}

		refreshRevealCost = true;
	}
	#endregion
}
