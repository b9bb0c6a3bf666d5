// Stand-in for the Windows Forms control suite that can't be had (no registry serves it):
// the tree list, a Windows Forms control that holds nodes in columns and paints them itself,
// with only the members the parts call. Expanding, focusing, checking, sorting, in-cell editing
// and the custom-draw events work as the callers expect.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.Operations;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo {
	/// <summary>The rectangles a tree list lays itself out in.</summary>
	public class ViewRects {
		public Rectangle Window;
		public Rectangle Client;
		public Rectangle ClipRectangle;
		public Rectangle ColumnPanel;
		public Rectangle Rows;
		public Rectangle Footer;
		public Rectangle IndicatorBounds;
		public int ColumnTotalWidth;
		public int IndicatorWidth;
	}

	/// <summary>Where one cell of a shown node is painted.</summary>
	public class CellInfo {
		internal CellInfo(TreeListColumn column, Rectangle bounds) { Column = column; Bounds = bounds; }
		public TreeListColumn Column { get; private set; }
		public Rectangle Bounds { get; private set; }
	}

	/// <summary>Where one shown node is painted.</summary>
	public partial class RowInfo {
		internal RowInfo(TreeListNode node, Rectangle bounds, int visibleIndex) { Node = node; Bounds = bounds; VisibleIndex = visibleIndex; }
		public TreeListNode Node { get; private set; }
		public Rectangle Bounds { get; private set; }
		public int VisibleIndex { get; private set; }
		public Rectangle ButtonBounds { get; internal set; }
		public Rectangle CheckBounds { get; internal set; }
		public Rectangle StateImageBounds { get; internal set; }
		public Rectangle SelectImageBounds { get; internal set; }
		public Rectangle DataBounds { get; internal set; }
		/// <summary>The CellInfo of each shown column, in their order.</summary>
		public ArrayList Cells { get; private set; } = new ArrayList();
	}

	public class RowsInfo {
		internal RowsInfo() { Rows = new ArrayList(); }
		/// <summary>The RowInfo of each shown row, from the top.</summary>
		public ArrayList Rows { get; private set; }
		public int IncreaseVisibleRows { get; internal set; }
		public RowInfo this[TreeListNode node] { get { foreach(RowInfo r in Rows) if(r.Node == node) return r; return null; } }
	}

	/// <summary>
	/// Lays out a tree list: the column panel, then one row per shown node from the top node down,
	/// each with its indent, expand button, check box, images and cells.
	/// </summary>
	public class TreeListViewInfo {
		const int IndentWidth = 18, ImageSize = 16;
		public TreeListViewInfo(TreeList treeList) {
			TreeList = treeList;
			ViewRects = new ViewRects();
			RowsInfo = new RowsInfo();
			ColumnsInfo = new List<KeyValuePair<TreeListColumn, Rectangle>>();
		}
		public TreeList TreeList { get; private set; }
		public ViewRects ViewRects { get; private set; }
		public RowsInfo RowsInfo { get; private set; }
		public List<KeyValuePair<TreeListColumn, Rectangle>> ColumnsInfo { get; private set; }
		public bool IsValid { get; private set; }
		public Rectangle EmptyArea { get; private set; }
		public int RowHeight { get { return TreeList.RowHeight > 0 ? TreeList.RowHeight : TreeList.Font.Height + 5; } }
		public int ColumnPanelHeight { get { return TreeList.Font.Height + 8; } }
		public int VisibleRowCount { get { return RowsInfo.Rows.Count; } }
		/// <summary>The height of the preview text below each row; nothing unless ShowPreview is on.</summary>
		public int PreviewHeight { get { return TreeList.OptionsView.ShowPreview ? TreeList.Font.Height * Math.Max(1, TreeList.PreviewLineCount) + 2 : 0; } }
		public void SetInvalid() { IsValid = false; }
		public void CalcViewInfo() {
			CalcViewRects();
			CalcColumnsInfo();
			CalcRowsInfo();
			IsValid = true;
		}
		protected virtual void CalcViewRects() {
			Rectangle window = TreeList.ClientRectangle;
			if(TreeList.VScrollBarVisible) window.Width -= SystemInformation.VerticalScrollBarWidth;
			ViewRects.Window = TreeList.ClientRectangle;
			ViewRects.IndicatorWidth = TreeList.OptionsView.ShowIndicator ? 12 : 0;
			Rectangle client = window;
			ViewRects.Client = client;
			ViewRects.ClipRectangle = client;
			int headerHeight = TreeList.OptionsView.ShowColumns ? ColumnPanelHeight : 0;
			ViewRects.ColumnPanel = new Rectangle(client.X, client.Y, client.Width, headerHeight);
			ViewRects.Footer = new Rectangle(client.X, client.Bottom, client.Width, 0);
			ViewRects.ColumnTotalWidth = client.Width - ViewRects.IndicatorWidth;
		}
		void CalcColumnsInfo() {
			ColumnsInfo.Clear();
			List<TreeListColumn> columns = TreeList.VisibleColumnsList;
			int total = 0;
			foreach(TreeListColumn c in columns) total += c.Width;
			int available = ViewRects.ColumnTotalWidth;
			int x = ViewRects.ColumnPanel.X + ViewRects.IndicatorWidth;
			for(int i = 0; i < columns.Count; i++) {
				int w = columns[i].Width;
				if(TreeList.OptionsView.AutoWidth && total > 0) w = i == columns.Count - 1 ? ViewRects.ColumnPanel.X + ViewRects.IndicatorWidth + available - x : columns[i].Width * available / total;
				columns[i].VisibleWidth = w;
				ColumnsInfo.Add(new KeyValuePair<TreeListColumn, Rectangle>(columns[i], new Rectangle(x, ViewRects.ColumnPanel.Y, w, ViewRects.ColumnPanel.Height)));
				x += w;
			}
		}
		/// <summary>Lays out the rows that fit, from the top shown node.</summary>
		public virtual void CalcRowsInfo() {
			RowsInfo.Rows.Clear();
			int top = ViewRects.ColumnPanel.Bottom;
			ViewRects.Rows = Rectangle.FromLTRB(ViewRects.Client.X, top, ViewRects.Client.Right, ViewRects.Client.Bottom);
			IList<TreeListNode> nodes = TreeList.VisibleNodes;
			int y = top;
			for(int i = TreeList.TopVisibleNodeIndex; i < nodes.Count && y < ViewRects.Client.Bottom; i++) {
				TreeListNode node = nodes[i];
				int height = TreeList.CalcNodeHeightCore(node, RowHeight) + PreviewHeight;
				RowInfo row = new RowInfo(node, new Rectangle(ViewRects.Client.X, y, ViewRects.Client.Width, height), i);
				CalcRowParts(row);
				foreach(KeyValuePair<TreeListColumn, Rectangle> c in ColumnsInfo) row.Cells.Add(new CellInfo(c.Key, GetCellBounds(row, c.Key)));
				RowsInfo.Rows.Add(row);
				y += height;
			}
			EmptyArea = Rectangle.FromLTRB(ViewRects.Client.X, y, ViewRects.Client.Right, ViewRects.Client.Bottom);
		}
		public void BriefCalcRowsInfo() { CalcRowsInfo(); }
		void CalcRowParts(RowInfo row) {
			Rectangle b = row.Bounds;
			int x = b.X + ViewRects.IndicatorWidth + (row.Node.Level + (TreeList.OptionsView.ShowRoot ? 1 : 0)) * IndentWidth;
			if(TreeList.OptionsView.ShowButtons && (TreeList.OptionsView.ShowRoot || row.Node.Level > 0))
				row.ButtonBounds = new Rectangle(x - IndentWidth + (IndentWidth - 9) / 2, b.Y + (b.Height - 9) / 2, 9, 9);
			if(TreeList.OptionsView.ShowCheckBoxes) { row.CheckBounds = new Rectangle(x + 1, b.Y + (b.Height - 13) / 2, 13, 13); x += IndentWidth; }
			if(TreeList.StateImageList != null) { row.StateImageBounds = new Rectangle(x, b.Y + (b.Height - ImageSize) / 2, ImageSize, ImageSize); x += ImageSize + 2; }
			if(TreeList.SelectImageList != null) { row.SelectImageBounds = new Rectangle(x, b.Y + (b.Height - ImageSize) / 2, ImageSize, ImageSize); x += ImageSize + 2; }
			row.DataBounds = Rectangle.FromLTRB(x, b.Y, b.Right, b.Bottom - PreviewHeight);
		}
		/// <summary>The bounds of a cell; the first column starts after the node's indent and images.</summary>
		public Rectangle GetCellBounds(RowInfo row, TreeListColumn column) {
			for(int i = 0; i < ColumnsInfo.Count; i++) {
				if(ColumnsInfo[i].Key != column) continue;
				Rectangle c = ColumnsInfo[i].Value;
				int left = i == 0 ? Math.Max(c.X, row.DataBounds.X) : c.X;
				return Rectangle.FromLTRB(left, row.Bounds.Y, Math.Max(left, c.Right), row.DataBounds.Bottom);
			}
			return Rectangle.Empty;
		}
		/// <summary>How many rows of the given node on fit below it.</summary>
		public int CalcVisibleNodeCount(TreeListNode topNode) {
			int rows = 0, y = ViewRects.ColumnPanel.Bottom;
			IList<TreeListNode> nodes = TreeList.VisibleNodes;
			for(int i = Math.Max(0, nodes.IndexOf(topNode)); i < nodes.Count; i++) {
				y += TreeList.CalcNodeHeightCore(nodes[i], RowHeight) + PreviewHeight;
				if(y > ViewRects.Client.Bottom) break;
				rows++;
			}
			return Math.Max(1, rows);
		}
		public TreeListHitTest GetHitTest(Point pt) {
			TreeListHitTest hit = new TreeListHitTest { MousePoint = pt };
			if(!ViewRects.Window.Contains(pt)) return hit;
			if(ViewRects.ColumnPanel.Contains(pt)) {
				if(pt.X < ViewRects.ColumnPanel.X + ViewRects.IndicatorWidth) { hit.HitInfoType = HitInfoType.ColumnButton; return hit; }
				foreach(KeyValuePair<TreeListColumn, Rectangle> c in ColumnsInfo)
					if(c.Value.Contains(pt)) { hit.HitInfoType = HitInfoType.Column; hit.Column = c.Key; hit.Bounds = c.Value; }
				return hit;
			}
			foreach(RowInfo row in RowsInfo.Rows) {
				if(!row.Bounds.Contains(pt)) continue;
				hit.Node = row.Node;
				hit.RowInfo = row;
				hit.Bounds = row.Bounds;
				if(pt.X < row.Bounds.X + ViewRects.IndicatorWidth) hit.HitInfoType = HitInfoType.RowIndicator;
				else if(row.ButtonBounds.Contains(pt) && row.Node.HasChildren) hit.HitInfoType = HitInfoType.Button;
				else if(row.CheckBounds.Contains(pt)) hit.HitInfoType = HitInfoType.CheckBox;
				else if(row.StateImageBounds.Contains(pt)) hit.HitInfoType = HitInfoType.StateImage;
				else if(row.SelectImageBounds.Contains(pt)) hit.HitInfoType = HitInfoType.SelectImage;
				else if(pt.X < row.DataBounds.X) hit.HitInfoType = HitInfoType.RowIndent;
				else {
					hit.HitInfoType = HitInfoType.Row;
					foreach(KeyValuePair<TreeListColumn, Rectangle> c in ColumnsInfo) {
						Rectangle cell = GetCellBounds(row, c.Key);
						if(cell.Contains(pt)) { hit.HitInfoType = HitInfoType.Cell; hit.Column = c.Key; hit.Bounds = cell; }
					}
				}
				return hit;
			}
			hit.HitInfoType = HitInfoType.Empty;
			return hit;
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	/// <summary>
	/// A tree of nodes shown in columns. Nodes are added by AppendNode (or bound from DataSource);
	/// the control paints the shown nodes, lets the user expand, focus, check and edit them, and
	/// raises the events its callers handle.
	/// </summary>
	public partial class TreeList : Control, ISupportInitialize, ISupportLookAndFeel, DevExpress.ZenmeRix.Controls.Accessibility.IAccessibleGrid {
		readonly TreeListNodes nodes;
		readonly System.Windows.Forms.VScrollBar vScrollBar = new System.Windows.Forms.VScrollBar();
		TreeListViewInfo viewInfo;
		TreeListNode focusedNode;
		TreeListColumn focusedColumn;
		List<TreeListNode> visibleNodes;
		int lastNodeId = -1, lockUpdate, lockSort, topVisibleNodeIndex, rowHeight = -1;
		bool sortNeeded;
		object dataSource;
		BaseEdit activeEditor;
		TreeListNode editingNode;
		TreeListColumn editingColumn;
		public TreeList() {
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			nodes = new TreeListNodes(this);
			Columns = new TreeListColumnCollection(this);
			Selection = new TreeListMultiSelection(this);
			OptionsView = new TreeListOptionsView();
			OptionsBehavior = new TreeListOptionsBehavior();
			OptionsSelection = new TreeListOptionsSelection();
			OptionsMenu = new TreeListOptionsMenu();
			OptionsPrint = new TreeListOptionsPrint();
			Appearance = new TreeListAppearanceCollection();
			LookAndFeel = new UserLookAndFeel();
			RepositoryItems = new RepositoryItemCollection();
			NodesIterator = new TreeListNodesIterator(this);
			BackColor = SystemColors.Window;
			vScrollBar.Dock = DockStyle.Right;
			vScrollBar.Visible = false;
			vScrollBar.ValueChanged += delegate { TopVisibleNodeIndex = vScrollBar.Value; };
			Controls.Add(vScrollBar);
		}
		/// <summary>The size a new list takes (set before a derived list's constructor runs, so its size handlers find their fields).</summary>
		protected override Size DefaultSize { get { return new Size(200, 150); } }

		#region Events
		public event FocusedNodeChangedEventHandler FocusedNodeChanged;
		public event BeforeFocusNodeEventHandler BeforeFocusNode;
		public event NodeEventHandler AfterFocusNode;
		public event BeforeExpandEventHandler BeforeExpand;
		public event NodeEventHandler AfterExpand;
		public event BeforeCollapseEventHandler BeforeCollapse;
		public event NodeEventHandler AfterCollapse;
		public event CheckNodeEventHandler BeforeCheckNode;
		public event NodeEventHandler AfterCheckNode;
		public event NodeChangedEventHandler NodeChanged;
		public event CellValueChangedEventHandler CellValueChanged;
		public event CellValueChangedEventHandler CellValueChanging;
		public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
		public event CustomDrawNodeButtonEventHandler CustomDrawNodeButton;
		public event CustomDrawNodeImagesEventHandler CustomDrawNodeImages;
		public event CustomDrawNodeIndicatorEventHandler CustomDrawNodeIndicator;
		public event CustomDrawEmptyAreaEventHandler CustomDrawEmptyArea;
		public event CustomDrawColumnHeaderEventHandler CustomDrawColumnHeader;
		public event CompareNodeValuesEventHandler CompareNodeValues;
		public event GetStateImageEventHandler GetStateImage;
		public event GetSelectImageEventHandler GetSelectImage;
		public event CalcNodeHeightEventHandler CalcNodeHeight;
		public event GetPreviewTextEventHandler GetPreviewText;
		public event GetCustomNodeCellEditEventHandler CustomNodeCellEdit;
		public event NodeClickEventHandler StateImageClick;
		public event NodeClickEventHandler SelectImageClick;
		public event CancelEventHandler ShowingEditor;
		public event EventHandler ShownEditor;
		public event EventHandler HiddenEditor;
		public event EventHandler SelectionChanged;
		public event EventHandler FocusedColumnChanged;
		public event ColumnChangedEventHandler ColumnChanged;
		public event EventHandler ColumnButtonClick;
		public event KeyEventHandler EditorKeyDown;
		public event BeforeDragNodeEventHandler BeforeDragNode;
		public event NodeEventHandler AfterDragNode;
		public event FilterNodeEventHandler FilterNode;
		public event EventHandler TopVisibleNodeIndexChanged;
		public event GetNodeDisplayValueEventHandler GetNodeDisplayValue;
		#endregion

		#region Properties
		public TreeListNodes Nodes { get { return nodes; } }
		public TreeListColumnCollection Columns { get; private set; }
		public TreeListMultiSelection Selection { get; private set; }
		public TreeListOptionsView OptionsView { get; private set; }
		public TreeListOptionsBehavior OptionsBehavior { get; private set; }
		public TreeListOptionsSelection OptionsSelection { get; private set; }
		public TreeListOptionsMenu OptionsMenu { get; private set; }
		public TreeListOptionsPrint OptionsPrint { get; private set; }
		public TreeListAppearanceCollection Appearance { get; private set; }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public bool IgnoreChildren { get { return false; } }
		public RepositoryItemCollection RepositoryItems { get; private set; }
		public TreeListNodesIterator NodesIterator { get; private set; }
		public ToolTipController ToolTipController { get; set; }
		public object MenuManager { get; set; }
		public object StateImageList { get; set; }
		public object SelectImageList { get; set; }
		public LineStyle TreeLineStyle { get; set; } = LineStyle.Percent50;
		public BorderStyles BorderStyle { get; set; }
		public string KeyFieldName { get; set; } = "ID";
		public string ParentFieldName { get; set; } = "ParentID";
		public string PreviewFieldName { get; set; }
		public int RowHeight { get { return rowHeight; } set { rowHeight = value; LayoutChanged(); } }
		public ShowButtonModeEnum ShowButtonMode { get; set; }
		public ScrollVisibility VertScrollVisibility { get; set; } = ScrollVisibility.Auto;
		public int PreviewLineCount { get; set; } = -1;
		public TreeListState State { get { return activeEditor != null ? TreeListState.Editing : TreeListState.Regular; } }
		public bool HasFocus { get { return ContainsFocus; } }
		public bool IsUnboundMode { get { return dataSource == null; } }
		public int AllNodesCount { get { return GetNodeList().Count; } }
		public int VisibleNodesCount { get { return VisibleNodes.Count; } }
		public bool IsLockUpdate { get { return lockUpdate > 0; } }
		public bool VScrollBarVisible { get { return vScrollBar.Visible; } }
		// The tree shows no horizontal scroll bar.
		ScrollBarBase DevExpress.ZenmeRix.Controls.Accessibility.IAccessibleGrid.HScroll { get { return null; } }
		ScrollBarBase DevExpress.ZenmeRix.Controls.Accessibility.IAccessibleGrid.VScroll { get { return vScrollBar.Visible ? new ScrollBarBase(vScrollBar) : null; } }
		public TreeListViewInfo ViewInfo {
			get {
				if(viewInfo == null) viewInfo = CreateViewInfo();
				if(!viewInfo.IsValid) viewInfo.CalcViewInfo();
				return viewInfo;
			}
		}
		protected virtual TreeListViewInfo CreateViewInfo() { return new TreeListViewInfo(this); }
		public object DataSource {
			get { return dataSource; }
			set { dataSource = value; RefreshDataSource(); }
		}
		public TreeListColumn FocusedColumn {
			get { return focusedColumn ?? (VisibleColumnsList.Count > 0 ? VisibleColumnsList[0] : null); }
			set { if(focusedColumn == value) return; CloseEditor(); focusedColumn = value; if(FocusedColumnChanged != null) FocusedColumnChanged(this, EventArgs.Empty); Invalidate(); }
		}
		public List<TreeListColumn> VisibleColumnsList {
			get {
				List<TreeListColumn> list = new List<TreeListColumn>();
				foreach(TreeListColumn c in Columns) if(c.Visible) list.Add(c);
				list.Sort((a, b) => a.VisibleIndex != b.VisibleIndex ? a.VisibleIndex.CompareTo(b.VisibleIndex) : a.AbsoluteIndex.CompareTo(b.AbsoluteIndex));
				return list;
			}
		}
		public TreeListColumn GetColumnByVisibleIndex(int index) { List<TreeListColumn> l = VisibleColumnsList; return index >= 0 && index < l.Count ? l[index] : null; }
		/// <summary>Setting it raises BeforeFocusNode, which may refuse, then FocusedNodeChanged.</summary>
		public TreeListNode FocusedNode {
			get { return focusedNode; }
			set { SetFocusedNodeCore(value); }
		}
		public int FocusedRowIndex { get { return GetVisibleIndexByNode(focusedNode); } set { FocusedNode = GetNodeByVisibleIndex(value); } }
		public int TopVisibleNodeIndex {
			get { return topVisibleNodeIndex; }
			set {
				int max = Math.Max(0, VisibleNodes.Count - 1);
				value = Math.Max(0, Math.Min(max, value));
				if(topVisibleNodeIndex == value) return;
				topVisibleNodeIndex = value;
				if(vScrollBar.Visible && vScrollBar.Value != value) vScrollBar.Value = Math.Min(vScrollBar.Maximum, value);
				LayoutChanged();
				if(TopVisibleNodeIndexChanged != null) TopVisibleNodeIndexChanged(this, EventArgs.Empty);
			}
		}
		public TreeListNode TopVisibleNode { get { return GetNodeByVisibleIndex(topVisibleNodeIndex); } set { int i = GetVisibleIndexByNode(value); if(i >= 0) TopVisibleNodeIndex = i; } }
		public BaseEdit ActiveEditor { get { return activeEditor; } }
		public object EditingValue { get { return activeEditor == null ? null : activeEditor.EditValue; } }
		#endregion

		#region Nodes
		public void BeginUpdate() { lockUpdate++; }
		public void EndUpdate() { if(--lockUpdate <= 0) { lockUpdate = 0; LayoutChanged(); } }
		public void CancelUpdate() { lockUpdate = Math.Max(0, lockUpdate - 1); }
		public void BeginUnboundLoad() { BeginUpdate(); }
		public void EndUnboundLoad() { EndUpdate(); }
		public void BeginInit() { BeginUpdate(); }
		public void EndInit() { EndUpdate(); }
		public void BeginSort() { lockSort++; }
		public void EndSort() { if(--lockSort <= 0) { lockSort = 0; OnSortChanged(); } }
		public void ForceInitialize() { LayoutChanged(); }
		/// <summary>Adds a node holding the given values (an array, one per column) under a parent; null adds a root node.</summary>
		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode) { return AppendNode(nodeData, parentNode, null); }
		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag) {
			TreeListNodes owner = parentNode == null ? nodes : parentNode.Nodes;
			TreeListNode node = CreateNode(++lastNodeId, owner, tag);
			node.SetValues(nodeData);
			node.Tag = tag;
			owner.AddNode(node);
			OnNodeAdded(node);
			return node;
		}
		public TreeListNode AppendNode(object nodeData, int parentNodeId) { return AppendNode(nodeData, FindNodeByID(parentNodeId)); }
		public TreeListNode AppendNode(object nodeData, int parentNodeId, object tag) { return AppendNode(nodeData, FindNodeByID(parentNodeId), tag); }
		/// <summary>Adds a node under the parent of that id (-1 for a root node) with its image, selected image and state image indexes.</summary>
		public TreeListNode AppendNode(object nodeData, int parentNodeId, int imageIndex, int selectImageIndex, int stateImageIndex) {
			TreeListNode node = AppendNode(nodeData, FindNodeByID(parentNodeId));
			node.ImageIndex = imageIndex;
			node.SelectImageIndex = selectImageIndex;
			node.StateImageIndex = stateImageIndex;
			return node;
		}
		protected internal virtual TreeListNode CreateNode(int nodeID, TreeListNodes owner, object tag) { return new TreeListNode(nodeID, owner); }
		void OnNodeAdded(TreeListNode node) {
			sortNeeded = true;
			LayoutChanged();
			RaiseNodeChanged(node, NodeChangeTypeEnum.Add);
			if(OptionsBehavior.AutoFocusNewNode || focusedNode == null && node.ParentNode == null) FocusedNode = node;
		}
		/// <summary>Removes a node and its children; focus moves to a sibling or the parent.</summary>
		public void DeleteNode(TreeListNode node) {
			if(node == null || node.Owner == null) return;
			if(activeEditor != null && (editingNode == node || editingNode != null && editingNode.HasAsParent(node))) CloseEditor();
			bool focusInside = focusedNode != null && (focusedNode == node || focusedNode.HasAsParent(node));
			TreeListNode newFocus = null;
			if(focusInside) newFocus = node.NextNode ?? node.PrevNode ?? node.ParentNode;
			foreach(TreeListNode n in new List<TreeListNode>(Selection.Cast())) if(n == node || n.HasAsParent(node)) Selection.Remove(n);
			node.Owner.RemoveNode(node);
			RaiseNodeChanged(node, NodeChangeTypeEnum.Remove);
			node.Attach(null);
			if(focusInside) { focusedNode = null; FocusedNode = newFocus; }
			LayoutChanged();
		}
		public void DeleteSelectedNodes() {
			BeginUpdate();
			try { foreach(TreeListNode n in new List<TreeListNode>(Selection.Cast())) DeleteNode(n); } finally { EndUpdate(); }
		}
		/// <summary>Asks FilterNode about every node; a handler hides a node by setting its Visible.</summary>
		public void FilterNodes() {
			if(FilterNode == null) return;
			BeginUpdate();
			try { foreach(TreeListNode n in GetNodeList()) FilterNode(this, new FilterNodeEventArgs(n)); } finally { EndUpdate(); }
		}
		public void ClearNodes() {
			CloseEditor();
			TreeListNode old = focusedNode;
			foreach(TreeListNode n in nodes) nodes.RemoveNode(n);
			Selection.Clear();
			focusedNode = null;
			topVisibleNodeIndex = 0;
			LayoutChanged();
			if(old != null) RaiseFocusedNodeChanged(old, null);
		}
		/// <summary>Moves a node under another parent (null for the roots), at its end.</summary>
		public bool MoveNode(TreeListNode sourceNode, TreeListNode destinationNode) {
			if(sourceNode == null || sourceNode == destinationNode || destinationNode != null && destinationNode.HasAsParent(sourceNode)) return false;
			sourceNode.Owner.RemoveNode(sourceNode);
			(destinationNode == null ? nodes : destinationNode.Nodes).AddNode(sourceNode);
			LayoutChanged();
			return true;
		}
		public int GetNodeIndex(TreeListNode node) { return node == null || node.Owner == null ? -1 : node.Owner.IndexOf(node); }
		public void SetNodeIndex(TreeListNode node, int index) {
			if(node == null || node.Owner == null) return;
			TreeListNodes owner = node.Owner;
			owner.RemoveNode(node);
			owner.Insert(index, node);
			LayoutChanged();
		}
		public TreeListNode FindNodeByID(int nodeID) {
			foreach(TreeListNode n in GetNodeList()) if(n.Id == nodeID) return n;
			return null;
		}
		public TreeListNode FindNodeByFieldValue(string fieldName, object cellValue) {
			foreach(TreeListNode n in GetNodeList()) if(object.Equals(n.GetValue(fieldName), cellValue)) return n;
			return null;
		}
		public TreeListNode FindNodeByKeyID(object keyID) { return FindNodeByFieldValue(KeyFieldName, keyID); }
		public object GetDataRecordByNode(TreeListNode node) { return node == null ? null : node.DataRecord; }
		/// <summary>Every node, parents before their children.</summary>
		public List<TreeListNode> GetNodeList() {
			List<TreeListNode> list = new List<TreeListNode>();
			AddNodes(list, nodes, false);
			return list;
		}
		static void AddNodes(List<TreeListNode> list, TreeListNodes source, bool expandedOnly) {
			foreach(TreeListNode n in source) {
				if(expandedOnly && !n.Visible) continue;
				list.Add(n);
				if(!expandedOnly || n.Expanded) AddNodes(list, n.Nodes, expandedOnly);
			}
		}
		/// <summary>The shown nodes in order: visible ones, below expanded parents.</summary>
		public IList<TreeListNode> VisibleNodes {
			get {
				if(sortNeeded && lockSort == 0) SortNodes();
				if(visibleNodes == null) {
					visibleNodes = new List<TreeListNode>();
					AddNodes(visibleNodes, nodes, true);
				}
				return visibleNodes;
			}
		}
		public TreeListNode GetNodeByVisibleIndex(int index) { IList<TreeListNode> v = VisibleNodes; return index >= 0 && index < v.Count ? v[index] : null; }
		public int GetVisibleIndexByNode(TreeListNode node) { return node == null ? -1 : VisibleNodes.IndexOf(node); }
		public void ExpandAll() { BeginUpdate(); try { foreach(TreeListNode n in nodes) n.ExpandAll(); } finally { EndUpdate(); } }
		public void CollapseAll() { BeginUpdate(); try { foreach(TreeListNode n in nodes) n.CollapseAll(); } finally { EndUpdate(); } }
		public void FullExpand() { ExpandAll(); }
		public void FullCollapse() { CollapseAll(); }
		/// <summary>Opens the node's parents and scrolls so that the node shows.</summary>
		public int MakeNodeVisible(TreeListNode node) {
			if(node == null) return -1;
			for(TreeListNode p = node.ParentNode; p != null; p = p.ParentNode) p.Expanded = true;
			int index = GetVisibleIndexByNode(node);
			if(index < 0) return index;
			if(index < topVisibleNodeIndex) TopVisibleNodeIndex = index;
			else {
				int fit = ViewInfo.CalcVisibleNodeCount(TopVisibleNode);
				if(index >= topVisibleNodeIndex + fit) TopVisibleNodeIndex = index - fit + 1;
			}
			return index;
		}
		public int SetFocusedNode(TreeListNode node) {
			if(node != null && node.TreeList != this) return FocusedRowIndex;
			FocusedNode = node;
			return MakeNodeVisible(node);
		}
		public TreeListNode MoveFirst() { FocusedNode = GetNodeByVisibleIndex(0); return focusedNode; }
		public TreeListNode MoveLast() { FocusedNode = GetNodeByVisibleIndex(VisibleNodes.Count - 1); return focusedNode; }
		public TreeListNode MoveNext() { return MoveBy(1); }
		public TreeListNode MovePrev() { return MoveBy(-1); }
		public TreeListNode MoveNextVisible() { return MoveBy(1); }
		public TreeListNode MovePrevVisible() { return MoveBy(-1); }
		TreeListNode MoveBy(int step) {
			int index = Math.Max(0, Math.Min(VisibleNodes.Count - 1, FocusedRowIndex + step));
			SetFocusedNode(GetNodeByVisibleIndex(index));
			return focusedNode;
		}
		public void SelectAll() { foreach(TreeListNode n in VisibleNodes) Selection.Add(n); }
		/// <summary>Fills the list from DataSource: one root node per record.</summary>
		public void RefreshDataSource() {
			BeginUpdate();
			try {
				ClearNodes();
				IEnumerable records = dataSource as IEnumerable;
				if(dataSource is IListSource) records = ((IListSource)dataSource).GetList();
				if(records == null) return;
				foreach(object record in records) {
					TreeListNode node = CreateNode(++lastNodeId, nodes, null);
					node.DataRecord = record;
					nodes.AddNode(node);
				}
				if(Columns.Count == 0 && OptionsBehavior.AutoPopulateColumns) PopulateColumns();
			} finally { EndUpdate(); }
		}
		/// <summary>Adds a column for each property of the bound records.</summary>
		public void PopulateColumns() {
			TreeListNode first = nodes.FirstNode;
			if(first == null || first.DataRecord == null) return;
			foreach(PropertyDescriptor p in TypeDescriptor.GetProperties(first.DataRecord))
				if(p.IsBrowsable) Columns.AddField(p.Name).Visible = true;
		}
		#endregion

		#region Internal notifications
		public void LayoutChanged() {
			visibleNodes = null;
			if(viewInfo != null) viewInfo.SetInvalid();
			if(lockUpdate > 0) return;
			UpdateScrollBar();
			Invalidate();
		}
		internal void OnColumnChanged(TreeListColumn column) {
			LayoutChanged();
			if(ColumnChanged != null) ColumnChanged(this, new ColumnChangedEventArgs(column));
		}
		internal void OnSortChanged() { sortNeeded = true; LayoutChanged(); }
		internal void OnSelectionChanged() { if(SelectionChanged != null) SelectionChanged(this, EventArgs.Empty); Invalidate(); }
		internal void OnNodeValueChanged(TreeListNode node, TreeListColumn column) {
			if(column != null && column.SortOrder != SortOrder.None) sortNeeded = true;
			LayoutChanged();
		}
		internal bool RaiseBeforeExpandCollapse(TreeListNode node, bool expand) {
			if(expand) {
				BeforeExpandEventArgs e = new BeforeExpandEventArgs(node);
				if(BeforeExpand != null) BeforeExpand(this, e);
				return e.CanExpand;
			}
			BeforeCollapseEventArgs c = new BeforeCollapseEventArgs(node);
			if(BeforeCollapse != null) BeforeCollapse(this, c);
			return c.CanCollapse;
		}
		internal void OnNodeExpandedChanged(TreeListNode node) {
			if(!node.Expanded && focusedNode != null && focusedNode.HasAsParent(node)) FocusedNode = node;
			LayoutChanged();
			NodeEventHandler handler = node.Expanded ? AfterExpand : AfterCollapse;
			if(handler != null) handler(this, new NodeEventArgs(node));
			RaiseNodeChanged(node, node.Expanded ? NodeChangeTypeEnum.Expanded : NodeChangeTypeEnum.Collapsed);
		}
		internal bool RaiseBeforeCheckNode(TreeListNode node, CheckState prev, CheckState state) {
			CheckNodeEventArgs e = new CheckNodeEventArgs(node, prev, state);
			if(BeforeCheckNode != null) BeforeCheckNode(this, e);
			return e.CanCheck;
		}
		internal void RaiseAfterCheckNode(TreeListNode node) {
			Invalidate();
			if(AfterCheckNode != null) AfterCheckNode(this, new NodeEventArgs(node));
			RaiseNodeChanged(node, NodeChangeTypeEnum.CheckedState);
		}
		void RaiseNodeChanged(TreeListNode node, NodeChangeTypeEnum type) { if(NodeChanged != null) NodeChanged(this, new NodeChangedEventArgs(node, type)); }
		protected virtual void RaiseFocusedNodeChanged(TreeListNode oldNode, TreeListNode node) {
			if(FocusedNodeChanged != null) FocusedNodeChanged(this, new FocusedNodeChangedEventArgs(oldNode, node));
			if(AfterFocusNode != null) AfterFocusNode(this, new NodeEventArgs(node));
		}
		void SetFocusedNodeCore(TreeListNode value) {
			if(focusedNode == value || value != null && value.TreeList != this) return;
			BeforeFocusNodeEventArgs e = new BeforeFocusNodeEventArgs(focusedNode, value);
			if(BeforeFocusNode != null) BeforeFocusNode(this, e);
			if(!e.CanFocus) return;
			CloseEditor();
			TreeListNode old = focusedNode;
			focusedNode = value;
			if(!OptionsSelection.MultiSelect) Selection.Set(value);
			Invalidate();
			RaiseFocusedNodeChanged(old, value);
		}
		internal object RaiseGetNodeDisplayValue(TreeListNode node, TreeListColumn column, object value) {
			if(GetNodeDisplayValue == null) return value;
			GetNodeDisplayValueEventArgs e = new GetNodeDisplayValueEventArgs(node, column, value);
			GetNodeDisplayValue(this, e);
			return e.Value;
		}
		internal int CalcNodeHeightCore(TreeListNode node, int height) {
			if(CalcNodeHeight == null) return height;
			CalcNodeHeightEventArgs e = new CalcNodeHeightEventArgs(node, height);
			CalcNodeHeight(this, e);
			return Math.Max(1, e.NodeHeight);
		}
		/// <summary>Orders the children of every node by the sorted columns; CompareNodeValues may decide.</summary>
		void SortNodes() {
			sortNeeded = false;
			List<TreeListColumn> sorted = new List<TreeListColumn>();
			foreach(TreeListColumn c in Columns) if(c.SortOrder != SortOrder.None) sorted.Add(c);
			if(sorted.Count == 0) return;
			Comparison<TreeListNode> compare = delegate(TreeListNode a, TreeListNode b) {
				foreach(TreeListColumn c in sorted) {
					object va = a.GetValue(c), vb = b.GetValue(c);
					int result = Comparer.Default.Compare(va is IComparable || va == null ? va : va.ToString(), vb is IComparable || vb == null ? vb : vb.ToString());
					if(CompareNodeValues != null) {
						CompareNodeValuesEventArgs e = new CompareNodeValuesEventArgs(a, b, va, vb, c, c.SortOrder, result);
						CompareNodeValues(this, e);
						result = e.Result;
					}
					if(result != 0) return c.SortOrder == SortOrder.Descending ? -result : result;
				}
				return 0;
			};
			SortLevel(nodes, compare);
			visibleNodes = null;
		}
		static void SortLevel(TreeListNodes level, Comparison<TreeListNode> compare) {
			level.Sort(compare);
			foreach(TreeListNode n in level) SortLevel(n.Nodes, compare);
		}
		void UpdateScrollBar() {
			if(!IsHandleCreated && Parent == null) return;
			int total = VisibleNodes.Count;
			if(viewInfo == null) viewInfo = CreateViewInfo();
			viewInfo.CalcViewInfo();
			int fit = viewInfo.CalcVisibleNodeCount(GetNodeByVisibleIndex(0));
			bool show = total > fit;
			if(vScrollBar.Visible != show) { vScrollBar.Visible = show; viewInfo.CalcViewInfo(); }
			if(show) {
				vScrollBar.Maximum = Math.Max(0, total - 1);
				vScrollBar.LargeChange = Math.Max(1, fit);
				vScrollBar.Value = Math.Min(topVisibleNodeIndex, vScrollBar.Maximum);
			} else if(topVisibleNodeIndex != 0) { topVisibleNodeIndex = 0; viewInfo.CalcViewInfo(); }
		}
		#endregion

		#region Hit test and input
		public TreeListHitInfo CalcHitInfo(Point point) { return ViewInfo.GetHitTest(point); }
		protected override void OnResize(EventArgs e) { base.OnResize(e); LayoutChanged(); }
		protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); LayoutChanged(); }
		TreeListNode dragNode;
		Point dragStart;
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			if(OptionsBehavior.ShowToolTips && ToolTipController != null) ToolTipController.ProcessMouseMove(this, e.Location);
			if(dragNode == null || e.Button != MouseButtons.Left) return;
			Size drag = SystemInformation.DragSize;
			if(Math.Abs(e.X - dragStart.X) < drag.Width && Math.Abs(e.Y - dragStart.Y) < drag.Height) return;
			TreeListNode node = dragNode;
			dragNode = null;
			BeforeDragNodeEventArgs be = new BeforeDragNodeEventArgs(node);
			if(BeforeDragNode != null) BeforeDragNode(this, be);
			if(be.CanDrag) DoDragDrop(node, DragDropEffects.Move | DragDropEffects.Copy);
		}
		protected override void OnMouseUp(MouseEventArgs e) { dragNode = null; base.OnMouseUp(e); }
		/// <summary>A node of this tree dragged over another is moved under it when dropped (DragNodes).</summary>
		protected override void OnDragOver(DragEventArgs e) {
			base.OnDragOver(e);
			if(!OptionsBehavior.DragNodes || !e.Data.GetDataPresent(typeof(TreeListNode))) return;
			TreeListNode source = (TreeListNode)e.Data.GetData(typeof(TreeListNode));
			TreeListNode target = CalcHitInfo(PointToClient(new Point(e.X, e.Y))).Node;
			bool ok = source.TreeList == this && target != source && (target == null || !target.HasAsParent(source));
			if(e.Effect == DragDropEffects.None || !ok) e.Effect = ok ? DragDropEffects.Move : DragDropEffects.None;
			if(ok && target != null && OptionsBehavior.ExpandNodeOnDrag && target.HasChildren) target.Expanded = true;
			if(ok && RaiseCalcNodeDragImageIndex(source) < 0) e.Effect = DragDropEffects.None;
		}
		protected override void OnDragDrop(DragEventArgs e) {
			base.OnDragDrop(e);
			if(!OptionsBehavior.DragNodes || e.Effect == DragDropEffects.None || !e.Data.GetDataPresent(typeof(TreeListNode))) return;
			TreeListNode source = (TreeListNode)e.Data.GetData(typeof(TreeListNode));
			TreeListNode target = CalcHitInfo(PointToClient(new Point(e.X, e.Y))).Node;
			if(source.TreeList != this || !MoveNode(source, target)) return;
			if(AfterDragNode != null) AfterDragNode(this, new NodeEventArgs(source));
		}
		protected override void OnMouseDown(MouseEventArgs e) {
			if(CanFocus && !Focused) Focus();
			TreeListHitInfo hit = CalcHitInfo(e.Location);
			if(e.Button == MouseButtons.Left && hit.HitInfoType == HitInfoType.ColumnButton && ColumnButtonClick != null) ColumnButtonClick(this, EventArgs.Empty);
			if(e.Button == MouseButtons.Left && OptionsBehavior.DragNodes && hit.Node != null) { dragNode = hit.Node; dragStart = e.Location; AllowDrop = true; }
			if(e.Button == MouseButtons.Left && hit.Node != null) {
				switch(hit.HitInfoType) {
					case HitInfoType.Button: hit.Node.Expanded = !hit.Node.Expanded; break;
					case HitInfoType.CheckBox: FocusedNode = hit.Node; hit.Node.Checked = !hit.Node.Checked; break;
					case HitInfoType.StateImage:
						FocusedNode = hit.Node;
						if(StateImageClick != null) StateImageClick(this, new NodeClickEventArgs(hit.Node, e.Location));
						break;
					case HitInfoType.SelectImage:
						FocusedNode = hit.Node;
						if(SelectImageClick != null) SelectImageClick(this, new NodeClickEventArgs(hit.Node, e.Location));
						break;
					default:
						if(OptionsSelection.MultiSelect && (ModifierKeys & Keys.Control) != 0) hit.Node.Selected = !hit.Node.Selected;
						else if(OptionsSelection.MultiSelect) Selection.Set(hit.Node);
						FocusedNode = hit.Node;
						if(hit.Column != null) FocusedColumn = hit.Column;
						if(hit.HitInfoType == HitInfoType.Cell && focusedNode == hit.Node) OnCellClick(hit.Node, hit.Column);
						break;
				}
			} else if(e.Button == MouseButtons.Right && hit.Node != null) FocusedNode = hit.Node;
			base.OnMouseDown(e);
		}
		protected override void OnDoubleClick(EventArgs e) {
			TreeListHitInfo hit = CalcHitInfo(PointToClient(MousePosition));
			if(OptionsBehavior.AllowExpandOnDblClick && hit.Node != null && hit.Node.HasChildren && hit.HitInfoType != HitInfoType.Button && hit.HitInfoType != HitInfoType.CheckBox)
				hit.Node.Expanded = !hit.Node.Expanded;
			base.OnDoubleClick(e);
		}
		protected override void OnMouseWheel(MouseEventArgs e) {
			TopVisibleNodeIndex -= Math.Sign(e.Delta) * SystemInformation.MouseWheelScrollLines;
			base.OnMouseWheel(e);
		}
		protected override bool IsInputKey(Keys keyData) {
			switch(keyData & Keys.KeyCode) {
				case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right: case Keys.Home: case Keys.End: case Keys.PageUp: case Keys.PageDown: return true;
			}
			return base.IsInputKey(keyData);
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if(e.Handled) return;
			TreeListNode node = focusedNode;
			int page = Math.Max(1, ViewInfo.VisibleRowCount - 1);
			switch(e.KeyCode) {
				case Keys.Up: MoveBy(-1); break;
				case Keys.Down: MoveBy(1); break;
				case Keys.PageUp: MoveBy(-page); break;
				case Keys.PageDown: MoveBy(page); break;
				case Keys.Home: if(e.Control || Columns.Count <= 1) MoveFirst(); break;
				case Keys.End: if(e.Control || Columns.Count <= 1) MoveLast(); break;
				case Keys.Left: if(node != null) { if(node.Expanded) node.Expanded = false; else if(node.ParentNode != null) SetFocusedNode(node.ParentNode); } break;
				case Keys.Right: if(node != null) { if(node.HasChildren && !node.Expanded) node.Expanded = true; else if(node.HasChildren) SetFocusedNode(node.FirstNode); } break;
				case Keys.Add: if(node != null) node.Expanded = true; break;
				case Keys.Subtract: if(node != null) node.Expanded = false; break;
				case Keys.Multiply: if(node != null) node.ExpandAll(); break;
				case Keys.Space: if(node != null && OptionsView.ShowCheckBoxes) node.Checked = !node.Checked; break;
				case Keys.F2: case Keys.Enter: if(node != null && e.KeyCode == Keys.F2 || OptionsBehavior.Editable && e.KeyCode == Keys.Enter) ShowEditor(); break;
				default: return;
			}
			e.Handled = true;
		}
		#endregion

		#region Editing
		/// <summary>The editor settings of a cell: CustomNodeCellEdit's answer, else the column's.</summary>
		public RepositoryItem GetRepositoryItem(TreeListColumn column, TreeListNode node) {
			if(column == null || node == null) return null;
			GetCustomNodeCellEditEventArgs e = new GetCustomNodeCellEditEventArgs(column, node, column.ColumnEdit);
			if(CustomNodeCellEdit != null) CustomNodeCellEdit(this, e);
			return e.RepositoryItem;
		}
		bool CanEdit(TreeListNode node, TreeListColumn column) {
			return node != null && column != null && OptionsBehavior.Editable && column.OptionsColumn.AllowEdit && !column.OptionsColumn.ReadOnly;
		}
		void OnCellClick(TreeListNode node, TreeListColumn column) {
			if(!CanEdit(node, column)) return;
			RepositoryItemCheckEdit check = GetRepositoryItem(column, node) as RepositoryItemCheckEdit;
			if(check != null) {
				CheckState state = check.GetStateByValue(node.GetValue(column));
				SetCellValue(node, column, check.GetValueByState(state == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked));
			} else if(OptionsBehavior.ImmediateEditor) ShowEditor();
		}
		void SetCellValue(TreeListNode node, TreeListColumn column, object value) {
			CellValueChangedEventArgs changing = new CellValueChangedEventArgs(column, node, value);
			if(CellValueChanging != null) CellValueChanging(this, changing);
			node.SetValue(column, changing.Value);
			if(CellValueChanged != null) CellValueChanged(this, new CellValueChangedEventArgs(column, node, changing.Value));
		}
		/// <summary>Opens the editor of the focused cell over it.</summary>
		public void ShowEditor() {
			TreeListNode node = focusedNode;
			TreeListColumn column = FocusedColumn;
			if(activeEditor != null || !CanEdit(node, column)) return;
			CancelEventArgs e = new CancelEventArgs();
			if(ShowingEditor != null) ShowingEditor(this, e);
			if(e.Cancel) return;
			RepositoryItem item = GetRepositoryItem(column, node) ?? new RepositoryItemTextEdit();
			if(item is RepositoryItemCheckEdit) return;
			MakeNodeVisible(node);
			RowInfo row = ViewInfo.RowsInfo[node];
			if(row == null) return;
			BaseEdit editor = item.CreateEditor();
			editor.Bounds = ViewInfo.GetCellBounds(row, column);
			editor.EditValue = node.GetValue(column);
			editor.IsModified = false;
			editor.KeyDown += delegate(object s, KeyEventArgs k) {
				if(EditorKeyDown != null) EditorKeyDown(this, k);
				if(k.Handled) return;
				if(k.KeyCode == Keys.Enter) { PostEditor(); CloseEditor(); Focus(); k.Handled = true; }
				else if(k.KeyCode == Keys.Escape) { CancelEditor(); Focus(); k.Handled = true; }
			};
			editor.Leave += delegate { if(OptionsBehavior.CloseEditorOnLostFocus) { PostEditor(); CloseEditor(); } };
			activeEditor = editor;
			editingNode = node;
			editingColumn = column;
			Controls.Add(editor);
			editor.Focus();
			if(OptionsBehavior.AutoSelectAllInEditor) editor.SelectAll();
			if(ShownEditor != null) ShownEditor(this, EventArgs.Empty);
		}
		/// <summary>Writes the editor's value into its cell.</summary>
		public bool PostEditor() {
			if(activeEditor == null || !activeEditor.IsModified) return true;
			activeEditor.IsModified = false;
			SetCellValue(editingNode, editingColumn, activeEditor.EditValue);
			return true;
		}
		public void CloseEditor() {
			if(activeEditor == null) return;
			BaseEdit editor = activeEditor;
			activeEditor = null;
			Controls.Remove(editor);
			editor.Dispose();
			if(HiddenEditor != null) HiddenEditor(this, EventArgs.Empty);
		}
		public void CancelEditor() { if(activeEditor != null) activeEditor.IsModified = false; CloseEditor(); }
		public void HideEditor() { CloseEditor(); }
		#endregion

		#region Painting
		public void InvalidateNode(TreeListNode node) { RowInfo r = ViewInfo.RowsInfo[node]; if(r != null) Invalidate(r.Bounds); }
		public void InvalidateNodes() { Invalidate(); }
		public void RefreshNode(TreeListNode node) { InvalidateNode(node); }
		public void LayoutChangedPublic() { LayoutChanged(); }
		public void BestFitColumns() { foreach(TreeListColumn c in VisibleColumnsList) c.BestFit(); }
		protected override void OnPaint(PaintEventArgs e) {
			TreeListViewInfo vi = ViewInfo;
			GraphicsCache cache = new GraphicsCache(e.Graphics);
			using(Brush back = new SolidBrush(BackColor)) e.Graphics.FillRectangle(back, vi.ViewRects.Window);
			if(OptionsView.ShowColumns) PaintColumnHeaders(cache, vi);
			for(int i = 0; i < vi.RowsInfo.Rows.Count; i++) PaintRow(cache, vi, (RowInfo)vi.RowsInfo.Rows[i], i);
			if(CustomDrawEmptyArea != null && vi.EmptyArea.Height > 0)
				CustomDrawEmptyArea(this, new CustomDrawEmptyAreaEventArgs(cache, vi.EmptyArea, Appearance.Empty));
			base.OnPaint(e);
		}
		void PaintColumnHeaders(GraphicsCache cache, TreeListViewInfo vi) {
			e_FillRect(cache.Graphics, vi.ViewRects.ColumnPanel, SystemColors.Control);
			foreach(KeyValuePair<TreeListColumn, Rectangle> c in vi.ColumnsInfo) {
				CustomDrawColumnHeaderEventArgs args = new CustomDrawColumnHeaderEventArgs(cache, c.Value, c.Key.AppearanceHeader, c.Key);
				if(CustomDrawColumnHeader != null) CustomDrawColumnHeader(this, args);
				if(args.Handled) continue;
				ControlPaint.DrawBorder3D(cache.Graphics, c.Value, Border3DStyle.Etched);
				TextRenderer.DrawText(cache.Graphics, c.Key.Caption, Font, Rectangle.Inflate(c.Value, -3, 0), SystemColors.ControlText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			}
		}
		protected virtual void RaiseCustomDrawNodeCell(CustomDrawNodeCellEventArgs e) { if(CustomDrawNodeCell != null) CustomDrawNodeCell(this, e); }
		static void e_FillRect(Graphics g, Rectangle r, Color color) { using(Brush b = new SolidBrush(color)) g.FillRectangle(b, r); }
		void PaintRow(GraphicsCache cache, TreeListViewInfo vi, RowInfo row, int rowIndex) {
			TreeListNode node = row.Node;
			Graphics g = cache.Graphics;
			bool focused = node == focusedNode;
			bool selected = focused || node.Selected;
			if(vi.ViewRects.IndicatorWidth > 0) {
				Rectangle indicator = new Rectangle(row.Bounds.X, row.Bounds.Y, vi.ViewRects.IndicatorWidth, row.Bounds.Height);
				CustomDrawNodeIndicatorEventArgs ie = new CustomDrawNodeIndicatorEventArgs(cache, indicator, Appearance.Row, node);
				if(CustomDrawNodeIndicator != null) CustomDrawNodeIndicator(this, ie);
				if(!ie.Handled) { e_FillRect(g, indicator, SystemColors.Control); if(focused) TextRenderer.DrawText(g, "\u25B6", Font, indicator, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter); }
			}
			if(node.HasChildren && !row.ButtonBounds.IsEmpty) {
				CustomDrawNodeButtonEventArgs be = new CustomDrawNodeButtonEventArgs(cache, row.ButtonBounds, Appearance.GroupButton, node, node.Expanded);
				if(CustomDrawNodeButton != null) CustomDrawNodeButton(this, be);
				if(!be.Handled) {
					e_FillRect(g, row.ButtonBounds, SystemColors.Window);
					g.DrawRectangle(SystemPens.ControlDark, row.ButtonBounds);
					int my = row.ButtonBounds.Y + row.ButtonBounds.Height / 2, mx = row.ButtonBounds.X + row.ButtonBounds.Width / 2;
					g.DrawLine(SystemPens.ControlText, row.ButtonBounds.X + 2, my, row.ButtonBounds.Right - 2, my);
					if(!node.Expanded) g.DrawLine(SystemPens.ControlText, mx, row.ButtonBounds.Y + 2, mx, row.ButtonBounds.Bottom - 2);
				}
			}
			if(!row.CheckBounds.IsEmpty)
				ControlPaint.DrawCheckBox(g, row.CheckBounds, node.CheckState == CheckState.Unchecked ? ButtonState.Normal : ButtonState.Checked);
			int stateIndex = node.StateImageIndex, selectIndex = focused ? node.SelectImageIndex : node.ImageIndex;
			if(GetStateImage != null) { GetStateImageEventArgs se = new GetStateImageEventArgs(node); GetStateImage(this, se); stateIndex = se.NodeImageIndex; }
			if(GetSelectImage != null) { GetSelectImageEventArgs se = new GetSelectImageEventArgs(node, focused); GetSelectImage(this, se); selectIndex = se.NodeImageIndex; }
			Rectangle imagesBounds = Rectangle.Union(row.StateImageBounds.IsEmpty ? row.SelectImageBounds : row.StateImageBounds, row.SelectImageBounds.IsEmpty ? row.StateImageBounds : row.SelectImageBounds);
			CustomDrawNodeImagesEventArgs me = new CustomDrawNodeImagesEventArgs(cache, imagesBounds, Appearance.Row, node, row.StateImageBounds, row.SelectImageBounds, stateIndex, selectIndex);
			if(CustomDrawNodeImages != null && !imagesBounds.IsEmpty) CustomDrawNodeImages(this, me);
			if(!me.Handled) {
				DrawImage(g, StateImageList, me.StateImageIndex, row.StateImageBounds);
				DrawImage(g, SelectImageList, me.SelectImageIndex, row.SelectImageBounds);
			}
			foreach(KeyValuePair<TreeListColumn, Rectangle> c in vi.ColumnsInfo) {
				Rectangle cell = vi.GetCellBounds(row, c.Key);
				if(cell.Width <= 0) continue;
				AppearanceObject appearance = CellAppearance(c.Key, selected, focused, rowIndex);
				CustomDrawNodeCellEventArgs ce = new CustomDrawNodeCellEventArgs(cache, cell, appearance, node, c.Key, node.GetDisplayText(c.Key), focused);
				appearance.FillRectangle(cache, cell);
				RaiseCustomDrawNodeCell(ce);
				if(ce.Handled) continue;
				RepositoryItemCheckEdit check = c.Key.ColumnEdit as RepositoryItemCheckEdit;
				if(check != null) {
					Rectangle box = new Rectangle(cell.X + (cell.Width - 13) / 2, cell.Y + (cell.Height - 13) / 2, 13, 13);
					ControlPaint.DrawCheckBox(g, box, check.GetStateByValue(node.GetValue(c.Key)) == CheckState.Checked ? ButtonState.Checked : ButtonState.Normal);
				} else appearance.DrawString(cache, ce.CellText, Rectangle.Inflate(cell, -2, 0));
				if(OptionsView.ShowVertLines) g.DrawLine(SystemPens.ControlLight, cell.Right - 1, cell.Y, cell.Right - 1, cell.Bottom - 1);
			}
			if(vi.PreviewHeight > 0) {
				Rectangle preview = Rectangle.FromLTRB(row.DataBounds.X, row.DataBounds.Bottom, row.Bounds.Right, row.Bounds.Bottom);
				object value = string.IsNullOrEmpty(PreviewFieldName) ? null : node.GetValue(PreviewFieldName);
				GetPreviewTextEventArgs pe = new GetPreviewTextEventArgs(node, value == null ? string.Empty : value.ToString());
				if(GetPreviewText != null) GetPreviewText(this, pe);
				TextRenderer.DrawText(g, pe.PreviewText, Font, preview, SystemColors.GrayText, TextFormatFlags.Left | TextFormatFlags.Top | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
			}
			if(OptionsView.ShowHorzLines) g.DrawLine(SystemPens.ControlLight, row.Bounds.X, row.Bounds.Bottom - 1, row.Bounds.Right, row.Bounds.Bottom - 1);
			if(focused && Focused && OptionsView.ShowFocusedFrame) ControlPaint.DrawFocusRectangle(g, Rectangle.FromLTRB(row.DataBounds.X, row.Bounds.Y, row.Bounds.Right, row.Bounds.Bottom));
		}
		AppearanceObject CellAppearance(TreeListColumn column, bool selected, bool focused, int rowIndex) {
			AppearanceObject a = new AppearanceObject();
			a.Assign(Appearance.Row);
			if(column.AppearanceCell.Options.UseBackColor || column.AppearanceCell.Options.UseForeColor || column.AppearanceCell.Options.UseFont) MergeSet(a, column.AppearanceCell);
			if(selected && !focused) MergeSet(a, Appearance.SelectedRow);
			if(focused && OptionsSelection.EnableAppearanceFocusedRow) MergeSet(a, Appearance.FocusedRow);
			if(focused && column == FocusedColumn && OptionsSelection.EnableAppearanceFocusedCell && Appearance.FocusedCell.Options.UseBackColor) MergeSet(a, Appearance.FocusedCell);
			if(a.Options.UseBackColor == false) a.BackColor = BackColor;
			if(a.Options.UseForeColor == false) a.ForeColor = ForeColor;
			if(a.Options.UseFont == false) a.Font = Font;
			return a;
		}
		static void MergeSet(AppearanceObject target, AppearanceObject source) {
			if(source.Options.UseBackColor) target.BackColor = source.BackColor;
			if(source.Options.UseForeColor) target.ForeColor = source.ForeColor;
			if(source.Options.UseFont) target.Font = source.Font;
			if(source.Options.UseTextOptions) { target.TextOptions.HAlignment = source.TextOptions.HAlignment; target.TextOptions.VAlignment = source.TextOptions.VAlignment; target.TextOptions.WordWrap = source.TextOptions.WordWrap; target.TextOptions.Trimming = source.TextOptions.Trimming; }
		}
		internal static void DrawImage(Graphics g, object images, int index, Rectangle bounds) {
			if(bounds.IsEmpty || index < 0) return;
			ImageList list = images as ImageList;
			if(list != null && index < list.Images.Count) { g.DrawImage(list.Images[index], bounds); return; }
			DevExpress.ZenmeRix.Controls.Utils.ImageCollectionBase collection = images as DevExpress.ZenmeRix.Controls.Utils.ImageCollectionBase;
			if(collection != null && index < collection.Images.Count) g.DrawImage(collection.Images[index], bounds);
		}
		#endregion
	}

	static class SelectionExtensions {
		internal static IEnumerable<TreeListNode> Cast(this TreeListMultiSelection selection) { foreach(TreeListNode n in selection) yield return n; }
	}
}
