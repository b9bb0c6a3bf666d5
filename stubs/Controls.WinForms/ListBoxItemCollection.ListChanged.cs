// Stand-in for the control suite's list box items (not served): the list's changes are reported through ListChanged.
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {
	public partial class ListBoxItemCollection {
		/// <summary>Raised after an item is added, inserted or removed, or the list is cleared.</summary>
		public event ListChangedEventHandler ListChanged;
		void OnListChanged(ListChangedType type, int index) {
			if(ListChanged != null)
				ListChanged(this, new ListChangedEventArgs(type, index));
		}
		public new int Add(object item) { int index = base.Add(item); OnListChanged(ListChangedType.ItemAdded, index); return index; }
		public new void AddRange(object[] items) { base.AddRange(items); OnListChanged(ListChangedType.Reset, -1); }
		public new void Insert(int index, object item) { base.Insert(index, item); OnListChanged(ListChangedType.ItemAdded, index); }
		public new void RemoveAt(int index) { base.RemoveAt(index); OnListChanged(ListChangedType.ItemDeleted, index); }
		public new void Clear() { base.Clear(); OnListChanged(ListChangedType.Reset, -1); }
	}
}
