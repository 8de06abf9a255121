/*
 * Loads the "TalkingChara" table into a static dictionary keyed by the integer in the first
 * column, each row holding an integer dialog field and a parameter string.
 */
using System.Collections.Generic;

public class CTalkingCharaValue
{
	public int dialog;
	public string parameter;

	public CTalkingCharaValue(string[] data)
	{
		this.dialog = System.Convert.ToInt32(data[1]);
		this.parameter = data[2];
	}
}

public class DTalkingChara
{
	public static Dictionary<int, CTalkingCharaValue> talkingCharaTable = new Dictionary<int, CTalkingCharaValue>();

	public static void LoadData()
	{
		talkingCharaTable.Clear();
		string text = DData.DecryptData("TalkingChara");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// A repeated or non-numeric id throws, which stops the load with the earlier rows
			// already added.
			talkingCharaTable.Add(System.Convert.ToInt32(data[0]), new CTalkingCharaValue(data));
		}
	}
}
