/*
 * Loads the "Player" table, mapping each level in column 0 to a price and a per-tap value, and
 * records the highest level seen in maxPlayerLevel. LoadData resets both together, so they always
 * describe the same load.
 */
using System.Collections.Generic;

public class CPlayerKey
{
	public int level;

	/// <summary>
	/// Used by the loader; the int constructor builds lookup keys that compare equal through
	/// CPlayerComparer.
	/// </summary>
	public CPlayerKey(string[] data)
	{
		this.level = System.Convert.ToInt32(data[0]);
	}

	public CPlayerKey(int level)
	{
		this.level = level;
	}
}

public class CPlayerValue
{
	public double price;
	public double tapValue;

	public CPlayerValue(string[] data)
	{
		// Parsed with the invariant culture so a "." decimal point works under any device locale.
		this.price = System.Convert.ToDouble(data[1], System.Globalization.CultureInfo.InvariantCulture);
		this.tapValue = System.Convert.ToDouble(data[2], System.Globalization.CultureInfo.InvariantCulture);
	}
}

public class CPlayerComparer : IEqualityComparer<CPlayerKey>
{
	public bool Equals(CPlayerKey x, CPlayerKey y)
	{
		return x.level == y.level;
	}
	public int GetHashCode(CPlayerKey obj)
	{
		return obj.level.GetHashCode();
	}
}

public class DPlayer
{
	/// <summary>
	/// Highest level in the loaded data; 0 before loading or when the table is empty.
	/// </summary>
	public static int maxPlayerLevel;
	public static Dictionary<CPlayerKey, CPlayerValue> playerTable = new Dictionary<CPlayerKey, CPlayerValue>(new CPlayerComparer());

	public static void LoadData()
	{
		playerTable.Clear();
		// Reset along with the table so a reload with fewer levels does not keep the old maximum.
		maxPlayerLevel = 0;
		string text = DData.DecryptData("Player");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			CPlayerKey key = new CPlayerKey(data);
			// Add throws on a repeated level.
			playerTable.Add(key, new CPlayerValue(data));
			// Rows do not need to be in order: levels 3, 1, 2 still give a maximum of 3.
			if (key.level > maxPlayerLevel)
			{
				maxPlayerLevel = key.level;
			}
		}
	}
}
