/*
 * A user control that lists pending replacements as a tree of reference nodes, optionally grouped
 * under project, file, namespace and class nodes, and keeps that tree in step with the code
 * editor. Start wires the tree to a node cache and a visualizer, loads saved display options into
 * the toolbar buttons and builds the tree from whatever SetInfo last supplied; Stop saves the
 * options, clears the tree and unsubscribes. Focusing a node can navigate the editor:
 * HighlightElement opens the file and a timer scrolls until the node's range is visible, then runs
 * a deferred preview action. The _InnerChange flag is held around programmatic changes so the
 * button, focus and linked-identifier handlers ignore the events those changes raise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.Accessibility;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
namespace CybeNia {

	public class ReplacementsTree : ZenmeRixUserControl {
		#region Delegates
		/// <summary>
		/// Signature of the action that HighlightElement runs once the editor shows the node,
		/// either at once or from the timer tick.
		/// </summary>
		delegate void PostActivateEventHandler();
		delegate void TreeListBuildFunction();
		delegate void TreeListSyncFunction(SourceFile file, List<CodeIssue> issues);
		#endregion

		#region Fields
		/// <summary>
		/// Created in Start, handed to the tree builder on each rebuild, and cleared together with
		/// the tree nodes in Clear and on dispose.
		/// </summary>
		private NodeCache _NodeCache;
		/// <summary>
		/// Created in Start; finds nodes by file and range, holds the font scale and the
		/// position-painting switch, and is stopped on dispose.
		/// </summary>
		private TreeListVisualizer _ListVisualizer;
		/// <summary>
		/// Re-entrancy guard: true while this control changes the tree, the buttons or the active
		/// file itself, so the handlers those changes trigger return at once instead of rebuilding
		/// or navigating again.
		/// </summary>
		private bool _InnerChange;
		/// <summary>
		/// Filled lazily by DisplayOptions or replaced by LoadSettings.
		/// </summary>
		private ReplasementsTreeOptions _DisplayOptions;
		private bool _ParentedByHint;
		/// <summary>
		/// Node whose range the visualize timer is still bringing into view; the tick stops the
		/// timer when this is null and clears it when done.
		/// </summary>
		private INodeInfo _ActiveInfo;
		/// <summary>
		/// Action the timer runs after the range becomes visible; kept until the next
		/// HighlightElement replaces it.
		/// </summary>
		private PostActivateEventHandler _PostActivateAction;
		/// <summary>
		/// Source of the tree content; set by SetInfo and read on every rebuild.
		/// </summary>
		private ReplacementsInfo _Replacements;
		#endregion

		#region Properties
		/// <summary>
		/// Exposes the guard to other types in the assembly so they can suppress this control's
		/// reactions too.
		/// </summary>
		internal bool InnerChange {
			get { return _InnerChange; }
			set { _InnerChange = value; }
		}
		[DefaultValue(false)]
		[Description("Set this property to true if it's paret is a hint.")]
		[Category("Data")]
		public bool ParentedByHint {
			get { return _ParentedByHint; }
			set { _ParentedByHint = value; }
		}
		/// <summary>
		/// Loads the options from storage on first read and disposes the storage right after.
		/// </summary>
		ReplasementsTreeOptions DisplayOptions {
			get {
				if (_DisplayOptions == null) {
					using (DecoupledStorage ds = GetOptionsStorage())
						_DisplayOptions = new ReplasementsTreeOptions(ds);
				}
				return _DisplayOptions;
			}
		}
		public bool IsContextMenuActive {
			get { return (contextMenu != null) && contextMenu.Visible; }
		}
		#endregion

		#region Events
		/// <summary>
		/// Raised before navigation moves the editor; StopPreview follows when the deferred action
		/// has run.
		/// </summary>
		public event EventHandler StartPreview;
		public event EventHandler StopPreview;
		public event EventHandler ChangeWindowTipe;
		#endregion

		#region Constructor
		public ReplacementsTree()
			: base() {
			InitializeComponent();
		}
		#endregion

		#region Utility Methods

		/// <summary>
		/// Returns an empty string for a null node or a node without a file; otherwise the file's
		/// Name, which GetActiveNodeFilePath hands out.
		/// </summary>
		private string GetFileName(TreeListNode node) {
			if (node == null)
				return string.Empty;
			INodeInfo nodeInfo = node.Tag as INodeInfo;
			if (nodeInfo.File == null)
				return string.Empty;
			return nodeInfo.File.Name;
		}
		private bool IsReferenceNode(TreeListNode node) {
			if (node == null)
				return false;
			INodeInfo nodeInfo = node.Tag as INodeInfo;
			return (nodeInfo != null) && (nodeInfo.NodeType == NodeType.ReferenceData);
		}
		/// <summary>
		/// Orders by start line, then start offset. Example: (10,5) against (10,2) gives 3; (9,40)
		/// against (10,1) gives -1.
		/// </summary>
		private int ComparePosition(INodeInfo info1, INodeInfo info2) {
			if (info1.Range.Start.Line == info2.Range.Start.Line)
				return info1.Range.Start.Offset - info2.Range.Start.Offset;
			return info1.Range.Start.Line - info2.Range.Start.Line;
		}
		private void Repaint() {
			_ListVisualizer.Update();
		}
		/// <summary>
		/// Passing through None makes the property really change, so the column re-sorts through
		/// CompareNodeValues even when it was already ascending.
		/// </summary>
		void SortView() {
			trLsIssues.SortOrder = SortOrder.None;
			trLsIssues.SortOrder = SortOrder.Ascending;
		}
		/// <summary>
		/// Walks up from the node's parent; true only when parent is a proper ancestor, so a node
		/// is never parented by itself.
		/// </summary>
		bool IsPearentedBy(TreeListNode parent, TreeListNode node) {
			if ((parent == null) || (node == null))
				return false;
			TreeListNode iter = node.ParentNode;
			while ((iter != null) && (iter != parent)) {
				node = iter;
				iter = node.ParentNode;
			}
			return iter == parent;
		}
		IEnumerable<TreeListNode> EnumReferenceNodes(TreeList list) {
			return TreeListNodeUtils.GetNodes(list, node => {
				if (node == null)
					return false;
				INodeInfo nodeInfo = node.Tag as INodeInfo;
				return ((nodeInfo != null) && (nodeInfo.NodeType == NodeType.ReferenceData));
			});
		}
		/// <summary>
		/// Counts reference nodes that have a file and the distinct file paths among them; the
		/// dictionary serves as a case-insensitive set. Example: references in "A.cs", "a.cs" and
		/// "B.cs" give referenceCount 3 and fileCount 2.
		/// </summary>
		void GetTreeListStatistic(out int fileCount, out int referenceCount) {
			IEnumerable<TreeListNode> nodes = EnumReferenceNodes(trlChanges);
			Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			referenceCount = 0;
			foreach (TreeListNode node in nodes) {
				if (node != null) {
					INodeInfo nodeInfo = node.Tag as INodeInfo;
					if ((nodeInfo != null) && (nodeInfo.File != null)) {
						referenceCount++;
						string path = nodeInfo.File.FilePath;
						if (!files.ContainsKey(path))
							files.Add(path, path);
					}
				}
			}
			fileCount = files.Count;
		}
		private void DisplayReplacementCountInStatus() {
			int fileCount = 0;
			int refCount = 0;
			GetTreeListStatistic(out fileCount, out refCount);
			string message = ReplacementsInfo.GetStatisticMessage(fileCount, refCount);
			DisplayCustomInfoInStatus(message);
		}
		/// <summary>
		/// A new builder is made on each call; a null list leaves the tree untouched.
		/// </summary>
		void DisplayChanges(NodeCache nodeCache, TreeList list, ReplasementsTreeOptions displayOptions) {
			if (list == null)
				return;
			ChangesTreeListBuilder builder = new ChangesTreeListBuilder();
			builder.DisplayChanges(nodeCache, list, _Replacements, displayOptions);
		}
		/// <summary>
		/// Full rebuild under the guard so focus changes made by the builder do not navigate.
		/// Collapsing comes after focusing because CollapseAllExcept keeps the focused node's
		/// branch open and does nothing when no node is focused.
		/// </summary>
		private void UpdateRangesUI() {
			_InnerChange = true;
			try {
				DisplayCustomInfoInStatus("");
				DisplayChanges(_NodeCache, trlChanges, _DisplayOptions);
				SortView();
				Repaint();
				DisplayReplacementCountInStatus();
				SetAppropriateFocusedNode();
				CollapseInActiveNodes();
			}
			finally {
				_InnerChange = false;
			}
		}
		/// <summary>
		/// Returns early if the node is already focused, and focuses under the guard, so
		/// editor-driven selection does not send the editor back to the node.
		/// </summary>
		void SetFocusToNode(string fileName, SourceRange range) {
			if (string.IsNullOrEmpty(fileName) || range.IsEmpty)
				return;
			TreeListNode node = _ListVisualizer.GetNode(trlChanges.Nodes, fileName, range);
			if ((node == null) || (trlChanges.FocusedNode == node))
				return;
			try {
				_InnerChange = true;
				trlChanges.SetFocusedNode(node);
			}
			finally {
				_InnerChange = false;
			}
		}
		/// <summary>
		/// Follows the active linked identifier, if it has a file and a non-empty range.
		/// </summary>
		void SetAppropriateFocusedNode() {
			ILinkedIdentifierInfo link = CodeRush.LinkedIdentifiers.ActiveLink;
			if ((link == null) || (link.File == null) || link.Range.IsEmpty)
				return;
			SetFocusToNode(link.File.Name, link.Range);
		}
		void CollapseInActiveNodes() {
			if (trlChanges == null)
				return;
			CollapseAllExcept(trlChanges, trlChanges.FocusedNode);
		}
		void ClearUIIfNeeded() {
			Clear(true);
		}
		/// <summary>
		/// Does nothing when the tree is already empty, so the node cache is then left as it is.
		/// </summary>
		public void Clear(bool repaint) {
			if (trlChanges.Nodes.Count == 0)
				return;
			trlChanges.Nodes.Clear();
			_NodeCache.Clear();
			if (repaint)
				Repaint();
		}
		/// <summary>
		/// Callers wrap the returned storage in using and so dispose it.
		/// </summary>
		private DecoupledStorage GetOptionsStorage() {
			return OptReplacement.Storage;
		}
		/// <summary>
		/// Copies button states and the visualizer's font scale into the options; nothing is
		/// written to storage until SaveSettings.
		/// </summary>
		void OptionsFromControls() {
			DisplayOptions.ShowFileNodes = btnShowFiles.Down;
			DisplayOptions.ShowProjectNodes = btnShowProjects.Down;
			DisplayOptions.ShowNamespaceNodes = btnShowNamespaces.Down;
			DisplayOptions.ShowClassNodes = btnShowClasses.Down;
			DisplayOptions.SortByLocation = btnSortByLocation.Down;
			DisplayOptions.FontScale = _ListVisualizer.FontScale;
			DisplayOptions.ShowPreview = btnPreviewEnabled.Down;
			DisplayOptions.NavigateToActiveNode = btnNavEnabled.Down;
			DisplayOptions.PaintChangesPosition = btnPaintPosition.Down;
		}
		/// <summary>
		/// Reverse of OptionsFromControls; LoadSettings calls it under the guard so setting Down
		/// does not fire the DownChanged handlers into a rebuild.
		/// </summary>
		void TransferSettingsToUI() {
			btnShowProjects.Down = DisplayOptions.ShowProjectNodes;
			btnShowFiles.Down = DisplayOptions.ShowFileNodes;
			btnShowNamespaces.Down = DisplayOptions.ShowNamespaceNodes;
			btnShowClasses.Down = DisplayOptions.ShowClassNodes;
			btnSortByLocation.Down = DisplayOptions.SortByLocation;
			btnPreviewEnabled.Down = DisplayOptions.ShowPreview;
			btnNavEnabled.Down = DisplayOptions.NavigateToActiveNode;
			btnPaintPosition.Down = DisplayOptions.PaintChangesPosition;
			_ListVisualizer.FontScale = DisplayOptions.FontScale;
			_ListVisualizer.PaintChangesPosition = DisplayOptions.PaintChangesPosition;
		}
		void LoadSettings() {
			_InnerChange = true;
			try {
				using (DecoupledStorage ds = GetOptionsStorage()) {
					_DisplayOptions = new ReplasementsTreeOptions(ds);
					TransferSettingsToUI();
				}
			}
			finally {
				_InnerChange = false;
			}
		}
		void SaveSettings() {
			_InnerChange = true;
			try {
				using (DecoupledStorage ds = GetOptionsStorage()) {
					DisplayOptions.Save(ds);
				}
			}
			finally {
				_InnerChange = false;
			}
		}
		/// <summary>
		/// Reference nodes sort before grouping nodes; two grouping nodes compare by text with
		/// culture-sensitive string.Compare; two references compare by position. Example: a
		/// reference against a file node gives -1.
		/// </summary>
		private void CompareNodeValues(CompareNodeValuesEventArgs e) {
			INodeInfo leftInfo = e.Node1.Tag as INodeInfo;
			INodeInfo rightInfo = e.Node2.Tag as INodeInfo;
			bool leftReference = leftInfo.NodeType == NodeType.ReferenceData;
			bool rightReference = rightInfo.NodeType == NodeType.ReferenceData;
			if (leftReference && !rightReference) {
				e.Result = -1;
				return;
			}
			if (!leftReference && rightReference) {
				e.Result = 1;
				return;
			}
			if (!leftReference && !rightReference) {
				e.Result = string.Compare(leftInfo.Text, rightInfo.Text);
				return;
			}
			e.Result = ComparePosition(leftInfo, rightInfo);
		}
		private void Close() {
			Clear(false);
		}
		void DisplayCustomInfoInStatus(string message) {
			barStatus.Caption = message;
		}
		/// <summary>
		/// Recursive collector for one file: nodes whose StateImageIndex is 0 or whose file name
		/// differs from filePath add nothing, NodeInfo nodes add their Range, and other node infos
		/// descend into their children.
		/// </summary>
		SourceRangeCollection GetPreviewRanges(TreeListNode node, string filePath) {
			SourceRangeCollection result = new SourceRangeCollection();
			if ((node == null) || string.IsNullOrEmpty(filePath) || (node.StateImageIndex == 0))
				return result;
			INodeInfo info = node.Tag as INodeInfo;
			if ((info == null) || (info.File == null) || (info.File.Name != filePath))
				return result;
			NodeInfo nodeInfo = info as NodeInfo;
			if (nodeInfo == null) {
				foreach (TreeListNode child in node.Nodes)
					result.AddRange(GetPreviewRanges(child, filePath));
			} else {
				result.Add(nodeInfo.Range);
			}
			return result;
		}
		/// <summary>
		/// A NodeInfo gives its own file range and file name; class, project and namespace nodes
		/// give no ranges and a null path, so PaintPreview shows nothing; any other node gathers
		/// its children's ranges in its own file.
		/// </summary>
		SourceRangeCollection GetPreviewRangesForNode(TreeListNode node, out string filePath) {
			SourceRangeCollection result = new SourceRangeCollection();
			filePath = null;
			NodeInfo nodeInfo = node.Tag as NodeInfo;
			if (nodeInfo != null) {
				filePath = nodeInfo.File.Name;
				result.Add(nodeInfo.FileRange.Range);
				return result;
			}
			INodeInfo info = node.Tag as INodeInfo;
			if (info == null)
				return result;
			if ((info.NodeType == NodeType.Class) || (info.NodeType == NodeType.Project) || (info.NodeType == NodeType.Namespace)) {
				return result;
			}
			filePath = info.File.Name;
			foreach (TreeListNode child in node.Nodes)
				result.AddRange(GetPreviewRanges(child, filePath));
			return result;
		}
		/// <summary>
		/// Both events go to one handler; UnsubscribeEvents removes both, which works with new
		/// delegates because delegates compare equal by target and method.
		/// </summary>
		void SubscribeEvents() {
			EventNexus.LinkedIdentifierItemActivated += new LinkedIdentifierEventHandler(ehLinkedIdentifierItemActivated);
			EventNexus.LinkedIdentifierActivated += new LinkedIdentifierEventHandler(ehLinkedIdentifierItemActivated);
		}
		void UnsubscribeEvents() {
			EventNexus.LinkedIdentifierActivated -= new LinkedIdentifierEventHandler(ehLinkedIdentifierItemActivated);
			EventNexus.LinkedIdentifierItemActivated -= new LinkedIdentifierEventHandler(ehLinkedIdentifierItemActivated);
		}
		protected void OnStartPreview() {
			if (StartPreview != null)
				StartPreview(this, EventArgs.Empty);
		}
		protected void OnStopPreview() {
			if (StopPreview != null)
				StopPreview(this, EventArgs.Empty);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// The visualizer must exist before LoadSettings, which sets its font scale, and the cache
		/// before UpdateRangesUI builds the tree.
		/// </summary>
		public void Start() {
			trlChanges.StateImageList = CodeRush.Resources.SourceModelImages;
			_NodeCache = new NodeCache();
			_ListVisualizer = new TreeListVisualizer(new VSFontSettingsProvider());
			_ListVisualizer.Start(trlChanges, trLsIssues);
			ValidateChangeWindowTypeButton();
			SubscribeEvents();
			LoadSettings();
			UpdateRangesUI();
		}
		/// <summary>
		/// Stores the info only; the tree shows it at the next rebuild, such as Start or a display
		/// button toggle.
		/// </summary>
		public void SetInfo(ReplacementsInfo info) {
			_Replacements = info;
		}
		/// <summary>
		/// Saves the options before clearing, then detaches from editor events.
		/// </summary>
		public void Stop() {
			SaveSettings();
			ClearUIIfNeeded();
			UnsubscribeEvents();
		}
		public void Clear() {
			Clear(false);
		}
		public string GetActiveNodeFilePath() {
			return GetFileName(trlChanges.FocusedNode);
		}
		#endregion

		#region private Events handlers
		/// <summary>
		/// Any grouping toggle copies the button states into the options and rebuilds the whole
		/// tree.
		/// </summary>
		private void btnDisplay_DownChanged(object sender, ItemClickEventArgs e) {
			if (_InnerChange)
				return;
			BarButtonItem btn = sender as BarButtonItem;
			if (btn == null)
				return;
			_InnerChange = true;
			try {
				OptionsFromControls();
				UpdateRangesUI();
			}
			finally {
				_InnerChange = false;
			}
		}
		/// <summary>
		/// Ignores releases; btnSortByLocation stays down only when it is the sender, and the tree
		/// is re-sorted without a rebuild.
		/// </summary>
		private void btnSort_DownChanged(object sender, ItemClickEventArgs e) {
			if (_InnerChange)
				return;
			BarButtonItem btn = sender as BarButtonItem;
			if ((btn == null) || !btn.Down)
				return;
			_InnerChange = true;
			try {
				btnSortByLocation.Down = sender == btnSortByLocation;
				OptionsFromControls();
				SortView();
			}
			finally {
				_InnerChange = false;
			}
		}
		/// <summary>
		/// Scales by a factor of 1.1: 1.0 becomes 1.1, then 1.21; one decrease after one increase
		/// returns to about 1.0, give or take float rounding.
		/// </summary>
		private void btnFontIncrease_ItemClick(object sender, ItemClickEventArgs e) {
			if (_InnerChange)
				return;
			_ListVisualizer.FontScale *= 1.1f;
			OptionsFromControls();
		}
		private void btnFontDecrease_ItemClick(object sender, ItemClickEventArgs e) {
			if (_InnerChange)
				return;
			_ListVisualizer.FontScale /= 1.1f;
			OptionsFromControls();
		}
		private void trlIssues_CompareNodeValues(object sender, CompareNodeValuesEventArgs e) {
			CompareNodeValues(e);
		}
		/// <summary>
		/// Every item gets a fixed height of 18 pixels.
		/// </summary>
		private void chkIssueProvidersList_MeasureItem(object sender, MeasureItemEventArgs e) {
			e.ItemHeight = 18;
		}

		/// <summary>
		/// Hides the old preview first so it does not stay on screen when the new node yields no
		/// ranges or path.
		/// </summary>
		private void PaintPreview() {
			HidePreview();
			TreeListNode node = trlChanges.FocusedNode;
			if (node == null)
				return;
			string path;
			SourceRangeCollection ranges = GetPreviewRangesForNode(node, out path);
			if (((ranges == null) || (ranges.Count == 0)) || string.IsNullOrEmpty(path))
				return;
			CodeRush.ConfirmChanges.ShowPreview(path, ranges);
		}

		private void HidePreview() {
			CodeRush.ConfirmChanges.HidePreview();
		}

		/// <summary>
		/// Compares the path exactly with the active document's full name; any exception from
		/// activation is swallowed, and the guard hides the events the activation raises.
		/// </summary>
		void OpenFileIfNeeded(string path) {
			if (string.IsNullOrEmpty(path))
				return;
			TextDocument doc = CodeRush.Documents.ActiveTextDocument;
			string currentPath = (doc != null) ? doc.FullName : "";
			if (path == currentPath)
				return;
			try {
				_InnerChange = true;
				CodeRush.File.Activate(path);
			}
			catch {
			}
			finally {
				_InnerChange = false;
			}
		}
		/// <summary>
		/// If the caret already sits in the node's range in the same file (paths compared ignoring
		/// case), the action runs at once between StartPreview and StopPreview. Otherwise the timer
		/// is restarted, the file opened and the node and action stored for the tick to finish;
		/// project and namespace nodes do nothing, and exceptions are logged.
		/// </summary>
		void HighlightElement(TreeListNode node, PostActivateEventHandler postActivateAction) {
			if (node == null)
				return;
			try {
				INodeInfo nodeInfo = node.Tag as INodeInfo;
				if ((nodeInfo == null) || (nodeInfo.File == null) ||
					(nodeInfo.NodeType == NodeType.Project) || (nodeInfo.NodeType == NodeType.Namespace))
					return;
				TextDocument doc = CodeRush.Documents.ActiveTextDocument;
				TextView view = CodeRush.TextViews.Active;
				if ((doc != null) && (view != null) && (view.Caret != null)) {
					string currentPath = (doc != null) ? doc.FullName : "";
					if (string.Compare(nodeInfo.File.FilePath, currentPath, true) == 0) {
						if (nodeInfo.Range.Contains(view.Caret.SourcePoint)) {
							OnStartPreview();
							if (postActivateAction != null)
								postActivateAction();
							OnStopPreview();
							return;
						}
					}
				}
				OnStartPreview();
				tmrVisualize.Stop();
				HidePreview();
				OpenFileIfNeeded(nodeInfo.File.FilePath);
				_ActiveInfo = nodeInfo;
				_PostActivateAction = postActivateAction;
				tmrVisualize.Start();
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// forceNavigation comes from double-click. With neither navigation nor preview enabled,
		/// only an active preview is hidden. The action reads ShowPreview when it runs, so a toggle
		/// made before the timer finishes still counts.
		/// </summary>
		void ProcessNodeNavigation(TreeListNode node, bool forceNavigation) {
			if (node == null)
				return;
			if (!DisplayOptions.ShowPreview) {
				HidePreview();
			}
			if (forceNavigation || DisplayOptions.NavigateToActiveNode || DisplayOptions.ShowPreview) {
				HighlightElement(node, delegate() {
					if (DisplayOptions.ShowPreview) {
						PaintPreview();
					}
				});
			} else
				if (CodeRush.ConfirmChanges.PreviewIsActive)
					HidePreview();
		}
		void ValidateChangeWindowTypeButton() {
			if (ParentedByHint) {
				btnChangeWindowType.Hint = "Switch to Tool Window mode";
				btnChangeWindowType.Down = true;
			} else {
				btnChangeWindowType.Hint = "Switch to Hint mode";
				btnChangeWindowType.Down = false;
			}
		}

		/// <summary>
		/// The scroll helpers step by the bar's SmallChange and do nothing when the tree offers no
		/// scroll bar.
		/// </summary>
		void MoveVScrollUp() {
			ScrollBarBase vScroll = GetVScroll();
			if (vScroll != null)
				vScroll.Value -= vScroll.SmallChange;
		}
		void MoveVScrollDown() {
			ScrollBarBase vScroll = GetVScroll();
			if (vScroll != null)
				vScroll.Value += vScroll.SmallChange;
		}
		void MoveHScrollRight() {
			ScrollBarBase hScroll = GetHScroll();
			if (hScroll != null)
				hScroll.Value += hScroll.SmallChange;
		}
		void MoveHScrollLeft() {
			ScrollBarBase hScroll = GetHScroll();
			if (hScroll != null)
				hScroll.Value -= hScroll.SmallChange;
		}
		/// <summary>
		/// The scroll bars are reached through the tree's IAccessibleGrid interface.
		/// </summary>
		ScrollBarBase GetHScroll() {
			IAccessibleGrid aTreeList = trlChanges;
			if (aTreeList == null)
				return null;
			return aTreeList.HScroll;
		}
		ScrollBarBase GetVScroll() {
			IAccessibleGrid aTreeList = trlChanges;
			if (aTreeList == null)
				return null;
			return aTreeList.VScroll;
		}
		void CollapseAllNodes() {
			if (trlChanges == null)
				return;
			trlChanges.CollapseAll();
		}
		void ExpandAllNodes() {
			if (trlChanges == null)
				return;
			trlChanges.ExpandAll();
		}
		void CollapseItem() {
			if (trlChanges == null)
				return;
			SetExpandedState(trlChanges.FocusedNode, false, null);
		}
		void ExpandItem() {
			if (trlChanges == null)
				return;
			SetExpandedState(trlChanges.FocusedNode, true, null);
		}
		/// <summary>
		/// Recursive; the excluded node and its subtree are skipped, and ancestors of the excluded
		/// node keep their state, so only the branches beside its path change.
		/// </summary>
		void SetExpandedState(TreeListNode node, bool expanded, TreeListNode excluded) {
			if ((node == null) || (node == excluded))
				return;
			if ((excluded == null) || !excluded.HasAsParent(node))
				node.Expanded = expanded;
			if (node.Nodes != null) {
				foreach (TreeListNode child in node.Nodes)
					SetExpandedState(child, expanded, excluded);
			}
		}
		/// <summary>
		/// Walks to the root and returns the highest ancestor that has a sibling, or the node
		/// itself if none has. Example: single root R with files F1 and F2 and a reference under F1
		/// gives F1.
		/// </summary>
		TreeListNode GetTargetNode(TreeList treeList, TreeListNode node) {
			if ((treeList == null) || (node == null))
				return null;
			TreeListNode iter = node, result = node;
			while (iter.ParentNode != null) {
				iter = iter.ParentNode;
				if ((iter.NextNode != null) || (iter.PrevNode != null))
					result = iter;
			}
			return result;
		}
		/// <summary>
		/// The parameter shadows the field of the same name; each root is collapsed while the given
		/// node's branch is kept.
		/// </summary>
		void CollapseAllExcept(TreeList trlChanges, TreeListNode node) {
			if (node == null)
				return;
			foreach (TreeListNode collapseNode in trlChanges.Nodes) {
				SetExpandedState(collapseNode, false, node);
			}
		}
		/// <summary>
		/// Converts the screen MousePosition to the tree's client coordinates before the hit test.
		/// </summary>
		TreeListNode GetNodeUnderMouse(TreeList aTreeList) {
			return GetNodeAtPosition(aTreeList, aTreeList.PointToClient(MousePosition));
		}
		TreeListNode GetNodeAtPosition(TreeList aTreeList, Point aScreenPos) {
			if (aTreeList == null)
				return null;
			TreeListHitInfo info = aTreeList.CalcHitInfo(aScreenPos);
			if (info != null)
				return info.Node;
			return null;
		}
		/// <summary>
		/// Depth-first scan that also enters collapsed nodes and stops as soon as both flags are
		/// true; only nodes with children set a flag.
		/// </summary>
		void GetExpandAndCollapseAll(ref bool addExpandAll, ref bool addCollapseAll, TreeListNodes nodes) {
			if (addCollapseAll && addExpandAll)
				return;
			foreach (TreeListNode node in nodes) {
				if (node.HasChildren) {
					if (node.Expanded)
						addCollapseAll = true;
					else
						addExpandAll = true;
					if (addCollapseAll && addExpandAll)
						return;
					GetExpandAndCollapseAll(ref addExpandAll, ref addCollapseAll, node.Nodes);
					if (addCollapseAll && addExpandAll)
						return;
				}
			}
		}
		/// <summary>
		/// The all-items depend on the whole tree; the single-item entries show only for a focused
		/// node with children, matching its current state.
		/// </summary>
		void BuildContextMenu() {
			bool addExpandAll = false, addCollapseAll = false;
			GetExpandAndCollapseAll(ref addExpandAll, ref addCollapseAll, trlChanges.Nodes);
			collapseAllItem.Visible = addCollapseAll;
			expandAllItem.Visible = addExpandAll;
			bool addCollapse = false, addExpand = false;
			TreeListNode node = trlChanges.FocusedNode;
			if ((node != null) && node.HasChildren) {
				if (node.Expanded)
					addCollapse = true;
				else
					addExpand = true;
			}
			collapseMenuItem.Visible = addCollapse;
			expandMenuItem.Visible = addExpand;
		}
		#endregion

		#region Event Handlers
		private void btnShowPreview_DownChanged(object sender, ItemClickEventArgs e) {
			if (_InnerChange)
				return;
			OptionsFromControls();
			ProcessNodeNavigation(trlChanges.FocusedNode, false);
		}
		private void btnNavEnabled_DownChanged(object sender, ItemClickEventArgs e) {
			if (_InnerChange)
				return;
			OptionsFromControls();
			ProcessNodeNavigation(trlChanges.FocusedNode, false);
		}
		private void trlIssues_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
			if (_InnerChange)
				return;
			ProcessNodeNavigation(trlChanges.FocusedNode, false);
		}
		private void trlIssues_DoubleClick(object sender, EventArgs e) {
			ProcessNodeNavigation(trlChanges.FocusedNode, true);
		}

		private void tmrVisualize_Tick(object sender, EventArgs e) {
			try {
				if (_ActiveInfo == null) {
					tmrVisualize.Stop();
					return;
				}
				TextView view = CodeRush.TextViews.Active;
				if (view == null)
					return;
				SourceRange range = _ActiveInfo.Range;
				SourceRange newRange = new SourceRange(range.Start.Line, range.Start.Offset, range.Start.Line + view.VisibleLineCount - 1, 1);
				if (newRange.End > range.End) {
					newRange.End = range.End;
				}
				if (!newRange.Contains(view.Caret.SourcePoint)) {
					view.Caret.MoveTo(newRange.Start);
				}
				// CenterLines alone may not reveal the range, so MakeVisible follows; the
				// visibility test then decides whether to stop.
				view.CenterLines(newRange.Start.Line, (int)newRange.LineCount);
				view.MakeVisible(newRange);
				if (view.LineOffsetIsVisible(newRange.Start) || view.LineOffsetIsVisible(newRange.End)) {
					tmrVisualize.Stop();
					_ActiveInfo = null;
					if (_PostActivateAction != null)
						_PostActivateAction();
					OnStopPreview();
				}
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Exceptions from ChangeWindowTipe subscribers are logged rather than passed on.
		/// </summary>
		private void btnChangeWindowType_ItemClick(object sender, ItemClickEventArgs e) {
			try {
				if (ChangeWindowTipe != null)
					ChangeWindowTipe(this, EventArgs.Empty);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Editor-side activation of a linked identifier selects the matching node, unless this
		/// control caused the activation.
		/// </summary>
		void ehLinkedIdentifierItemActivated(LinkedIdentifierEventArgs ea) {
			if ((ea.LinkedIdentifier == null) || (ea.LinkedIdentifier.File == null) || _InnerChange)
				return;
			SetFocusToNode(ea.LinkedIdentifier.File.Name, ea.LinkedIdentifier.Range);
		}
		/// <summary>
		/// The visualizer is updated directly, then the choice is copied into the options.
		/// </summary>
		private void btnPaintPosition_ItemClick(object sender, ItemClickEventArgs e) {
			if (_InnerChange)
				return;
			_ListVisualizer.PaintChangesPosition = btnPaintPosition.Down;
			OptionsFromControls();
		}
		/// <summary>
		/// Handles Ctrl+arrow only, scrolling the tree; plain arrows stay unhandled so the tree
		/// moves focus as usual. Wired to both KeyDown and EditorKeyDown.
		/// </summary>
		private void trlChanges_EditorKeyDown(object sender, KeyEventArgs ea) {
			switch (ea.KeyCode) {
				case Keys.Left:
					if (ea.Control) {
						MoveHScrollLeft();
						ea.Handled = true;
					}
					return;
				case Keys.Right:
					if (ea.Control) {
						MoveHScrollRight();
						ea.Handled = true;
					}
					return;
				case Keys.Down:
					if (ea.Control) {
						MoveVScrollDown();
						ea.Handled = true;
					}
					return;
				case Keys.Up:
					if (ea.Control) {
						MoveVScrollUp();
						ea.Handled = true;
					}
					return;
			}

		}
		private void ehCollapseAllItem_Click(object sender, EventArgs e) {
			CollapseAllNodes();
		}
		private void ehExpandAllItem_Click(object sender, EventArgs e) {
			ExpandAllNodes();
		}
		private void ehCollapseItem_Click(object sender, EventArgs e) {
			CollapseItem();
		}
		private void ehExpandItem_Click(object sender, EventArgs e) {
			ExpandItem();
		}
		private void ehContextMenu_Opening(object sender, CancelEventArgs e) {
			if (trlChanges == null)
				return;
			BuildContextMenu();
		}
		/// <summary>
		/// A right-click on a cell focuses that node first so the context menu acts on it; the
		/// focus change also runs the usual navigation.
		/// </summary>
		private void trlChanges_MouseDown(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Right) {
				TreeListHitInfo info = trlChanges.CalcHitInfo(new Point(e.X, e.Y));
				if (info.HitInfoType == HitInfoType.Cell) {
					trlChanges.FocusedNode = info.Node;
				}
			}
		}
		#endregion

		#region Component Designer generated code
		private IContainer components;
		private BarDockControl barDockControlTop;
		private BarManager barManager;
		private Bar barStandart;
		private BarButtonItem btnSortByLocation;
		private BarButtonItem btnShowProjects;
		private BarButtonItem btnShowFiles;
		private BarButtonItem btnShowNamespaces;
		private BarButtonItem btnShowClasses;
		private BarButtonItem btnFontIncrease;
		private BarButtonItem btnFontDecrease;
		private BarButtonItem btnNavEnabled;
		private Bar barBottomStatusBar;
		private BarStaticItem barStatus;
		private BarDockControl barDockControl1;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		private BarEditItem barEditItem1;
		private RepositoryItemProgressBar progressCheckedIssues;
		private RepositoryItemCheckedComboBoxEdit filterByIssueNameContainer;
		private BarDockControl barDockControl2;
		private TreeList trlChanges;
		private System.Windows.Forms.Timer tmrVisualize;
		private BarButtonItem btnPreviewEnabled;
		private BarButtonItem btnChangeWindowType;
		private TreeListColumn trLsIssues;
		private BarButtonItem btnPaintPosition;
		private ContextMenuStrip contextMenu;
		private ToolStripMenuItem collapseAllItem;
		private ToolStripMenuItem expandAllItem;
		private ToolStripMenuItem collapseMenuItem;
		private ToolStripMenuItem expandMenuItem;
		private BarButtonItem barBtnCollapseAll;
		private BarButtonItem barBtnExpandAll;
		private BarButtonItem barBtnExpand;
		private BarButtonItem barBtnCollapse;

		/// <summary>
		/// Clears the cache and stops the visualizer along with the designer components.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null)
					components.Dispose();
				if (_NodeCache != null)
					_NodeCache.Clear();
				if (_ListVisualizer != null)
					_ListVisualizer.Stop();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: toolbar, status bar, tree with one read-only column, context menu and a
		/// 50 ms visualize timer, with their handlers. Hidden toolbar buttons are still read and
		/// written by the option transfers, so their states persist.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			SerializableAppearanceObject serializableAppearanceObject1 = new SerializableAppearanceObject();
			this.barDockControlTop = new BarDockControl();
			this.barManager = new BarManager(this.components);
			this.barStandart = new Bar();
			this.btnSortByLocation = new BarButtonItem();
			this.btnShowProjects = new BarButtonItem();
			this.btnShowFiles = new BarButtonItem();
			this.btnShowNamespaces = new BarButtonItem();
			this.btnShowClasses = new BarButtonItem();
			this.btnPaintPosition = new BarButtonItem();
			this.btnFontIncrease = new BarButtonItem();
			this.btnFontDecrease = new BarButtonItem();
			this.btnNavEnabled = new BarButtonItem();
			this.btnPreviewEnabled = new BarButtonItem();
			this.btnChangeWindowType = new BarButtonItem();
			this.barBottomStatusBar = new Bar();
			this.barStatus = new BarStaticItem();
			this.barDockControl1 = new BarDockControl();
			this.barDockControlBottom = new BarDockControl();
			this.barDockControlLeft = new BarDockControl();
			this.barDockControlRight = new BarDockControl();
			this.barEditItem1 = new BarEditItem();
			this.progressCheckedIssues = new RepositoryItemProgressBar();
			this.barBtnCollapseAll = new BarButtonItem();
			this.barBtnExpandAll = new BarButtonItem();
			this.barBtnExpand = new BarButtonItem();
			this.barBtnCollapse = new BarButtonItem();
			this.filterByIssueNameContainer = new RepositoryItemCheckedComboBoxEdit();
			this.barDockControl2 = new BarDockControl();
			this.trlChanges = new TreeList();
			this.trLsIssues = new TreeListColumn();
			this.contextMenu = new ContextMenuStrip(this.components);
			this.collapseAllItem = new ToolStripMenuItem();
			this.expandAllItem = new ToolStripMenuItem();
			this.collapseMenuItem = new ToolStripMenuItem();
			this.expandMenuItem = new ToolStripMenuItem();
			this.tmrVisualize = new System.Windows.Forms.Timer(this.components);
			((ISupportInitialize)(this.barManager)).BeginInit();
			((ISupportInitialize)(this.Images16x16)).BeginInit();
			((ISupportInitialize)(this.progressCheckedIssues)).BeginInit();
			((ISupportInitialize)(this.filterByIssueNameContainer)).BeginInit();
			((ISupportInitialize)(this.trlChanges)).BeginInit();
			this.contextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Location = new Point(0, 0);
			this.barDockControlTop.Size = new Size(0, 0);
			// 
			// barManager
			// 
			this.barManager.AllowCustomization = false;
			this.barManager.AllowMoveBarOnToolbar = false;
			this.barManager.AllowQuickCustomization = false;
			this.barManager.AllowShowToolbarsPopup = false;
			this.barManager.Bars.AddRange(new Bar[] {
				this.barStandart,
				this.barBottomStatusBar});
			this.barManager.DockControls.Add(this.barDockControl1);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.barManager.Images = this.Images16x16;
			this.barManager.Items.AddRange(new BarItem[] {
				this.btnSortByLocation,
				this.btnShowProjects,
				this.btnShowFiles,
				this.btnShowNamespaces,
				this.btnShowClasses,
				this.btnFontIncrease,
				this.btnFontDecrease,
				this.barEditItem1,
				this.barStatus,
				this.btnNavEnabled,
				this.btnPreviewEnabled,
				this.btnChangeWindowType,
				this.btnPaintPosition,
				this.barBtnCollapseAll,
				this.barBtnExpandAll,
				this.barBtnExpand,
				this.barBtnCollapse});
			this.barManager.MaxItemId = 46;
			this.barManager.RepositoryItems.AddRange(new RepositoryItem[] {
				this.filterByIssueNameContainer,
				this.progressCheckedIssues});
			this.barManager.StatusBar = this.barBottomStatusBar;
			// 
			// barStandart
			// 
			this.barStandart.BarName = "Sandart";
			this.barStandart.DockCol = 0;
			this.barStandart.DockRow = 0;
			this.barStandart.DockStyle = BarDockStyle.Top;
			this.barStandart.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
				new LinkPersistInfo(this.btnSortByLocation),
				new LinkPersistInfo(this.btnShowProjects, true),
				new LinkPersistInfo(this.btnShowFiles),
				new LinkPersistInfo(this.btnShowNamespaces),
				new LinkPersistInfo(this.btnShowClasses),
				new LinkPersistInfo(this.btnPaintPosition, true),
				new LinkPersistInfo(this.btnFontIncrease),
				new LinkPersistInfo(this.btnFontDecrease),
				new LinkPersistInfo(this.btnNavEnabled),
				new LinkPersistInfo(this.btnPreviewEnabled),
				new LinkPersistInfo(this.btnChangeWindowType, true)});
			this.barStandart.OptionsBar.AllowQuickCustomization = false;
			this.barStandart.OptionsBar.DrawDragBorder = false;
			this.barStandart.OptionsBar.RotateWhenVertical = false;
			this.barStandart.Text = "Standart";
			// 
			// btnSortByLocation
			// 
			this.btnSortByLocation.ButtonStyle = BarButtonStyle.Check;
			this.btnSortByLocation.Down = true;
			this.btnSortByLocation.Hint = "Sort by location";
			this.btnSortByLocation.Id = 4;
			this.btnSortByLocation.ImageIndex = 376;
			this.btnSortByLocation.Name = "btnSortByLocation";
			this.btnSortByLocation.Visibility = BarItemVisibility.Never;
			this.btnSortByLocation.DownChanged += new ItemClickEventHandler(this.btnSort_DownChanged);
			// 
			// btnShowProjects
			// 
			this.btnShowProjects.AllowAllUp = true;
			this.btnShowProjects.ButtonStyle = BarButtonStyle.Check;
			this.btnShowProjects.Hint = "Show parenting project nodes";
			this.btnShowProjects.Id = 5;
			this.btnShowProjects.ImageIndex = 162;
			this.btnShowProjects.Name = "btnShowProjects";
			this.btnShowProjects.DownChanged += new ItemClickEventHandler(this.btnDisplay_DownChanged);
			// 
			// btnShowFiles
			// 
			this.btnShowFiles.AllowAllUp = true;
			this.btnShowFiles.ButtonStyle = BarButtonStyle.Check;
			this.btnShowFiles.Hint = "Show parenting file nodes";
			this.btnShowFiles.Id = 6;
			this.btnShowFiles.ImageIndex = 41;
			this.btnShowFiles.Name = "btnShowFiles";
			this.btnShowFiles.DownChanged += new ItemClickEventHandler(this.btnDisplay_DownChanged);
			// 
			// btnShowNamespaces
			// 
			this.btnShowNamespaces.AllowAllUp = true;
			this.btnShowNamespaces.ButtonStyle = BarButtonStyle.Check;
			this.btnShowNamespaces.Hint = "Show parenting namespace nodes";
			this.btnShowNamespaces.Id = 7;
			this.btnShowNamespaces.ImageIndex = 353;
			this.btnShowNamespaces.Name = "btnShowNamespaces";
			this.btnShowNamespaces.Visibility = BarItemVisibility.Never;
			this.btnShowNamespaces.DownChanged += new ItemClickEventHandler(this.btnDisplay_DownChanged);
			// 
			// btnShowClasses
			// 
			this.btnShowClasses.AllowAllUp = true;
			this.btnShowClasses.ButtonStyle = BarButtonStyle.Check;
			this.btnShowClasses.Hint = "Show parenting class nodes";
			this.btnShowClasses.Id = 8;
			this.btnShowClasses.ImageIndex = 57;
			this.btnShowClasses.Name = "btnShowClasses";
			this.btnShowClasses.Visibility = BarItemVisibility.Never;
			this.btnShowClasses.DownChanged += new ItemClickEventHandler(this.btnDisplay_DownChanged);
			// 
			// btnPaintPosition
			// 
			this.btnPaintPosition.ButtonStyle = BarButtonStyle.Check;
			this.btnPaintPosition.Caption = "Range";
			this.btnPaintPosition.Hint = "Show changed reference position";
			this.btnPaintPosition.Id = 41;
			this.btnPaintPosition.ImageIndex = 386;
			this.btnPaintPosition.Name = "btnPaintPosition";
			this.btnPaintPosition.ItemClick += new ItemClickEventHandler(this.btnPaintPosition_ItemClick);
			// 
			// btnFontIncrease
			// 
			this.btnFontIncrease.Hint = "Increase font size";
			this.btnFontIncrease.Id = 10;
			this.btnFontIncrease.ImageIndex = 374;
			this.btnFontIncrease.Name = "btnFontIncrease";
			this.btnFontIncrease.ItemClick += new ItemClickEventHandler(this.btnFontIncrease_ItemClick);
			// 
			// btnFontDecrease
			// 
			this.btnFontDecrease.Hint = "Decrease font size";
			this.btnFontDecrease.Id = 11;
			this.btnFontDecrease.ImageIndex = 373;
			this.btnFontDecrease.Name = "btnFontDecrease";
			this.btnFontDecrease.ItemClick += new ItemClickEventHandler(this.btnFontDecrease_ItemClick);
			// 
			// btnNavEnabled
			// 
			this.btnNavEnabled.ButtonStyle = BarButtonStyle.Check;
			this.btnNavEnabled.Caption = "NavigateTo";
			this.btnNavEnabled.Down = true;
			this.btnNavEnabled.Hint = "Navigate to active node's element in editor";
			this.btnNavEnabled.Id = 36;
			this.btnNavEnabled.ImageIndex = 381;
			this.btnNavEnabled.Name = "btnNavEnabled";
			this.btnNavEnabled.Visibility = BarItemVisibility.Never;
			this.btnNavEnabled.DownChanged += new ItemClickEventHandler(this.btnNavEnabled_DownChanged);
			// 
			// btnPreviewEnabled
			// 
			this.btnPreviewEnabled.ButtonStyle = BarButtonStyle.Check;
			this.btnPreviewEnabled.Caption = "Preview";
			this.btnPreviewEnabled.Hint = "Preview focused node";
			this.btnPreviewEnabled.Id = 37;
			this.btnPreviewEnabled.ImageIndex = 382;
			this.btnPreviewEnabled.Name = "btnPreviewEnabled";
			this.btnPreviewEnabled.DownChanged += new ItemClickEventHandler(this.btnShowPreview_DownChanged);
			// 
			// btnChangeWindowType
			// 
			this.btnChangeWindowType.ButtonStyle = BarButtonStyle.Check;
			this.btnChangeWindowType.Caption = "H\\TW";
			this.btnChangeWindowType.Id = 39;
			this.btnChangeWindowType.ImageIndex = 208;
			this.btnChangeWindowType.Name = "btnChangeWindowType";
			this.btnChangeWindowType.ItemClick += new ItemClickEventHandler(this.btnChangeWindowType_ItemClick);
			// 
			// barBottomStatusBar
			// 
			this.barBottomStatusBar.BarName = "Custom 3";
			this.barBottomStatusBar.CanDockStyle = BarCanDockStyle.Bottom;
			this.barBottomStatusBar.DockCol = 0;
			this.barBottomStatusBar.DockRow = 0;
			this.barBottomStatusBar.DockStyle = BarDockStyle.Bottom;
			this.barBottomStatusBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
				new LinkPersistInfo(this.barStatus)});
			this.barBottomStatusBar.OptionsBar.AllowQuickCustomization = false;
			this.barBottomStatusBar.OptionsBar.DrawDragBorder = false;
			this.barBottomStatusBar.OptionsBar.UseWholeRow = true;
			this.barBottomStatusBar.Text = "Custom 3";
			// 
			// barStatus
			// 
			this.barStatus.AutoSize = BarStaticItemSize.Spring;
			this.barStatus.Id = 30;
			this.barStatus.Name = "barStatus";
			this.barStatus.TextAlignment = StringAlignment.Near;
			this.barStatus.Width = 32;
			// 
			// barDockControl1
			// 
			this.barDockControl1.CausesValidation = false;
			this.barDockControl1.Dock = DockStyle.Top;
			this.barDockControl1.Location = new Point(0, 0);
			this.barDockControl1.Size = new Size(380, 24);
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = DockStyle.Bottom;
			this.barDockControlBottom.Location = new Point(0, 272);
			this.barDockControlBottom.Size = new Size(380, 21);
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = DockStyle.Left;
			this.barDockControlLeft.Location = new Point(0, 24);
			this.barDockControlLeft.Size = new Size(0, 248);
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = DockStyle.Right;
			this.barDockControlRight.Location = new Point(380, 24);
			this.barDockControlRight.Size = new Size(0, 248);
			// 
			// barEditItem1
			// 
			this.barEditItem1.Caption = "barEditItem1";
			this.barEditItem1.Edit = this.progressCheckedIssues;
			this.barEditItem1.Id = 21;
			this.barEditItem1.Name = "barEditItem1";
			// 
			// progressCheckedIssues
			// 
			this.progressCheckedIssues.AutoHeight = true;
			this.progressCheckedIssues.BorderStyle = BorderStyles.NoBorder;
			this.progressCheckedIssues.LookAndFeel.Style = LookAndFeelStyle.Flat;
			this.progressCheckedIssues.Name = "progressCheckedIssues";
			this.progressCheckedIssues.ShowTitle = true;
			this.progressCheckedIssues.Step = 1;
			// 
			// barBtnCollapseAll
			// 
			this.barBtnCollapseAll.Caption = "Collapse &All";
			this.barBtnCollapseAll.Id = 42;
			this.barBtnCollapseAll.Name = "barBtnCollapseAll";
			// 
			// barBtnExpandAll
			// 
			this.barBtnExpandAll.Caption = "E&xpand All";
			this.barBtnExpandAll.Id = 43;
			this.barBtnExpandAll.Name = "barBtnExpandAll";
			// 
			// barBtnExpand
			// 
			this.barBtnExpand.Caption = "&Expand";
			this.barBtnExpand.Id = 44;
			this.barBtnExpand.Name = "barBtnExpand";
			// 
			// barBtnCollapse
			// 
			this.barBtnCollapse.Caption = "&Collapse";
			this.barBtnCollapse.Id = 45;
			this.barBtnCollapse.Name = "barBtnCollapse";
			// 
			// filterByIssueNameContainer
			// 
			this.filterByIssueNameContainer.AutoHeight = false;
			this.filterByIssueNameContainer.Buttons.AddRange(new EditorButton[] {
				new EditorButton(ButtonPredefines.Combo, "", -1, true, false, false, ImageLocation.MiddleLeft, null, new KeyShortcut(Keys.None), serializableAppearanceObject1, "", null, null, false)});
			this.filterByIssueNameContainer.ButtonsStyle = BorderStyles.Simple;
			this.filterByIssueNameContainer.Name = "filterByIssueNameContainer";
			this.filterByIssueNameContainer.PopupSizeable = false;
			this.filterByIssueNameContainer.ShowPopupCloseButton = false;
			this.filterByIssueNameContainer.ShowPopupShadow = false;
			this.filterByIssueNameContainer.TextEditStyle = TextEditStyles.DisableTextEditor;
			this.filterByIssueNameContainer.UseParentBackground = true;
			// 
			// barDockControl2
			// 
			this.barDockControl2.CausesValidation = false;
			this.barDockControl2.Location = new Point(0, 0);
			this.barDockControl2.Size = new Size(0, 0);
			// 
			// trlChanges
			// 
			this.trlChanges.Appearance.SelectedRow.BackColor = Color.Silver;
			this.trlChanges.Appearance.SelectedRow.BackColor2 = Color.FromArgb(128, 255, 255);
			this.trlChanges.Appearance.SelectedRow.Options.UseBackColor = true;
			this.trlChanges.BorderStyle = BorderStyles.Simple;
			this.trlChanges.Columns.AddRange(new TreeListColumn[] {
				this.trLsIssues});
			this.trlChanges.ContextMenuStrip = this.contextMenu;
			this.trlChanges.Dock = DockStyle.Fill;
			this.trlChanges.Location = new Point(0, 24);
			this.trlChanges.Margin = new Padding(0);
			this.trlChanges.Name = "trlChanges";
			this.trlChanges.OptionsBehavior.AutoNodeHeight = false;
			this.trlChanges.OptionsBehavior.Editable = false;
			this.trlChanges.OptionsView.AutoWidth = false;
			this.trlChanges.OptionsView.ShowColumns = false;
			this.trlChanges.OptionsView.ShowHorzLines = false;
			this.trlChanges.OptionsView.ShowIndicator = false;
			this.trlChanges.OptionsView.ShowVertLines = false;
			this.trlChanges.SelectImageList = this.Images16x16;
			this.trlChanges.Size = new Size(380, 248);
			this.trlChanges.StateImageList = this.Images16x16;
			this.trlChanges.TabIndex = 12;
			this.trlChanges.FocusedNodeChanged += new FocusedNodeChangedEventHandler(this.trlIssues_FocusedNodeChanged);
			this.trlChanges.CompareNodeValues += new CompareNodeValuesEventHandler(this.trlIssues_CompareNodeValues);
			this.trlChanges.EditorKeyDown += new KeyEventHandler(this.trlChanges_EditorKeyDown);
			this.trlChanges.DoubleClick += new EventHandler(this.trlIssues_DoubleClick);
			this.trlChanges.KeyDown += new KeyEventHandler(this.trlChanges_EditorKeyDown);
			this.trlChanges.MouseDown += new MouseEventHandler(this.trlChanges_MouseDown);
			// 
			// trLsIssues
			// 
			this.trLsIssues.Caption = "treeListColumn1";
			this.trLsIssues.FieldName = "treeListColumn1";
			this.trLsIssues.MinWidth = 49;
			this.trLsIssues.Name = "trLsIssues";
			this.trLsIssues.OptionsColumn.AllowMove = false;
			this.trLsIssues.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.trLsIssues.OptionsColumn.AllowSort = false;
			this.trLsIssues.OptionsColumn.ReadOnly = true;
			this.trLsIssues.OptionsColumn.ShowInCustomizationForm = false;
			this.trLsIssues.Visible = true;
			this.trLsIssues.VisibleIndex = 0;
			// 
			// contextMenu
			// 
			this.contextMenu.Items.AddRange(new ToolStripItem[] {
				this.collapseAllItem,
				this.expandAllItem,
				this.collapseMenuItem,
				this.expandMenuItem});
			this.contextMenu.Name = "contextMenuStrip1";
			this.contextMenu.Size = new Size(137, 92);
			this.contextMenu.Opening += new CancelEventHandler(this.ehContextMenu_Opening);
			// 
			// collapseAllItem
			// 
			this.collapseAllItem.Name = "collapseAllItem";
			this.collapseAllItem.Size = new Size(136, 22);
			this.collapseAllItem.Text = "Collapse &All";
			this.collapseAllItem.Click += new EventHandler(this.ehCollapseAllItem_Click);
			// 
			// expandAllItem
			// 
			this.expandAllItem.Name = "expandAllItem";
			this.expandAllItem.Size = new Size(136, 22);
			this.expandAllItem.Text = "E&xpand All";
			this.expandAllItem.Click += new EventHandler(this.ehExpandAllItem_Click);
			// 
			// collapseMenuItem
			// 
			this.collapseMenuItem.Name = "collapseMenuItem";
			this.collapseMenuItem.Size = new Size(136, 22);
			this.collapseMenuItem.Text = "Collap&se";
			this.collapseMenuItem.Click += new EventHandler(this.ehCollapseItem_Click);
			// 
			// expandMenuItem
			// 
			this.expandMenuItem.Name = "expandMenuItem";
			this.expandMenuItem.Size = new Size(136, 22);
			this.expandMenuItem.Text = "&Expand";
			this.expandMenuItem.Click += new EventHandler(this.ehExpandItem_Click);
			// 
			// tmrVisualize
			// 
			this.tmrVisualize.Interval = 50;
			this.tmrVisualize.Tick += new EventHandler(this.tmrVisualize_Tick);
			// 
			// ReplacementsTree
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.trlChanges);
			this.Controls.Add(this.barDockControlTop);
			this.Controls.Add(this.barDockControl2);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControl1);
			this.Name = "ReplacementsTree";
			this.Size = new Size(380, 293);
			((ISupportInitialize)(this.Images16x16)).EndInit();
			((ISupportInitialize)(this.barManager)).EndInit();
			((ISupportInitialize)(this.progressCheckedIssues)).EndInit();
			((ISupportInitialize)(this.filterByIssueNameContainer)).EndInit();
			((ISupportInitialize)(this.trlChanges)).EndInit();
			this.contextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
