/*
 * Loads "MTBLevelSequence", mapping an integer order in column 0 to an array of ids parsed from a
 * comma-separated column 1. GetLevelSequenceByOrder returns null for an order with no row, and
 * UnloadData empties the table until the next load.
 */
using System.Collections.Generic;

public class CMTBLevelSequenceValue
{
	public int[] sequenceIDs;

	public CMTBLevelSequenceValue(string[] data)
	{
		// "3,1,4" gives [3, 1, 4] in that order. An empty column splits to a single empty string,
		// and Convert.ToInt32 on it throws FormatException.
		string[] ids = data[1].Split(',');
		this.sequenceIDs = new int[ids.Length];
		for (int i = 0; i < ids.Length; i++)
		{
			this.sequenceIDs[i] = System.Convert.ToInt32(ids[i]);
		}
	}
}

public class DMTBLevelSequence
{
	public static Dictionary<int, CMTBLevelSequenceValue> levelSequenceTable = new Dictionary<int, CMTBLevelSequenceValue>();

	public static void LoadData()
	{
		levelSequenceTable.Clear();
		string text = DData.DecryptData("MTBLevelSequence");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws when two rows share an order.
			levelSequenceTable.Add(System.Convert.ToInt32(data[0]), new CMTBLevelSequenceValue(data));
		}
	}

	public static void UnloadData()
	{
		levelSequenceTable.Clear();
	}

	public static CMTBLevelSequenceValue GetLevelSequenceByOrder(int order)
	{
		CMTBLevelSequenceValue value = null;
		// TryGetValue leaves value null on a miss, so callers must check for null.
		levelSequenceTable.TryGetValue(order, out value);
		return value;
	}
}
