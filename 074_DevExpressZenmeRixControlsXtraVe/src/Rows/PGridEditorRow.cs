/*
 * Editor row whose child rows are a PGridVirtualRows collection, with that collection's loaded
 * flag exposed as a serialized property hidden from designers.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows.Collections;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows {
	public class PGridEditorRow : EditorRow {
		public PGridEditorRow() : this(string.Empty) { }
		public PGridEditorRow(string fieldName) : base(fieldName) { }
		/// <summary>
		/// Reads and writes ChildRows.IsLoadedCore directly, so the flag is stored in the child
		/// collection rather than the row.
		/// </summary>
		[XtraSerializableProperty, Browsable(false), DefaultValue(true), EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsChildRowsLoaded { get { return ChildRows.IsLoadedCore; } set { ChildRows.IsLoadedCore = value; } }
		protected override VGridRows CreateChildRows() { return new PGridVirtualRows(null); }
	}
}
