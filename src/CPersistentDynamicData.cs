/*
 * Static values kept across scenes: a travel destination, a travel flag, and a string-to-double
 * map.
 */
using System.Collections.Generic;

public class CPersistentDynamicData
{
	public static string destination = string.Empty;
	public static bool hasTravel = false;

	private static Dictionary<string, double> dynamicMap = new Dictionary<string, double>();

	public static void SaveToDynamicMap(string key, double value)
	{
		dynamicMap[key] = value;
	}

	public static double GetFromDynamicMap(string key)
	{
		// A key that was never saved throws KeyNotFoundException.
		return dynamicMap[key];
	}
}
