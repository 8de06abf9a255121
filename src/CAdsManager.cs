/*
 * Keeps one persistent instance that wraps AdNetwork. InitAdsManager initializes the network and
 * fetches an ad. ShowRVAds plays a video when one is ready and reports the outcome to
 * rvAdsCallback as a result string.
 */
using System;
using UnityEngine;

public class CAdsManager : MonoBehaviour
{
	public static CAdsManager instance;

	public Action<string> rvAdsCallback;

	void Awake()
	{
		// The first instance survives scene loads; any later one destroys its own object.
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

	public void InitAdsManager()
	{
		AdNetwork.Initialize();
		RVAdsFetch();
	}

	public void RVAdsFetch()
	{
		AdNetwork.Fetch();
	}

	public bool IsRVAdsAvailable()
	{
		return AdNetwork.IsVideoReady();
	}

	public void ShowRVAds()
	{
		if (!IsRVAdsAvailable())
		{
			// When no video is ready, the optional callback gets "failed" and nothing is shown.
			if (rvAdsCallback != null) rvAdsCallback("failed");
			return;
		}
		AdNetwork.ShowVideo((bool watched) => {
			if (rvAdsCallback != null) rvAdsCallback(watched ? "incentivized_result_complete" : "incentivized_result_incomplete");
		});
	}
}
