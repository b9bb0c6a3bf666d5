using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Collections {
	/// <summary>
	/// A hashtable for tables that start small and may grow large. Lookups go by the comparer
	/// given, or by the keys' own equality.
	/// </summary>
	public class AdaptiveHashtable : Hashtable {
		public AdaptiveHashtable() {
		}
		public AdaptiveHashtable(IEqualityComparer comparer) : base(comparer) {
		}
		/// <summary>
		/// The value stored under the key; false when the key is absent, which tells a stored null
		/// apart from a missing entry.
		/// </summary>
		public bool TryGetValue(object key, out object value) {
			if(key != null && ContainsKey(key)) {
				value = this[key];
				return true;
			}
			value = null;
			return false;
		}
	}

	/// <summary>
	/// Creates the dictionaries that the caches use.
	/// </summary>
	public static class DictionaryFactory {
		public static Hashtable CreateAdaptiveHash() {
			return new AdaptiveHashtable();
		}
		public static Hashtable CreateAdaptiveHash(IEqualityComparer comparer) {
			return new AdaptiveHashtable(comparer);
		}
		public static IDictionary<TKey, TValue> CreateAdaptive<TKey, TValue>() {
			return new Dictionary<TKey, TValue>();
		}
		public static IDictionary<TKey, TValue> CreateAdaptive<TKey, TValue>(IEqualityComparer<TKey> comparer) {
			return new Dictionary<TKey, TValue>(comparer);
		}
	}
}
