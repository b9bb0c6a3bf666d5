using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Wpf.Filtering {
	/// <summary>Where a pattern was found in a name: the ranges (start, length) that a view highlights; Empty when none.</summary>
	public sealed class Matches {
		public static readonly Matches Empty = new Matches(new KeyValuePair<int, int>[0]);
		public Matches(IList<KeyValuePair<int, int>> ranges) {
			Ranges = ranges;
		}
		public IList<KeyValuePair<int, int>> Ranges { get; }
		public bool IsEmpty => Ranges.Count == 0;
	}

	/// <summary>Finds a pattern in names.</summary>
	public interface IStringMatcher {
		string Pattern { get; }
		Matches Matches(string text);
	}

	/// <summary>A symbol found by a filter, with where its name matched.</summary>
	public interface IFilteredSymbol {
		Matches Matches { get; }
	}

	/// <summary>
	/// Finds the pattern as a part of the name (at its start only, with atStartOnly), compared as given;
	/// an empty pattern matches nothing.
	/// </summary>
	public class DefaultMatcher : IStringMatcher {
		readonly bool atStartOnly;
		readonly StringComparison comparison;

		public DefaultMatcher(string pattern, bool atStartOnly, StringComparison comparison) {
			Pattern = pattern ?? string.Empty;
			this.atStartOnly = atStartOnly;
			this.comparison = comparison;
		}
		public string Pattern { get; }
		public Matches Matches(string text) {
			if (Pattern.Length == 0 || string.IsNullOrEmpty(text))
				return Filtering.Matches.Empty;
			int index = text.IndexOf(Pattern, comparison);
			if (index < 0 || (atStartOnly && index > 0))
				return Filtering.Matches.Empty;
			return new Matches(new[] { new KeyValuePair<int, int>(index, Pattern.Length) });
		}
	}

	public static class FilteringExt {
		/// <summary>Adds the item to the list (a null one is left out), locking the list where several tasks fill it.</summary>
		public static void SafeAdd<T>(this IList<T> list, T item) where T : class {
			if (item == null)
				return;
			lock (list)
				list.Add(item);
		}
	}
}
