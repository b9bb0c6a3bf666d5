using System;
using System.Collections;
using System.ComponentModel;

namespace DX_PlugInManager
{
	/// <summary>
	/// The plug-in manager grid's rows: one record per plug-in assembly, as a binding list that tells
	/// the grid of every added, removed and changed row. A new row is a record of this list.
	/// </summary>
	public class GridIBindingListRecords : CollectionBase, IBindingList
	{
		ListChangedEventHandler _ListChanged;

		public GridIBindingListRecord this[int index]
		{
			get { return (GridIBindingListRecord)List[index]; }
		}

		public int Add(GridIBindingListRecord record)
		{
			return List.Add(record);
		}

		public int IndexOf(GridIBindingListRecord record)
		{
			return List.IndexOf(record);
		}

		/// <summary>
		/// Hands every row's edits to its assembly.
		/// </summary>
		public void SaveChanges()
		{
			foreach (GridIBindingListRecord record in List)
				record.SaveChanges();
		}

		internal void OnListChanged(ListChangedEventArgs e)
		{
			if (_ListChanged != null)
				_ListChanged(this, e);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
		}

		protected override void OnClearComplete()
		{
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		#region IBindingList
		public event ListChangedEventHandler ListChanged
		{
			add { _ListChanged += value; }
			remove { _ListChanged -= value; }
		}

		object IBindingList.AddNew()
		{
			GridIBindingListRecord record = new GridIBindingListRecord(this);
			List.Add(record);
			return record;
		}

		bool IBindingList.AllowNew { get { return true; } }
		bool IBindingList.AllowEdit { get { return true; } }
		bool IBindingList.AllowRemove { get { return true; } }
		bool IBindingList.SupportsChangeNotification { get { return true; } }
		bool IBindingList.SupportsSearching { get { return false; } }
		bool IBindingList.SupportsSorting { get { return false; } }
		bool IBindingList.IsSorted { get { return false; } }
		PropertyDescriptor IBindingList.SortProperty { get { return null; } }
		ListSortDirection IBindingList.SortDirection { get { return ListSortDirection.Ascending; } }

		void IBindingList.AddIndex(PropertyDescriptor property) { }
		void IBindingList.RemoveIndex(PropertyDescriptor property) { }
		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) { throw new NotSupportedException(); }
		void IBindingList.RemoveSort() { throw new NotSupportedException(); }
		int IBindingList.Find(PropertyDescriptor property, object key) { throw new NotSupportedException(); }
		#endregion
	}
}
