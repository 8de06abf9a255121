/*
 * Builds localizationTable from the "Localization" text, mapping each numeric id in column 0 to a
 * dictionary of language-to-text pairs. The header row supplies the language code for each column
 * after the first. Each call clears and rebuilds the whole table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DLocalization
{
	public static Dictionary<int, Dictionary<string, string>> localizationTable = new Dictionary<int, Dictionary<string, string>>();

	// Every language is kept: the language popups show their texts in the language being picked.
	public static void LoadDataAllOnly()
	{
		UpdateData(string.Empty);
	}

	public static void UpdateData(string language)
	{
		localizationTable.Clear();
		string text = DData.DecryptData("Localization");
		string[] lines = text.Split(new char[]
		{
			'\n',
			'\r'
		});
		// Column j of every row is filed under languages[j]; column 0 of the header lines up with
		// the ids and is never used as a language.
		string[] languages = lines[0].Split(new char[]
		{
			'|'
		});
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length != 0)
			{
				string[] data = lines[i].Split(new char[]
				{
					'|'
				});
				Dictionary<string, string> texts = new Dictionary<string, string>();
				// Stopping at the shorter of the two lengths means a short row just lacks some
				// languages, and columns beyond the header are dropped. With header "ID|en|fr" and
				// row "5|Hi|Salut", id 5 maps to en "Hi" and fr "Salut".
				for (int j = 1; j < data.Length && j < languages.Length; j++)
				{
					texts[languages[j]] = data[j];
				}
				// Uses the indexer, so a repeated id keeps the last row.
				DLocalization.localizationTable[Convert.ToInt32(data[0])] = texts;
			}
		}
	}
}
