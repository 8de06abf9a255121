/*
 * Loads "MerchandiseMaster", keyed by the item id in column 0, holding each item's maximum level
 * and the localization id of its description. ApplyMerchandiseValue fills a UI Text with that
 * description, putting a percentage in place of the "[Value]" placeholder. Icons are looked up
 * through a static instance that Awake sets, so a DMerchandiseMaster component must have awoken
 * before GetMerchandiseIcon is called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CMerchandiseMasterKey
{
	public string id;

	public CMerchandiseMasterKey(string id)
	{
		this.id = id;
	}
}

public class CMerchandiseMasterValue
{
	public int maxLevel;
	/// <summary>
	/// A localization id, not display text.
	/// </summary>
	public int description;

	public CMerchandiseMasterValue(string[] data)
	{
		this.maxLevel = System.Convert.ToInt32(data[1]);
		this.description = System.Convert.ToInt32(data[2]);
	}

	/// <summary>
	/// The value is treated as a fraction and shown as a percent with at most two decimals: 0.5
	/// becomes "50" and 0.1234 becomes "12.34". The decimal separator follows the current culture.
	/// </summary>
	public void ApplyMerchandiseValue(ref Text text, double value)
	{
		// Every occurrence of "[Value]" is replaced; text without the placeholder is shown
		// unchanged.
		text.text = CLocalization.instance.GetStringWithID(description, string.Empty).Replace("[Value]", (value * 100).ToString("0.##"));
	}
}

public class CMerchandiseMasterComparer : IEqualityComparer<CMerchandiseMasterKey>
{
	public bool Equals(CMerchandiseMasterKey x, CMerchandiseMasterKey y)
	{
		return x.id == y.id;
	}
	public int GetHashCode(CMerchandiseMasterKey obj)
	{
		return obj.id.GetHashCode();
	}
}

public class DMerchandiseMaster : MonoBehaviour
{
	public static Dictionary<CMerchandiseMasterKey, CMerchandiseMasterValue> merchandiseMasterTable = new Dictionary<CMerchandiseMasterKey, CMerchandiseMasterValue>(new CMerchandiseMasterComparer());

	public CSpriteRespository[] merchandiseIcons;

	private static DMerchandiseMaster instance = null;

	private void Awake()
	{
		instance = this;
	}

	public static void LoadData()
	{
		merchandiseMasterTable.Clear();
		string text = DData.DecryptData("MerchandiseMaster");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws on a repeated id.
			merchandiseMasterTable.Add(new CMerchandiseMasterKey(data[0]), new CMerchandiseMasterValue(data));
		}
	}

	/// <summary>
	/// Linear scan by sprite repository name, returning null when nothing matches.
	/// </summary>
	public static CSpriteRespository GetMerchandiseIcon(string id)
	{
		for (int i = 0; i < instance.merchandiseIcons.Length; i++)
		{
			// Calling Equals on the stored name means a null id just fails to match instead of
			// throwing.
			if (instance.merchandiseIcons[i].name.Equals(id))
			{
				return instance.merchandiseIcons[i];
			}
		}
		return null;
	}
}
