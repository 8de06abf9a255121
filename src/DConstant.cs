/*
 * Loads the "Constant" table from the text returned by DData.DecryptData into the static
 * constantTable and answers typed lookups against it. LoadData must run before any getter, and a
 * reload replaces every entry. Each non-empty row after the header becomes one key/value pair.
 * GetFloatValueOf and GetIntValueOf both go through GetDoubleValueOf, so all three parse the
 * stored text the same way and differ only in the final cast.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CConstantKey
{
	public string id;

	public CConstantKey(string[] data)
	{
		this.id = data[0];
	}

	public CConstantKey(string id)
	{
		this.id = id;
	}
}

public class DConstant
{
	public static Dictionary<CConstantKey, CConstantValue> constantTable = new Dictionary<CConstantKey, CConstantValue>(new CConstantComparer());

	public static void LoadData()
	{
		// Clearing first makes a reload replace the old entries instead of merging with them.
		constantTable.Clear();
		string text = DData.DecryptData("Constant");
		// Splitting on both '\r' and '\n' turns each "\r\n" into an empty entry between the two
		// characters, which the length check below skips.
		string[] lines = text.Split(new char[]
		{
			'\n',
			'\r'
		});
		// Starts at 1 because row 0 is the column header.
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Length != 0)
			{
				string[] data = lines[i].Split(new char[]
				{
					'|'
				});
				// The indexer is used instead of Add, so a repeated key overwrites the earlier row
				// rather than throwing.
				DConstant.constantTable[new CConstantKey(data)] = new CConstantValue(data);
			}
		}
	}

	public static bool GetFloatValueOf(string key, out float value)
	{
		double result;
		bool found = GetDoubleValueOf(key, out result);
		// On a miss or a parse failure, result is 0, so value is 0f and the method returns false.
		value = (float)result;
		return found;
	}

	public static bool GetIntValueOf(string key, out int value)
	{
		double result;
		bool found = GetDoubleValueOf(key, out result);
		// The cast truncates toward zero: a stored "2.9" gives 2 and "-2.9" gives -2.
		value = (int)result;
		return found;
	}

	public static bool GetDoubleValueOf(string key, out double value)
	{
		CConstantValue constant;
		// Needed because the && short-circuits: when the key is missing, TryParse never runs and
		// the out parameter would otherwise be unassigned.
		value = 0;
		// The invariant culture makes "1.5" read as 1.5 even on devices whose locale uses a comma
		// as the decimal separator.
		return constantTable.TryGetValue(new CConstantKey(key), out constant)
			&& double.TryParse(constant.value, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}
}
