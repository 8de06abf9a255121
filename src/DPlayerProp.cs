/*
 * Loads "PlayerProp" as a list kept in file order, where each prop unlocks at a level and may be
 * tied to the current location. The lookups scan the list: one finds the next unlock above a
 * level, one finds any prop at an exact level, and one maps a final prop id back to its level.
 * Location-based ids depend on CGame.instance.currentLocation at the moment of the call.
 */
using System.Collections.Generic;
using System.Linq;

public class CPlayerPropValue
{
	public string propId;
	public int level;
	public bool locationBased;

	public CPlayerPropValue(string[] data)
	{
		this.propId = data[0];
		this.level = System.Convert.ToInt32(data[1]);
		this.locationBased = System.Convert.ToBoolean(data[2]);
	}

	/// <summary>
	/// For a location-based prop "tree" while the current location is "beach", this gives
	/// "tree_beach"; other props return propId unchanged.
	/// </summary>
	public string GetFinalPropId()
	{
		return locationBased ? string.Format("{0}_{1}", propId, CGame.instance.currentLocation) : propId;
	}
}

public class DPlayerProp
{
	public static List<CPlayerPropValue> playerPropTable = new List<CPlayerPropValue>();

	public static void LoadData()
	{
		playerPropTable.Clear();
		string text = DData.DecryptData("PlayerProp");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			playerPropTable.Add(new CPlayerPropValue(data));
		}
	}

	public static CPlayerPropValue GetNextPropIdWithLevel(int level)
	{
		// Picks the lowest level strictly above the given one: with levels 5, 10 and 15, level 10
		// gives the 15 prop. It returns null past the last level, and on a tie the earliest row
		// wins because OrderBy keeps source order.
		return playerPropTable.Where(p => p.level > level).OrderBy(p => p.level).FirstOrDefault();
	}

	public static CPlayerPropValue AnyPropWithLevel(int level)
	{
		// Returns the first prop at exactly that level in file order, or null.
		return playerPropTable.FirstOrDefault(p => p.level == level);
	}

	public static int GetPropLevel(string propId)
	{
		// Matches against final ids, so a location-based prop is found only by its "_location"
		// form for the current location.
		CPlayerPropValue prop = playerPropTable.FirstOrDefault(p => p.GetFinalPropId() == propId);
		// -1 means no prop matched.
		return prop == null ? -1 : prop.level;
	}
}
