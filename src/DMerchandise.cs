/*
 * Loads the "Merchandise" table, keyed by an item id and a level, so one item can have a separate
 * row for each level. Each row's current value and price are read as doubles. CMerchandiseComparer
 * gives the composite key value equality, so lookups can use new CMerchandiseKey(id, level).
 */
using System.Collections.Generic;

public class CMerchandiseKey
{
	public string id;
	public int level;

	public CMerchandiseKey(string id, int level)
	{
		this.id = id;
		this.level = level;
	}
}

public class CMerchandiseValue
{
	/// <summary>
	/// Columns 0 and 1 form the key; the value columns start at 2.
	/// </summary>
	public double currValue;
	public double price;

	public CMerchandiseValue(string[] data)
	{
		// Parsed with the invariant culture so that a "." decimal point works on any device
		// locale.
		this.currValue = System.Convert.ToDouble(data[2], System.Globalization.CultureInfo.InvariantCulture);
		this.price = System.Convert.ToDouble(data[3], System.Globalization.CultureInfo.InvariantCulture);
	}
}

public class CMerchandiseComparer : IEqualityComparer<CMerchandiseKey>
{
	public bool Equals(CMerchandiseKey x, CMerchandiseKey y)
	{
		// Both parts must match: ("shirt", 2) and ("shirt", 3) are separate entries.
		return x.id == y.id && x.level == y.level;
	}
	public int GetHashCode(CMerchandiseKey obj)
	{
		// XOR of the two hashes keeps equal keys at equal hashes; a null id throws.
		return obj.id.GetHashCode() ^ obj.level.GetHashCode();
	}
}

public class DMerchandise
{
	public static Dictionary<CMerchandiseKey, CMerchandiseValue> merchandiseTable = new Dictionary<CMerchandiseKey, CMerchandiseValue>(new CMerchandiseComparer());

	public static void LoadData()
	{
		merchandiseTable.Clear();
		string text = DData.DecryptData("Merchandise");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws if an (id, level) pair repeats.
			merchandiseTable.Add(new CMerchandiseKey(data[0], System.Convert.ToInt32(data[1])), new CMerchandiseValue(data));
		}
	}
}
