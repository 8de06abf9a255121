/*
 * Keeps one persistent instance that forwards custom events and their data to Unity Analytics;
 * later duplicates destroy their own object in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class CAnalytics : MonoBehaviour
{
	public static CAnalytics instance = null;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void SendCustomEvent(string eventName, Dictionary<string, object> eventData)
	{
		UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
	}
}
