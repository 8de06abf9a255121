/*
 * Counts the player's journeys and carries out a journey. Travel grants merchandise points from
 * the player level, resets per-location lists and temporary bonuses, switches the current
 * location, saves all stored data and loads the travel loading scene. While the new-destination
 * talk is not disabled, Update registers a condition talk each frame once the player reaches the
 * first location's required level. Awake loads the file and then reads the level-per-point
 * constant, falling back to 10.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class CTravel : MonoBehaviour, IPermanentData
{
	public static CTravel instance = null;

	private int travelCount;
	private bool newDestTalkNotifDisabled;
	private int levelPerMerchandisePoint;

	private bool isPermanentDataLoaded;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			LoadData();
		}

		// This step sits outside the instance check, so every instance reads the constant,
		// including one that did not become the shared instance.
		if (!DConstant.GetIntValueOf("TRAVEL_LEVEL_PER_MERCHANDISE_POINT", out levelPerMerchandisePoint))
		{
			levelPerMerchandisePoint = 10;
		}
	}

	void Update()
	{
		// This check runs on every frame until DisableNewDestTalkNotif sets the flag; Travel
		// clears the flag again.
		if (!newDestTalkNotifDisabled && CPlayer.instance.level >= DLocationReq.locationReqTable[new CLocationReqKey(1)].reqLevel)
		{
			CTalkingCharacter.instance.RegisterConditionTalk(105);
		}
	}

	public int GetTravelCount()
	{
		return travelCount;
	}

	public int GetEarnedMerchandisePoint()
	{
		// Integer division drops the remainder, so at 10 levels per point, level 37 earns 3
		// points.
		return CPlayer.instance.level / levelPerMerchandisePoint;
	}

	public void DisableNewDestTalkNotif()
	{
		newDestTalkNotifDisabled = true;
		SaveData();
	}

	public void Travel(string destination)
	{
		// Points are granted before any state is reset, using the level at the moment of travel.
		CMerchandise.instance.AddMerchandisePoint(GetEarnedMerchandisePoint());

		CViewerList.instance.ResetForTravel();
		CSouvenirList.instance.ResetForTravel();
		CLoveBottle.instance.ResetForTravel();
		foreach (CBonusNotificationData data in CUIBonusNotification.instance.bonusNotificationList)
		{
			// The temporary bonuses listed by the notifications are removed before that list is
			// reset, since the loop reads from it.
			CBonus.instance.RemoveTemporaryBonus(data.source, data.id, data.effect, false);
		}
		CUIBonusNotification.instance.ResetForTravel();

		CGame.instance.currentLocation = destination;
		travelCount++;
		newDestTalkNotifDisabled = false;

		// The shared storage is saved after the new location and count are set, so the saved state
		// already belongs to the destination; this class then saves its own file.
		CPermanentStorage.instance.SaveData();
		SaveData();

		// The destination is stored in persistent data before the scene changes, so the loading
		// scene can read it.
		CPersistentDynamicData.destination = destination;
		SceneManager.LoadScene("TravelLoading");
	}

	public void InitData()
	{
		travelCount = 0;
		newDestTalkNotifDisabled = false;
	}

	#region Serialize-Deserialize
	[Serializable]
	private class CTravelDataHandler
	{
		public int travelCount;
		public bool newDestTalkNotifDisabled;
	}

	private string filename = "Travel.dat";

	/// <summary>
	/// Saves through a tmp file and File.Replace when an old file exists; errors are swallowed.
	/// </summary>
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
				using System.IO.FileStream file = System.IO.File.Create(savePath);

				CTravelDataHandler data = new CTravelDataHandler();
				data.travelCount = travelCount;
				data.newDestTalkNotifDisabled = newDestTalkNotifDisabled;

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
			using System.IO.FileStream file = System.IO.File.Open(path, System.IO.FileMode.Open);

			CTravelDataHandler data = (CTravelDataHandler)bf.Deserialize(file);
			file.Close();

			travelCount = data.travelCount;
			newDestTalkNotifDisabled = data.newDestTalkNotifDisabled;
		}
		catch
		{
			// Load data failed
			InitData();
		}

		isPermanentDataLoaded = true;
	}
	#endregion

	#region Cloud
	public void SaveCloudData(ref Dictionary<string, string> data)
	{
		// Only travelCount goes to the cloud; the talk flag is kept in the local file alone.
		data.Add("travelCount", travelCount.ToString());
	}

	public void LoadCloudData(Dictionary<string, string> data)
	{
		// A missing key leaves the local count unchanged.
		if (data.ContainsKey("travelCount"))
		{
			travelCount = Convert.ToInt32(data["travelCount"]);
		}
	}
	#endregion
}
