using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser {
	public static class HashtableUtils {
		/// <summary>
		/// A table keyed by names: for a case-insensitive language, names that differ only in case
		/// are the same key.
		/// </summary>
		public static Hashtable CreateHashtable(bool caseSensitive) {
			return caseSensitive ? new Hashtable() : new Hashtable(StringComparer.OrdinalIgnoreCase);
		}
	}
}
