/*
 * Loads the "Statistic" table into a static dictionary keyed by id, each row giving an integer
 * description and a conversion type kept as text. The comparer matches keys by id text, since
 * CStatisticKey has no equality of its own.
 */
using System.Collections.Generic;

public class CStatisticKey
{
	public string id;

	public CStatisticKey(string[] data)
	{
		this.id = data[0];
	}

	public CStatisticKey(string id)
	{
		this.id = id;
	}
}

public class CStatisticValue
{
	public int description;
	public string conversionType;

	public CStatisticValue(string[] data)
	{
		this.description = System.Convert.ToInt32(data[1]);
		this.conversionType = data[2];
	}
}

public class CStatisticComparer : IEqualityComparer<CStatisticKey>
{
	public bool Equals(CStatisticKey x, CStatisticKey y)
	{
		return x.id == y.id;
	}
	public int GetHashCode(CStatisticKey obj)
	{
		return obj.id.GetHashCode();
	}
}

public class DStatistic
{
	public static Dictionary<CStatisticKey, CStatisticValue> statisticTable = new Dictionary<CStatisticKey, CStatisticValue>(new CStatisticComparer());

	public static void LoadData()
	{
		statisticTable.Clear();
		string text = DData.DecryptData("Statistic");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		// Row 0 is the header. The empty pieces left by splitting CRLF on both characters are
		// skipped.
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			statisticTable.Add(new CStatisticKey(data), new CStatisticValue(data));
		}
	}
}
