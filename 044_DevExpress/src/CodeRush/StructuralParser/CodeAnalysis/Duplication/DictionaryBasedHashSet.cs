/*
 * Set semantics on top of a Dictionary: the keys are the members and every value is null, so add,
 * remove, membership and enumeration all go through the key collection, in whatever order the
 * dictionary yields its keys.
 */
using System.Collections.Generic;
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	public class DictionaryBasedHashSet<T> : IEnumerable<T> {
		private Dictionary<T, object> _Data;

		public DictionaryBasedHashSet() {
			_Data = new Dictionary<T, object>();
		}

		public DictionaryBasedHashSet(IEnumerable<T> items) {
			_Data = ConvertToDictionary(items);
		}

		static Dictionary<T, object> ConvertToDictionary(IEnumerable<T> elements) {
			Dictionary<T, object> result = new Dictionary<T, object>();
			foreach (T element in elements) {
				result.Add(element, null);
			}
			return result;
		}

		public void Add(T item) {
			// Dictionary.Add throws on a duplicate or null key, so adding an item twice, or giving
			// the constructor a sequence with repeats, throws rather than being ignored.
			_Data.Add(item, null);
		}

		public void Remove(T item) {
			_Data.Remove(item);
		}

		public bool Contains(T item) {
			return _Data.ContainsKey(item);
		}

		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator() {
			return _Data.Keys.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		#endregion
	}
}
