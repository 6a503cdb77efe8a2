/*
 * Copies key-value pairs from one dictionary into another, overwriting on a key clash, and builds
 * a fresh merged dictionary from several sources in order.
 */
using System.Collections.Generic;

namespace EVDAFEN
{
	public static class DictionaryExtensions {

		public static void InplaceMerge<TKey,TValue>(this IDictionary<TKey,TValue> pIntoDict, IDictionary<TKey,TValue> pFromDict)
		{
			foreach (KeyValuePair<TKey, TValue> pair in pFromDict) {
				pIntoDict[pair.Key] = pair.Value;
			}
		}

		public static Dictionary<TKey,TValue> Merge<TKey,TValue>(this IDictionary<TKey,TValue> pFirst, params IDictionary<TKey,TValue>[] pDictionaries)
		{
			// Later sources win, so {a:1} merged with {a:2} gives a:2, and none of the input
			// dictionaries is changed.
			Dictionary<TKey, TValue> ret = new Dictionary<TKey, TValue>();
			ret.InplaceMerge(pFirst);
			foreach (IDictionary<TKey, TValue> dict in pDictionaries)
				ret.InplaceMerge(dict);
			return ret;
		}
	}
}
