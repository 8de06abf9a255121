/*
 * Reads the first column of each non-empty data row of "LoveCurrency" into a list, in file order,
 * and reports how many were read.
 */
using System.Collections.Generic;

public class DLoveCurrency
{
	public static List<string> loveCurrency = new List<string>();

	public static void LoadData()
	{
		loveCurrency.Clear();
		string text = DData.DecryptData("LoveCurrency");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Other columns are ignored, and duplicates are kept as separate entries.
			loveCurrency.Add(data[0]);
		}
	}

	public static int GetCurrencyLength()
	{
		// Zero until LoadData has run.
		return loveCurrency.Count;
	}
}
