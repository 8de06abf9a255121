/*
 * Loads the "SouvenirMaster" table into a static dictionary keyed by id, each row holding a viewer
 * link string and the integer nameId and descId fields. CSouvenirMasterComparer matches keys by
 * their id text, so a new CSouvenirMasterKey built from the same id finds the stored row.
 */
using System.Collections.Generic;

public class CSouvenirMasterKey
{
	public string id;

	public CSouvenirMasterKey(string id)
	{
		this.id = id;
	}
}

public class CSouvenirMasterValue
{
	public string viewerLink;
	public int nameId;
	public int descId;

	public CSouvenirMasterValue(string[] data)
	{
		this.viewerLink = data[1];
		this.nameId = System.Convert.ToInt32(data[2]);
		this.descId = System.Convert.ToInt32(data[3]);
	}
}

public class CSouvenirMasterComparer : IEqualityComparer<CSouvenirMasterKey>
{
	public bool Equals(CSouvenirMasterKey x, CSouvenirMasterKey y)
	{
		return x.id == y.id;
	}
	public int GetHashCode(CSouvenirMasterKey obj)
	{
		return obj.id.GetHashCode();
	}
}

public class DSouvenirMaster
{
	public static Dictionary<CSouvenirMasterKey, CSouvenirMasterValue> souvenirMasterTable = new Dictionary<CSouvenirMasterKey, CSouvenirMasterValue>(new CSouvenirMasterComparer());

	public static void LoadData()
	{
		souvenirMasterTable.Clear();
		string text = DData.DecryptData("SouvenirMaster");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws on a repeated id, which stops the load and leaves only the rows before it
			// in the table.
			souvenirMasterTable.Add(new CSouvenirMasterKey(data[0]), new CSouvenirMasterValue(data));
		}
	}
}
