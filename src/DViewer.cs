/*
 * Loads the "Viewer" table into a static dictionary keyed by id and level, each row giving a price
 * and a current value. It also records the highest level found across all ids. CViewerComparer
 * lets a new CViewerKey(id, level) find the stored row.
 */
using System.Collections.Generic;

public class CViewerKey
{
	public string id;
	public int level;

	public CViewerKey(string[] data)
	{
		this.id = data[0];
		this.level = System.Convert.ToInt32(data[1]);
	}

	public CViewerKey(string id, int level)
	{
		this.id = id;
		this.level = level;
	}
}

public class CViewerValue
{
	public double price;
	public double currValue;

	public CViewerValue(string[] data)
	{
		this.price = System.Convert.ToDouble(data[2], System.Globalization.CultureInfo.InvariantCulture);
		this.currValue = System.Convert.ToDouble(data[3], System.Globalization.CultureInfo.InvariantCulture);
	}
}

public class CViewerComparer : IEqualityComparer<CViewerKey>
{
	public bool Equals(CViewerKey x, CViewerKey y)
	{
		return x.id == y.id && x.level == y.level;
	}
	public int GetHashCode(CViewerKey obj)
	{
		// Equal id and level always give equal hashes. With XOR on the level, the same id at
		// levels 2 and 3 gives hashes that differ only in the lowest bit.
		return obj.id.GetHashCode() ^ obj.level;
	}
}

public class DViewer
{
	public static int maxViewerLevel;
	public static Dictionary<CViewerKey, CViewerValue> viewerTable = new Dictionary<CViewerKey, CViewerValue>(new CViewerComparer());

	public static void LoadData()
	{
		viewerTable.Clear();
		maxViewerLevel = 0;
		string text = DData.DecryptData("Viewer");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			CViewerKey key = new CViewerKey(data);
			viewerTable.Add(key, new CViewerValue(data));
			if (key.level > maxViewerLevel)
			{
				maxViewerLevel = key.level;
			}
		}
	}
}
