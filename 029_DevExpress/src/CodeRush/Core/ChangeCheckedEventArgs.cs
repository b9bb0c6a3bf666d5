/*
 * Passes a checked change and its items to handlers. The items sequence is stored as passed, not
 * copied, so enumerating it reads whatever the caller's sequence yields at that time.
 */
using System;
namespace DevExpress.CodeRush.Core {
	public class ChangeCheckedEventArgs : EventArgs {
		private ChangeDescriptor _Change;
		private System.Collections.Generic.IEnumerable<ChangeDescriptorItem> _Items;
		public ChangeCheckedEventArgs(ChangeDescriptor change, System.Collections.Generic.IEnumerable<ChangeDescriptorItem> items) {
			_Change = change;
			_Items = items;
		}
		public ChangeDescriptor Change { get { return _Change; } }
		public System.Collections.Generic.IEnumerable<ChangeDescriptorItem> Items { get { return _Items; } }
	}
}
