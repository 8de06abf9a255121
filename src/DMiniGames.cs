/*
 * Loads "MiniGames", mapping each integer id in column 0 to the localization ids of its title and
 * description. LoadData clears and rebuilds the table.
 */
using System.Collections.Generic;

public class CMiniGameValue
{
	public int titleID;
	public int descriptionID;

	public CMiniGameValue(string[] data)
	{
		this.titleID = System.Convert.ToInt32(data[1]);
		this.descriptionID = System.Convert.ToInt32(data[2]);
	}
}

public class DMiniGames
{
	public static Dictionary<int, CMiniGameValue> miniGameTable = new Dictionary<int, CMiniGameValue>();

	public static void LoadData()
	{
		miniGameTable.Clear();
		string text = DData.DecryptData("MiniGames");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws on a repeated id; Convert.ToInt32 throws on any non-integer id or text
			// column.
			miniGameTable.Add(System.Convert.ToInt32(data[0]), new CMiniGameValue(data));
		}
	}
}
