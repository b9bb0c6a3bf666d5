/*
 * Restores vertical grid rows from serialized layout data by reusing existing rows where possible.
 * StartDeserializing copies the grid's current rows into a static pool, FindRowsItem takes a row
 * out of that pool by its stored "Name", CreateRowsItem builds a new row from the stored type ID,
 * and SetItemIndex appends each resulting row to the target collection. EndDeserializing disposes
 * what is left in the pool and resets it, so it must follow StartDeserializing.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows {
	using System;
	using DevExpress.ZenmeRix.Controls.Utils.Serializing;
	using DevExpress.ZenmeRix.Controls.Utils.Serializing.Helpers;
	internal class RowXtraDeserializer {
		/// <summary>
		/// Static, so every call shares one pool of not-yet-matched rows.
		/// </summary>
		static RowCollection rows = null;
		internal static void StartDeserializing(VGridRows gridRows) {
			rows = new RowCollection();
			gridRows.RecursiveCopy(rows);
		}
		internal static void EndDeserializing() {
			rows.Dispose();
			rows = null;
		}
		[XtraDeserializingEvent]
		internal static void ClearRows(XtraItemEventArgs e) {
		}
		[XtraCreateItemEvent]
		internal static object CreateRowsItem(XtraItemEventArgs e, VGridControlBase vGrid) {
			string s = e.Item.ChildProperties["XtraRowTypeID"].Value.ToString();
			BaseRow row = null;
			// Example: "1" yields an editor row made by the grid; any number other than 0, 1 or 2
			// throws.
			switch(Convert.ToInt32(s)) {
				case RowTypeIdConsts.CategoryRowTypeId:
					row = new CategoryRow();
					break;
				case RowTypeIdConsts.EditorRowTypeId:
					row = vGrid.CreateEditorRow();
					break;
				case RowTypeIdConsts.MultiEditorRowTypeId:
					row = new MultiEditorRow();
					break;
				default:
					throw new InvalidCastException();
			}
			return row;
		}
		[XtraFindItemEvent]
		internal static object FindRowsItem(XtraItemEventArgs e) {
			// The pool is null before StartDeserializing and after EndDeserializing.
			if(rows == null) return null;
			if(e.Item.ChildProperties == null) return null;
			string s = null;
			XtraPropertyInfo pi = e.Item.ChildProperties["Name"];
			if(pi != null && pi.Value != null) s = pi.Value.ToString();
			// Unnamed rows can never be matched against the pool.
			if(s == null || s == string.Empty) return null;
			return rows.ExtractItem(s);
		}
		[XtraSetItemIndexEvent]
		internal static void SetItemIndex(XtraSetItemIndexEventArgs e) {
			VGridRows rows = e.Collection as VGridRows;
			if(rows == null) return;
			BaseRow row = e.Item.Value as BaseRow;
			if(row == null) return;
			rows.Add(row);
		}
	}
	public class RowTypeIdConsts {
		public const int CategoryRowTypeId = 0;
		public const int EditorRowTypeId = 1;
		public const int MultiEditorRowTypeId = 2;
	}
	public class RowCollection : System.Collections.ArrayList, IDisposable {
		public BaseRow this[int index] {
			get { return (BaseRow)base[index]; }
		}
		/// <summary>
		/// Removing the match stops one pooled row being returned twice; with duplicate names, the
		/// earliest is returned first.
		/// </summary>
		public BaseRow ExtractItem(string name) {
			for(int i = 0; i < Count; i++) {
				BaseRow row = this[i];
				if(row.Name == name) {
					this.RemoveAt(i);
					return row;
				}
			}
			return null;
		}
		#region IDisposable implementation
		public void Dispose() {
			for(int i = 0; i < Count; i++) {
				BaseRow row = this[i];
				// Only rows whose Rows is null are disposed here.
				if(row.Rows == null) row.Dispose();
			}
			Clear();
		}
		#endregion
	}
}
