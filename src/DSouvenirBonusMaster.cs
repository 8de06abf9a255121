/*
 * Loads the "SouvenirBonusMaster" table, which maps an id to an integer desc field, and serves
 * bonus icons from a sprite array set on a scene object. The table is static and can be loaded at
 * any time. GetSouvenirBonusIcon, however, reads the instance stored in Awake, so that component
 * must have woken first.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSouvenirBonusMasterKey
{
	public string id;

	public CSouvenirBonusMasterKey(string id)
	{
		this.id = id;
	}
}

public class CSouvenirBonusMasterValue
{
	public int desc;

	public CSouvenirBonusMasterValue(string[] data)
	{
		this.desc = System.Convert.ToInt32(data[1]);
	}
}

public class CSouvenirBonusMasterComparer : IEqualityComparer<CSouvenirBonusMasterKey>
{
	public bool Equals(CSouvenirBonusMasterKey x, CSouvenirBonusMasterKey y)
	{
		return x.id == y.id;
	}
	public int GetHashCode(CSouvenirBonusMasterKey obj)
	{
		return obj.id.GetHashCode();
	}
}

public class DSouvenirBonusMaster : MonoBehaviour
{
	public static Dictionary<CSouvenirBonusMasterKey, CSouvenirBonusMasterValue> souvenirBonusMasterTable = new Dictionary<CSouvenirBonusMasterKey, CSouvenirBonusMasterValue>(new CSouvenirBonusMasterComparer());

	public CSpriteRespository[] bonusIcons;

	private static DSouvenirBonusMaster instance = null;

	private void Awake()
	{
		instance = this;
	}

	public static void LoadData()
	{
		souvenirBonusMasterTable.Clear();
		string text = DData.DecryptData("SouvenirBonusMaster");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			souvenirBonusMasterTable.Add(new CSouvenirBonusMasterKey(data[0]), new CSouvenirBonusMasterValue(data));
		}
	}

	public static CSpriteRespository GetSouvenirBonusIcon(string key)
	{
		// Throws NullReferenceException if no instance has woken yet. Otherwise it returns the
		// first icon whose name equals the key exactly, or null if none does.
		for (int i = 0; i < instance.bonusIcons.Length; i++)
		{
			if (instance.bonusIcons[i].name == key)
			{
				return instance.bonusIcons[i];
			}
		}
		return null;
	}
}
