/*
 * Three event argument classes carry per-row data to grid event handlers. Each one has an internal
 * SetArgs or GoTo that resets all of its fields, so a single instance can be reused from row to
 * row. Values that come from the view's data controller (list source index, row handle and row
 * object) are looked up only when first read. They are then cached until the next reset.
 */
using System;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.Data;
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	public class CustomColumnDisplayTextEventArgs : EventArgs {
		private GridColumn column;
		/// <summary>
		/// listSourceRow uses DataController.InvalidRow to mean the value has not been computed
		/// yet.
		/// </summary>
		private int rowHandle, listSourceRow;
		private string displayText;
		private object _value;
		public CustomColumnDisplayTextEventArgs(int rowHandle, GridColumn column, object _value) {
			SetArgs(rowHandle, column, _value, string.Empty);
		}
		public object Value { get { return _value; } }
		public GridColumn Column { get { return column; } }
		public int RowHandle { get { return rowHandle; } }
		public int ListSourceRowIndex {
			get {
				// The lookup goes through column.View's data controller only when the row handle
				// is valid and a view exists. Otherwise the value stays InvalidRow, so the check
				// runs again on every read.
				if(listSourceRow == DataController.InvalidRow) listSourceRow = (RowHandle != DataController.InvalidRow && column.View != null) ? column.View.DataController.GetListSourceRowIndex(RowHandle) : DataController.InvalidRow;
				return listSourceRow;
			}
		}
		public string DisplayText { get { return displayText; } set { displayText = value; } }
		internal void SetArgs(int rowHandle, GridColumn column, object _value, string displayText) {
			this.column = column; this.rowHandle = rowHandle; 
			this._value = _value; this.displayText = displayText;
			// Clearing the cache here makes ListSourceRowIndex recompute for the new row; without
			// it, the index of the previous row would be returned.
			listSourceRow = DataController.InvalidRow;
		}
	}
	public class RowFilterEventArgs : EventArgs {
		int listSourceRow;
		bool handled, visible;
		/// <summary>
		/// Handled goes back to false and Visible back to true for each row, so one row's handler
		/// decision is not carried over to the next.
		/// </summary>
		internal void GoTo(int listSourceRow) {
			this.listSourceRow = listSourceRow; handled = false; visible = true;
		}
		public RowFilterEventArgs(int listSourceRow) {
			GoTo(listSourceRow);
		}
		public bool Handled { get { return handled; } set { handled = value; } }
		public bool Visible { get { return visible; } set { visible = value; } }
		public int ListSourceRow { get { return listSourceRow; } }
	}
	public class CustomColumnDataEventArgs : EventArgs {
		GridColumn column = null;
		int listSourceRow;
		int rowHandle = DataController.InvalidRow;
		object _value = null;
		bool isGetAction = true;
		object row = null;
		public CustomColumnDataEventArgs(GridColumn column, int listSourceRow, object _value, bool isGetAction) {
			this.isGetAction = isGetAction;
			this.column = column; this.listSourceRow = listSourceRow;
			rowHandle = DataController.InvalidRow;
			this._value = _value;
		}
		public GridColumn Column { get { return this.column; } }
		public int ListSourceRowIndex { get { return this.listSourceRow; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("To identify a row, use the e.Row or e.ListSourceRowIndex parameter. See the documentation, to learn more.")]
		public int RowHandle {
			get {
				if(rowHandle == DataController.InvalidRow) {
					// This converts the list source index back to a controller row handle and
					// caches it in the same way.
					rowHandle = (listSourceRow != DataController.InvalidRow && column.View != null) ? column.View.DataController.GetControllerRow(listSourceRow) : DataController.InvalidRow;
				}
				return rowHandle;
			}
		}
		public object Row {
			get {
				// A null row counts as not cached, so a lookup that returns null is repeated on
				// each read.
				if(row != null) return row;
				if(column.View != null) {
					row = column.View.DataController.GetRowByListSourceIndex(listSourceRow);
				}
				return row;
			}
		}
		public bool IsGetData { get { return isGetAction; } }
		public bool IsSetData { get { return !IsGetData; } }
		public object Value { get { return _value; } set { _value = value; } }
		internal void SetArgs(GridColumn column, int listSourceRow, object _value, bool isGetAction) {
			this.column = column;
			this.listSourceRow = listSourceRow;
			this.rowHandle = DataController.InvalidRow;
			this._value = _value;
			this.isGetAction = isGetAction;
			// Clearing row and rowHandle makes the lazy getters fetch again for the new
			// listSourceRow.
			this.row = null;
		}
	}
}
