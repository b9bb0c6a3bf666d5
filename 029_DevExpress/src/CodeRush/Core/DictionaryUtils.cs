using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Lookups over dictionaries that Dictionary itself lacks.
	/// </summary>
	public static class DictionaryUtils {
		/// <summary>
		/// The keys of the entries that match, in the dictionary's enumeration order.
		/// </summary>
		public static List<TKey> FindAllKeys<TKey, TValue>(IDictionary<TKey, TValue> dictionary, Predicate<KeyValuePair<TKey, TValue>> match) {
			List<TKey> keys = new List<TKey>();
			if (dictionary == null)
				return keys;
			foreach (KeyValuePair<TKey, TValue> pair in dictionary)
				if (match(pair))
					keys.Add(pair.Key);
			return keys;
		}
	}
}
