/*
 * Loads the "TutorialMaskObject" table into a static dictionary keyed by integer id. Each row
 * names a repo and gives a tutorial group, a progress number and a mask type string. Callers can
 * list every mask id, and can resolve an id to its object through CTutorialGameobjectRepo.GetRepo.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CTutorialMaskObjectValue
{
	public string repoName;
	public int tutorialGroup;
	public int tutorialProgress;
	public string maskType;

	public CTutorialMaskObjectValue(string[] data)
	{
		this.repoName = data[1];
		this.tutorialGroup = System.Convert.ToInt32(data[2]);
		this.tutorialProgress = System.Convert.ToInt32(data[3]);
		this.maskType = data[4];
	}
}

public class DTutorialMaskObject
{
	public static Dictionary<int, CTutorialMaskObjectValue> tutorialMaskObjectTable = new Dictionary<int, CTutorialMaskObjectValue>();

	public static void LoadData()
	{
		tutorialMaskObjectTable.Clear();
		string text = DData.DecryptData("TutorialMaskObject");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			CTutorialMaskObjectValue value = new CTutorialMaskObjectValue(data);
			tutorialMaskObjectTable.Add(System.Convert.ToInt32(data[0]), value);
		}
	}

	public static int[] GetMaskIds()
	{
		// ToArray builds a new array on each call, so callers can change it without touching the
		// table.
		return tutorialMaskObjectTable.Keys.ToArray();
	}

	public static CTutorialGameobjectRepo GetGameobjectRepo(int id)
	{
		return CTutorialGameobjectRepo.GetRepo(tutorialMaskObjectTable[id].repoName);
	}
}
