/*
 * Loads the "TutorialGuiding" table into a static dictionary keyed by integer id. Each row names a
 * repo and holds an arrow direction, a distance and an animation transition value.
 * GetGameobjectRepo turns an id into whatever CTutorialGameobjectRepo.GetRepo returns for that
 * row's repo name.
 */
using System.Collections.Generic;
using UnityEngine;

public class CTutorialGuidingValue
{
	public string repoName;
	public int arrowDir;
	public float distance;
	public float animTransition;

	public CTutorialGuidingValue(string[] data)
	{
		this.repoName = data[1];
		this.arrowDir = System.Convert.ToInt32(data[2]);
		this.distance = System.Convert.ToSingle(data[3], System.Globalization.CultureInfo.InvariantCulture);
		this.animTransition = System.Convert.ToSingle(data[4], System.Globalization.CultureInfo.InvariantCulture);
	}
}

public class DTutorialGuiding
{
	public static Dictionary<int, CTutorialGuidingValue> tutorialGuidingTable = new Dictionary<int, CTutorialGuidingValue>();

	public static void LoadData()
	{
		tutorialGuidingTable.Clear();
		string text = DData.DecryptData("TutorialGuiding");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			CTutorialGuidingValue value = new CTutorialGuidingValue(data);
			tutorialGuidingTable.Add(System.Convert.ToInt32(data[0]), value);
		}
	}

	public static CTutorialGameobjectRepo GetGameobjectRepo(int id)
	{
		// An unknown id throws KeyNotFoundException before GetRepo is reached.
		return CTutorialGameobjectRepo.GetRepo(tutorialGuidingTable[id].repoName);
	}
}
