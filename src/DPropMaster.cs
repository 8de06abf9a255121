/*
 * Loads "PropMaster", keyed by prop id, with each prop's type, location and description
 * localization id. Prop ids can be filtered by type and location, and icons are found in propIcons
 * by name through a static instance that Awake sets. A DPropMaster component must therefore have
 * awoken before GetPropIcon is called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CPropKey
{
	public string id;

	public CPropKey(string id)
	{
		this.id = id;
	}
}

public class CPropValue
{
	public string type;
	public string location;
	public int desc;

	public CPropValue(string[] data)
	{
		this.type = data[1];
		// Compared as text with the location passed to GetPropIdsByTypeByLocation.
		this.location = data[2];
		// A localization id for the prop's description.
		this.desc = System.Convert.ToInt32(data[3]);
	}
}

public class CPropComparer : IEqualityComparer<CPropKey>
{
	public bool Equals(CPropKey x, CPropKey y)
	{
		return x.id == y.id;
	}
	public int GetHashCode(CPropKey obj)
	{
		return obj.id.GetHashCode();
	}
}

public class DPropMaster : MonoBehaviour
{
	public static Dictionary<CPropKey, CPropValue> propTable = new Dictionary<CPropKey, CPropValue>(new CPropComparer());

	public CSpriteRespository[] propIcons;

	private static DPropMaster instance = null;

	private void Awake()
	{
		instance = this;
	}

	public static void LoadData()
	{
		propTable.Clear();
		string text = DData.DecryptData("PropMaster");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws on a repeated prop id.
			propTable.Add(new CPropKey(data[0]), new CPropValue(data));
		}
	}

	/* Props of location "all" are shown at every location */
	public static string[] GetPropIdsByTypeByLocation(string type, string location)
	{
		// Both comparisons are exact and case-sensitive, and the result is empty when nothing
		// matches.
		return propTable.Where(p => p.Value.type == type && (p.Value.location == location || p.Value.location == "all"))
			.Select(p => p.Key.id).ToArray();
	}

	public static CSpriteRespository GetPropIcon(string propId)
	{
		// Linear scan that returns the first icon whose name equals propId, or null.
		for (int i = 0; i < instance.propIcons.Length; i++)
		{
			if (instance.propIcons[i].name == propId)
			{
				return instance.propIcons[i];
			}
		}
		return null;
	}
}
