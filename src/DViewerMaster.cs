/*
 * Loads the "ViewerMaster" table into a static dictionary keyed by id. Each row gives a fill rate
 * parsed as a double with invariant culture, plus integer hypeGolden, nameId and descId fields.
 * CViewerMasterComparer matches keys by id text, so a new CViewerMasterKey with the same id finds
 * the row.
 */
using System.Collections.Generic;

public class CViewerMasterKey
{
	public string id;

	public CViewerMasterKey(string id)
	{
		this.id = id;
	}
}

public class CViewerMasterValue
{
	public double fillRate;
	public int hypeGolden;
	public int nameId;
	public int descId;

	public CViewerMasterValue(string[] data)
	{
		this.fillRate = System.Convert.ToDouble(data[1], System.Globalization.CultureInfo.InvariantCulture);
		this.hypeGolden = System.Convert.ToInt32(data[2]);
		this.nameId = System.Convert.ToInt32(data[3]);
		this.descId = System.Convert.ToInt32(data[4]);
	}
}

public class CViewerMasterComparer : IEqualityComparer<CViewerMasterKey>
{
	public bool Equals(CViewerMasterKey x, CViewerMasterKey y)
	{
		return x.id == y.id;
	}
	public int GetHashCode(CViewerMasterKey obj)
	{
		return obj.id.GetHashCode();
	}
}

public class DViewerMaster
{
	public static Dictionary<CViewerMasterKey, CViewerMasterValue> viewerMasterTable = new Dictionary<CViewerMasterKey, CViewerMasterValue>(new CViewerMasterComparer());

	public static void LoadData()
	{
		viewerMasterTable.Clear();
		string text = DData.DecryptData("ViewerMaster");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		// Starting at 1 skips the header line. The length check drops the empty strings left by
		// splitting "\r\n" on both characters.
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			viewerMasterTable.Add(new CViewerMasterKey(data[0]), new CViewerMasterValue(data));
		}
	}
}
