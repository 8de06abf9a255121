/*
 * Reward table loaded from pipe-separated text, keyed by the int id in column 0.
 */
using System.Collections.Generic;

public class CRewardJSONValue
{
	public int titleID;
	public int descriptionID;
	public string jsonString;

	public CRewardJSONValue(string[] data)
	{
		this.titleID = System.Convert.ToInt32(data[1]);
		this.descriptionID = System.Convert.ToInt32(data[2]);
		this.jsonString = data[3];
	}
}

public class DRewardJSON
{
	public static Dictionary<int, CRewardJSONValue> rewardJSONTable = new Dictionary<int, CRewardJSONValue>();

	public static void LoadData()
	{
		rewardJSONTable.Clear();
		string text = DData.DecryptData("RewardJSON");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		// Starts at 1 to skip the header row. Splitting on both \n and \r leaves empty entries for
		// CRLF line ends, and those are skipped. A duplicate id throws from Add.
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			rewardJSONTable.Add(System.Convert.ToInt32(data[0]), new CRewardJSONValue(data));
		}
	}
}
