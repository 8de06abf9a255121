/*
 * Dictionary whose UpdateParam adds a key or overwrites an existing one, where Add would throw on
 * a duplicate.
 */
using System.Collections.Generic;

public class CAnalyticDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
	public void UpdateParam(TKey key, TValue value)
	{
		this[key] = value;
	}
}
