/*
 * Keeps one social object across scenes and destroys duplicates. It forwards activation and the
 * achievement and leaderboard screens to PlayGames.
 */
using UnityEngine;

public class CSocial : MonoBehaviour
{
	public static CSocial instance;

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

	public void InitSocial()
	{
		PlayGames.Activate();
	}

	public void ShowAchievementUI()
	{
		PlayGames.ShowAchievementsUI();
	}

	public void ShowLeaderboardUI()
	{
		PlayGames.ShowLeaderboardUI();
	}
}
