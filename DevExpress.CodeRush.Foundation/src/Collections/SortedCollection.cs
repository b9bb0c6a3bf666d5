using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExpress.CodeRush.Platform.Collections {
	/// <summary>A collection kept in the order of its comparer: each item goes in at its place.</summary>
	public class SortedCollection<T> : Collection<T> {
		readonly IComparer<T> comparer;
		public SortedCollection(IComparer<T> comparer) {
			this.comparer = comparer ?? Comparer<T>.Default;
		}
		protected override void InsertItem(int index, T item) {
			int position = 0;
			while (position < Count && comparer.Compare(this[position], item) <= 0)
				position++;
			base.InsertItem(position, item);
		}
		/// <summary>Adds the item at its place; a null item is left out.</summary>
		public void SafeAdd(T item) {
			if (item != null)
				Add(item);
		}
	}
}
