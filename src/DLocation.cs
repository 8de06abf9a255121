/*
 * Loads the "Location" table into locationTable, keyed by the string id in column 0, with a
 * display id and an order read from columns 1 and 2. CLocationComparer gives keys value equality
 * on id, so callers can look up with a freshly built CLocationKey. LoadData clears the table
 * first, so it can be called again.
 */
using System.Collections.Generic;

public class CLocationKey
{
	public string id;

	public CLocationKey(string id)
	{
		this.id = id;
	}
}

public class CLocationValue
{
	public int displayId;
	public int order;

	public CLocationValue(string[] data)
	{
		this.displayId = System.Convert.ToInt32(data[1]);
		this.order = System.Convert.ToInt32(data[2]);
	}
}

public class CLocationComparer : IEqualityComparer<CLocationKey>
{
	public bool Equals(CLocationKey x, CLocationKey y)
	{
		// Without this comparer, two keys with the same id would be treated as different entries
		// because CLocationKey keeps the default reference equality.
		return x.id == y.id;
	}
	public int GetHashCode(CLocationKey obj)
	{
		return obj.id.GetHashCode();
	}
}

public class DLocation
{
	public static Dictionary<CLocationKey, CLocationValue> locationTable = new Dictionary<CLocationKey, CLocationValue>(new CLocationComparer());

	public static void LoadData()
	{
		locationTable.Clear();
		string text = DData.DecryptData("Location");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws on a repeated id, and Convert.ToInt32 throws if column 1 or 2 is not an
			// integer.
			locationTable.Add(new CLocationKey(data[0]), new CLocationValue(data));
		}
	}
}
