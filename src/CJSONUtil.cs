/*
 * Parses JSON text into string-keyed dictionaries. GetIntValueFromKey scans the parsed list in
 * order and converts the first value found under the key to an int.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public class CJSONUtil {
	// a JSON object, or an array of them, as dictionaries
	public static List<Dictionary<string, object>> GetListFromJSON(string json) {
		JToken token = JToken.Parse(json);
		IEnumerable<JToken> items = (token is JArray) ? token.Children() : new JToken[] { token };
		return items.Select(t => t.ToObject<Dictionary<string, object>>()).ToList();
	}

	public static int GetIntValueFromKey(string json, string key) {
		foreach (Dictionary<string, object> element in GetListFromJSON(json)) {
			if (element.ContainsKey(key)) {
				return System.Convert.ToInt32(element[key]);
			}
		}
		// No dictionary holding the key, including an empty array, gives 0, the same as a stored
		// 0.
		return 0;
	}
}
