// Stand-in for the Windows Forms control suite that can't be had (no registry serves it):
// the nodes, columns, options and event arguments of the tree list, with only the members the
// parts call. A node keeps one value per column, its child nodes and its display state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Controls;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Data;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.Operations;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Data {
	public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
}

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes {
	/// <summary>A row of a tree list: one value per column, child nodes and display state.</summary>
	public class TreeListNode {
		readonly List<object> values = new List<object>();
		bool expanded, visible = true, isChecked;
		CheckState checkState;
		internal TreeListNodes owner;
		public TreeListNode(int id, TreeListNodes owner) {
			Id = id;
			this.owner = owner;
			Nodes = new TreeListNodes(owner == null ? null : owner.TreeList, this);
			ImageIndex = SelectImageIndex = StateImageIndex = -1;
		}
		public int Id { get; internal set; }
		public object Tag { get; set; }
		public TreeListNodes Nodes { get; private set; }
		public TreeListNodes Owner { get { return owner; } }
		public TreeList TreeList { get { return owner == null ? null : owner.TreeList; } }
		public TreeListNode ParentNode { get { return owner == null ? null : owner.ParentNode; } }
		internal object DataRecord { get; set; }
		public int Level { get { int level = 0; for(TreeListNode p = ParentNode; p != null; p = p.ParentNode) level++; return level; } }
		public TreeListNode RootNode { get { TreeListNode n = this; while(n.ParentNode != null) n = n.ParentNode; return n; } }
		public bool HasChildren { get { return Nodes.Count > 0 || HasChildrenOverride; } set { HasChildrenOverride = value; Changed(); } }
		bool HasChildrenOverride { get; set; }
		public int ImageIndex { get; set; }
		public int SelectImageIndex { get; set; }
		public int StateImageIndex { get; set; }
		public TreeListNode FirstNode { get { return Nodes.FirstNode; } }
		public TreeListNode LastNode { get { return Nodes.LastNode; } }
		public TreeListNode NextNode { get { return Sibling(1); } }
		public TreeListNode PrevNode { get { return Sibling(-1); } }
		TreeListNode Sibling(int step) {
			if(owner == null) return null;
			int index = owner.IndexOf(this) + step;
			return index >= 0 && index < owner.Count ? owner[index] : null;
		}
		public TreeListNode NextVisibleNode { get { return TreeList == null ? null : TreeList.GetNodeByVisibleIndex(TreeList.GetVisibleIndexByNode(this) + 1); } }
		public TreeListNode PrevVisibleNode { get { int i = TreeList == null ? -1 : TreeList.GetVisibleIndexByNode(this); return i > 0 ? TreeList.GetNodeByVisibleIndex(i - 1) : null; } }
		/// <summary>Opening raises BeforeExpand, which may refuse, then AfterExpand; closing likewise.</summary>
		public bool Expanded {
			get { return expanded; }
			set {
				if(expanded == value) return;
				TreeList tree = TreeList;
				if(tree != null && !tree.RaiseBeforeExpandCollapse(this, value)) return;
				expanded = value;
				if(tree != null) tree.OnNodeExpandedChanged(this);
			}
		}
		public bool Visible { get { return visible; } set { visible = value; Changed(); } }
		public bool Selected {
			get { return TreeList != null && TreeList.Selection.Contains(this); }
			set { if(TreeList == null) return; if(value) TreeList.Selection.Add(this); else TreeList.Selection.Remove(this); }
		}
		public bool Focused { get { return TreeList != null && TreeList.FocusedNode == this; } }
		public CheckState CheckState {
			get { return checkState; }
			set {
				if(checkState == value) return;
				TreeList tree = TreeList;
				if(tree != null && !tree.RaiseBeforeCheckNode(this, checkState, value)) return;
				checkState = value;
				isChecked = value == CheckState.Checked;
				if(tree != null) tree.RaiseAfterCheckNode(this);
			}
		}
		public bool Checked { get { return isChecked; } set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; } }
		void Changed() { if(TreeList != null) TreeList.LayoutChanged(); }
		/// <summary>The value in a column, given as a column, its index or its field name.</summary>
		public object GetValue(object columnID) {
			TreeList tree = TreeList;
			TreeListColumn column = tree == null ? columnID as TreeListColumn : tree.Columns.Find(columnID);
			if(DataRecord != null && column != null && !string.IsNullOrEmpty(column.FieldName)) {
				PropertyDescriptor p = TypeDescriptor.GetProperties(DataRecord)[column.FieldName];
				if(p != null) return p.GetValue(DataRecord);
			}
			int index = column != null ? column.AbsoluteIndex : columnID is int ? (int)columnID : -1;
			return index >= 0 && index < values.Count ? values[index] : null;
		}
		public void SetValue(object columnID, object value) {
			TreeList tree = TreeList;
			TreeListColumn column = tree == null ? columnID as TreeListColumn : tree.Columns.Find(columnID);
			if(DataRecord != null && column != null && !string.IsNullOrEmpty(column.FieldName)) {
				PropertyDescriptor p = TypeDescriptor.GetProperties(DataRecord)[column.FieldName];
				if(p != null && !p.IsReadOnly) { p.SetValue(DataRecord, value); Changed(); return; }
			}
			int index = column != null ? column.AbsoluteIndex : columnID is int ? (int)columnID : -1;
			if(index < 0) return;
			while(values.Count <= index) values.Add(null);
			values[index] = value;
			if(tree != null) tree.OnNodeValueChanged(this, column);
		}
		internal void SetValues(object nodeData) {
			values.Clear();
			IEnumerable list = nodeData as IEnumerable;
			if(list != null && !(nodeData is string)) foreach(object o in list) values.Add(o);
			else if(nodeData != null) values.Add(nodeData);
		}
		public object this[object columnID] { get { return GetValue(columnID); } set { SetValue(columnID, value); } }
		public string GetDisplayText(object columnID) {
			TreeList tree = TreeList;
			TreeListColumn column = tree == null ? null : tree.Columns.Find(columnID);
			object value = GetValue(columnID);
			if(tree != null && column != null) value = tree.RaiseGetNodeDisplayValue(this, column, value);
			if(column != null) return column.GetDisplayText(value);
			return value == null ? string.Empty : value.ToString();
		}
		public void ExpandAll() {
			Expanded = true;
			foreach(TreeListNode n in Nodes) n.ExpandAll();
		}
		public void CollapseAll() {
			foreach(TreeListNode n in Nodes) n.CollapseAll();
			Expanded = false;
		}
		/// <summary>The last node of the deepest last branch below this node, or the node itself.</summary>
		public TreeListNode GetLeafNode() { TreeListNode n = this; while(n.Nodes.Count > 0) n = n.Nodes.LastNode; return n; }
		public bool HasAsParent(TreeListNode node) {
			for(TreeListNode p = ParentNode; p != null; p = p.ParentNode) if(p == node) return true;
			return false;
		}
		internal void Attach(TreeListNodes newOwner) {
			owner = newOwner;
			Nodes.SetTreeList(newOwner == null ? null : newOwner.TreeList);
		}
	}

	/// <summary>The child nodes of a node, or the root nodes of a tree list.</summary>
	public class TreeListNodes : ICollection {
		readonly List<TreeListNode> list = new List<TreeListNode>();
		public TreeListNodes(TreeList treeList) : this(treeList, null) { }
		internal TreeListNodes(TreeList treeList, TreeListNode parentNode) { TreeList = treeList; ParentNode = parentNode; }
		public TreeList TreeList { get; private set; }
		public TreeListNode ParentNode { get; private set; }
		public int Count { get { return list.Count; } }
		public TreeListNode this[int index] { get { return list[index]; } }
		public TreeListNode FirstNode { get { return list.Count > 0 ? list[0] : null; } }
		public TreeListNode LastNode { get { return list.Count > 0 ? list[list.Count - 1] : null; } }
		/// <summary>Adds a node holding the given column values.</summary>
		public virtual TreeListNode Add(object nodeData) {
			if(TreeList != null) return TreeList.AppendNode(nodeData, ParentNode);
			TreeListNode node = new TreeListNode(-1, this);
			node.SetValues(nodeData);
			list.Add(node);
			return node;
		}
		internal void AddNode(TreeListNode node) { Insert(list.Count, node); }
		internal void Insert(int index, TreeListNode node) {
			node.Attach(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), node);
		}
		internal bool RemoveNode(TreeListNode node) { return list.Remove(node); }
		public virtual void Remove(TreeListNode node) {
			if(TreeList != null) TreeList.DeleteNode(node);
			else list.Remove(node);
		}
		public void Clear() {
			if(TreeList != null && ParentNode == null) { TreeList.ClearNodes(); return; }
			foreach(TreeListNode n in list.ToArray()) Remove(n);
		}
		public int IndexOf(TreeListNode node) { return list.IndexOf(node); }
		public bool Contains(TreeListNode node) { return list.Contains(node); }
		internal void Sort(Comparison<TreeListNode> comparison) {
			List<TreeListNode> sorted = new List<TreeListNode>(list);
			// A stable sort: equal nodes keep their order.
			for(int i = 1; i < sorted.Count; i++) {
				TreeListNode n = sorted[i];
				int j = i - 1;
				while(j >= 0 && comparison(sorted[j], n) > 0) { sorted[j + 1] = sorted[j]; j--; }
				sorted[j + 1] = n;
			}
			list.Clear();
			list.AddRange(sorted);
		}
		internal void SetTreeList(TreeList treeList) {
			TreeList = treeList;
			foreach(TreeListNode n in list) n.Nodes.SetTreeList(treeList);
		}
		public IEnumerator GetEnumerator() { return list.ToArray().GetEnumerator(); }
		public void CopyTo(Array array, int index) { ((ICollection)list).CopyTo(array, index); }
		public object SyncRoot { get { return this; } }
		public bool IsSynchronized { get { return false; } }
	}

}

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.Operations {
	/// <summary>Work done on every node by the nodes iterator.</summary>
	public abstract class TreeListOperation {
		public abstract void Execute(TreeListNode node);
		public virtual bool NeedsVisitChildren(TreeListNode node) { return true; }
		public virtual bool CanContinueIteration(TreeListNode node) { return true; }
		public virtual bool NeedsFullIteration { get { return true; } }
	}

	/// <summary>Walks the nodes depth first, parents before their children.</summary>
	public class TreeListNodesIterator {
		readonly TreeList treeList;
		public TreeListNodesIterator(TreeList treeList) { this.treeList = treeList; }
		public void DoOperation(TreeListOperation operation) { DoLocalOperation(operation, treeList.Nodes); }
		public void DoOperation(TreeListOperation operation, TreeListNode node) {
			if(!Visit(operation, node)) return;
		}
		public void DoLocalOperation(TreeListOperation operation, TreeListNodes nodes) {
			foreach(TreeListNode n in nodes) if(!Visit(operation, n)) return;
		}
		bool Visit(TreeListOperation operation, TreeListNode node) {
			if(!operation.CanContinueIteration(node)) return false;
			operation.Execute(node);
			if(operation.NeedsVisitChildren(node))
				foreach(TreeListNode child in node.Nodes) if(!Visit(operation, child)) return false;
			return true;
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	public enum TreeListState { Regular, Editing, ColumnDragging, ColumnSizing, NodeDragging, NodePressed, IncrementalSearch }
	public enum ScrollVisibility { Never, Always, Auto }

	public class ColumnChangedEventArgs : EventArgs {
		public ColumnChangedEventArgs(TreeListColumn column) { Column = column; }
		public TreeListColumn Column { get; private set; }
	}
	public delegate void ColumnChangedEventHandler(object sender, ColumnChangedEventArgs e);

	public class GetNodeDisplayValueEventArgs : NodeEventArgs {
		public GetNodeDisplayValueEventArgs(TreeListNode node, TreeListColumn column, object value) : base(node) { Column = column; Value = value; }
		public TreeListColumn Column { get; private set; }
		public object Value { get; set; }
	}
	public delegate void GetNodeDisplayValueEventHandler(object sender, GetNodeDisplayValueEventArgs e);

	public class BeforeDragNodeEventArgs : NodeEventArgs {
		public BeforeDragNodeEventArgs(TreeListNode node) : base(node) { CanDrag = true; }
		public bool CanDrag { get; set; }
	}
	public delegate void BeforeDragNodeEventHandler(object sender, BeforeDragNodeEventArgs e);

	public class FilterNodeEventArgs : NodeEventArgs {
		public FilterNodeEventArgs(TreeListNode node) : base(node) { }
		public bool Handled { get; set; }
	}
	public delegate void FilterNodeEventHandler(object sender, FilterNodeEventArgs e);

	public enum LineStyle { Percent50, Dark, Light, Wide, Large, Solid, None, Horizontal, All }
	public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }
	public enum HitInfoType { None, Empty, Cell, Button, ColumnButton, StateImage, SelectImage, Column, ColumnEdge, RowIndicator, Row, VScrollBar, HScrollBar, CheckBox, RowIndent }
	public enum NodeChangeTypeEnum { Add, Remove, Expanded, Collapsed, StateImageIndex, ImageIndex, SelectImageIndex, CheckedState, Tag, User1 }

	public class BaseTreeListOptions : BaseOptions {
		protected void BooleanChanged(string name, bool newValue) { OnChanged(new BaseOptionChangedEventArgs(name, !newValue, newValue)); }
	}

	public class TreeListOptionsView : BaseTreeListOptions {
		public bool ShowIndicator { get; set; } = true;
		public bool ShowHorzLines { get; set; } = true;
		public bool ShowVertLines { get; set; } = true;
		public bool ShowColumns { get; set; } = true;
		public bool ShowRoot { get; set; } = true;
		public bool ShowButtons { get; set; } = true;
		public bool ShowFocusedFrame { get; set; } = true;
		public bool ShowPreview { get; set; }
		public bool AutoCalcPreviewLineCount { get; set; }
		public bool AutoWidth { get; set; } = true;
		public bool ShowIndentAsRowStyle { get; set; }
		public bool ShowRootCategories { get; set; }
		public bool ShowCheckBoxes { get; set; }
		public bool ShowSummaryFooter { get; set; }
		public bool ShowRowFooterSummary { get; set; }
		public bool EnableAppearanceOddRow { get; set; }
		public bool EnableAppearanceEvenRow { get; set; }
	}
	public class TreeListOptionsBehavior : BaseTreeListOptions {
		public bool Editable { get; set; } = true;
		public bool ShowToolTips { get; set; } = true;
		public bool AutoNodeHeight { get; set; } = true;
		public bool MoveOnEdit { get; set; } = true;
		public bool KeepSelectedOnClick { get; set; } = true;
		public bool ExpandNodeOnDrag { get; set; } = true;
		public bool CloseEditorOnLostFocus { get; set; } = true;
		public bool SmartMouseHover { get; set; } = true;
		public bool AutoSelectAllInEditor { get; set; } = true;
		public bool AutoChangeParent { get; set; } = true;
		public bool ImmediateEditor { get; set; } = true;
		public bool AllowExpandOnDblClick { get; set; } = true;
		public bool DragNodes { get; set; }
		public bool ResizeNodes { get; set; } = true;
		public bool PopulateServiceColumns { get; set; }
		public bool EnterMovesNextColumn { get; set; }
		public bool EnableFiltering { get; set; }
		public bool AutoPopulateColumns { get; set; } = true;
		public bool AutoMoveRowFocus { get; set; }
		public bool AutoFocusNewNode { get; set; }
		public bool AllowIncrementalSearch { get; set; }
		public bool UseTabKey { get; set; }
		public bool ShowEditorOnMouseUp { get; set; }
		public bool ExpandNodesOnIncrementalSearch { get; set; }
		public bool CanCloneNodesOnDrop { get; set; }
		public bool AllowRecursiveNodeChecking { get; set; }
	}
	public class TreeListOptionsSelection : BaseTreeListOptions {
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool EnableAppearanceFocusedRow { get; set; } = true;
		public bool MultiSelect { get; set; }
		public bool UseIndicatorForSelection { get; set; }
		public bool InvertSelection { get; set; }
	}
	public class TreeListOptionsMenu : BaseTreeListOptions {
		public bool EnableFooterMenu { get; set; } = true;
		public bool EnableColumnMenu { get; set; } = true;
	}
	public class TreeListOptionsPrint : BaseTreeListOptions {
		public bool UsePrintStyles { get; set; }
	}

	/// <summary>The appearances of the parts of a tree list.</summary>
	public class TreeListAppearanceCollection {
		public TreeListAppearanceCollection() {
			Row = new AppearanceObject(); FocusedRow = new AppearanceObject(); FocusedCell = new AppearanceObject();
			SelectedRow = new AppearanceObject(); HideSelectionRow = new AppearanceObject(); TreeLine = new AppearanceObject();
			HeaderPanel = new AppearanceObject(); Empty = new AppearanceObject(); EvenRow = new AppearanceObject();
			OddRow = new AppearanceObject(); HorzLine = new AppearanceObject(); VertLine = new AppearanceObject();
			Preview = new AppearanceObject(); GroupButton = new AppearanceObject(); FooterPanel = new AppearanceObject();
			FocusedRow.BackColor = SystemColors.Highlight; FocusedRow.ForeColor = SystemColors.HighlightText;
			SelectedRow.BackColor = SystemColors.ControlLight;
		}
		public AppearanceObject Row { get; private set; }
		public AppearanceObject FocusedRow { get; private set; }
		public AppearanceObject FocusedCell { get; private set; }
		public AppearanceObject SelectedRow { get; private set; }
		public AppearanceObject HideSelectionRow { get; private set; }
		public AppearanceObject TreeLine { get; private set; }
		public AppearanceObject HeaderPanel { get; private set; }
		public AppearanceObject Empty { get; private set; }
		public AppearanceObject EvenRow { get; private set; }
		public AppearanceObject OddRow { get; private set; }
		public AppearanceObject HorzLine { get; private set; }
		public AppearanceObject VertLine { get; private set; }
		public AppearanceObject Preview { get; private set; }
		public AppearanceObject GroupButton { get; private set; }
		public AppearanceObject FooterPanel { get; private set; }
	}

	public class NodeEventArgs : EventArgs {
		public NodeEventArgs(TreeListNode node) { Node = node; }
		public TreeListNode Node { get; private set; }
	}
	public delegate void NodeEventHandler(object sender, NodeEventArgs e);

	public class FocusedNodeChangedEventArgs : NodeEventArgs {
		public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
		public TreeListNode OldNode { get; private set; }
	}
	public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

	public class BeforeFocusNodeEventArgs : FocusedNodeChangedEventArgs {
		public BeforeFocusNodeEventArgs(TreeListNode oldNode, TreeListNode node) : base(oldNode, node) { CanFocus = true; }
		public bool CanFocus { get; set; }
	}
	public delegate void BeforeFocusNodeEventHandler(object sender, BeforeFocusNodeEventArgs e);

	public class BeforeExpandEventArgs : NodeEventArgs {
		public BeforeExpandEventArgs(TreeListNode node) : base(node) { CanExpand = true; }
		public bool CanExpand { get; set; }
	}
	public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

	public class BeforeCollapseEventArgs : NodeEventArgs {
		public BeforeCollapseEventArgs(TreeListNode node) : base(node) { CanCollapse = true; }
		public bool CanCollapse { get; set; }
	}
	public delegate void BeforeCollapseEventHandler(object sender, BeforeCollapseEventArgs e);

	public class CheckNodeEventArgs : NodeEventArgs {
		public CheckNodeEventArgs(TreeListNode node, CheckState prevState, CheckState state) : base(node) { PrevState = prevState; State = state; CanCheck = true; }
		public CheckState PrevState { get; private set; }
		public CheckState State { get; set; }
		public bool CanCheck { get; set; }
	}
	public delegate void CheckNodeEventHandler(object sender, CheckNodeEventArgs e);

	public class NodeChangedEventArgs : NodeEventArgs {
		public NodeChangedEventArgs(TreeListNode node, NodeChangeTypeEnum changeType) : base(node) { ChangeType = changeType; }
		public NodeChangeTypeEnum ChangeType { get; private set; }
	}
	public delegate void NodeChangedEventHandler(object sender, NodeChangedEventArgs e);

	public class CellValueChangedEventArgs : NodeEventArgs {
		public CellValueChangedEventArgs(TreeListColumn column, TreeListNode node, object value) : base(node) { Column = column; Value = value; }
		public TreeListColumn Column { get; private set; }
		public object Value { get; set; }
	}
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	public class NodeClickEventArgs : NodeEventArgs {
		public NodeClickEventArgs(TreeListNode node, Point point) : base(node) { Point = point; }
		public Point Point { get; private set; }
	}
	public delegate void NodeClickEventHandler(object sender, NodeClickEventArgs e);

	public class GetStateImageEventArgs : NodeEventArgs {
		public GetStateImageEventArgs(TreeListNode node) : base(node) { NodeImageIndex = node.StateImageIndex; }
		public int NodeImageIndex { get; set; }
	}
	public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);

	public class GetSelectImageEventArgs : GetStateImageEventArgs {
		public GetSelectImageEventArgs(TreeListNode node, bool focusedNode) : base(node) { FocusedNode = focusedNode; NodeImageIndex = focusedNode ? node.SelectImageIndex : node.ImageIndex; }
		public bool FocusedNode { get; private set; }
	}
	public delegate void GetSelectImageEventHandler(object sender, GetSelectImageEventArgs e);

	public class CalcNodeHeightEventArgs : NodeEventArgs {
		public CalcNodeHeightEventArgs(TreeListNode node, int nodeHeight) : base(node) { NodeHeight = nodeHeight; }
		public int NodeHeight { get; set; }
	}
	public delegate void CalcNodeHeightEventHandler(object sender, CalcNodeHeightEventArgs e);

	public class GetPreviewTextEventArgs : NodeEventArgs {
		public GetPreviewTextEventArgs(TreeListNode node, string previewText) : base(node) { PreviewText = previewText; }
		public string PreviewText { get; set; }
	}
	public delegate void GetPreviewTextEventHandler(object sender, GetPreviewTextEventArgs e);

	public class GetCustomNodeCellEditEventArgs : NodeEventArgs {
		public GetCustomNodeCellEditEventArgs(TreeListColumn column, TreeListNode node, RepositoryItem item) : base(node) { Column = column; RepositoryItem = item; }
		public TreeListColumn Column { get; private set; }
		public RepositoryItem RepositoryItem { get; set; }
	}
	public delegate void GetCustomNodeCellEditEventHandler(object sender, GetCustomNodeCellEditEventArgs e);

	public class CompareNodeValuesEventArgs : EventArgs {
		public CompareNodeValuesEventArgs(TreeListNode node1, TreeListNode node2, object value1, object value2, TreeListColumn column, SortOrder sortOrder, int result) {
			Node1 = node1; Node2 = node2; NodeValue1 = value1; NodeValue2 = value2; Column = column; SortOrder = sortOrder; Result = result;
		}
		public TreeListNode Node1 { get; private set; }
		public TreeListNode Node2 { get; private set; }
		public object NodeValue1 { get; private set; }
		public object NodeValue2 { get; private set; }
		public TreeListColumn Column { get; private set; }
		public SortOrder SortOrder { get; private set; }
		public int Result { get; set; }
	}
	public delegate void CompareNodeValuesEventHandler(object sender, CompareNodeValuesEventArgs e);

	/// <summary>Painting of one part of a tree list; a handler that paints it sets Handled.</summary>
	public class CustomDrawEventArgs : EventArgs {
		public CustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance) { Cache = cache; Bounds = bounds; Appearance = appearance; }
		public GraphicsCache Cache { get; private set; }
		public Graphics Graphics { get { return Cache.Graphics; } }
		public Rectangle Bounds { get; private set; }
		public AppearanceObject Appearance { get; private set; }
		public bool Handled { get; set; }
	}
	public class CustomDrawNodeCellEventArgs : CustomDrawEventArgs {
		public CustomDrawNodeCellEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node, TreeListColumn column, string cellText, bool focused)
			: base(cache, bounds, appearance) { Node = node; Column = column; CellText = cellText; Focused = focused; }
		public TreeListNode Node { get; private set; }
		public TreeListColumn Column { get; private set; }
		public string CellText { get; set; }
		public bool Focused { get; private set; }
		public object CellValue { get { return Node.GetValue(Column); } }
		public RepositoryItem Editor { get; set; }
	}
	public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

	public class CustomDrawNodeButtonEventArgs : CustomDrawEventArgs {
		public CustomDrawNodeButtonEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node, bool expanded) : base(cache, bounds, appearance) { Node = node; Expanded = expanded; }
		public TreeListNode Node { get; private set; }
		public bool Expanded { get; private set; }
	}
	public delegate void CustomDrawNodeButtonEventHandler(object sender, CustomDrawNodeButtonEventArgs e);

	public class CustomDrawNodeImagesEventArgs : CustomDrawEventArgs {
		public CustomDrawNodeImagesEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node, Rectangle stateRect, Rectangle selectRect, int stateImageIndex, int selectImageIndex)
			: base(cache, bounds, appearance) { Node = node; StateRect = stateRect; SelectRect = selectRect; StateImageIndex = stateImageIndex; SelectImageIndex = selectImageIndex; }
		public TreeListNode Node { get; private set; }
		public Rectangle StateRect { get; private set; }
		public Rectangle SelectRect { get; private set; }
		public int StateImageIndex { get; set; }
		public int SelectImageIndex { get; set; }
	}
	public delegate void CustomDrawNodeImagesEventHandler(object sender, CustomDrawNodeImagesEventArgs e);

	public class CustomDrawNodeIndicatorEventArgs : CustomDrawEventArgs {
		public CustomDrawNodeIndicatorEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node) : base(cache, bounds, appearance) { Node = node; }
		public TreeListNode Node { get; private set; }
	}
	public delegate void CustomDrawNodeIndicatorEventHandler(object sender, CustomDrawNodeIndicatorEventArgs e);

	public class CustomDrawEmptyAreaEventArgs : CustomDrawEventArgs {
		public CustomDrawEmptyAreaEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance) : base(cache, bounds, appearance) { }
	}
	public delegate void CustomDrawEmptyAreaEventHandler(object sender, CustomDrawEmptyAreaEventArgs e);

	public class CustomDrawColumnHeaderEventArgs : CustomDrawEventArgs {
		public CustomDrawColumnHeaderEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListColumn column) : base(cache, bounds, appearance) { Column = column; }
		public TreeListColumn Column { get; private set; }
		public string Caption { get { return Column == null ? string.Empty : Column.Caption; } }
	}
	public delegate void CustomDrawColumnHeaderEventHandler(object sender, CustomDrawColumnHeaderEventArgs e);

	/// <summary>What is under a point of a tree list.</summary>
	public class TreeListHitInfo {
		public TreeListHitInfo() { HitInfoType = HitInfoType.None; }
		public HitInfoType HitInfoType { get; internal set; }
		public TreeListNode Node { get; internal set; }
		public TreeListColumn Column { get; internal set; }
		public Point MousePoint { get; internal set; }
		public Rectangle Bounds { get; internal set; }
	}

	/// <summary>The selected nodes of a tree list.</summary>
	public class TreeListMultiSelection : IEnumerable {
		readonly List<TreeListNode> nodes = new List<TreeListNode>();
		readonly TreeList treeList;
		internal TreeListMultiSelection(TreeList treeList) { this.treeList = treeList; }
		public int Count { get { return nodes.Count; } }
		public TreeListNode this[int index] { get { return nodes[index]; } }
		public bool Contains(TreeListNode node) { return nodes.Contains(node); }
		public void Add(TreeListNode node) { if(node != null && !nodes.Contains(node)) { nodes.Add(node); treeList.OnSelectionChanged(); } }
		public void Add(IEnumerable list) { foreach(TreeListNode n in list) Add(n); }
		public void Remove(TreeListNode node) { if(nodes.Remove(node)) treeList.OnSelectionChanged(); }
		public void Clear() { if(nodes.Count == 0) return; nodes.Clear(); treeList.OnSelectionChanged(); }
		public void Set(TreeListNode node) { nodes.Clear(); if(node != null) nodes.Add(node); treeList.OnSelectionChanged(); }
		public IEnumerator GetEnumerator() { return nodes.ToArray().GetEnumerator(); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Columns {
	/// <summary>A column of a tree list: which value of the nodes it shows, and how.</summary>
	public class TreeListColumn : Component {
		string caption = string.Empty, fieldName = string.Empty;
		int width = 75, visibleIndex = -1;
		bool visible;
		SortOrder sortOrder;
		public TreeListColumn() {
			OptionsColumn = new TreeListOptionsColumn();
			AppearanceCell = new AppearanceObject();
			AppearanceHeader = new AppearanceObject();
			Format = new FormatInfo();
			MinWidth = 20;
			AbsoluteIndex = -1;
		}
		public TreeList TreeList { get; internal set; }
		public string Name { get; set; }
		public string Caption { get { return caption; } set { caption = value ?? string.Empty; Changed(); } }
		public string FieldName { get { return fieldName; } set { fieldName = value ?? string.Empty; } }
		public int AbsoluteIndex { get; internal set; }
		public int Width { get { return width; } set { width = Math.Max(MinWidth, value); Changed(); } }
		public int MinWidth { get; set; }
		public int VisibleWidth { get; internal set; }
		/// <summary>The place among the shown columns; -1 hides the column.</summary>
		public int VisibleIndex {
			get { return visible ? visibleIndex : -1; }
			set { visibleIndex = value; visible = value >= 0; Changed(); }
		}
		public bool Visible { get { return visible; } set { visible = value; if(value && visibleIndex < 0) visibleIndex = TreeList == null ? 0 : TreeList.Columns.Count; Changed(); } }
		public SortOrder SortOrder { get { return sortOrder; } set { sortOrder = value; if(TreeList != null) TreeList.OnSortChanged(); } }
		public TreeListOptionsColumn OptionsColumn { get; private set; }
		public AppearanceObject AppearanceCell { get; private set; }
		public AppearanceObject AppearanceHeader { get; private set; }
		public RepositoryItem ColumnEdit { get; set; }
		public UnboundColumnType UnboundType { get; set; }
		public FormatInfo Format { get; private set; }
		public string ToolTip { get; set; }
		public int ImageIndex { get; set; } = -1;
		public ShowButtonModeEnum ShowButtonMode { get; set; }
		public bool AllowIncrementalSearch { get; set; } = true;
		public object Tag { get; set; }
		public string GetCaption() { return caption; }
		public string GetDisplayText(object value) {
			if(ColumnEdit != null && !(ColumnEdit is RepositoryItemCheckEdit)) return ColumnEdit.GetDisplayText(value);
			return value == null || value is DBNull ? string.Empty : Format.GetDisplayText(value);
		}
		/// <summary>Widens the column to its widest text.</summary>
		public void BestFit() {
			if(TreeList == null) return;
			int best = TextRenderer.MeasureText(caption, TreeList.Font).Width + 10;
			foreach(TreeListNode n in TreeList.GetNodeList())
				best = Math.Max(best, TextRenderer.MeasureText(n.GetDisplayText(this), TreeList.Font).Width + 10 + (AbsoluteIndex == 0 ? n.Level * 18 + 18 : 0));
			Width = best;
		}
		void Changed() { if(TreeList != null) TreeList.OnColumnChanged(this); }
		public override string ToString() { return caption.Length > 0 ? caption : fieldName; }
	}

	public class TreeListColumnCollection : CollectionBase {
		readonly TreeList treeList;
		public TreeListColumnCollection(TreeList treeList) { this.treeList = treeList; }
		public TreeListColumn this[int index] { get { return (TreeListColumn)List[index]; } }
		public TreeListColumn this[string fieldName] { get { return ColumnByFieldName(fieldName); } }
		public TreeListColumn Add() { TreeListColumn c = new TreeListColumn(); Add(c); return c; }
		public int Add(TreeListColumn column) { return List.Add(column); }
		public void AddRange(TreeListColumn[] columns) { foreach(TreeListColumn c in columns) List.Add(c); }
		public TreeListColumn AddField(string fieldName) { TreeListColumn c = new TreeListColumn { FieldName = fieldName, Caption = fieldName, VisibleIndex = Count }; Add(c); return c; }
		public void Remove(TreeListColumn column) { List.Remove(column); }
		public bool Contains(TreeListColumn column) { return List.Contains(column); }
		public int IndexOf(TreeListColumn column) { return List.IndexOf(column); }
		public TreeListColumn ColumnByFieldName(string fieldName) { foreach(TreeListColumn c in List) if(c.FieldName == fieldName) return c; return null; }
		public TreeListColumn ColumnByName(string name) { foreach(TreeListColumn c in List) if(c.Name == name) return c; return null; }
		/// <summary>The column that an id names: the column itself, its index or its field name.</summary>
		internal TreeListColumn Find(object id) {
			TreeListColumn c = id as TreeListColumn;
			if(c != null) return c;
			if(id is int) { int i = (int)id; return i >= 0 && i < Count ? this[i] : null; }
			string s = id as string;
			return s == null ? null : ColumnByFieldName(s) ?? ColumnByName(s);
		}
		protected override void OnInsertComplete(int index, object value) { Renumber(); ((TreeListColumn)value).TreeList = treeList; treeList.LayoutChanged(); }
		protected override void OnRemoveComplete(int index, object value) { ((TreeListColumn)value).TreeList = null; Renumber(); treeList.LayoutChanged(); }
		protected override void OnClearComplete() { treeList.LayoutChanged(); }
		void Renumber() { for(int i = 0; i < Count; i++) this[i].AbsoluteIndex = i; }
	}
}
