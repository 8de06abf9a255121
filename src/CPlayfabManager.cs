/*
 * Moves player data between the game and a cloud server for a player id. Saving runs on the
 * current Facebook user's id: it gathers every IPermanentData component's entries into one string
 * dictionary and sends it. Loading fetches a dictionary, hands it to each component and has each
 * write it to local storage at once. Both run as coroutines one frame after the call and record
 * whether the server call failed. They then fire their callback, which runs on failure too.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;

public delegate void AfterCloudSaveCallback();
public delegate void AfterCloudLoadCallback();

public class CPlayfabManager : MonoBehaviour
{
	public static CPlayfabManager instance = null;

	public AfterCloudSaveCallback AfterCloudSave;
	public AfterCloudLoadCallback CloudLoadCallback;

	public bool AnyErrorWhenSaving = false;
	public bool AnyErrorWhenLoading = false;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	IPermanentData[] GetPermanentData()
	{
		return FindObjectsOfType<MonoBehaviour>().OfType<IPermanentData>().ToArray();
	}

	public void SavePlayerReadOnlyData()
	{
		StartCoroutine(SaveCoroutine());
	}

	IEnumerator SaveCoroutine()
	{
		yield return null;

		Dictionary<string, string> data = new Dictionary<string, string>();
		IPermanentData[] permanentData = GetPermanentData();
		for (int i = 0; i < permanentData.Length; i++)
		{
			permanentData[i].SaveCloudData(ref data);
		}
		AnyErrorWhenSaving = !CloudServer.Save(AccessToken.CurrentAccessToken.UserId, data);

		if (AfterCloudSave != null)
		{
			AfterCloudSave();
		}
	}

	public void LoadPlayerReadOnlyData(string playerId)
	{
		// An empty playerId loads the current Facebook user; any other id loads that player's
		// data.
		StartCoroutine(LoadCoroutine(playerId == string.Empty ? AccessToken.CurrentAccessToken.UserId : playerId));
	}

	IEnumerator LoadCoroutine(string playerId)
	{
		yield return null;

		Dictionary<string, string> data = CloudServer.Load(playerId);
		AnyErrorWhenLoading = data == null;
		if (!AnyErrorWhenLoading)
		{
			IPermanentData[] permanentData = GetPermanentData();
			for (int i = 0; i < permanentData.Length; i++)
			{
				permanentData[i].LoadCloudData(data);
				permanentData[i].SaveData();
			}
		}

		if (CloudLoadCallback != null)
		{
			CloudLoadCallback();
		}
	}
}
