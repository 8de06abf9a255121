/*
 * Saves every IPermanentData component in the scene and then flushes PlayerPrefs. This happens on
 * a repeating timer, when the app pauses and when it quits.
 */
using System.Linq;
using UnityEngine;

public class CPermanentStorage : MonoBehaviour
{
	public static CPermanentStorage instance = null;

	private float saveInterval = 30f;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			// The AUTOSAVE_INTERVAL constant sets the period, and 30 seconds is used when it is
			// missing.
			if (!DConstant.GetFloatValueOf("AUTOSAVE_INTERVAL", out saveInterval)) saveInterval = 30f;
		}
	}

	void Start()
	{
		// The first timed save waits one full interval after Start.
		InvokeRepeating("SaveData", saveInterval, saveInterval);
	}

	/* Every IPermanentData loads itself in its Awake; this saves all of them */
	public void SaveData()
	{
		IPermanentData[] permanentData = FindObjectsOfType<MonoBehaviour>().OfType<IPermanentData>().ToArray();
		for (int i = 0; i < permanentData.Length; i++)
		{
			permanentData[i].SaveData();
		}
		PlayerPrefs.Save();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			SaveData();
		}
	}

	void OnApplicationQuit()
	{
		SaveData();
	}
}
