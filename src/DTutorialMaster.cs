/*
 * Loads the "TutorialMaster" table of steps keyed by integer id. Each row gives a group, a
 * checkpoint, dialog, object and guide ids, a continue method, a condition type and value, two
 * next ids and a blocking opacity. The helpers all read this one table: they list the distinct
 * groups, find the lowest id in a group, and fetch a row or its checkpoint, where a missing id
 * gives null or 0.
 */
using System.Collections.Generic;
using System.Linq;

public class CTutorialMasterValue
{
	public int group;
	public int checkpoint;
	public int dialogId;
	public int objectId;
	public int guideId;
	public int continueMethod;
	public string conditionType;
	public double conditionValue;
	public int nextTutorialId;
	public int branchNextTutorialId;
	public float blockingOpacity;

	public CTutorialMasterValue(string[] data)
	{
		this.group = System.Convert.ToInt32(data[1]);
		this.checkpoint = System.Convert.ToInt32(data[2]);
		this.dialogId = System.Convert.ToInt32(data[3]);
		this.objectId = System.Convert.ToInt32(data[4]);
		this.guideId = System.Convert.ToInt32(data[5]);
		this.continueMethod = System.Convert.ToInt32(data[6]);
		this.conditionType = data[7];
		this.conditionValue = System.Convert.ToDouble(data[8], System.Globalization.CultureInfo.InvariantCulture);
		this.nextTutorialId = System.Convert.ToInt32(data[9]);
		this.branchNextTutorialId = System.Convert.ToInt32(data[10]);
		this.blockingOpacity = System.Convert.ToSingle(data[11], System.Globalization.CultureInfo.InvariantCulture);
	}
}

public class DTutorialMaster
{
	public static Dictionary<int, CTutorialMasterValue> tutorialMasterTable = new Dictionary<int, CTutorialMasterValue>();

	public static void LoadData()
	{
		tutorialMasterTable.Clear();
		string text = DData.DecryptData("TutorialMaster");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			CTutorialMasterValue value = new CTutorialMasterValue(data);
			tutorialMasterTable.Add(System.Convert.ToInt32(data[0]), value);
		}
	}

	public static int[] GetTutorialGroup()
	{
		return tutorialMasterTable.Values.Select(v => v.group).Distinct().ToArray();
	}

	public static int GetFirstProgressOnGroup(int group)
	{
		// Min throws InvalidOperationException when no row has that group. For example, ids 5, 7
		// and 9 in group 2 give 5.
		return tutorialMasterTable.Where(t => t.Value.group == group).Min(t => t.Key);
	}

	public static CTutorialMasterValue GetTutorialMasterById(int id)
	{
		CTutorialMasterValue value;
		if (tutorialMasterTable.TryGetValue(id, out value))
		{
			return value;
		}
		return null;
	}

	public static int GetCheckpointIdById(int id)
	{
		CTutorialMasterValue value = GetTutorialMasterById(id);
		if (value == null)
		{
			// 0 is returned both for an unknown id and for a row whose checkpoint is 0, so callers
			// cannot tell the two apart.
			return 0;
		}
		return value.checkpoint;
	}
}
