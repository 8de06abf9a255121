// Stand-in for the cloud save server behind CPlayfabManager (PlayFab player read-only data): keeps each user's data
// as one JSON file per user in a folder on this machine (env CLOUD_SERVER_PATH, else <persistentDataPath>/CloudServer).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

public static class CloudServer
{
	public static string Folder
	{
		get { return Environment.GetEnvironmentVariable("CLOUD_SERVER_PATH") ?? Path.Combine(UnityEngine.Application.persistentDataPath, "CloudServer"); }
	}

	static string FileOf(string userId)
	{
		return Path.Combine(Folder, userId + ".json");
	}

	// False when the data could not be stored.
	public static bool Save(string userId, Dictionary<string, string> data)
	{
		try
		{
			Directory.CreateDirectory(Folder);
			// Replaces the user's whole stored map, whereas PlayFab's update changes only the keys
			// it is given.
			File.WriteAllText(FileOf(userId), JsonConvert.SerializeObject(data));
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	// Null when the user has no data or it cannot be read.
	public static Dictionary<string, string> Load(string userId)
	{
		try
		{
			return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FileOf(userId)));
		}
		catch (Exception)
		{
			return null;
		}
	}
}
