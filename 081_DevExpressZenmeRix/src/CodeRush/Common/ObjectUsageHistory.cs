namespace DevExpress.CodeRush.Common {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Counts how often each item (named by a string) was picked, on its own and within a context
	/// (e.g. the set of items it was picked from), so that lists can be ranked by use.
	/// Kept in a settings page as one line per count: context, item and count, tab-separated.
	/// </summary>
	public class ObjectUsageHistoryWithContext {
		const string STR_Section = "Usage";
		const string STR_Key = "Counts";
		readonly Dictionary<string, int> _Usage = new Dictionary<string, int>();

		static string Key(string context, string item) {
			return (context ?? string.Empty) + "\t" + (item ?? string.Empty);
		}

		/// <summary>The number of items and item-context pairs that have been used.</summary>
		public int Count {
			get { return _Usage.Count; }
		}

		public void Use(string item) {
			Use(string.Empty, item);
		}
		public void Use(string context, string item) {
			string key = Key(context, item);
			int count;
			_Usage.TryGetValue(key, out count);
			_Usage[key] = count + 1;
		}
		/// <summary>How often the item was used in the context (the empty context: on its own).</summary>
		public int GetUsage(string context, string item) {
			int count;
			_Usage.TryGetValue(Key(context, item), out count);
			return count;
		}
		public void Clear() {
			_Usage.Clear();
		}
		public void Load(IDecoupledStorage storage) {
			_Usage.Clear();
			if (storage == null)
				return;
			string[] lines = storage.ReadStrings(STR_Section, STR_Key);
			if (lines == null)
				return;
			foreach (string line in lines) {
				string[] parts = line.Split('\t');
				int count;
				if (parts.Length == 3 && int.TryParse(parts[2], out count))
					_Usage[Key(parts[0], parts[1])] = count;
			}
		}
		public void Save(IDecoupledStorage storage) {
			if (storage == null)
				return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> entry in _Usage)
				lines.Add(entry.Key + "\t" + entry.Value);
			storage.WriteStrings(STR_Section, STR_Key, lines.ToArray());
		}
	}

	/// <summary>
	/// Sorts items most used first: by their use in the given context, then by their use on their
	/// own. Each item is looked up by the string ToComparableItem gives for it.
	/// </summary>
	public class ObjectUsageComparer : IComparer {
		readonly ObjectUsageHistoryWithContext _History;
		readonly string _Context;

		public ObjectUsageComparer(ObjectUsageHistoryWithContext history, string context) {
			_History = history;
			_Context = context ?? string.Empty;
		}

		/// <summary>The name the history counts the item under; by default its text.</summary>
		public virtual object ToComparableItem(object obj) {
			return obj == null ? string.Empty : obj.ToString();
		}

		public int Compare(object x, object y) {
			if (_History == null)
				return 0;
			string left = Convert.ToString(ToComparableItem(x));
			string right = Convert.ToString(ToComparableItem(y));
			int result = _Context.Length == 0 ? 0 : _History.GetUsage(_Context, right).CompareTo(_History.GetUsage(_Context, left));
			if (result == 0)
				result = _History.GetUsage(string.Empty, right).CompareTo(_History.GetUsage(string.Empty, left));
			return result;
		}
	}
}
