/*
 * Collects the items added to and removed from a named data dictionary. Internal code fills both
 * lists one item at a time before handlers read them.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public class NamedDataDictionaryChangedEventArgs<TDataType> : EventArgs {
		private List<TDataType> _AddedItems;
		private List<TDataType> _RemovedItems;
		public NamedDataDictionaryChangedEventArgs() {
			_AddedItems = new List<TDataType>();
			_RemovedItems = new List<TDataType>();
		}
		internal void AddAdornment(TDataType item) {
			// Null items are skipped and duplicates are kept. For a value-type TDataType the null
			// test never matches, so every item is added.
			if(item == null) return;
			_AddedItems.Add(item);
		}
		internal void RemoveAdornment(TDataType item) {
			if(item == null) return;
			_RemovedItems.Add(item);
		}
		public IEnumerable<TDataType> AddedItems {
			get { return _AddedItems; }
		}
		public IEnumerable<TDataType> RemovedItems {
			get { return _RemovedItems; }
		}
	}
}
