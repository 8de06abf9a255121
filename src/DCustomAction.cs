/*
 * Loads the "CustomAction" table into customActionTable, keyed by the action name in column 0.
 * Each non-empty row after the header becomes one entry, with flags, limits and URLs parsed from
 * columns 1 to 6. CCustomActionComparer makes keys equal by their action string, so lookups can
 * use a freshly built key.
 */
using System.Collections.Generic;

public class CCustomActionKey
{
    public string action;

    public CCustomActionKey(string action)
    {
        this.action = action;
    }
}

public class CCustomActionValue
{
    public bool isExternal;
    public bool isDaily;
    public int maxAction;
    public int maxReward;
    public string appUrl;
    public string webUrl;

    /// <summary>
    /// Column 0 holds the key and is read by the loader, not here. Convert.ToBoolean accepts "True"
    /// or "False" in any letter case and throws on anything else.
    /// </summary>
    public CCustomActionValue(string[] data)
    {
        this.isExternal = System.Convert.ToBoolean(data[1]);
        this.isDaily = System.Convert.ToBoolean(data[2]);
        this.maxAction = System.Convert.ToInt32(data[3]);
        this.maxReward = System.Convert.ToInt32(data[4]);
        this.appUrl = data[5];
        this.webUrl = data[6];
    }
}

public class CCustomActionComparer : IEqualityComparer<CCustomActionKey>
{
    public bool Equals(CCustomActionKey x, CCustomActionKey y)
    {
        // Compares by value, so two separate key objects with the same action string find the same
        // entry.
        return x.action == y.action;
    }
    public int GetHashCode(CCustomActionKey obj)
    {
        // A key whose action is null throws here on any lookup or insert.
        return obj.action.GetHashCode();
    }
}

public class DCustomAction
{
	public static Dictionary<CCustomActionKey, CCustomActionValue> customActionTable = new Dictionary<CCustomActionKey, CCustomActionValue>(new CCustomActionComparer());

	public static void LoadData()
	{
		// Clearing first lets LoadData be called again without duplicate-key errors from Add.
		customActionTable.Clear();
		string text = DData.DecryptData("CustomAction");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		// Row 0 is the header; empty entries come from "\r\n" pairs and trailing newlines.
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws on a repeated action name, so each action may appear only once in the
			// data.
			customActionTable.Add(new CCustomActionKey(data[0]), new CCustomActionValue(data));
		}
	}
}
