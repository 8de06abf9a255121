/*
 * Loads the "LocationReq" table, which maps an integer order from column 0 to the required level
 * in column 1. CLocationReqComparer makes keys equal by their order value, so a lookup with new
 * CLocationReqKey(n) finds the row for n. LoadData clears and rebuilds the table on each call.
 */
using System.Collections.Generic;

public class CLocationReqKey
{
	public int order;

	public CLocationReqKey(int order)
	{
		this.order = order;
	}
}

public class CLocationReqValue
{
	public int reqLevel;

	public CLocationReqValue(string[] data)
	{
		// Column 0 is parsed into the key by the loader; only column 1 is read here.
		this.reqLevel = System.Convert.ToInt32(data[1]);
	}
}

public class CLocationReqComparer : IEqualityComparer<CLocationReqKey>
{
	public bool Equals(CLocationReqKey x, CLocationReqKey y)
	{
		return x.order == y.order;
	}
	public int GetHashCode(CLocationReqKey obj)
	{
		// Equal orders give equal hashes, which the dictionary needs so that value-equal keys land
		// in the same bucket.
		return obj.order.GetHashCode();
	}
}

public class DLocationReq
{
	public static Dictionary<CLocationReqKey, CLocationReqValue> locationReqTable = new Dictionary<CLocationReqKey, CLocationReqValue>(new CLocationReqComparer());

	public static void LoadData()
	{
		locationReqTable.Clear();
		string text = DData.DecryptData("LocationReq");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws when two rows share an order number.
			locationReqTable.Add(new CLocationReqKey(System.Convert.ToInt32(data[0])), new CLocationReqValue(data));
		}
	}
}
