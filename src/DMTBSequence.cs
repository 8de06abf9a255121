/*
 * Loads "MTBSequence", mapping an integer id in column 0 to the raw sequence text in column 1 and
 * a duration parsed from column 2. UnloadData empties the table until LoadData is called again.
 */
using System.Collections.Generic;

public class CMTBSequenceValue
{
	public string sequences;
	public float duration;

	public CMTBSequenceValue(string[] data)
	{
		// Kept as unparsed text; splitting it is left to the caller.
		this.sequences = data[1];
		// The invariant culture makes "0.5" read as half a unit regardless of the device's locale.
		this.duration = System.Convert.ToSingle(data[2], System.Globalization.CultureInfo.InvariantCulture);
	}
}

public class DMTBSequence
{
	public static Dictionary<int, CMTBSequenceValue> sequenceTable = new Dictionary<int, CMTBSequenceValue>();

	public static void LoadData()
	{
		sequenceTable.Clear();
		string text = DData.DecryptData("MTBSequence");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws on a repeated id.
			sequenceTable.Add(System.Convert.ToInt32(data[0]), new CMTBSequenceValue(data));
		}
	}

	public static void UnloadData()
	{
		sequenceTable.Clear();
	}
}
