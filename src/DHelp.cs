/*
 * Loads the "Help" table, keyed by the integer in column 0, and gives grouped id lists and popup
 * icons for entries. Icon lookups go through a static instance that Awake sets, so a DHelp
 * component must have awoken before GetPopupIconWithId is called. The icon for an entry is the
 * element of popupIcons whose name equals that entry's iconKey.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CHelpValue
{
	public int group;
	public int title;
	public int description;
	public string iconKey;

	public CHelpValue(string[] data)
	{
		this.group = System.Convert.ToInt32(data[1]);
		this.title = System.Convert.ToInt32(data[2]);
		this.description = System.Convert.ToInt32(data[3]);
		this.iconKey = data[4];
	}
}

public class DHelp : MonoBehaviour
{
	/// <summary>
	/// Filled by LoadData; empty until that runs.
	/// </summary>
	public static Dictionary<int, CHelpValue> helpTable = new Dictionary<int, CHelpValue>();

	public CSpriteRespository[] popupIcons;

	private static DHelp instance = null;

	private void Awake()
	{
		instance = this;
	}

	public static void LoadData()
	{
		helpTable.Clear();
		string text = DData.DecryptData("Help");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			// Add throws on a repeated id, and Convert.ToInt32 throws on a non-numeric first
			// column.
			helpTable.Add(System.Convert.ToInt32(data[0]), new CHelpValue(data));
		}
	}

	public static int[] GetHelpDataByGroup(int group)
	{
		// Returns the ids in ascending order, for example ids 7, 3 and 5 in group 2 give [3, 5,
		// 7]; a group with no entries gives an empty array.
		return helpTable.Where(h => h.Value.group == group).Select(h => h.Key).OrderBy(id => id).ToArray();
	}

	public static CSpriteRespository GetPopupIconWithId(int helpId)
	{
		// Throws KeyNotFoundException when helpId is not in the table.
		string iconKey = helpTable[helpId].iconKey;
		// Returns null when no sprite repository's name matches the entry's iconKey.
		return instance.popupIcons.FirstOrDefault(s => s.name == iconKey);
	}
}
