using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.Platform.Collections {
	/// <summary>
	/// Items newest first, kept by the history's options. Items are equal when the newer one says so through
	/// IEquatable&lt;T&gt;, else by Equals.
	/// </summary>
	public class RecentItemsHistory<T> : IEnumerable<T> where T : class {
		readonly List<T> items = new List<T>();
		readonly RecentItemsHistoryOptions options;

		public RecentItemsHistory(RecentItemsHistoryOptions options) {
			this.options = options ?? new RecentItemsHistoryOptions();
		}

		static bool AreEqual(T item, T other) {
			IEquatable<T> equatable = item as IEquatable<T>;
			return equatable != null ? equatable.Equals(other) : Equals(item, other);
		}

		public void Add(T item) {
			if (options.Deduplicate)
				items.RemoveAll(kept => AreEqual(item, kept));
			items.Insert(0, item);
			if (options.ItemsLimit > 0 && items.Count > options.ItemsLimit)
				items.RemoveRange(options.ItemsLimit, items.Count - options.ItemsLimit);
		}

		public IEnumerator<T> GetEnumerator() {
			var seen = new List<T>();
			foreach (T item in items.ToArray()) {
				if (options.EnumerationMode == RecentItemsHistoryEnumerationMode.SkipDuplicateItems && seen.Any(newer => AreEqual(newer, item)))
					continue;
				seen.Add(item);
				yield return item;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
