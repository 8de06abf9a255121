/*
 * Loads the "Superstar" table into a static dictionary keyed by integer level, and tracks the
 * highest level loaded. Each row holds a tap count and a decrease per second as floats, plus three
 * bonus values as doubles. Callers can build a new CSuperstarKey(level) to look a row up, because
 * the comparer matches by level value.
 */
using System.Collections.Generic;

public class CSuperstarKey
{
	public int level;

	public CSuperstarKey(int level)
	{
		this.level = level;
	}
}

public class CSuperstarValue
{
	public float tapCount;
	public float decreasePerSecond;
	public double tapBonusValue;
	public double viewerBonusValue;
	public double critMultBonusValue;

	public CSuperstarValue(string[] data)
	{
		System.Globalization.CultureInfo c = System.Globalization.CultureInfo.InvariantCulture;
		this.tapCount = System.Convert.ToSingle(data[1], c);
		this.decreasePerSecond = System.Convert.ToSingle(data[2], c);
		this.tapBonusValue = System.Convert.ToDouble(data[3], c);
		this.viewerBonusValue = System.Convert.ToDouble(data[4], c);
		this.critMultBonusValue = System.Convert.ToDouble(data[5], c);
	}
}

public class CSuperstarComparer : IEqualityComparer<CSuperstarKey>
{
	public bool Equals(CSuperstarKey x, CSuperstarKey y)
	{
		return x.level == y.level;
	}
	public int GetHashCode(CSuperstarKey obj)
	{
		return obj.level;
	}
}

public class DSuperstar
{
	public static int maxSuperstarLevel;
	public static Dictionary<CSuperstarKey, CSuperstarValue> superstarTable = new Dictionary<CSuperstarKey, CSuperstarValue>(new CSuperstarComparer());

	public static void LoadData()
	{
		superstarTable.Clear();
		// Reset together with the table so that a reload does not keep a stale maximum. If no row
		// has a level above 0, it stays 0.
		maxSuperstarLevel = 0;
		string text = DData.DecryptData("Superstar");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			CSuperstarKey key = new CSuperstarKey(System.Convert.ToInt32(data[0]));
			superstarTable.Add(key, new CSuperstarValue(data));
			if (key.level > maxSuperstarLevel)
			{
				maxSuperstarLevel = key.level;
			}
		}
	}
}
