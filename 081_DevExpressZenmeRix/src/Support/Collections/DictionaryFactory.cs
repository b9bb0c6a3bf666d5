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
