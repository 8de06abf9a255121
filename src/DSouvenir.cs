/*
 * Loads the "Souvenir" table into a static dictionary keyed by id and level, each row giving a
 * price and a current value, and records the highest level it sees. CSouvenirComparer is what lets
 * a newly built CSouvenirKey find a stored row, because the key class itself compares by
 * reference.
 */
using System.Collections.Generic;

public class CSouvenirKey
{
	public string id;
	public int level;

	public CSouvenirKey(string[] data)
	{
		this.id = data[0];
		this.level = System.Convert.ToInt32(data[1]);
	}

	public CSouvenirKey(string id, int level)
	{
		this.id = id;
		this.level = level;
	}
}

public class CSouvenirValue
{
	public double price;
	public double currValue;

	public CSouvenirValue(string[] data)
	{
		this.price = System.Convert.ToDouble(data[2], System.Globalization.CultureInfo.InvariantCulture);
		this.currValue = System.Convert.ToDouble(data[3], System.Globalization.CultureInfo.InvariantCulture);
	}
}

public class CSouvenirComparer : IEqualityComparer<CSouvenirKey>
{
	public bool Equals(CSouvenirKey x, CSouvenirKey y)
	{
		return x.id == y.id && x.level == y.level;
	}
	public int GetHashCode(CSouvenirKey obj)
	{
		return obj.id.GetHashCode() ^ obj.level;
	}
}

public class DSouvenir
{
	public static int maxSouvenirLevel;
	public static Dictionary<CSouvenirKey, CSouvenirValue> souvenirTable = new Dictionary<CSouvenirKey, CSouvenirValue>(new CSouvenirComparer());

	public static void LoadData()
	{
		souvenirTable.Clear();
		maxSouvenirLevel = 0;
		string text = DData.DecryptData("Souvenir");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		// Starting at 1 skips the header line. Splitting on both '\n' and '\r' leaves an empty
		// piece between each CRLF pair, and the length check drops those pieces.
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			CSouvenirKey key = new CSouvenirKey(data);
			souvenirTable.Add(key, new CSouvenirValue(data));
			if (key.level > maxSouvenirLevel)
			{
				maxSouvenirLevel = key.level;
			}
		}
	}
}
