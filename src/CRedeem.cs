/*
 * Sends a redeem code for the logged-in Facebook user one frame after DoRedeem. On "SUCCESS" it
 * grants each reward whose redeemtype is "bonus" by turning that reward dictionary back into JSON
 * for the bonus system. isRedeeming stays true until the server has answered. Unless the call is
 * silent, the status and message list then go to the UI callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;

public class CRedeem : MonoBehaviour
{
	public static CRedeem instance = null;

	public Action<string, List<object>> updateRedeemUI;

	private bool isRedeeming = false;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	public bool CheckCanRedeem()
	{
		return FB.IsLoggedIn;
	}

	public bool IsRedeeming()
	{
		return isRedeeming;
	}

	public void DoRedeem(string code, bool silent)
	{
		isRedeeming = true;
		StartCoroutine(RedeemCoroutine(code, silent));
	}

	IEnumerator RedeemCoroutine(string code, bool silent)
	{
		yield return null;

		List<object> message;
		string status = RedeemServer.Redeem(AccessToken.CurrentAccessToken.UserId, code, out message);
		if (status == "SUCCESS")
		{
			for (int i = 0; i < message.Count; i++)
			{
				// Each message entry is cast to a dictionary, so an entry of another type throws.
				Dictionary<string, object> reward = (Dictionary<string, object>)message[i];
				if (reward["redeemtype"].Equals("bonus"))
				{
					CBonus.instance.AddBonusFromJsON(JsonConvert.SerializeObject(reward));
				}
			}
		}
		isRedeeming = false;

		if (!silent && updateRedeemUI != null)
		{
			updateRedeemUI(status, message);
		}
	}
}
