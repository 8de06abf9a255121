/*
 * Loads the "Mission" table, keyed by a mission id together with a difficulty. Each row's message,
 * target, reward type and value, and instant cost are read from columns 2 to 6. The array
 * constructor of CMissionKey builds keys from a row, and the (id, difficulty) constructor builds
 * lookup keys; CMissionComparer treats both as equal when the two fields match.
 */
using System.Collections.Generic;

public class CMissionKey
{
	public string id;
	public int difficulty;

	/// <summary>
	/// Reads columns 0 and 1, the same columns CMissionValue skips.
	/// </summary>
	public CMissionKey(string[] data)
	{
		this.id = data[0];
		this.difficulty = System.Convert.ToInt32(data[1]);
	}

	public CMissionKey(string id, int difficulty)
	{
		this.id = id;
		this.difficulty = difficulty;
	}
}

public class CMissionValue
{
	public int message;
	public int target;
	public int rewardType;
	public int rewardValue;
	public int instantCost;

	public CMissionValue(string[] data)
	{
		this.message = System.Convert.ToInt32(data[2]);
		this.target = System.Convert.ToInt32(data[3]);
		this.rewardType = System.Convert.ToInt32(data[4]);
		this.rewardValue = System.Convert.ToInt32(data[5]);
		// Throws FormatException if any of columns 2 to 6 is not an integer, which aborts the
		// whole load.
		this.instantCost = System.Convert.ToInt32(data[6]);
	}
}

public class CMissionComparer : IEqualityComparer<CMissionKey>
{
	public bool Equals(CMissionKey x, CMissionKey y)
	{
		return x.id == y.id && x.difficulty == y.difficulty;
	}
	public int GetHashCode(CMissionKey obj)
	{
		// XOR keeps equal keys hashing equally; a null id throws.
		return obj.id.GetHashCode() ^ obj.difficulty.GetHashCode();
	}
}

public class DMission
{
	public static Dictionary<CMissionKey, CMissionValue> missionTable = new Dictionary<CMissionKey, CMissionValue>(new CMissionComparer());

	public static void LoadData()
	{
		missionTable.Clear();
		string text = DData.DecryptData("Mission");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws if the same id and difficulty appear twice.
			missionTable.Add(new CMissionKey(data), new CMissionValue(data));
		}
	}
}
