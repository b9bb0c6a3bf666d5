/*
 * Adds two helpers: a dictionary lookup that builds and stores a missing value once, and a join of
 * each non-empty span's substring separated by a character.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Text;

namespace DevExpress.IntelliRush.Core.Filtering {
	internal static class IDictionaryExtensions {
		public static V GetOrAdd<K, V>(this IDictionary<K, V> dictionary, K key, Func<K, V> function) {
			V result;
			if (!dictionary.TryGetValue(key, out result)) {
				result = function(key);
				dictionary.Add(key, result);
			}
			return result;
		}
	}

	public static class SpanExt {
		public static IEnumerable<Span> EmptyArray { get { return new Span[0];} }

		public static string ToString(this IEnumerable<Span> parts, string source, char ch) {
			String result = "";
			foreach (Span span in parts)
				if (!span.IsEmpty) {
					String s = source.Substring(span.Start, span.Length);
					result += s + ch.ToString();
				}

			// Strips the separator appended after the last piece; e.g. spans "ab" and "cd" with
			// ',' give "ab,cd".
			if (!String.IsNullOrEmpty(result))
				result = result.Remove(result.Length - 1, 1);

			return result;
		}
	}
}
