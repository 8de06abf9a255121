/*
 * Loads the "SouvenirBonus" rows into a list rather than a dictionary, so one souvenir may have
 * many bonus rows. Level queries answer by a linear scan over every row.
 */
using System.Collections.Generic;
using System.Linq;

public class CSouvenirBonusValue
{
	public string souvenirId;
	public int souvenirLevel;
	public string bonusId;
	public double bonusValue;
	public int bonusIndex;

	public CSouvenirBonusValue(string[] data)
	{
		this.souvenirId = data[0];
		this.souvenirLevel = System.Convert.ToInt32(data[1]);
		this.bonusId = data[2];
		this.bonusValue = System.Convert.ToDouble(data[3], System.Globalization.CultureInfo.InvariantCulture);
		this.bonusIndex = System.Convert.ToInt32(data[4]);
	}
}

public class DSouvenirBonus
{
	public static List<CSouvenirBonusValue> souvenirBonusTable = new List<CSouvenirBonusValue>();

	public static void LoadData()
	{
		souvenirBonusTable.Clear();
		string text = DData.DecryptData("SouvenirBonus");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			souvenirBonusTable.Add(new CSouvenirBonusValue(data));
		}
	}

	public static int GetBonusCount(string souvenirId, int level)
	{
		// Counts rows at or below the level; for example, bonuses at levels 1, 3 and 5 give 2 for
		// level 4.
		return souvenirBonusTable.Count(b => b.souvenirId == souvenirId && b.souvenirLevel <= level);
	}

	public static bool GetAnySouvenirWithLevelAddition(string souvenirId, int currLevel, int addition)
	{
		// The range excludes currLevel and includes currLevel + addition: from level 3 adding 2,
		// rows at levels 4 and 5 match, but a row at level 3 does not.
		return souvenirBonusTable.Any(b => b.souvenirId == souvenirId && b.souvenirLevel > currLevel && b.souvenirLevel <= currLevel + addition);
	}
}
