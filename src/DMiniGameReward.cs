/*
 * Loads "MiniGameReward", keyed by a row id, where each row ties a reward to a mini-game and a
 * point threshold. The two query methods scan every row and filter by mini-game, one listing its
 * rewards by threshold and the other counting how many thresholds a score has reached.
 */
using System.Collections.Generic;
using System.Linq;

public class CMiniGameRewardValue
{
	public int miniGameID;
	public int point;
	public string rewardID;

	public CMiniGameRewardValue(string[] data)
	{
		this.miniGameID = System.Convert.ToInt32(data[1]);
		this.point = System.Convert.ToInt32(data[2]);
		this.rewardID = data[3];
	}
}

public class DMiniGameReward
{
	public static Dictionary<int, CMiniGameRewardValue> miniGameRewardTable = new Dictionary<int, CMiniGameRewardValue>();

	public static void LoadData()
	{
		miniGameRewardTable.Clear();
		string text = DData.DecryptData("MiniGameReward");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws on a repeated row id.
			miniGameRewardTable.Add(System.Convert.ToInt32(data[0]), new CMiniGameRewardValue(data));
		}
	}

	public static List<CMiniGameRewardValue> GetMiniGameRewardByMiniGameID(int miniGameID)
	{
		// Returns a new list sorted by ascending threshold, or an empty list for an unknown
		// mini-game.
		return miniGameRewardTable.Values.Where(r => r.miniGameID == miniGameID).OrderBy(r => r.point).ToList();
	}

	public static int GetMiniGameRewardCountByMiniGameIDAndPoints(int miniGameID, float points)
	{
		// Counts thresholds at or below the score: with thresholds 10, 20 and 30, a score of 25
		// gives 2 and a score of 30 gives 3.
		return miniGameRewardTable.Values.Count(r => r.miniGameID == miniGameID && r.point <= points);
	}
}
