// Stand-in for the Windows Forms control suite that can't be had (no registry serves it):
// the property grid, over the Windows Forms PropertyGrid, with only the members the parts call.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public class CellValueChangedEventArgs : EventArgs {
		public CellValueChangedEventArgs(string fieldName, object value) { FieldName = fieldName; Value = value; }
		public string FieldName { get; private set; }
		public object Value { get; private set; }
	}
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
}

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid {
	public class PGridOptionsView {
		readonly PropertyGridControl grid;
		internal PGridOptionsView(PropertyGridControl grid) { this.grid = grid; }
		/// <summary>Whether properties are grouped under their categories.</summary>
		public bool ShowRootCategories {
			get { return grid.PropertySort != PropertySort.Alphabetical; }
			set { grid.PropertySort = value ? PropertySort.CategorizedAlphabetical : PropertySort.Alphabetical; }
		}
	}

	/// <summary>Shows and edits the properties of an object; a changed value raises CellValueChanged.</summary>
	public class PropertyGridControl : PropertyGrid, ISupportInitialize {
		public PropertyGridControl() { OptionsView = new PGridOptionsView(this); ToolbarVisible = false; HelpVisible = false; }
		public event DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events.CellValueChangedEventHandler CellValueChanged;
		public PGridOptionsView OptionsView { get; private set; }
		public void BeginInit() { }
		public void EndInit() { }
		/// <summary>Reads the rows again from the selected object.</summary>
		public void RetrieveFields() { Refresh(); }
		protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e) {
			base.OnPropertyValueChanged(e);
			if(CellValueChanged != null) CellValueChanged(this, new DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events.CellValueChangedEventArgs(e.ChangedItem.Label, e.ChangedItem.Value));
		}
	}

	/// <summary>Shows the name and description of the property chosen in a property grid.</summary>
	public class PropertyDescriptionControl : Control {
		PropertyGridControl grid;
		public PropertyDescriptionControl() { SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true); }
		public PropertyGridControl PropertyGrid {
			get { return grid; }
			set {
				if(grid != null) grid.SelectedGridItemChanged -= OnSelectedItemChanged;
				grid = value;
				if(grid != null) grid.SelectedGridItemChanged += OnSelectedItemChanged;
				Invalidate();
			}
		}
		void OnSelectedItemChanged(object sender, SelectedGridItemChangedEventArgs e) { Invalidate(); }
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			GridItem item = grid == null ? null : grid.SelectedGridItem;
			if(item == null || item.PropertyDescriptor == null) return;
			using(Font bold = new Font(Font, FontStyle.Bold)) {
				TextRenderer.DrawText(e.Graphics, item.Label, bold, new Point(2, 2), ForeColor);
				Rectangle text = Rectangle.FromLTRB(2, 4 + bold.Height, Width - 2, Height - 2);
				TextRenderer.DrawText(e.Graphics, item.PropertyDescriptor.Description, Font, text, ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
			}
		}
	}
}
