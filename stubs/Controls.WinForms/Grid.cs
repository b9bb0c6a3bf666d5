// Stand-in for the Windows Forms control suite that can't be had (no registry serves it):
// the data grid, over the Windows Forms DataGridView, with only the members the parts call.
// A grid control shows its main view; the view's columns become DataGridView columns bound by
// field name, and the view raises its focus, style, custom-draw and edit events from the grid's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.Data {
	public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
	public enum ColumnSortOrder { None, Ascending, Descending }

	/// <summary>Maps the rows a view shows (row handles) to the records of its data source.</summary>
	public class DataController {
		public const int InvalidRow = int.MinValue;
		readonly ColumnView view;
		internal DataController(ColumnView view) { this.view = view; }
		IList List {
			get {
				DataGridView grid = view.GridControl;
				if(grid == null || grid.DataSource == null || grid.BindingContext == null) return null;
				return ((CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember]).List;
			}
		}
		public int GetListSourceRowIndex(int rowHandle) {
			object row = view.GetRow(rowHandle);
			IList list = List;
			return row == null || list == null ? InvalidRow : list.IndexOf(row);
		}
		public object GetRowByListSourceIndex(int listSourceRow) {
			IList list = List;
			return list != null && listSourceRow >= 0 && listSourceRow < list.Count ? list[listSourceRow] : null;
		}
		public int GetControllerRow(int listSourceRow) {
			object record = GetRowByListSourceIndex(listSourceRow);
			if(record == null) return InvalidRow;
			for(int i = 0; i < view.DataRowCount; i++) if(object.Equals(view.GetRow(i), record)) return i;
			return InvalidRow;
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Columns {
	public class OptionsColumn : DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ViewBaseOptions {
		public bool AllowEdit { get; set; } = true;
		public bool ReadOnly { get; set; }
		public bool FixedWidth { get; set; }
		public bool ShowCaption { get; set; } = true;
		public bool AllowSize { get; set; } = true;
		public bool AllowMove { get; set; } = true;
		public bool AllowSort { get; set; } = true;
		public bool AllowFocus { get; set; } = true;
		public bool ShowInCustomizationForm { get; set; } = true;
	}

	/// <summary>A column of a grid view: which field of the records it shows, and how.</summary>
	public partial class GridColumn : Component {
		int visibleIndex = -1, placed;
		static int placings;
		public GridColumn() {
			OptionsColumn = new OptionsColumn();
			AppearanceCell = new AppearanceObject();
			AppearanceHeader = new AppearanceObject();
			DisplayFormat = new FormatInfo();
			Width = 75;
		}
		public ColumnView View { get; internal set; }
		public string Name { get; set; }
		public string Caption { get; set; }
		public string FieldName { get; set; }
		public int Width { get; set; }
		public int MinWidth { get; set; }
		public int MaxWidth { get; set; }
		public int AbsoluteIndex { get { return View == null ? -1 : View.Columns.IndexOf(this); } }
		/// <summary>A column placed at a visible index another column holds comes before it (the suite moves the others on).</summary>
		public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value; placed = ++placings; if(View != null) View.OnColumnsChanged(); } }
		internal int CompareVisibleIndex(GridColumn other) { return visibleIndex != other.visibleIndex ? visibleIndex.CompareTo(other.visibleIndex) : other.placed.CompareTo(placed); }
		public bool Visible { get { return visibleIndex >= 0; } set { if(value != Visible) VisibleIndex = value ? (View == null ? 0 : View.VisibleColumnCount) : -1; } }
		public OptionsColumn OptionsColumn { get; private set; }
		public AppearanceObject AppearanceCell { get; private set; }
		public AppearanceObject AppearanceHeader { get; private set; }
		public FormatInfo DisplayFormat { get; private set; }
		public FormatInfo GroupFormat { get; } = new FormatInfo();
		public Views.Base.ShowButtonModeEnum ShowButtonMode { get; set; }
		public RepositoryItem ColumnEdit { get; set; }
		public DevExpress.ZenmeRix.Controls.Data.UnboundColumnType UnboundType { get; set; }
		public DevExpress.ZenmeRix.Controls.Data.ColumnSortOrder SortOrder { get; set; }
		public string ToolTip { get; set; }
		public ColumnGroupInterval GroupInterval { get; set; }
		public object Tag { get; set; }
		public string GetCaption() { return string.IsNullOrEmpty(Caption) ? FieldName : Caption; }
		public override string ToString() { return GetCaption(); }
	}

	public class GridColumnCollection : CollectionBase {
		readonly ColumnView view;
		internal GridColumnCollection(ColumnView view) { this.view = view; }
		public GridColumn this[int index] { get { return (GridColumn)List[index]; } }
		public GridColumn this[string fieldName] { get { return ColumnByFieldName(fieldName); } }
		public int Add(GridColumn column) { return List.Add(column); }
		public GridColumn AddField(string fieldName) { GridColumn c = new GridColumn { FieldName = fieldName, Caption = fieldName }; Add(c); c.Visible = true; return c; }
		public GridColumn AddVisible(string fieldName, string caption) { GridColumn c = AddField(fieldName); c.Caption = caption; return c; }
		public void AddRange(GridColumn[] columns) { foreach(GridColumn c in columns) List.Add(c); }
		public int IndexOf(GridColumn column) { return List.IndexOf(column); }
		public GridColumn ColumnByFieldName(string fieldName) { foreach(GridColumn c in List) if(c.FieldName == fieldName) return c; return null; }
		public GridColumn ColumnByName(string name) { foreach(GridColumn c in List) if(c.Name == name) return c; return null; }
		protected override void OnInsertComplete(int index, object value) { ((GridColumn)value).View = view; view.OnColumnsChanged(); }
		protected override void OnRemoveComplete(int index, object value) { ((GridColumn)value).View = null; view.OnColumnsChanged(); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ViewInfo {
	/// <summary>What is under a point of a grid view.</summary>
	public class BaseHitInfo {
		public GridColumn Column { get; internal set; }
		public int RowHandle { get; internal set; } = DevExpress.ZenmeRix.Controls.Data.DataController.InvalidRow;
		public Point HitPoint { get; internal set; }
		public bool InColumn { get; internal set; }
		public bool InRow { get { return RowHandle != DevExpress.ZenmeRix.Controls.Data.DataController.InvalidRow; } }
		public bool InRowCell { get { return InRow && Column != null; } }
	}

	public class ColumnHeaderCustomDrawEventArgs : EventArgs {
		public ColumnHeaderCustomDrawEventArgs(Graphics graphics, GridColumn column, Rectangle bounds, AppearanceObject appearance) {
			Graphics = graphics; Cache = new GraphicsCache(graphics); Column = column; Bounds = bounds; Appearance = appearance;
		}
		public Graphics Graphics { get; private set; }
		public GraphicsCache Cache { get; private set; }
		public GridColumn Column { get; private set; }
		public Rectangle Bounds { get; private set; }
		public AppearanceObject Appearance { get; private set; }
		public bool Handled { get; set; }
	}
	public delegate void ColumnHeaderCustomDrawEventHandler(object sender, ColumnHeaderCustomDrawEventArgs e);
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	public class FocusedRowChangedEventArgs : EventArgs {
		public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
		public int PrevFocusedRowHandle { get; private set; }
		public int FocusedRowHandle { get; private set; }
	}
	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

	public class CellValueChangedEventArgs : EventArgs {
		public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
		public int RowHandle { get; private set; }
		public GridColumn Column { get; private set; }
		public object Value { get; private set; }
	}
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	public class RowCellCustomDrawEventArgs : EventArgs {
		public RowCellCustomDrawEventArgs(Graphics graphics, int rowHandle, GridColumn column, object cellValue, string displayText, Rectangle bounds, AppearanceObject appearance) {
			Graphics = graphics; Cache = new GraphicsCache(graphics); RowHandle = rowHandle; Column = column; CellValue = cellValue; DisplayText = displayText; Bounds = bounds; Appearance = appearance;
		}
		public Graphics Graphics { get; private set; }
		public GraphicsCache Cache { get; private set; }
		public int RowHandle { get; private set; }
		public GridColumn Column { get; private set; }
		public object CellValue { get; private set; }
		public string DisplayText { get; set; }
		public Rectangle Bounds { get; private set; }
		public AppearanceObject Appearance { get; private set; }
		public bool Handled { get; set; }
	}
	public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

	/// <summary>A view of a grid: its columns and rows, shown by the grid control it belongs to.</summary>
	public partial class ColumnView : BaseView {
		internal GridControl grid;
		int lockUpdate;
		public ColumnView() {
			Columns = new GridColumnCollection(this);
			DataController = new DevExpress.ZenmeRix.Controls.Data.DataController(this);
			Appearance = new AppearanceObject();
		}
		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public event CellValueChangedEventHandler CellValueChanged;
		public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
		public event CustomColumnDataEventHandler CustomUnboundColumnData;
		public event CancelEventHandler ShowingEditor;
		public event EventHandler ShownEditor;
		public string Name { get; set; }
		public GridColumnCollection Columns { get; private set; }
		public DevExpress.ZenmeRix.Controls.Data.DataController DataController { get; private set; }
		public AppearanceObject Appearance { get; private set; }
		public object Images { get; set; }
		public GridControl GridControl {
			get { return grid; }
			set { if(value != null && value.MainView == null) value.MainView = this; else grid = value; }
		}
		public GridColumn FocusedColumn {
			get { return grid == null || grid.CurrentCell == null ? null : grid.Columns[grid.CurrentCell.ColumnIndex].Tag as GridColumn; }
			set { DataGridViewColumn c = grid == null || value == null ? null : grid.FindColumn(value); if(c != null && grid.CurrentCell != null) grid.CurrentCell = grid.Rows[grid.CurrentCell.RowIndex].Cells[c.Index]; }
		}
		/// <summary>The control that edits the focused cell while it is being edited.</summary>
		public Control ActiveEditor { get { return grid == null ? null : grid.EditingControl; } }
		public void ShowEditor() { if(grid != null) grid.BeginEdit(true); }
		public bool PostEditor() { return grid == null || grid.CommitEdit(DataGridViewDataErrorContexts.Commit); }
		public void CloseEditor() { if(grid != null) grid.EndEdit(); }
		public void BestFitColumns() { if(grid != null) grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells); }
		internal bool RaiseShowingEditor() { CancelEventArgs e = new CancelEventArgs(); if(ShowingEditor != null) ShowingEditor(this, e); return !e.Cancel; }
		internal void RaiseShownEditor() { if(ShownEditor != null) ShownEditor(this, EventArgs.Empty); }
		/// <summary>The value of an unbound column, asked of CustomUnboundColumnData.</summary>
		internal object GetUnboundValue(int rowHandle, GridColumn column) {
			if(CustomUnboundColumnData == null) return null;
			CustomColumnDataEventArgs e = new CustomColumnDataEventArgs(column, DataController.GetListSourceRowIndex(rowHandle), null, true);
			CustomUnboundColumnData(this, e);
			return e.Value;
		}
		internal void SetUnboundValue(int rowHandle, GridColumn column, object value) {
			if(CustomUnboundColumnData != null) CustomUnboundColumnData(this, new CustomColumnDataEventArgs(column, DataController.GetListSourceRowIndex(rowHandle), value, false));
		}
		internal int VisibleColumnCount { get { int n = 0; foreach(GridColumn c in Columns) if(c.Visible) n++; return n; } }
		public void BeginUpdate() { lockUpdate++; }
		public void EndUpdate() { if(--lockUpdate <= 0) { lockUpdate = 0; OnColumnsChanged(); } }
		internal void OnColumnsChanged() { if(lockUpdate == 0 && grid != null) grid.BuildColumns(); }
		public int DataRowCount { get { return grid == null ? 0 : grid.Rows.Count - (grid.AllowUserToAddRows ? 1 : 0); } }
		public int RowCount { get { return DataRowCount; } }
		public bool IsValidRowHandle(int rowHandle) { return rowHandle >= 0 && rowHandle < DataRowCount; }
		public bool IsGroupRow(int rowHandle) { return false; }
		public object GetRow(int rowHandle) { return IsValidRowHandle(rowHandle) ? grid.Rows[rowHandle].DataBoundItem : null; }
		public object GetFocusedRow() { return GetRow(FocusedRowHandle); }
		public object GetRowCellValue(int rowHandle, GridColumn column) {
			if(!IsValidRowHandle(rowHandle) || column == null) return null;
			DataGridViewColumn c = grid.FindColumn(column);
			if(c != null) return grid.Rows[rowHandle].Cells[c.Index].Value;
			object row = GetRow(rowHandle);
			PropertyDescriptor p = row == null ? null : TypeDescriptor.GetProperties(row)[column.FieldName];
			return p == null ? null : p.GetValue(row);
		}
		public object GetRowCellValue(int rowHandle, string fieldName) { return GetRowCellValue(rowHandle, Columns.ColumnByFieldName(fieldName) ?? new GridColumn { FieldName = fieldName }); }
		public object GetFocusedRowCellValue(GridColumn column) { return GetRowCellValue(FocusedRowHandle, column); }
		public object GetFocusedRowCellValue(string fieldName) { return GetRowCellValue(FocusedRowHandle, fieldName); }
		public void SetRowCellValue(int rowHandle, GridColumn column, object value) {
			DataGridViewColumn c = grid == null || !IsValidRowHandle(rowHandle) ? null : grid.FindColumn(column);
			if(c != null) grid.Rows[rowHandle].Cells[c.Index].Value = value;
		}
		public string GetRowCellDisplayText(int rowHandle, GridColumn column) { return GetDisplayText(rowHandle, column, GetRowCellValue(rowHandle, column)); }
		internal string GetDisplayText(int rowHandle, GridColumn column, object value) {
			string text = column.ColumnEdit != null ? column.ColumnEdit.GetDisplayText(value) : value == null ? string.Empty : column.DisplayFormat.GetDisplayText(value);
			if(CustomColumnDisplayText == null) return text;
			CustomColumnDisplayTextEventArgs e = new CustomColumnDisplayTextEventArgs(rowHandle, column, value);
			e.DisplayText = text;
			CustomColumnDisplayText(this, e);
			return e.DisplayText;
		}
		/// <summary>The row with the focus; setting it moves the grid's current cell.</summary>
		public int FocusedRowHandle {
			get { return grid == null || grid.CurrentCell == null ? DevExpress.ZenmeRix.Controls.Data.DataController.InvalidRow : grid.CurrentCell.RowIndex; }
			set {
				if(grid == null || !IsValidRowHandle(value)) return;
				int column = grid.CurrentCell == null ? FirstVisibleColumnIndex() : grid.CurrentCell.ColumnIndex;
				if(column >= 0) grid.CurrentCell = grid.Rows[value].Cells[column];
			}
		}
		int FirstVisibleColumnIndex() { foreach(DataGridViewColumn c in grid.Columns) if(c.Visible) return c.Index; return -1; }
		public int TopRowIndex {
			get { return grid == null ? 0 : Math.Max(0, grid.FirstDisplayedScrollingRowIndex); }
			set { if(grid != null && IsValidRowHandle(value)) grid.FirstDisplayedScrollingRowIndex = value; }
		}
		public void MoveNext() { FocusedRowHandle = Math.Min(DataRowCount - 1, FocusedRowHandle + 1); }
		public void MovePrev() { FocusedRowHandle = Math.Max(0, FocusedRowHandle - 1); }
		public void MoveFirst() { FocusedRowHandle = 0; }
		public void MoveLast() { FocusedRowHandle = DataRowCount - 1; }
		public int SelectedRowsCount { get { return grid == null ? 0 : grid.SelectedRows.Count > 0 ? grid.SelectedRows.Count : grid.CurrentCell == null ? 0 : 1; } }
		public int[] GetSelectedRows() {
			if(grid == null) return new int[0];
			List<int> rows = new List<int>();
			foreach(DataGridViewRow r in grid.SelectedRows) rows.Add(r.Index);
			if(rows.Count == 0 && grid.CurrentCell != null) rows.Add(grid.CurrentCell.RowIndex);
			rows.Sort();
			return rows.ToArray();
		}
		public void RefreshData() { if(grid != null) grid.Refresh(); }
		/// <summary>Writes the columns' order, width and visibility to an XML file.</summary>
		public void SaveLayoutToXml(string xmlFile) {
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Layout");
			doc.AppendChild(root);
			foreach(GridColumn c in Columns) {
				XmlElement e = doc.CreateElement("Column");
				e.SetAttribute("Name", c.Name ?? c.FieldName);
				e.SetAttribute("VisibleIndex", c.VisibleIndex.ToString());
				e.SetAttribute("Width", c.Width.ToString());
				root.AppendChild(e);
			}
			doc.Save(xmlFile);
		}
		/// <summary>Reads back what SaveLayoutToXml wrote; columns the file does not name keep their layout.</summary>
		public void RestoreLayoutFromXml(string xmlFile) {
			XmlDocument doc = new XmlDocument();
			doc.Load(xmlFile);
			BeginUpdate();
			try {
				foreach(XmlElement e in doc.DocumentElement.SelectNodes("Column")) {
					string name = e.GetAttribute("Name");
					GridColumn c = Columns.ColumnByName(name) ?? Columns.ColumnByFieldName(name);
					if(c == null) continue;
					int value;
					if(int.TryParse(e.GetAttribute("VisibleIndex"), out value)) c.VisibleIndex = value;
					if(int.TryParse(e.GetAttribute("Width"), out value)) c.Width = value;
				}
			} finally { EndUpdate(); }
		}
		internal void RaiseFocusedRowChanged(int prev, int handle) { if(FocusedRowChanged != null) FocusedRowChanged(this, new FocusedRowChangedEventArgs(prev, handle)); }
		internal void RaiseCellValueChanged(int rowHandle, GridColumn column, object value) { if(CellValueChanged != null) CellValueChanged(this, new CellValueChangedEventArgs(rowHandle, column, value)); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.ViewInfo {
	public class GridHitInfo : BaseHitInfo { }

	public class PopupMenuShowingEventArgs : EventArgs {
		public PopupMenuShowingEventArgs(GridHitInfo hitInfo, ContextMenuStrip menu) { HitInfo = hitInfo; Menu = menu; Allow = true; }
		public GridHitInfo HitInfo { get; private set; }
		public ContextMenuStrip Menu { get; set; }
		public GridMenuType MenuType { get { return HitInfo.InColumn ? GridMenuType.Column : HitInfo.InRow ? GridMenuType.Row : GridMenuType.User; } }
		public Point Point { get { return HitInfo.HitPoint; } }
		public bool Allow { get; set; }
	}
	public enum GridMenuType { User, Summary, Column, Group, Row }
	public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid {
	public class RowStyleEventArgs : EventArgs {
		public RowStyleEventArgs(int rowHandle, AppearanceObject appearance) { RowHandle = rowHandle; Appearance = appearance; }
		public int RowHandle { get; private set; }
		public AppearanceObject Appearance { get; private set; }
		public bool HighPriority { get; set; }
	}
	public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

	public class CustomRowCellEditEventArgs : EventArgs {
		public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem item) { RowHandle = rowHandle; Column = column; RepositoryItem = item; }
		public int RowHandle { get; private set; }
		public GridColumn Column { get; private set; }
		public RepositoryItem RepositoryItem { get; set; }
	}
	public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

	public class RowClickEventArgs : MouseEventArgs {
		public RowClickEventArgs(MouseEventArgs e, int rowHandle) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { RowHandle = rowHandle; }
		public int RowHandle { get; private set; }
		public bool Handled { get; set; }
	}
	public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);

	public class GridOptionsView : ViewBaseOptions {
		public bool ShowIndicator { get; set; } = true;
		public bool RowAutoHeight { get; set; }
		public bool ShowGroupPanel { get; set; } = true;
		public bool ColumnAutoWidth { get; set; } = true;
		public bool ShowColumnHeaders { get; set; } = true;
		public bool ShowDetailButtons { get; set; } = true;
	}
	public class GridOptionsBehavior : ViewBaseOptions { public bool Editable { get; set; } = true; public bool ReadOnly { get; set; } }
	public class GridOptionsSelection : ViewBaseOptions {
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool UseIndicatorForSelection { get; set; } = true;
		public bool MultiSelect { get; set; }
	}
	public class GridOptionsNavigation : ViewBaseOptions { public bool UseTabKey { get; set; } = true; public bool AutoFocusNewRow { get; set; } }
	public class OptionsLayoutColumns { public bool StoreLayout { get; set; } = true; }
	public class OptionsLayoutGrid : ViewBaseOptions {
		public bool StoreDataSettings { get; set; } = true;
		public OptionsLayoutColumns Columns { get; } = new OptionsLayoutColumns();
	}

	/// <summary>A form that lists the hidden columns of a view; checking one shows it again.</summary>
	public class CustomizationForm : Form {
		readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
		public CustomizationForm(GridView view) {
			Text = "Customization";
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			ShowInTaskbar = false;
			Size = new Size(180, 240);
			Controls.Add(list);
			foreach(GridColumn c in view.Columns) list.Items.Add(c, c.Visible);
			list.ItemCheck += (s, e) => ((GridColumn)list.Items[e.Index]).Visible = e.NewValue == CheckState.Checked;
		}
	}

	/// <summary>A view that shows records as rows and fields as columns.</summary>
	public class GridView : ColumnView {
		CustomizationForm customizationForm;
		public GridView() {
			OptionsView = new GridOptionsView();
			OptionsBehavior = new GridOptionsBehavior();
			OptionsSelection = new GridOptionsSelection();
			OptionsNavigation = new GridOptionsNavigation();
			OptionsLayout = new OptionsLayoutGrid();
			OptionsMenu = new GridOptionsMenu();
			OptionsCustomization = new GridOptionsCustomization();
		}
		public GridView(GridControl grid) : this() { if(grid != null) grid.MainView = this; }
		public event RowStyleEventHandler RowStyle;
		public event RowCellCustomDrawEventHandler CustomDrawCell;
		public event ColumnHeaderCustomDrawEventHandler CustomDrawColumnHeader;
		public event CustomRowCellEditEventHandler CustomRowCellEdit;
		public event CustomRowCellEditEventHandler CustomRowCellEditForEditing;
		public event PopupMenuShowingEventHandler PopupMenuShowing;
		public event EventHandler ShowCustomizationForm;
		public event EventHandler HideCustomizationForm;
		public event MouseEventHandler MouseMove;
		public event RowClickEventHandler RowClick;
		public GridOptionsView OptionsView { get; private set; }
		public GridOptionsBehavior OptionsBehavior { get; private set; }
		public GridOptionsSelection OptionsSelection { get; private set; }
		public GridOptionsNavigation OptionsNavigation { get; private set; }
		public OptionsLayoutGrid OptionsLayout { get; private set; }
		public GridOptionsMenu OptionsMenu { get; private set; }
		public GridOptionsCustomization OptionsCustomization { get; private set; }
		public CustomizationForm CustomizationForm { get { return customizationForm; } }
		public void ColumnsCustomization() {
			if(customizationForm != null && !customizationForm.IsDisposed) { customizationForm.Activate(); return; }
			customizationForm = new CustomizationForm(this);
			customizationForm.FormClosed += delegate { if(HideCustomizationForm != null) HideCustomizationForm(this, EventArgs.Empty); };
			customizationForm.Show(grid == null ? null : grid.FindForm());
			if(ShowCustomizationForm != null) ShowCustomizationForm(this, EventArgs.Empty);
		}
		public void DestroyCustomization() { if(customizationForm != null) customizationForm.Close(); }
		public GridHitInfo CalcHitInfo(Point pt) {
			GridHitInfo hit = new GridHitInfo { HitPoint = pt };
			if(grid == null) return hit;
			DataGridView.HitTestInfo info = grid.HitTest(pt.X, pt.Y);
			if(info.ColumnIndex >= 0) hit.Column = grid.Columns[info.ColumnIndex].Tag as GridColumn;
			if(info.Type == DataGridViewHitTestType.ColumnHeader) hit.InColumn = true;
			if(info.RowIndex >= 0 && info.Type == DataGridViewHitTestType.Cell || info.Type == DataGridViewHitTestType.RowHeader) hit.RowHandle = info.RowIndex;
			return hit;
		}
		/// <summary>The editor settings of a cell: CustomRowCellEdit's answer, else the column's.</summary>
		public RepositoryItem GetRowCellRepositoryItem(int rowHandle, GridColumn column) {
			CustomRowCellEditEventArgs e = new CustomRowCellEditEventArgs(rowHandle, column, column.ColumnEdit);
			if(CustomRowCellEdit != null) CustomRowCellEdit(this, e);
			return e.RepositoryItem;
		}
		internal RepositoryItem GetEditingRepositoryItem(int rowHandle, GridColumn column) {
			RepositoryItem item = GetRowCellRepositoryItem(rowHandle, column);
			if(CustomRowCellEditForEditing == null) return item;
			CustomRowCellEditEventArgs e = new CustomRowCellEditEventArgs(rowHandle, column, item);
			CustomRowCellEditForEditing(this, e);
			return e.RepositoryItem;
		}
		internal void RaiseRowStyle(RowStyleEventArgs e) { if(RowStyle != null) RowStyle(this, e); }
		internal void RaiseCustomDrawCell(RowCellCustomDrawEventArgs e) { if(CustomDrawCell != null) CustomDrawCell(this, e); }
		internal void RaiseCustomDrawColumnHeader(ColumnHeaderCustomDrawEventArgs e) { if(CustomDrawColumnHeader != null) CustomDrawColumnHeader(this, e); }
		internal bool HasCustomDraw { get { return CustomDrawCell != null || CustomDrawColumnHeader != null; } }
		internal void RaisePopupMenuShowing(PopupMenuShowingEventArgs e) { if(PopupMenuShowing != null) PopupMenuShowing(this, e); }
		internal void RaiseMouseMove(MouseEventArgs e) {
			if(MouseMove != null) MouseMove(this, e);
			if(grid == null) return;
			mousePoint = e.Location;
			BaseHitInfo hint = GetHintObjectInfo();
			string tip = hint != null && hint.Column != null && hint.InColumn ? hint.Column.ToolTip : null;
			if(grid.ToolTipText != (tip ?? string.Empty)) grid.ShowHint(tip);
		}
		Point mousePoint;
		/// <summary>What the mouse is over, for its hint; an override returns null to show none.</summary>
		protected virtual BaseHitInfo GetHintObjectInfo() { return CalcHitInfo(mousePoint); }
		internal void RaiseRowClick(RowClickEventArgs e) { if(RowClick != null) RowClick(this, e); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid {
	/// <summary>
	/// A data grid over the Windows Forms DataGridView. It shows its main view: each visible
	/// column of the view is a DataGridView column bound to the column's field.
	/// </summary>
	public partial class GridControl : DataGridView, ISupportInitialize {
		ColumnView mainView;
		int lastFocusedRow = DevExpress.ZenmeRix.Controls.Data.DataController.InvalidRow;
		public GridControl() {
			AutoGenerateColumns = false;
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			BackgroundColor = SystemColors.Window;
			ViewCollection = new List<BaseView>();
			LookAndFeel = new UserLookAndFeel();
			ReadOnly = false;
		}
		public UserLookAndFeel LookAndFeel { get; private set; }
		public List<BaseView> ViewCollection { get; private set; }
		public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
		public bool UseEmbeddedNavigator { get; set; }
		public ToolTipController ToolTipController { get; set; }
		public ColumnView MainView {
			get { return mainView; }
			set {
				if(mainView != null) mainView.grid = null;
				mainView = value;
				if(value != null) { value.grid = this; if(!ViewCollection.Contains(value)) ViewCollection.Add(value); }
				BuildColumns();
			}
		}
		public ColumnView FocusedView { get { return mainView; } }
		public const int InvalidRowHandle = DevExpress.ZenmeRix.Controls.Data.DataController.InvalidRow;
		readonly ToolTip hint = new ToolTip();
		internal string ToolTipText { get; private set; } = string.Empty;
		internal void ShowHint(string text) {
			ToolTipText = text ?? string.Empty;
			if(ToolTipText.Length == 0) hint.Hide(this); else hint.Show(ToolTipText, this, PointToClient(MousePosition) + new Size(10, 18));
		}
		public void BeginInit() { }
		public void EndInit() { BuildColumns(); }
		public void ForceInitialize() { BuildColumns(); }
		/// <summary>A view without columns of its own shows a column for each field of the bound list's items.</summary>
		protected override void OnDataSourceChanged(EventArgs e) {
			if(mainView != null && mainView.Columns.Count == 0 && DataSource != null)
				foreach(PropertyDescriptor field in TypeDescriptor.GetProperties(ListBindingHelper.GetListItemType(DataSource, DataMember))) mainView.Columns.AddField(field.Name);
			base.OnDataSourceChanged(e);
		}
		GridView View { get { return mainView as GridView; } }
		internal DataGridViewColumn FindColumn(GridColumn column) {
			foreach(DataGridViewColumn c in Columns) if(c.Tag == column) return c;
			return null;
		}
		/// <summary>Makes one DataGridView column for each visible column of the main view.</summary>
		internal void BuildColumns() {
			Columns.Clear();
			if(mainView == null) return;
			List<GridColumn> visible = new List<GridColumn>();
			foreach(GridColumn c in mainView.Columns) if(c.Visible) visible.Add(c);
			visible.Sort((a, b) => a.CompareVisibleIndex(b));
			GridView view = View;
			foreach(GridColumn c in visible) {
				DataGridViewColumn column = c.ColumnEdit is RepositoryItemCheckEdit ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
				RepositoryItemLookUpEdit lookUp = c.ColumnEdit as RepositoryItemLookUpEdit;
				if(lookUp != null) column = new DataGridViewComboBoxColumn { DataSource = lookUp.DataSource, DisplayMember = lookUp.DisplayMember, ValueMember = lookUp.ValueMember };
				column.Tag = c;
				if(c.UnboundType == DevExpress.ZenmeRix.Controls.Data.UnboundColumnType.Bound) column.DataPropertyName = c.FieldName;
				column.HeaderText = c.OptionsColumn.ShowCaption ? c.GetCaption() : string.Empty;
				column.Width = c.Width;
				column.ReadOnly = !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly || view != null && !view.OptionsBehavior.Editable;
				column.Resizable = c.OptionsColumn.FixedWidth || !c.OptionsColumn.AllowSize ? DataGridViewTriState.False : DataGridViewTriState.True;
				if(c.OptionsColumn.FixedWidth) column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
				column.SortMode = c.OptionsColumn.AllowSort ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
				if(c.AppearanceCell.Options.UseTextOptions) column.DefaultCellStyle.Alignment = ToAlignment(c.AppearanceCell.TextOptions);
				if(c.AppearanceHeader.Options.UseTextOptions) column.HeaderCell.Style.Alignment = ToAlignment(c.AppearanceHeader.TextOptions);
				Columns.Add(column);
			}
			if(view != null) {
				RowHeadersVisible = view.OptionsView.ShowIndicator;
				ColumnHeadersVisible = view.OptionsView.ShowColumnHeaders;
				AutoSizeColumnsMode = view.OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
				AutoSizeRowsMode = view.OptionsView.RowAutoHeight ? DataGridViewAutoSizeRowsMode.AllCells : DataGridViewAutoSizeRowsMode.None;
				MultiSelect = view.OptionsSelection.MultiSelect;
				StandardTab = !view.OptionsNavigation.UseTabKey;
			}
		}
		static DataGridViewContentAlignment ToAlignment(TextOptions t) {
			int row = t.VAlignment == VertAlignment.Top ? 0 : t.VAlignment == VertAlignment.Bottom ? 2 : 1;
			int col = t.HAlignment == HorzAlignment.Center ? 1 : t.HAlignment == HorzAlignment.Far ? 2 : 0;
			return (DataGridViewContentAlignment)(1 << (row * 4 + col));
		}
		protected override void OnCurrentCellChanged(EventArgs e) {
			base.OnCurrentCellChanged(e);
			int row = CurrentCell == null ? DevExpress.ZenmeRix.Controls.Data.DataController.InvalidRow : CurrentCell.RowIndex;
			if(row == lastFocusedRow || mainView == null) return;
			int prev = lastFocusedRow;
			lastFocusedRow = row;
			mainView.RaiseFocusedRowChanged(prev, row);
		}
		protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e) {
			base.OnCellFormatting(e);
			GridColumn column = e.ColumnIndex >= 0 ? Columns[e.ColumnIndex].Tag as GridColumn : null;
			if(mainView == null || column == null || e.RowIndex < 0) return;
			if(column.UnboundType != DevExpress.ZenmeRix.Controls.Data.UnboundColumnType.Bound) e.Value = mainView.GetUnboundValue(e.RowIndex, column);
			if(!(column.ColumnEdit is RepositoryItemCheckEdit) && !(column.ColumnEdit is RepositoryItemLookUpEdit)) { e.Value = mainView.GetDisplayText(e.RowIndex, column, e.Value); e.FormattingApplied = true; }
			else if(e.Value != null && !(e.Value is bool)) { e.Value = ((RepositoryItemCheckEdit)column.ColumnEdit).GetStateByValue(e.Value) == CheckState.Checked; e.FormattingApplied = true; }
			GridView view = View;
			if(view == null) return;
			AppearanceObject appearance = new AppearanceObject();
			appearance.Assign(column.AppearanceCell);
			view.RaiseRowStyle(new RowStyleEventArgs(e.RowIndex, appearance));
			if(appearance.Options.UseBackColor) e.CellStyle.BackColor = appearance.BackColor;
			if(appearance.Options.UseForeColor) e.CellStyle.ForeColor = appearance.ForeColor;
			if(appearance.Options.UseFont) e.CellStyle.Font = appearance.Font;
		}
		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e) {
			base.OnCellPainting(e);
			GridView view = View;
			GridColumn column = e.ColumnIndex >= 0 ? Columns[e.ColumnIndex].Tag as GridColumn : null;
			if(view == null || column == null || !view.HasCustomDraw) return;
			AppearanceObject appearance = new AppearanceObject { BackColor = e.CellStyle.BackColor, ForeColor = e.CellStyle.ForeColor, Font = e.CellStyle.Font };
			if(e.RowIndex < 0) {
				ColumnHeaderCustomDrawEventArgs h = new ColumnHeaderCustomDrawEventArgs(e.Graphics, column, e.CellBounds, appearance);
				view.RaiseCustomDrawColumnHeader(h);
				e.Handled = h.Handled;
				return;
			}
			e.PaintBackground(e.CellBounds, true);
			RowCellCustomDrawEventArgs c = new RowCellCustomDrawEventArgs(e.Graphics, e.RowIndex, column, view.GetRowCellValue(e.RowIndex, column), Convert.ToString(e.FormattedValue), e.CellBounds, appearance);
			view.RaiseCustomDrawCell(c);
			e.Handled = c.Handled;
		}
		protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e) {
			base.OnCellBeginEdit(e);
			if(mainView != null && !mainView.RaiseShowingEditor()) e.Cancel = true;
		}
		protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e) {
			base.OnEditingControlShowing(e);
			if(mainView != null) mainView.RaiseShownEditor();
		}
		protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e) {
			base.OnCellMouseClick(e);
			GridView view = View;
			if(view != null && e.RowIndex >= 0) view.RaiseRowClick(new RowClickEventArgs(e, e.RowIndex));
		}
		protected override void OnCellValueChanged(DataGridViewCellEventArgs e) {
			base.OnCellValueChanged(e);
			GridColumn column = e.ColumnIndex >= 0 ? Columns[e.ColumnIndex].Tag as GridColumn : null;
			if(mainView != null && column != null && e.RowIndex >= 0 && column.UnboundType != DevExpress.ZenmeRix.Controls.Data.UnboundColumnType.Bound)
				mainView.SetUnboundValue(e.RowIndex, column, Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
			if(mainView != null && column != null && e.RowIndex >= 0) mainView.RaiseCellValueChanged(e.RowIndex, column, Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
		}
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			GridView view = View;
			if(view == null || e.Button != MouseButtons.Right) return;
			PopupMenuShowingEventArgs args = new PopupMenuShowingEventArgs(view.CalcHitInfo(e.Location), ContextMenuStrip);
			view.RaisePopupMenuShowing(args);
			if(args.Allow && args.Menu != null && args.Menu != ContextMenuStrip) args.Menu.Show(this, e.Location);
		}
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			GridView view = View;
			if(view != null) view.RaiseMouseMove(e);
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);
	public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);
}
