/*
 * Loads "MerchandiseReveal", mapping an integer ordinal in column 0 to a price in column 1.
 * CMerchandiseRevealComparer makes keys equal by ordinal, so new CMerchandiseRevealKey(n) finds
 * row n. LoadData clears the table before refilling it.
 */
using System.Collections.Generic;

public class CMerchandiseRevealKey
{
	public int ordinal;

	public CMerchandiseRevealKey(int ordinal)
	{
		this.ordinal = ordinal;
	}
}

public class CMerchandiseRevealValue
{
	public double price;

	public CMerchandiseRevealValue(string[] data)
	{
		// The invariant culture keeps "1000.5" parsing the same on any device locale.
		this.price = System.Convert.ToDouble(data[1], System.Globalization.CultureInfo.InvariantCulture);
	}
}

public class CMerchandiseRevealComparer : IEqualityComparer<CMerchandiseRevealKey>
{
	public bool Equals(CMerchandiseRevealKey x, CMerchandiseRevealKey y)
	{
		// Value equality on ordinal; without it every lookup key would be a new reference and
		// miss.
		return x.ordinal == y.ordinal;
	}
	public int GetHashCode(CMerchandiseRevealKey obj)
	{
		// Hashing the ordinal keeps the hash consistent with Equals above.
		return obj.ordinal.GetHashCode();
	}
}

public class DMerchandiseReveal
{
	public static Dictionary<CMerchandiseRevealKey, CMerchandiseRevealValue> merchandiseRevealTable = new Dictionary<CMerchandiseRevealKey, CMerchandiseRevealValue>(new CMerchandiseRevealComparer());

	public static void LoadData()
	{
		merchandiseRevealTable.Clear();
		string text = DData.DecryptData("MerchandiseReveal");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws when an ordinal repeats, and Convert.ToInt32 throws on a non-integer
			// ordinal.
			merchandiseRevealTable.Add(new CMerchandiseRevealKey(System.Convert.ToInt32(data[0])), new CMerchandiseRevealValue(data));
		}
	}
}
