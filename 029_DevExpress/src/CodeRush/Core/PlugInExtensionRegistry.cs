/*
 * Maps each category string to its PlugInExtensionCollection. Add records a category both in the
 * hash table and in an ordered list, so the integer indexer follows insertion order. The string
 * indexer instead creates an empty collection for an unknown category on first lookup, and such
 * categories are reachable only by name. Clear detaches every extension from its parent collection
 * but keeps the collections themselves.
 */
using System;
using System.Collections;

using DevExpress.ZenmeRix.Collections;

namespace DevExpress.CodeRush.Core {
	internal class	PlugInExtensionRegistry {
		ArrayList _Categories;
		Hashtable _Collections;

		internal PlugInExtensionRegistry() {
		}
		ArrayList Categories {
			get {
				if (_Categories == null)
					_Categories = new ArrayList();
				return _Categories;
			}
		}
		Hashtable Collections {
			get {
				if (_Collections == null) {
					_Collections = DictionaryFactory.CreateAdaptiveHash();
				}
				return _Collections;
			}
		}
		public int Add(string category, PlugInExtensionCollection value) {
			if (category == null) throw new ArgumentNullException("category");
			if (value == null) throw new ArgumentNullException("value");

			Collections.Add(category, value);
			// Returns the category's position in the ordered list, for use with the integer
			// indexer.
			return Categories.Add(category);
		}
		public void Clear() {
			IEnumerator myEnumerator = _Collections.GetEnumerator();
			while(myEnumerator.MoveNext()) {
				DictionaryEntry de = (DictionaryEntry)myEnumerator.Current;
				PlugInExtensionCollection extensions = this[de.Key.ToString()];
				if (extensions != null)
					foreach(PlugInExtension extension in extensions)
						extension.ParentCollection = null;
			}
		}
		public PlugInExtensionCollection this[int index] {
			get { return (PlugInExtensionCollection)Collections[Categories[index]]; }
		}
		public PlugInExtensionCollection this[string category] {
			get {
				if (category == null) throw new ArgumentNullException("category");
				if (category.Length == 0) throw new ArgumentException("Value cannot be an empty string.", "category");
				// Lookup never returns null for a non-empty category; an unknown one gets a new
				// empty collection stored under that name.
				if (Collections.ContainsKey(category) == false) {
					Collections.Add(category, new PlugInExtensionCollection(category));
				}
				return (PlugInExtensionCollection)Collections[category];
			}
		}
	}
}
