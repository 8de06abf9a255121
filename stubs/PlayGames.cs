// Stand-in for Google Play Games behind CSocial (achievements and leaderboard screens): records each call.
using System.Collections.Generic;

public static class PlayGames
{
	public static readonly List<string> calls = new List<string>();

	public static void Activate() { calls.Add("Activate"); }
	public static void ShowAchievementsUI() { calls.Add("ShowAchievementsUI"); }
	public static void ShowLeaderboardUI() { calls.Add("ShowLeaderboardUI"); }
}
