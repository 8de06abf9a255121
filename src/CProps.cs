/*
 * Tracks which prop id is active in each of seven slots, such as background or costume, and saves
 * the map to a binary file and a cloud dictionary. LoadData fills the map from the file, or builds
 * defaults for the current location and saves them. Start then moves location-based props to the
 * id given by their table row. ChangeProp is the single write path during play and saves right
 * away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class CProps : MonoBehaviour, IPermanentData
{
	public static CProps instance = null;

	/// <summary>
	/// The fixed slot keys: InitData fills every one of them, and LoadCloudData expects a cloud
	/// entry for each.
	/// </summary>
	private static readonly string[] propTypes = { "bg", "spk", "spt", "plr", "rf", "stg", "cst" };
	private Dictionary<string, string> activeProps = new Dictionary<string, string>();

	/// <summary>
	/// Each getter indexes the map directly and throws if that slot's key is missing.
	/// </summary>
	public string activeBgId { get { return activeProps["bg"]; } }
	public string activeSpeakerId { get { return activeProps["spk"]; } }
	public string activeSpotlightId { get { return activeProps["spt"]; } }
	public string activePillarId { get { return activeProps["plr"]; } }
	public string activeRoofId { get { return activeProps["rf"]; } }
	public string activeStageId { get { return activeProps["stg"]; } }
	public string activeCostumeId { get { return activeProps["cst"]; } }

	private bool isPermanentDataLoaded;
	private string filename = "Props.dat";

	[Serializable]
	class CPropsDataHandler
	{
		public Dictionary<string, string> activeProps = new Dictionary<string, string>();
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
		/* Location based props follow the current location */
		for (int i = 0; i < propTypes.Length; i++)
		{
			string propId = activeProps[propTypes[i]];
			// A location-based id has the form base id plus "_" plus a suffix; the first row in
			// table order whose base matches is used.
			CPlayerPropValue prop = DPlayerProp.playerPropTable.FirstOrDefault(p => p.locationBased && propId.StartsWith(p.propId + "_"));
			if (prop != null)
			{
				activeProps[propTypes[i]] = prop.GetFinalPropId();
			}
		}
	}

	public void ChangeProp(string type, string propId)
	{
		// Any type string is accepted, and an unknown one adds a new entry instead of failing.
		activeProps[type] = propId;
		SaveData();
	}

	#region PERMANENT DATA HANDLING
	public void InitData()
	{
		activeProps.Clear();
		for (int i = 0; i < propTypes.Length; i++)
		{
			// For each slot, the default is the lowest-level table row whose final id is among the
			// ids for the current location; First throws if no row matches.
			string[] ids = DPropMaster.GetPropIdsByTypeByLocation(propTypes[i], CGame.instance.currentLocation);
			activeProps.Add(propTypes[i], DPlayerProp.playerPropTable
				.Where(p => ids.Contains(p.GetFinalPropId())).OrderBy(p => p.level).First().GetFinalPropId());
		}
	}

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
			CPropsDataHandler data = new CPropsDataHandler();
			// The live dictionary itself is handed to the serializer.
			data.activeProps = activeProps;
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
			CPropsDataHandler data = (CPropsDataHandler)bf.Deserialize(file);
			file.Close();

			// The loaded dictionary replaces the map as a whole, so slots absent from the file
			// stay absent.
			activeProps = data.activeProps;
		}
		catch
		{
			InitData();
			// The flag is raised before SaveData so that the fresh defaults are written to disk.
			isPermanentDataLoaded = true;
			SaveData();
		}

		isPermanentDataLoaded = true;
	}

	public void SaveCloudData(ref Dictionary<string, string> data)
	{
		foreach (var prop in activeProps)
		{
			// Keys take the form "activeProp_" plus the slot, so "bg" is stored under
			// "activeProp_bg".
			data.Add(string.Format("activeProp_{0}", prop.Key), prop.Value);
		}
	}

	public void LoadCloudData(Dictionary<string, string> data)
	{
		for (int i = 0; i < propTypes.Length; i++)
		{
			// Every slot key must be present in the cloud data, or the indexer throws partway
			// through the loop.
			activeProps[propTypes[i]] = data[string.Format("activeProp_{0}", propTypes[i])];
		}
	}
	#endregion
}
