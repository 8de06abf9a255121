/*
 * Loads the "TutorialDialog" table into a static dictionary keyed by integer id, each row holding
 * dialog, keyword and showType integers and a Y position.
 */
using System.Collections.Generic;

public class CTutorialDialogValue
{
	public int dialog;
	public int keyword;
	public int showType;
	public float posY;

	public CTutorialDialogValue(string[] data)
	{
		this.dialog = System.Convert.ToInt32(data[1]);
		this.keyword = System.Convert.ToInt32(data[2]);
		this.showType = System.Convert.ToInt32(data[3]);
		// Invariant culture keeps "0.5" parsing as one half even on devices whose locale uses a
		// comma as the decimal separator.
		this.posY = System.Convert.ToSingle(data[4], System.Globalization.CultureInfo.InvariantCulture);
	}
}

public class DTutorialDialog
{
	public static Dictionary<int, CTutorialDialogValue> tutorialDialogTable = new Dictionary<int, CTutorialDialogValue>();

	public static void LoadData()
	{
		tutorialDialogTable.Clear();
		string text = DData.DecryptData("TutorialDialog");
		string[] lines = text.Split(new char[] { '\n', '\r' });
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length == 0)
			{
				continue;
			}
			string[] data = lines[i].Split(new char[] { '|' });
			CTutorialDialogValue value = new CTutorialDialogValue(data);
			tutorialDialogTable.Add(System.Convert.ToInt32(data[0]), value);
		}
	}

	public static CTutorialDialogValue GetTutorialDialogById(int id)
	{
		// The indexer throws KeyNotFoundException for an unknown id rather than returning null.
		return tutorialDialogTable[id];
	}
}
