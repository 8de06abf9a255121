/*
 * Loads the "TutorialObject" table into a static dictionary keyed by integer id, each row naming a
 * repo and giving X and Y positions parsed with invariant culture. GetGameobjectRepo resolves an
 * id to whatever CTutorialGameobjectRepo.GetRepo returns for that repo name.
 */
using System.Collections.Generic;
using UnityEngine;

public class CTutorialObjectValue
{
	public string repoName;
	public float posX;
	public float posY;

	public CTutorialObjectValue(string[] data)
	{
		this.repoName = data[1];
		this.posX = System.Convert.ToSingle(data[2], System.Globalization.CultureInfo.InvariantCulture);
		this.posY = System.Convert.ToSingle(data[3], System.Globalization.CultureInfo.InvariantCulture);
	}
}

public class DTutorialObject
{
	public static Dictionary<int, CTutorialObjectValue> tutorialObjectTable = new Dictionary<int, CTutorialObjectValue>();

	public static void LoadData()
	{
		tutorialObjectTable.Clear();
		string text = DData.DecryptData("TutorialObject");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			CTutorialObjectValue value = new CTutorialObjectValue(data);
			tutorialObjectTable.Add(System.Convert.ToInt32(data[0]), value);
		}
	}

	public static CTutorialGameobjectRepo GetGameobjectRepo(int id)
	{
		// An unknown id throws KeyNotFoundException from the indexer.
		return CTutorialGameobjectRepo.GetRepo(tutorialObjectTable[id].repoName);
	}
}
