/*
 * Hosts the duplicate-code tool window: a tree of duplicate clusters, code views of the chosen
 * cluster's blocks, a progress bar, a status bar and an optional log. An analysis engine given to
 * SetServices raises events that move a progress state through Checking, Merging and Stopped and
 * that trigger ShowResults. ShowResults hands clusters to a background tree builder, whose
 * Started, Progress and Stopped events drive the same progress bar. Code views follow the tree
 * selection only once loading has stopped, and they can scroll and highlight variables together.
 * Options are read from, and written back to, the owner window.
 */
namespace CR_DuplicateCodeUI {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;

	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.Diagnostics.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StaticAnalysisTools;
	using DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
	using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
	using DevExpress.CodeRush.UserControls;
	using DevExpress.ZenmeRix.Controls.XtraBars;
	using DevExpress.ZenmeRix.Controls.XtraEditors;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
	using DevExpress.ZenmeRix.Controls.XtraTreeList;
	using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
	using PopupMenu = DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu;
	using RowStyle = System.Windows.Forms.RowStyle;
	using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

	/// <summary>
	/// Implements ITaskProgress so the engine can report progress and poll for cancellation; those
	/// callbacks may arrive on another thread, so UI updates go through InvokeAction.
	/// </summary>
	public class DuplicateCodeUIControl : ZenmeRixUserControl, ITaskProgress {
		#region Constants
		/// <summary>
		/// Caps how many blocks of one cluster get a code view (20); GetCodeViewHeight also uses it
		/// to cap the rows counted for a view's height.
		/// </summary>
		private const int MaxAllowedCodeViews = 20;
		#endregion

		#region Private Fields
		/// <summary>
		/// Supplies options, is checked for visibility before results load, and is closed by the
		/// Exit command.
		/// </summary>
		private IDuplicateCodeOwnerWindow _OwnerWindow;
		private CodeVisualizer _CodeVisualizer;
		/// <summary>
		/// Events are subscribed in SetServices; several commands use this without a null check, so
		/// SetServices has to run first.
		/// </summary>
		private IDuplicateCodeAnalysisEngine _Engine;
		/// <summary>
		/// Read by the engine through ITaskProgress.IsCancelled; set by Cancel, cleared when an
		/// analysis starts and by ResetState.
		/// </summary>
		private bool _IsCancelled;
		/// <summary>
		/// Live consolidation check behind the Consolidate submenu; created when the submenu
		/// gathers its items, then stopped and dropped when it closes or is rebuilt.
		/// </summary>
		private PopupMenuConsolidateCheck _PopupMenuConsolidateCheck;
		/// <summary>
		/// Created on the first ShowResults and reused afterwards, so its Started, Progress and
		/// Stopped handlers are attached only once.
		/// </summary>
		private DuplicateCodeUITreeListBuilder _Builder;
		private TreeListPopupMenuHelper _PopupMenuHelper;
		private CodeViewOrientation _CodeViewOrientation = CodeViewOrientation.Horizontal;
		/// <summary>
		/// The progress bar is hidden, and code views follow the selection, only while this is
		/// Stopped.
		/// </summary>
		private ProgressState _ProgressState;
		/// <summary>
		/// Re-entry guard for SetCodeViewOrientation, whose button changes can call the shared
		/// DownChanged handler again.
		/// </summary>
		private bool _LocationChanging;
		/// <summary>
		/// True while UpdateCodeViews rebuilds the panel, so that panel1_SizeChanged does not
		/// resize views in the middle of a rebuild.
		/// </summary>
		private bool _ViewCalculationsIsActive;
		/// <summary>
		/// Copied to each new CaptionCodeView when it is created.
		/// </summary>
		private bool _DrawLinks;
		/// <summary>
		/// Re-entry guard for scroll syncing: scroll events raised while the other views are being
		/// moved are ignored.
		/// </summary>
		private bool _InternalScrolling;
		private RowStyle _RowStyle = new RowStyle(SizeType.Absolute);
		private ColumnStyle _ColumnStyle = new ColumnStyle(SizeType.Absolute);
		/// <summary>
		/// Re-entry guard while one view's active highlighting is copied into the other views.
		/// </summary>
		private bool _InnerActiveHighlightingChange;
		#endregion

		#region Constructors

		/// <summary>
		/// The designer layout comes first because the popup helper needs the tree and menu it
		/// creates; the buttons start disabled until an active engine enables them.
		/// </summary>
		public DuplicateCodeUIControl() {
			InitializeComponent();
			_CodeVisualizer = new CodeVisualizer();
			_CodeVisualizer.UseNameRangeForEmphasis = false;
			_PopupMenuHelper = new TreeListPopupMenuHelper(tlDuplicateClusters, pmClustersMenu);
			DisableUIButtons();
		}
		#endregion

		#region Event Processing
		/// <summary>
		/// Attaches the eight engine handlers; SetServices detaches them from the old engine before
		/// replacing it, so no engine is left holding this control.
		/// </summary>
		private void SubscribeEngineEvents() {
			if(_Engine == null)
				return;
			_Engine.Started += new EventHandler(ehEngineStarted);
			_Engine.Stopped += new EventHandler(ehEngineStopped);
			_Engine.AnalysisStarted += new EventHandler(ehEngineAnalysisStarted);
			_Engine.AnalysisStopped += new EventHandler(ehEngineAnalysisStopped);
			_Engine.Resumed += new EventHandler(ehEngineResumed);
			_Engine.Suspended += new EventHandler(ehEngineSuspended);
			_Engine.NewResultsWereFound += new EventHandler(ehEngineNewResultsWereFound);
			_Engine.DuplicateCodeItemsRemoved += new RemovedDuplicateItemsEventHandler(ehDuplicateCodeItemsRemoved);
		}

		/// <summary>
		/// Removal works with new delegate instances because delegates for the same method on the
		/// same target compare equal.
		/// </summary>
		private void UnSubscribeEngineEvents() {
			if(_Engine == null)
				return;
			_Engine.Started -= new EventHandler(ehEngineStarted);
			_Engine.Stopped -= new EventHandler(ehEngineStopped);
			_Engine.AnalysisStarted -= new EventHandler(ehEngineAnalysisStarted);
			_Engine.AnalysisStopped -= new EventHandler(ehEngineAnalysisStopped);
			_Engine.Resumed -= new EventHandler(ehEngineResumed);
			_Engine.Suspended -= new EventHandler(ehEngineSuspended);
			_Engine.NewResultsWereFound -= new EventHandler(ehEngineNewResultsWereFound);
			_Engine.DuplicateCodeItemsRemoved -= new RemovedDuplicateItemsEventHandler(ehDuplicateCodeItemsRemoved);
		}

		/// <summary>
		/// Engine messages become log lines.
		/// </summary>
		void ITaskProgress.ShowMessage(string msg) {
			LogInfo(msg);
		}

		/// <summary>
		/// Shows the bar with the engine's own workload as its maximum, replacing any earlier
		/// range.
		/// </summary>
		void ITaskProgress.Start(int count) {
			StartAsyncOperation(count);
		}

		/// <summary>
		/// Left empty; the bar is hidden by ehEngineAnalysisStopped and LoadingStopped.
		/// </summary>
		void ITaskProgress.Stop() {
		}

		/// <summary>
		/// Each call moves the bar forward by one.
		/// </summary>
		void ITaskProgress.UpdateProgress() {
			StepAsyncOperation();
		}

		/// <summary>
		/// Sets the flag that the engine polls and also stops the tree builder if it is still
		/// loading, so one Cancel button covers both phases.
		/// </summary>
		void ITaskProgress.Cancel() {
			_IsCancelled = true;
			if(_Builder != null && _Builder.IsLoadingData())
				_Builder.Stop();
		}

		/// <summary>
		/// Marshalled because progress may be reported from a worker thread.
		/// </summary>
		void ITaskProgress.ProgressMessage(string msg) {
			InvokeAction(delegate() {
				biProgress.Caption = msg;
			});
		}

		bool ITaskProgress.IsCancelled {
			get {
				return _IsCancelled;
			}
		}

		/// <summary>
		/// Enters Checking and shows the bar from 0 to workload. ehEngineAnalysisStarted passes
		/// 100; an engine call to ITaskProgress.Start later replaces that with its own count.
		/// </summary>
		void StartAsyncOperation(int workload) {
			InvokeAction(delegate() {
				_ProgressState = ProgressState.Checking;
				barProgress.Visible = true;
				biProgress.Visibility = BarItemVisibility.Always;
				biProgress.EditValue = 0;
				biProgress.Caption = "Checking:";
				SetStatus("Checking...");
				RepositoryItemProgressBar progressBar = (RepositoryItemProgressBar)biProgress.Edit;
				progressBar.Minimum = 0;
				progressBar.Maximum = workload;
				biCancel.Visibility = BarItemVisibility.Always;
			});
		}

		/// <summary>
		/// Unboxes the current value as an int; every assignment to EditValue in this class stores
		/// an int (0 at start, +1 per step, or the builder's value).
		/// </summary>
		void StepAsyncOperation() {
			InvokeAction(delegate() {
				int value = (int)biProgress.EditValue;
				biProgress.EditValue = value + 1;
			});
		}

		/// <summary>
		/// Does nothing unless the state is Stopped, so a call during Merging leaves the bar up
		/// until LoadingStopped sets Stopped and calls this again.
		/// </summary>
		void StopAsyncOperation() {
			if(_ProgressState != ProgressState.Stopped)
				return;
			InvokeAction(delegate() {
				barProgress.Visible = false;
				biProgress.Visibility = BarItemVisibility.Never;
				biCancel.Visibility = BarItemVisibility.Never;
				SetStatus("Ready");
			});
		}

		/// <summary>
		/// Appends the line and selects it, so the newest entry is the selected one.
		/// </summary>
		void LogInfo(string info) {
			InvokeAction(delegate() {
				lbInfo.SelectedIndex = lbInfo.Items.Add(info);
			});
		}

		/// <summary>
		/// Runs the action on the UI thread: synchronously through Invoke when called from another
		/// thread, directly otherwise.
		/// </summary>
		void InvokeAction(SimpleAction action) {
			if(this.InvokeRequired)
				this.Invoke(action);
			else
				action();
		}

		/// <summary>
		/// Always goes through Invoke, even when already on the UI thread.
		/// </summary>
		void InvokeAction<T>(Action<T> action, T arg) {
			this.Invoke(action, arg);
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Started and Resumed both re-enable the toolbar, which happens only if the engine reports
		/// itself active.
		/// </summary>
		void ehEngineStarted(object sender, EventArgs e) {
			ResumeAnalysis();
		}

		/// <summary>
		/// Drops all results, locks the toolbar and resets the bar and Cancel button to hidden,
		/// ending in Stopped.
		/// </summary>
		void ehEngineStopped(object sender, EventArgs e) {
			ClearResults();
			SuspendAnalysis();
			_ProgressState = ProgressState.Stopped;
			barProgress.Visible = false;
			biProgress.Visibility = BarItemVisibility.Never;
			biProgress.EditValue = 0;
			SetStatus("Stopped...");
			((RepositoryItemProgressBar)biProgress.Edit).Minimum = 0;
			biCancel.Visibility = BarItemVisibility.Never;
		}

		/// <summary>
		/// Locks the toolbar during analysis; the cancel flag is cleared here so that a cancel from
		/// an earlier run does not stop this one.
		/// </summary>
		void ehEngineAnalysisStarted(object sender, EventArgs e) {
			SuspendAnalysis();
			StartAsyncOperation(100);
			_IsCancelled = false;
		}

		/// <summary>
		/// Only a Checking run becomes Stopped; if tree loading (Merging) has begun, the bar stays
		/// until the builder reports that it stopped.
		/// </summary>
		void ehEngineAnalysisStopped(object sender, EventArgs e) {
			if(_ProgressState == ProgressState.Checking)
				_ProgressState = ProgressState.Stopped;
			StopAsyncOperation();
		}

		void ehEngineResumed(object sender, EventArgs e) {
			ResumeAnalysis();
		}

		void ehEngineSuspended(object sender, EventArgs e) {
			SuspendAnalysis();
		}

		/// <summary>
		/// Tree loading starts: the state becomes Merging, the toolbar is locked and the bar runs
		/// from 0 to WorkAmount under the builder's description and status text.
		/// </summary>
		private void ehTreeListLoadingStarted(object sender, BackgroundThreadWorkStartedEventArgs args) {
			DisableUIButtons();
			_ProgressState = ProgressState.Merging;
			BackgroundThreadWorkState state = args.State;
			barProgress.Visible = true;
			biProgress.Visibility = BarItemVisibility.Always;
			biProgress.EditValue = 0;
			biProgress.Caption = state.Description;
			SetStatus(state.StatusText);
			RepositoryItemProgressBar progressBar = (RepositoryItemProgressBar)biProgress.Edit;
			progressBar.Minimum = 0;
			progressBar.Maximum = args.WorkAmount;
			biCancel.Visibility = BarItemVisibility.Always;
		}

		/// <summary>
		/// The builder reports absolute positions, not increments.
		/// </summary>
		private void ehTreeListLoadingProgress(object sender, int value) {
			biProgress.EditValue = value;
		}

		private void ehTreeListLoadingStopped(object sender, EventArgs e) {
			LoadingStopped();
		}

		/// <summary>
		/// New engine results reload the whole tree through TryLoadResults.
		/// </summary>
		void ehEngineNewResultsWereFound(object sender, EventArgs e) {
			TryLoadResults();
		}

		/// <summary>
		/// Removals are applied to the existing nodes without a full reload.
		/// </summary>
		void ehDuplicateCodeItemsRemoved(object sender, DuplicateCodeItemsRemovedEventArgs args) {
			RemoveDuplicateCodeItems(args);
		}
		
		private void btnRefresh_ItemClick(object sender, ItemClickEventArgs e) {
			RefreshDuplicateCodeClusters();
		}

		private void biExport_ItemClick(object sender, ItemClickEventArgs e) {
			SaveAnalysisData();
		}

		private void biImport_ItemClick(object sender, ItemClickEventArgs e) {
			LoadAnalysisData();
		}

		private void biCancel_ItemClick(object sender, ItemClickEventArgs e) {
			CancelCurrentOperation();
		}

		/// <summary>
		/// Copies the selected log lines, one per line; Clipboard.SetText rejects an empty string,
		/// so nothing is copied when nothing is selected.
		/// </summary>
		private void biLogCopy_ItemClick(object sender, ItemClickEventArgs e) {
			try {
				List<object> items = new List<object>();
				foreach(object obj in lbInfo.SelectedItems)
					items.Add(obj);
				string logInfo = GetItemsString(items);
				if(!string.IsNullOrEmpty(logInfo))
					Clipboard.SetText(logInfo);
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		/// <summary>
		/// Same as biLogCopy_ItemClick, but for every log line.
		/// </summary>
		private void biLogCopyAll_ItemClick(object sender, ItemClickEventArgs e) {
			try {
				List<object> items = new List<object>();
				foreach(object obj in lbInfo.Items)
					items.Add(obj);
				string logInfo = GetItemsString(items);
				if(!string.IsNullOrEmpty(logInfo))
					Clipboard.SetText(logInfo);
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		private void biLogClear_ItemClick(object sender, ItemClickEventArgs e) {
			try {
				lbInfo.Items.Clear();
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}
		
		/// <summary>
		/// The extended view applies only while grouping by projects or files.
		/// </summary>
		private void biShowProjects_DownChanged(object sender, ItemClickEventArgs e) {
			// ShowProjects rebuilds the tree from the engine's current results using the new
			// grouping flags.
			try {
				biUseExtendedClustersView.Enabled = biShowProjects.Down || biShowFiles.Down;
				ShowProjects();
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		/// <summary>
		/// Mirrors biShowProjects_DownChanged for file grouping.
		/// </summary>
		private void biShowFiles_DownChanged(object sender, ItemClickEventArgs e) {
			try {
				biUseExtendedClustersView.Enabled = biShowProjects.Down || biShowFiles.Down;
				ShowFiles();
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}
		
		private void biResetState_ItemClick(object sender, ItemClickEventArgs e) {
			try {
				ResetState();
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}
		
		/// <summary>
		/// Only changes how the existing cluster nodes draw; no reload takes place.
		/// </summary>
		private void biUseExtendedClustersView_DownChanged(object sender, ItemClickEventArgs e) {
			try {
				SetUseExtendedClustersView(biUseExtendedClustersView.Down);
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}

		private void biShowLog_ItemClick(object sender, ItemClickEventArgs e) {

		}

		/// <summary>
		/// Toggles from the list's current visibility rather than from the button's Down state; the
		/// splitter follows the list.
		/// </summary>
		private void biShowLog_DownChanged(object sender, ItemClickEventArgs e) {
			bool value = !lbInfo.Visible;
			splitterControl2.Visible = value;
			lbInfo.Visible = value;
		}

		/// <summary>
		/// Export stays off until results with clusters are shown, and the toolbar stays locked
		/// unless the engine is already active.
		/// </summary>
		private void DuplicateCodeUIControl_Load(object sender, EventArgs e) {
			this.biExport.Enabled = false;
			SuspendAnalysis();
			if(_Engine == null)
				return;
			if(_Engine.IsActive)
				ResumeAnalysis();
		}
		
		/// <summary>
		/// The popup helper exists only while the control is visible: the constructor makes the
		/// first one, showing recreates it when missing, and hiding closes and releases it.
		/// </summary>
		private void DuplicateCodeUIControl_VisibleChanged(object sender, EventArgs e) {
			if(this.Visible) {
				if(_PopupMenuHelper == null)
					_PopupMenuHelper = new TreeListPopupMenuHelper(tlDuplicateClusters, pmClustersMenu);
			}
			else {
				_PopupMenuHelper.Close();
				_PopupMenuHelper = null;
			}
		}

		/// <summary>
		/// Node icons, custom drawing and row heights are all handled by static helpers on the node
		/// tag base class.
		/// </summary>
		private void tlDuplicateClusters_GetStateImage(object sender, GetStateImageEventArgs e) {
			AbstractTreeListNodeTagBase.UpdateStateImageIndex(e);
		}

		private void tlDuplicateClusters_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e) {
			AbstractTreeListNodeTagBase.DrawTreeListNode(e);
		}
		
		private void tlDuplicateClusters_CalcNodeHeight(object sender, CalcNodeHeightEventArgs e) {
			AbstractTreeListNodeTagBase.CalcNodeHeight(e);
		}

		/// <summary>
		/// Errors here go to the log rather than to a dialog.
		/// </summary>
		private void tlDuplicateClusters_MouseDoubleClick(object sender, MouseEventArgs e) {
			try {
				HandleTreeListDoubleClick(sender as TreeList);
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Orders by DisplayText. If either tag is not an AbstractTreeListNodeTag,
		/// Comparer&lt;object&gt;.Default puts the null first, or returns 0 when both are null.
		/// </summary>
		private int CompareByDisplayText(CompareNodeValuesEventArgs e) {
			AbstractTreeListNodeTag n1 = e.Node1.Tag as AbstractTreeListNodeTag;
			AbstractTreeListNodeTag n2 = e.Node2.Tag as AbstractTreeListNodeTag;
			if(n1 == null || n2 == null)
				return Comparer<object>.Default.Compare(n1, n2);
			return Comparer<string>.Default.Compare(n1.DisplayText, n2.DisplayText);
		}

		/// <summary>
		/// Sort key for cluster nodes: consolidation availability when the engine supports and
		/// enables it, then LineCountComplexity, then the cluster Index as a tie-breaker. Example:
		/// complexities 12 and 12 with indexes 3 and 7 give -1. Two non-cluster nodes compare by
		/// display text; a cluster against a non-cluster compares a null against the cluster tag,
		/// so the non-cluster node ranks lower.
		/// </summary>
		private void tlDuplicateClusters_CompareNodeValues(object sender, CompareNodeValuesEventArgs e) {
			try {
				// With no sort order, e.Result is left untouched.
				if(e.SortOrder == SortOrder.None)
					return;
				DuplicateCodeClusterTreeListNodeTag t1 = e.Node1.Tag as DuplicateCodeClusterTreeListNodeTag;
				DuplicateCodeClusterTreeListNodeTag t2 = e.Node2.Tag as DuplicateCodeClusterTreeListNodeTag;
				if(t1 == null || t2 == null) {
					if(t1 == null && t2 == null)
						e.Result = CompareByDisplayText(e);
					else
						e.Result = Comparer<object>.Default.Compare(t1, t2);
					return;
				}
				// A cluster with consolidations available ranks above one without, whatever their
				// complexity.
				if(_Engine != null && _Engine.CanConsolidateCode && _Engine.CanSortClustersByConsolidationAvailability) {
					if(t1.HasConsolidationsAvailable && !t2.HasConsolidationsAvailable) {
						e.Result = 1;
						return;
					}
					else if(!t1.HasConsolidationsAvailable && t2.HasConsolidationsAvailable) {
						e.Result = -1;
						return;
					}
				}
				int result = Comparer<int>.Default.Compare(t1.DuplicateCodeClusterInfo.LineCountComplexity, t2.DuplicateCodeClusterInfo.LineCountComplexity);
				if(result == 0)
					result = Comparer<int>.Default.Compare(t1.DuplicateCodeCluster.Index, t2.DuplicateCodeCluster.Index);
				e.Result = result;
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}

		private void tlDuplicateClusters_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
		}

		/// <summary>
		/// Code views are rebuilt only when nothing is loading; a selection made during Checking or
		/// Merging is picked up by LoadingStopped.
		/// </summary>
		private void tlDuplicateClusters_SelectionChanged(object sender, EventArgs e) {
			try {
				if(_ProgressState == ProgressState.Stopped)
					UpdateCodeViews();
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Open is shown only for a focused duplicate item. Compare is shown only when exactly two
		/// items are selected and a comparer program is available.
		/// </summary>
		private void pmClustersMenu_Popup(object sender, EventArgs e) {
			try {
				miOpenFile.Visibility = GetMenuItemVisibility(CanOpenFile());
				miCompare.Visibility = GetMenuItemVisibility(CanCompareItems());
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Uses plain ShowCode; a double-click goes through ShowCodeAndHint instead.
		/// </summary>
		private void miOpenFile_ItemClick(object sender, ItemClickEventArgs e) {
			if(_Engine != null && tlDuplicateClusters.FocusedNode != null)
				_Engine.ShowCode(tlDuplicateClusters.FocusedNode.Tag as INodeInfo);
		}

		private void miCopyCluster_ItemClick(object sender, ItemClickEventArgs e) {
			CopyDuplicateCodeItemTextToClipboard();
		}

		private void miExpandNodes_ItemClick(object sender, ItemClickEventArgs e) {
			tlDuplicateClusters.ExpandAll();
		}

		private void miCollapseNodes_ItemClick(object sender, ItemClickEventArgs e) {
			tlDuplicateClusters.CollapseAll();
		}

		private void miImportClusters_ItemClick(object sender, ItemClickEventArgs e) {
			LoadAnalysisData();
		}

		private void miExportClusters_ItemClick(object sender, ItemClickEventArgs e) {
			SaveAnalysisData();
		}

		private void miClearClusters_ItemClick(object sender, ItemClickEventArgs e) {
			ClearResults();
		}

		/// <summary>
		/// Writes both selected blocks to temp files and runs the first available comparer program
		/// on the two paths.
		/// </summary>
		private void miCompare_ItemClick(object sender, ItemClickEventArgs e) {
			if(tlDuplicateClusters.Selection.Count == 0)
				return;
			DuplicateCodeItemTreeListNodeTag left = tlDuplicateClusters.Selection[0].Tag as DuplicateCodeItemTreeListNodeTag;
			DuplicateCodeItemTreeListNodeTag right = tlDuplicateClusters.Selection[1].Tag as DuplicateCodeItemTreeListNodeTag;
			IComparerProgram comparer = GetComparerProgram();
			string filePath1 = GetBlockFile(left, "First-");
			string filePath2 = GetBlockFile(right, "Second-");
			// Compare blocks
			comparer.Run(filePath1, filePath2);
		}
		
		private void biOptions_ItemClick(object sender, ItemClickEventArgs e) {
			ShowOptions();
		}

		private void biShowOptions_ItemClick(object sender, ItemClickEventArgs e) {
			ShowOptions();
		}
		
		private void biExit_ItemClick(object sender, ItemClickEventArgs e) {
			if(_OwnerWindow != null)
				_OwnerWindow.Close();
		}
		
		/// <summary>
		/// Builds the Consolidate submenu. Any earlier check is stopped first, and a new one is
		/// created only when exactly one node is selected and a node is focused.
		/// </summary>
		void biConsolidate_GetItemData(object sender, EventArgs e) {
			try {
				StopPopupMenuConsolidateCheck();
				List<TreeListNode> nodes = GetSelectedNodes();
				if(nodes == null || nodes.Count != 1 || tlDuplicateClusters.FocusedNode == null)
					return;
				this._PopupMenuConsolidateCheck = new PopupMenuConsolidateCheck(this, this, barManager, biConsolidate);
				_PopupMenuConsolidateCheck.PrepareSubMenu();
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		/// <summary>
		/// Starts the availability check for the focused node as the submenu opens.
		/// </summary>
		void biConsolidate_Popup(object sender, EventArgs e) {
			try {
				if(_PopupMenuConsolidateCheck == null)
					return;
				_PopupMenuConsolidateCheck.CheckConsolidationAvailability(tlDuplicateClusters.FocusedNode, null);
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		void biConsolidate_CloseUp(object sender, System.EventArgs e) {
			try {
				StopPopupMenuConsolidateCheck();
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		/// <summary>
		/// Both layout buttons share this handler: btnHorzLocation (caption V) selects Vertical,
		/// btnVertLocation (caption H) selects Horizontal. The handler is ignored while
		/// SetCodeViewOrientation itself is flipping the buttons.
		/// </summary>
		private void btnVertLocation_DownChanged(object sender, ItemClickEventArgs e) {
			if(_LocationChanging)
				return;
			bool value = sender as BarButtonItem == btnHorzLocation;
			SetCodeViewOrientation(value ? CodeViewOrientation.Vertical : CodeViewOrientation.Horizontal);
		}

		/// <summary>
		/// Skipped during a rebuild, which sizes the views in its own finally block; layout is
		/// suspended so the panel lays out once.
		/// </summary>
		private void panel1_SizeChanged(object sender, EventArgs e) {
			if(_ViewCalculationsIsActive)
				return;
			this.codeViewsPanel.SuspendLayout();
			try {
				AdjustCodeViews();
			}
			finally {
				this.codeViewsPanel.ResumeLayout();
			}
		}

		/// <summary>
		/// Copies one view's vertical scroll position onto the others; the flag drops the scroll
		/// events raised while the others are being moved.
		/// </summary>
		private void ehCodeViewScrolled(object sender, ScrollEventArgs e) {
			if(_InternalScrolling)
				return;
			this._InternalScrolling = true;
			try {
				SyncScrollPositions(sender as DevExpress.ZenmeRix.Controls.XtraEditors.VScrollBar, this.codeViewsPanel.Controls);
			}
			finally {
				this._InternalScrolling = false;
			}
		}
		
		/// <summary>
		/// A left double-click on a view opens that view's block in the editor.
		/// </summary>
		void ehCodeViewMouseDoubleClick(object sender, MouseEventArgs e) {
			if(e.Button != MouseButtons.Left)
				return;
			CaptionCodeView view = sender as CaptionCodeView;
			if(view == null)
				return;
			INodeInfo node = view.Tag as INodeInfo;
			if(node != null)
				OpenFileForNode(node);
		}

		/// <summary>
		/// Copies variable highlighting from the view that raised the change into every view of the
		/// focused cluster. Each view receives the highlighting mapped onto its own block, or has
		/// it cleared when the source has no name and was not inlined. A view for which no mapping
		/// is found keeps its current highlighting.
		/// </summary>
		private void ehActiveHighlightingChanged(object sender, ActiveHighlightingChangedEventArgs args) {
			if(this._InnerActiveHighlightingChange)
				return;
			if(tlDuplicateClusters.FocusedNode == null)
				return;
			this._InnerActiveHighlightingChange = true;
			try {
				HighlightingInfo highlighting = args.Highlighting;
				DuplicateCodeItemTreeListNodeTag currentDuplicateItem = null;
				CaptionCodeView view = sender as CaptionCodeView;
				if(view != null)
					currentDuplicateItem = view.Tag as DuplicateCodeItemTreeListNodeTag;
				DuplicateCodeClusterTreeListNodeTag clusterTag = tlDuplicateClusters.FocusedNode.Tag as DuplicateCodeClusterTreeListNodeTag;
				foreach(Control control in codeViewsPanel.Controls) {
					CaptionCodeView captionCodeView = control as CaptionCodeView;
					if(captionCodeView == null)
						continue;
					if(highlighting == null || (string.IsNullOrEmpty(highlighting.Name) && !highlighting.WasInlined))
						captionCodeView.CodeView.SetActiveHighlighting(null);
					else {
						DuplicateCodeItemTreeListNodeTag itemTag = captionCodeView.Tag as DuplicateCodeItemTreeListNodeTag;
						// Maps the source range from the originating block to the matching
						// variable in this view's block.
						HighlightingInfo highlightingInfo = clusterTag.GetVariableHighlightingRelativeToBlock(currentDuplicateItem, itemTag, highlighting, highlighting.FirstOriginalRange);
						if(highlightingInfo != null)
							captionCodeView.CodeView.SetActiveHighlighting(highlightingInfo);
					}
				}
			}
			finally {
				this._InnerActiveHighlightingChange = false;
			}
		}

		/// <summary>
		/// Runs the availability check over the tree with the current display flags.
		/// </summary>
		private void biCheckConsolidations_ItemClick(object sender, ItemClickEventArgs e) {
			if(_Builder != null) {
				ClusterDisplayFlags flags = GetClusterDisplayFlags();
				_Builder.CheckConsolidationAvailability(flags);
			}
		}
		#endregion

		#region Public interface implementation
		/// <summary>
		/// The owner window is stored before LoadOptions reads it. The handlers then move from the
		/// old engine to the new one, and the current results are shown if the window is visible.
		/// </summary>
		public void SetServices(IDuplicateCodeOwnerWindow ownerWindow, IDuplicateCodeAnalysisEngine engine) {
			_OwnerWindow = ownerWindow;
			LoadOptions();
			UnSubscribeEngineEvents();
			this._Engine = engine;
			SubscribeEngineEvents();
			TryLoadResults();
		}

		public void Analyze() {
			RefreshDuplicateCodeClusters();
		}

		public void ImportData() {
			LoadAnalysisData();
		}

		public void ExportData() {
			SaveAnalysisData();
		}

		/// <summary>
		/// ShowProjects and ShowFiles both just rebuild from the current results; the grouping
		/// itself comes from the toggle buttons through GetClusterDisplayFlags.
		/// </summary>
		public void ShowProjects() {
			try {
				ReloadResults();
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		public void ShowFiles() {
			try {
				ReloadResults();
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}
		
		public void ChangeOptions() {
			ShowOptions();
		}

		public void RefereshResults() {
			TryLoadResults();
		}

		/// <summary>
		/// Focuses the cluster carried by a CodeIssue in the arguments; any other data is ignored.
		/// </summary>
		public void SelectFocusedNode(ToolWindowArgs args) {
			if(args == null)
				return;
			CodeIssue issue = args.Data as CodeIssue;
			if(issue == null)
				return;
			SelectFocusedNode(issue.Data as DuplicateCodeCluster);
		}

		public void RemoveSuppressedItems(CodeIssueProvider provider) {
			if(provider == null)
				return;
			RemoveSuppressedItems(tlDuplicateClusters.Nodes, provider);
		}

		/// <summary>
		/// Applies only the options that differ. It re-sorts the tree, asks for a rerun when the
		/// analysis level changed, and syncs the grouping and extended-view buttons, whose change
		/// handlers then update the tree.
		/// </summary>
		public void OptionsChanged(DuplicateCodeOptions oldOptions, DuplicateCodeOptions newOptions) {
			if(oldOptions == null || newOptions == null)
				return;
			if(oldOptions.SortByConsolidationAvailability != newOptions.SortByConsolidationAvailability)
				DuplicateCodeUITreeListBuilder.RefreshSorting(tlDuplicateClusters, Images16x16, this.GetClusterDisplayFlags());
			if(oldOptions.AnalysisLevel != newOptions.AnalysisLevel)
				SetStatus("The analysis level has been changed. Press \"Run duplicate code analysis\" button to update data.");
			if(oldOptions.ShowProjects != newOptions.ShowProjects)
				this.biShowProjects.Down = newOptions.ShowProjects;
			if(oldOptions.ShowFiles != newOptions.ShowFiles)
				this.biShowFiles.Down = newOptions.ShowFiles;
			if(oldOptions.UseExtendedClustersView != newOptions.UseExtendedClustersView)
				this.biUseExtendedClustersView.Down = newOptions.UseExtendedClustersView;
		}

		/// <summary>
		/// A null text becomes empty; the update is marshalled to the UI thread.
		/// </summary>
		public void SetStatus(string text) {
			if(text == null)
				text = string.Empty;
			InvokeAction(delegate() {
				biStatusText.Caption = text;
			});
		}

		/// <summary>
		/// Loads the stored options and overwrites only the fields this control owns, so any other
		/// settings survive the save.
		/// </summary>
		public void SaveOptions() {
			if(_OwnerWindow == null)
				return;
			DuplicateCodeOptions options = _OwnerWindow.LoadOptions();
			options.ShowProjects = this.biShowProjects.Down;
			options.ShowFiles = this.biShowFiles.Down;
			options.UseExtendedClustersView = this.biUseExtendedClustersView.Down;
			options.SyncScrollBars = this.biSyncScrollBars.Checked;
			options.ShowLog = this.biShowLog.Down;
			options.CodeViewOrientation = this._CodeViewOrientation;
			_OwnerWindow.SaveOptions(options);
		}
		#endregion

		/// <summary>
		/// The main menu bar starts hidden; hosts can show it through this property.
		/// </summary>
		public bool ShowMenuBar {
			get {
				return this.barMainMenu.Visible;
			}
			set {
				barMainMenu.Visible = value;
			}
		}
		public bool DrawLinks {
			get {
				return _DrawLinks;
			}
			set {
				_DrawLinks = value;
			}
		}

		#region Private Helpers
		/// <summary>
		/// ClearResults stops the builder and disposes the code views before the designer
		/// components are disposed.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				ClearResults();
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Ends any phase. Stopped is set first so StopAsyncOperation will hide the bar; the views
		/// for the current selection are rebuilt and the toolbar is re-enabled in between.
		/// </summary>
		void LoadingStopped() {
			_ProgressState = ProgressState.Stopped;
			UpdateCodeViews();
			EnableUIButtons();
			StopAsyncOperation();
		}

		void ResumeAnalysis() {
			EnableUIButtons();
		}

		void SuspendAnalysis() {
			DisableUIButtons();
		}

		/// <summary>
		/// Gives every toolbar command the same state, with two exceptions. The extended view stays
		/// disabled unless projects or files are grouped. Both consolidation commands are hidden
		/// when there is no engine or the engine cannot consolidate.
		/// </summary>
		void EnableUIButtons(bool enabled) {
			btnRefresh.Enabled = enabled;
			biShowOptions.Enabled = enabled;
			biExport.Enabled = enabled;
			biImport.Enabled = enabled;
			btnVertLocation.Enabled = enabled;
			btnHorzLocation.Enabled = enabled;
			biShowProjects.Enabled = enabled;
			biShowFiles.Enabled = enabled;
			biUseExtendedClustersView.Enabled = enabled;
			if(!biShowFiles.Down && !biShowProjects.Down)
				this.biUseExtendedClustersView.Enabled = false;
			this.biCheckConsolidations.Enabled = enabled;
			if(_Engine == null || !_Engine.CanConsolidateCode)
				this.biCheckConsolidations.Visibility = BarItemVisibility.Never;
			else
				this.biCheckConsolidations.Visibility = BarItemVisibility.Always;
			if(_Engine == null || !_Engine.CanConsolidateCode)
				this.biConsolidate.Visibility = BarItemVisibility.Never;
			else
				this.biConsolidate.Visibility = BarItemVisibility.Always;
		}

		/// <summary>
		/// Enabling needs an active engine; otherwise the buttons keep whatever state they have.
		/// </summary>
		void EnableUIButtons() {
			if(_Engine == null || !_Engine.IsActive)
				return;
			EnableUIButtons(true);
		}

		void DisableUIButtons() {
			EnableUIButtons(false);
		}

		/// <summary>
		/// Passes this control as the engine's progress sink.
		/// </summary>
		void RefreshDuplicateCodeClusters() {
			try {
				_Engine.ForceAnalysis(this);
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		/// <summary>
		/// Saves the engine's current results as an XML report; nothing happens without results or
		/// if the dialog is cancelled.
		/// </summary>
		void SaveAnalysisData() {
			try {
				DuplicateCodeSearchTaskResult currentResults = _Engine.GetCurrentResults();
				if(currentResults == null)
					return;
				if(saveFileDialog.ShowDialog(this) != DialogResult.OK)
					return;
				DuplicateCodeXmlReport.Save(currentResults, saveFileDialog.FileName);
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		/// <summary>
		/// An imported report is shown with no solution attached and replaces the current tree.
		/// </summary>
		void LoadAnalysisData() {
			try {
				if(openFileDialog.ShowDialog(this) != DialogResult.OK)
					return;
				DuplicateCodeSearchTaskResult result = DuplicateCodeXmlReport.Load(openFileDialog.FileName);
				ShowResults(null, result);
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		void CancelCurrentOperation() {
			try {
				((ITaskProgress)this).Cancel();
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		/// <summary>
		/// Does nothing when there is no engine or no current result.
		/// </summary>
		void ReloadResults() {
			if(_Engine == null)
				return;
			DuplicateCodeSearchTaskResult result = _Engine.GetCurrentResults();
			if(result == null)
				return;
			SolutionElement solution = _Engine.GetCurrentResultsSolution();
			ShowResults(solution, result);
		}

		/// <summary>
		/// Stops any background loading, then disposes the code views and empties the tree.
		/// </summary>
		void ClearResults() {
			if(_Builder != null)
				_Builder.Stop();
			ClearCodeViews();
			tlDuplicateClusters.Nodes.Clear();
		}

		/// <summary>
		/// Example: files on, projects off and extended on give ShowFiles |
		/// UseExtendedClustersView. Both groupings off give Default, which still gets the extended
		/// flag if that button is down.
		/// </summary>
		ClusterDisplayFlags GetClusterDisplayFlags() {
			ClusterDisplayFlags result = ClusterDisplayFlags.None;
			if(biShowFiles.Down)
				result |= ClusterDisplayFlags.ShowFiles;
			if(biShowProjects.Down)
				result |= ClusterDisplayFlags.ShowProject;
			if(result == ClusterDisplayFlags.None)
				result = ClusterDisplayFlags.Default;
			if(biUseExtendedClustersView.Down)
				result |= ClusterDisplayFlags.UseExtendedClustersView;
			return result;
		}

		/// <summary>
		/// Full reload: clear, enable Export only for a result that has clusters, sort and index
		/// the clusters, then hand them to the builder. A null result still clears the tree and
		/// passes null clusters.
		/// </summary>
		void ShowResults(SolutionElement solution, DuplicateCodeSearchTaskResult taskResult) {
			ClearResults();
			this.biExport.Enabled = taskResult != null && taskResult.ClusterCount > 0;
			if(taskResult != null) {
				taskResult.SortClustersByLineComplexity();
				taskResult.BuildClusterIndex();
			}
			IEnumerable<DuplicateCodeCluster> clusters = null;
			if(taskResult != null)
				clusters = taskResult.Clusters;
			if(_Builder == null) {
				_Builder = new DuplicateCodeUITreeListBuilder(this, tlDuplicateClusters, Images16x16);
				_Builder.Started += new BackgroundThreadWorkStartedEventHandler(ehTreeListLoadingStarted);
				_Builder.Progress += new IntValueEventHangler(ehTreeListLoadingProgress);
				_Builder.Stopped += new EventHandler(ehTreeListLoadingStopped);
			}
			ClusterDisplayFlags flags = GetClusterDisplayFlags();
			_Builder.DisplayClusters(solution, clusters, flags);
		}

		/// <summary>
		/// One ToString line per item, each ending in a newline; no items give an empty string.
		/// </summary>
		string GetItemsString(IEnumerable<object> items) {
			StringBuilder messageBuilder = new StringBuilder();
			foreach(object itemObject in items)
				messageBuilder.AppendLine(itemObject.ToString());
			string message = messageBuilder.ToString();
			if(!string.IsNullOrEmpty(message))
				return message;
			return string.Empty;
		}

		void OpenFileForNode(TreeListNode node) {
			OpenFileForNode(node.Tag as INodeInfo);
		}

		/// <summary>
		/// Null tags and tags that are not INodeInfo are ignored; errors are shown in a dialog.
		/// </summary>
		void OpenFileForNode(INodeInfo nodeInfo) {
			try {
				if(nodeInfo == null)
					return;
				_Engine.ShowCodeAndHint(nodeInfo);
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		void OpenFileForNode(SourceFile file, SourceRange range) {
			try {
				_Engine.ShowCode(file, range);
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		/// <summary>
		/// Copies the code of the selection, or of the focused node, when any text results.
		/// </summary>
		void CopyDuplicateCodeItemTextToClipboard() {
			string code = GetCodeForSelectedNodes(tlDuplicateClusters);
			if(!string.IsNullOrEmpty(code))
				Clipboard.SetText(code);
		}

		/// <summary>
		/// With at most one node selected, the focused node decides; otherwise all selected nodes
		/// are joined.
		/// </summary>
		string GetCodeForSelectedNodes(TreeList treelist) {
			if(treelist == null)
				return string.Empty;
			if(treelist.Selection == null || treelist.Selection.Count <= 1)
				return GetCodeForNode(treelist.FocusedNode);
			return GetCodeForNodes(treelist.Selection);
		}

		/// <summary>
		/// A cluster node yields one view per duplicate, up to MaxAllowedCodeViews; with 25
		/// duplicates, 20 views come back and isTruncated is true. An item node yields its single
		/// view, any other node an empty list, and a null node null.
		/// </summary>
		List<CaptionCodeView> GetCodeViewsForNode(TreeListNode treeListNode, out bool isTruncated) {
			isTruncated = false;
			if(treeListNode == null)
				return null;
			List<CaptionCodeView> result = new List<CaptionCodeView>();
			DuplicateCodeClusterTreeListNodeTag clusterTag = treeListNode.Tag as DuplicateCodeClusterTreeListNodeTag;
			if(clusterTag != null) {
				// A fresh builder used only to create item tags; it never loads the tree.
				DuplicateCodeUITreeListBuilder builder = new DuplicateCodeUITreeListBuilder(this, tlDuplicateClusters, Images16x16);
				DuplicateCodeCluster cluster = clusterTag.DuplicateCodeCluster;
				int count = 0;
				foreach(DuplicateCodeItem item in cluster.Duplicates) {
					if(count >= MaxAllowedCodeViews) {
						isTruncated = true;
						break;
					}
					var view = GetCodeView(builder, clusterTag, item);
					HighlightingCodeView highlightingCodeView = view.CodeView;
					SourcePoint topLeft = highlightingCodeView.TopLeftSourcePoint;
					SourcePoint variableOffset = new SourcePoint(-topLeft.Line, 0);
					var variableHighlightings = clusterTag.GetVariableHighlightings(variableOffset, item);
					if(variableHighlightings != null)
						foreach(var hl in variableHighlightings)
							highlightingCodeView.AddHighlighting(hl);
					result.Add(view);
					count++;
				}
				clusterTag.CalcCanDrawHighlightingRectFlag();
				return result;
			}
			DuplicateCodeItemTreeListNodeTag itemTag = treeListNode.Tag as DuplicateCodeItemTreeListNodeTag;
			if(itemTag != null)
				result.Add(GetCodeView(itemTag));
			return result;
		}

		/// <summary>
		/// Prefixes the first class name in bold, giving for example "Class:
		/// &lt;b&gt;Parser&lt;/b&gt; File: ..."; with no names, or an empty first name, the caption
		/// is unchanged.
		/// </summary>
		string AddClassNameToCaption(DuplicateCodeItemTreeListNodeTag tag, DuplicateCodeClusterInfo clusterInfo, string caption) {
			IEnumerable<string> classNamesEnum = clusterInfo.GetClassName(tag.DuplicateCodeItem);
			if(classNamesEnum == null)
				return caption;
			List<string> classNames = new List<string>(classNamesEnum);
			if(classNames.Count == 0)
				return caption;
			string className = classNames[0];
			if(!string.IsNullOrEmpty(className))
				caption = string.Format("Class: <b>{0}</b> ", className) + caption;
			return caption;
		}

		/// <summary>
		/// A view is collapsible only in the horizontal layout, where views dock to the top. The
		/// caption shows the file name and the project file's name without its extension
		/// (App.csproj becomes App), and the tooltip carries the full file name. The shared
		/// visualizer is cleared before it renders this tag.
		/// </summary>
		CaptionCodeView GetCodeView(DuplicateCodeItemTreeListNodeTag tag) {
			CaptionCodeView result = new CaptionCodeView();
			result.DrawLinks = this.DrawLinks;
			result.IsCollapsible = _CodeViewOrientation == CodeViewOrientation.Horizontal;
			result.Tag = tag;
			string projName = Path.GetFileNameWithoutExtension(tag.ProjectPath);
			DuplicateCodeClusterTreeListNodeTag clusterTag = tag.ClusterTag;
			string caption = string.Format("File: <b>{0}</b> in project <b>{1}</b>", Path.GetFileName(tag.File.Name), projName);
			if(clusterTag != null) {
				DuplicateCodeClusterInfo clusterInfo = clusterTag.DuplicateCodeClusterInfo;
				if(clusterInfo != null)
					caption = AddClassNameToCaption(tag, clusterInfo, caption);
			}
			result.Caption = caption;
			result.CaptionLabel.ToolTip = tag.File.Name;
			_CodeVisualizer.ClearCodeView(null, null);
			_CodeVisualizer.ShowNodeInCodeView(result.CodeView, tag);
			return result;
		}

		/// <summary>
		/// Creates an item tag against the engine's current solution, then a view for it.
		/// </summary>
		CaptionCodeView GetCodeView(DuplicateCodeUITreeListBuilder builder, DuplicateCodeClusterTreeListNodeTag clusterTag, DuplicateCodeItem item) {
			SolutionElement solution = _Engine.GetCurrentResultsSolution();
			DuplicateCodeItemTreeListNodeTag tag = builder.CreateDuplicateCodeItemTreeListNodeTag(solution, clusterTag, item);
			return GetCodeView(tag);
		}
		
		/// <summary>
		/// Cluster nodes give all their blocks and item nodes one block; any other tag gives empty
		/// text, and a null node gives null.
		/// </summary>
		string GetCodeForNode(TreeListNode treeListNode) {
			if(treeListNode == null)
				return null;
			if(treeListNode.Tag is DuplicateCodeClusterTreeListNodeTag)
				return GetCodeForCluster(treeListNode);
			if(treeListNode.Tag is DuplicateCodeItemTreeListNodeTag)
				return GetCodeForItem(treeListNode);
			return string.Empty;
		}

		/// <summary>
		/// Non-empty texts are separated by a line break. The flag clears after the first node even
		/// when that node yields no text.
		/// </summary>
		string GetCodeForNodes(System.Collections.IEnumerable nodes) {
			bool firstItem = true;
			StringBuilder text = new StringBuilder();
			foreach(TreeListNode treeListNode in nodes) {
				string itemText = GetCodeForNode(treeListNode);
				if(!string.IsNullOrEmpty(itemText)) { 
					if(!firstItem)
						text.AppendLine();
					text.Append(itemText);
				}
				firstItem = false;
			}
			return text.ToString();
		}

		/// <summary>
		/// Builds temporary item tags for every duplicate and joins their code, each followed by a
		/// newline; unlike the views, this has no cap.
		/// </summary>
		string GetCodeForClusterTag(DuplicateCodeClusterTreeListNodeTag clusterTag) {
			SolutionElement solution = _Engine.GetCurrentResultsSolution();
			StringBuilder result = new StringBuilder();
			DuplicateCodeUITreeListBuilder builder = new DuplicateCodeUITreeListBuilder(this, tlDuplicateClusters, Images16x16);
			foreach(DuplicateCodeItem item in clusterTag.DuplicateCodeCluster.Duplicates) {
				DuplicateCodeItemTreeListNodeTag tag = builder.CreateDuplicateCodeItemTreeListNodeTag(solution, clusterTag, item);
				string itemCode = GetCodeForItem(tag);
				result.AppendLine(itemCode);
			}
			return result.ToString();
		}

		/// <summary>
		/// Uses the cluster's child nodes when the tree has them, otherwise the cluster's own
		/// duplicate list.
		/// </summary>
		string GetCodeForCluster(TreeListNode treeListNode) {
			DuplicateCodeClusterTreeListNodeTag clusterTag = treeListNode.Tag as DuplicateCodeClusterTreeListNodeTag;
			if(clusterTag == null)
				return string.Empty;
			if(treeListNode.Nodes.Count > 0)
				return GetCodeForNodes(treeListNode.Nodes);
			return GetCodeForClusterTag(clusterTag);
		}
		
		string GetCodeForItem(TreeListNode treeListNode) {
			DuplicateCodeItemTreeListNodeTag tag = treeListNode.Tag as DuplicateCodeItemTreeListNodeTag;
			return GetCodeForItem(tag);
		}

		/// <summary>
		/// The result is a header line "file [range]", skipped when the tag has no file, followed
		/// by the element text cut from the preview code by its parent-relative range. It is empty
		/// when the visualizer returns no preview.
		/// </summary>
		string GetCodeForItem(DuplicateCodeItemTreeListNodeTag tag) {
			if(tag == null)
				return string.Empty;
			StringBuilder itemBuilder = new StringBuilder();
			IStringService stringService = ParserServices.StringService;
			CodeViewPreviewInfo previewInfo = _CodeVisualizer.GetPreviewCodeInfoFromNodeTag(tag);
			if(previewInfo != null) {
				SourceRange sourceRange = previewInfo.RelativeToParentRange;
				string programElementText = stringService.GetText(previewInfo.PreviewCode, sourceRange);
				if(tag.File != null) {
					itemBuilder.AppendFormat("{0} [{1}]", tag.File.Name, tag.Range);
					itemBuilder.AppendLine();
				}
				itemBuilder.Append(programElementText);
				return itemBuilder.ToString();
			}
			return string.Empty;
		}

		TreeListNode GetClusterNode(DuplicateCodeCluster cluster) {
			return GetClusterNode(tlDuplicateClusters.Nodes, cluster);
		}

		/// <summary>
		/// Matches the node whose cluster tag holds this cluster, compared with ==; tags with a
		/// null cluster never match.
		/// </summary>
		private TreeListNode GetClusterNode(TreeListNodes nodes, DuplicateCodeCluster cluster) {
			Predicate<TreeListNode> predicate = delegate(TreeListNode node) {
				DuplicateCodeClusterTreeListNodeTag dupCodeNodeTag = node.Tag as DuplicateCodeClusterTreeListNodeTag;
				if(dupCodeNodeTag == null)
					return false;
				DuplicateCodeCluster currentCluster = dupCodeNodeTag.DuplicateCodeCluster;
				if(currentCluster != null && currentCluster == cluster)
					return true;
				return false;
			};
			return TreeListNodeUtils.FindNode(nodes, predicate);
		}

		TreeListNode GetDuplicateCodeItemNode(DuplicateCodeItem item) {
			return GetDuplicateCodeItemNode(tlDuplicateClusters.Nodes, item);
		}

		/// <summary>
		/// Same search as GetClusterNode, but for a single duplicate item's node.
		/// </summary>
		TreeListNode GetDuplicateCodeItemNode(TreeListNodes nodes, DuplicateCodeItem item) {
			Predicate<TreeListNode> predicate = delegate(TreeListNode node) {
				DuplicateCodeItemTreeListNodeTag dupCodeNodeTag = node.Tag as DuplicateCodeItemTreeListNodeTag;
				if(dupCodeNodeTag == null)
					return false;
				DuplicateCodeItem currentItem = dupCodeNodeTag.DuplicateCodeItem;
				if(currentItem != null && currentItem == item)
					return true;
				return false;
			};
			return TreeListNodeUtils.FindNode(nodes, predicate);
		}

		/// <summary>
		/// For a cluster node, the block in the first displayed view is opened. The node itself is
		/// then passed as well, and OpenFileForNode ignores it if its tag is not an INodeInfo.
		/// </summary>
		void HandleTreeListDoubleClick(TreeList treeList) {
			TreeListNode node = treeList.FocusedNode;
			if(node == null)
				return;
			if(node.Tag is DuplicateCodeClusterTreeListNodeTag) {
				CaptionCodeView view = GetFirstDisplayedCodeView();
				if(view != null)
					OpenFileForNode(view.Tag as INodeInfo);
			}
			OpenFileForNode(node);
		}

		BarItemVisibility GetMenuItemVisibility(bool value) {
			if(value == false)
				return BarItemVisibility.Never;
			return BarItemVisibility.Always;
		}

		bool IsDuplicateCodeItemTag(TreeListNode node) {
			if(node == null)
				return false;
			return node.Tag is DuplicateCodeItemTreeListNodeTag;
		}

		bool IsDuplicateCodeClusterTag(TreeListNode node) {
			return DuplicateCodeClusterTreeListNodeTag.IsDuplicateCodeClusterTag(node);
		}

		bool CanOpenFile() {
			return IsDuplicateCodeItemTag(tlDuplicateClusters.FocusedNode);
		}

		bool CanCompareItems() {
			return tlDuplicateClusters != null && tlDuplicateClusters.Selection != null
				&& tlDuplicateClusters.Selection.Count == 2
				&& IsDuplicateCodeItemTag(tlDuplicateClusters.Selection[0])
				&& IsDuplicateCodeItemTag(tlDuplicateClusters.Selection[1])
				&& ComparerProgramIsAvailable();
		}

		/// <summary>
		/// Returns the first comparer in KnownComparers.All that reports itself available, or null
		/// if none does.
		/// </summary>
		IComparerProgram GetComparerProgram() {
			KnownComparers comparers = new KnownComparers();
			foreach(IComparerProgram comparer in comparers.All) {
				if(comparer.IsAvailable)
					return comparer;
			}
			return null;
		}

		bool ComparerProgramIsAvailable() {
			IComparerProgram comparer = GetComparerProgram();
			return comparer != null && comparer.IsAvailable;
		}

		void ShowOptions() {
			IDuplicateCodeAnalysisEngine engine = _Engine;
			if(engine != null)
				engine.ShowOptions(this);
		}

		/// <summary>
		/// Writes the block's code to the temp folder as prefix plus file name, for example
		/// First-Parser.cs and Second-Parser.cs, so two blocks from files with the same name get
		/// distinct paths. An existing file is replaced, and a null tag gives null.
		/// </summary>
		string GetBlockFile(DuplicateCodeItemTreeListNodeTag tag, string filePrefix) {
			if(tag == null)
				return null;
			string text = GetCodeForItem(tag);
			string tempDir = Path.GetTempPath();
			string fileName = Path.GetFileName(tag.File.Name);
			string filePath = Path.Combine(tempDir, filePrefix + fileName);
			if(File.Exists(filePath))
				File.Delete(filePath);
			File.WriteAllText(filePath, text);
			return filePath;
		}

		/// <summary>
		/// Disposes the views before clearing the panel and hides the truncation notice.
		/// </summary>
		void ClearCodeViews() {
			UnsubscribeCodeViewEvents();
			codeViewsPanel.Controls.Clear();
			lblTruncatedViews.Visible = false;
		}

		/// <summary>
		/// The views are collected first and disposed afterwards, because disposing a control
		/// removes it from the panel collection that is being enumerated.
		/// </summary>
		void UnsubscribeCodeViewEvents() {
			List<CaptionCodeView> disposeViews = new List<CaptionCodeView>();
			foreach(Object control in codeViewsPanel.Controls) {
				CaptionCodeView view = control as CaptionCodeView;
				if(view != null) {
					view.MouseDoubleClick -= new MouseEventHandler(ehCodeViewMouseDoubleClick);
					view.ActiveHighlightingChanged -= new ActiveHighlightingChangedEventHandler(ehActiveHighlightingChanged);
					view.CodeView.VBar.Scroll -= new ScrollEventHandler(this.ehCodeViewScrolled);
					disposeViews.Add(view);
				}
			}
			for(int i = 0; i < disposeViews.Count; i++)
				disposeViews[i].Dispose();
		}

		/// <summary>
		/// Needs the owner window and the engine to be set, and is skipped while the window is
		/// hidden. Results are read on the calling thread; the tree is built on the UI thread.
		/// </summary>
		void TryLoadResults() {
			if(!_OwnerWindow.IsVisible)
				return;
			DuplicateCodeSearchTaskResult result = _Engine.GetCurrentResults();
			SolutionElement solution = _Engine.GetCurrentResultsSolution();
			InvokeAction(delegate() {
				ShowResults(solution, result);
			});
		}

		/// <summary>
		/// Deletes the node, then walks upward deleting each parent left without children. For
		/// example, removing the last cluster under a file under a project removes the file and
		/// project nodes too.
		/// </summary>
		private void DeleteNodeAndEmptyParents(TreeListNode node) {
			if(node == null)
				return;
			TreeList tl = node.TreeList;
			if(tl == null)
				return;
			TreeListNode parent = node.ParentNode;
			tl.DeleteNode(node);
			if(parent != null && !parent.HasChildren)
				DeleteNodeAndEmptyParents(parent);
		}

		/// <summary>
		/// Done inside one unbound load so the tree updates once; whole clusters are removed first,
		/// then single items.
		/// </summary>
		void RemoveDuplicateCodeItems(DuplicateCodeItemsRemovedEventArgs args) {
			if(args == null)
				return;
			TreeList tl = tlDuplicateClusters;
			tl.BeginUnboundLoad();
			try {
				foreach(DuplicateCodeCluster cluster in args.RemovedClusters)
					RemoveDuplicateClusterNode(cluster);
				foreach(RemovedDuplicateCodeItem removedItem in args.RemovedItems)
					RemoveDuplicateCodeItemNode(removedItem.Cluster, removedItem.Item);
			}
			finally {
				tl.EndUnboundLoad();
			}
		}

		private void RemoveDuplicateClusterNode(DuplicateCodeCluster cluster) {
			TreeListNode clusterNode = GetClusterNode(cluster);
			DeleteNodeAndEmptyParents(clusterNode);
		}

		/// <summary>
		/// If the item has its own node, that node goes, along with any parents it leaves empty.
		/// Otherwise the cluster node's tag is rebuilt from the cluster; a cluster with no node is
		/// ignored.
		/// </summary>
		private void RemoveDuplicateCodeItemNode(DuplicateCodeCluster cluster, DuplicateCodeItem item) {
			TreeListNode itemNode = GetDuplicateCodeItemNode(item);
			if(itemNode != null) {
				DeleteNodeAndEmptyParents(itemNode);
				return;
			}
			TreeListNode clusterNode = GetClusterNode(cluster);
			if(clusterNode == null)
				return;
			clusterNode.Tag = DuplicateCodeClusterTreeListNodeTag.CreateFromTreeNode(clusterNode, cluster);
		}

		/// <summary>
		/// Clears everything, resets cancellation, forces Stopped with the buttons back on, then
		/// asks the engine to reset.
		/// </summary>
		private void ResetState() {
			ClearResults();
			_IsCancelled = false;
			LoadingStopped();
			_Engine.ResetState();
		}

		/// <summary>
		/// Length in characters of the longest line; 0 for a null view or a view with no lines.
		/// </summary>
		int GetMaxLineLength(HighlightingCodeView codeView) {
			if(codeView == null)
				return 0;
			int result = 0;
			int lineCount = codeView.LineCount;
			for(int i = 0; i < lineCount; i++) {
				string line = codeView.Lines[i];
				if(line != null) {
					int lineLength = line.Length;
					if(lineLength > result)
						result = lineLength;
				}
			}
			return result;
		}

		/// <summary>
		/// Average size measure per view: longest line in the vertical layout, line count in the
		/// horizontal one. The sum is divided by all panel controls; views measuring 40, 80 and 0
		/// give 120 / 3 = 40.
		/// </summary>
		double GetAverageCodeFactor() {
			if(codeViewsPanel.Controls == null || codeViewsPanel.Controls.Count == 0)
				return 0.0;
			int codeViewCount = codeViewsPanel.Controls.Count;
			int averageCodeFactor = 0;
			for(int i = 0; i < codeViewCount; i++) {
				CaptionCodeView captionCodeView = codeViewsPanel.Controls[i] as CaptionCodeView;
				if(captionCodeView != null) {
					// View size depends on max line length
					int codeFactor = (_CodeViewOrientation == CodeViewOrientation.Vertical) ? GetMaxLineLength(captionCodeView.CodeView) : captionCodeView.CodeView.LineCount;
					if(codeFactor != 0)
						// View size depends on average line count / max line length
						averageCodeFactor += codeFactor;
				}
			}
			return ((double)averageCodeFactor / (double)codeViewCount);
		}

		/// <summary>
		/// The panel extent shared by at most three views: height in the horizontal layout, width
		/// in the vertical one. A 600-pixel panel gives 300 for two views and 200 for three or
		/// more; no views give 1.
		/// </summary>
		int GetAverageCodeViewFactor() {
			const int maxViewCount = 3;
			int codeViewCount = codeViewsPanel.Controls.Count;
			if(codeViewCount == 0)
				return 1;
			if(_CodeViewOrientation == CodeViewOrientation.Horizontal)
				return (int)(this.codeViewsPanel.Height / Math.Min(maxViewCount, codeViewCount));
			else
				return (int)(this.codeViewsPanel.Width / Math.Min(maxViewCount, codeViewCount));
		}

		/// <summary>
		/// Width is proportional to the view's longest line against the average: 60 characters
		/// against an average of 40, with a 300-pixel share, gives 450. With more than three views
		/// it is also capped at 60 × 10 + 5 = 605, so 450 stays. A view with no text counts as 10
		/// characters.
		/// </summary>
		int GetCodeViewWidth(CaptionCodeView codeView, double averageMaxSymbolsCount, int averageCodeViewWidth, int symbolWidth, int controlsCount) {
			if(codeView == null)
				return 0;
			int maxSymbolsCount = GetMaxLineLength(codeView.CodeView);
			if(maxSymbolsCount == 0)
				maxSymbolsCount = 10;
			int result = (int)((maxSymbolsCount / averageMaxSymbolsCount) * averageCodeViewWidth);
			int defaultEmptySpace = 5;
			if(controlsCount <= 3)
				return result;
			return (int)Math.Min(result, maxSymbolsCount * symbolWidth + defaultEmptySpace);
		}

		/// <summary>
		/// Two views split the parent's height evenly. Otherwise the height fits the line count
		/// plus one, at most 20 rows, plus the space above the text and any horizontal scroll bar;
		/// 30 lines at 15 px give 20 × 15 = 300 plus that space.
		/// </summary>
		int GetCodeViewHeight(CaptionCodeView codeView, double averageLinesCount, int averageCodeViewHeight, int controlsCount) {
			if(codeView == null)
				return 0;
			if(controlsCount == 2) {
				Control parent = codeView.Parent;
				if(parent != null)
					return parent.Height / 2;
			}
			int verticalEmptySpace = codeView.CodeView.Top + codeView.CodeView.PrimaryViewControl.Top;
			if(codeView.CodeView.HBar.Visible)
				verticalEmptySpace += codeView.CodeView.HBar.Height;
			return (int)(Math.Min(codeView.CodeView.LineCount + 1, MaxAllowedCodeViews) * codeView.CodeView.LineHeight + verticalEmptySpace);
		}

		/// <summary>
		/// Prepares the view (non-null text, its own font, both scroll bars) and attaches the three
		/// handlers that UnsubscribeCodeViewEvents later removes, then docks it into the panel.
		/// </summary>
		void AddCodeView(CaptionCodeView codeView) {
			if(codeView.CodeView.Text == null)
				codeView.CodeView.Text = string.Empty;
			codeView.CodeView.UseEditorFont = false;
			codeView.CodeView.ScrollBars = ScrollBars.Both;
			HighlightingCodeView.SetFont(codeView.CodeView);
			codeView.MouseDoubleClick += new MouseEventHandler(ehCodeViewMouseDoubleClick);
			codeView.ActiveHighlightingChanged += new ActiveHighlightingChangedEventHandler(ehActiveHighlightingChanged);
			codeView.CodeView.VBar.Scroll += new ScrollEventHandler(this.ehCodeViewScrolled);
			AddPanelControl(codeView);
		}

		/// <summary>
		/// The horizontal layout docks views to the top, the vertical layout to the left.
		/// </summary>
		void AddPanelControl(Control control) {
			if(_CodeViewOrientation == CodeViewOrientation.Horizontal)
				control.Dock = DockStyle.Top;
			else
				control.Dock = DockStyle.Left;
			codeViewsPanel.Controls.Add(control);
		}

		/// <summary>
		/// UpdateCodeViews adds views in reverse order, so the last control in the panel is the
		/// first view of the list.
		/// </summary>
		CaptionCodeView GetFirstDisplayedCodeView() {
			List<CaptionCodeView> codeViews = GetCodeViews();
			if(codeViews != null && codeViews.Count > 0)
				return codeViews[codeViews.Count - 1];
			return null;
		}

		List<CaptionCodeView> GetCodeViews() {
			List<CaptionCodeView> codeViews = new List<CaptionCodeView>();
			int controlsCount = codeViewsPanel.Controls.Count;
			for(int i = 0; i < controlsCount; i++) {
				CaptionCodeView captionCodeView = codeViewsPanel.Controls[i] as CaptionCodeView;
				if(captionCodeView != null)
					codeViews.Add(captionCodeView);
			}
			return codeViews;
		}

		void AdjustCodeViews() {
			List<CaptionCodeView> captionCodeViews = GetCodeViews();
			AdjustCodeViews(captionCodeViews);
		}
		
		/// <summary>
		/// A single view fills the panel. Otherwise each expanded view gets a height (horizontal)
		/// or a width of at least 400 px (vertical); collapsed views keep their size.
		/// </summary>
		void AdjustCodeViews(List<CaptionCodeView> captionCodeViews) {
			if(captionCodeViews == null)
				return;
			int codeViewsCount = captionCodeViews.Count;
			if(codeViewsCount == 1) {
				CaptionCodeView codeView = captionCodeViews[0];
				if(codeView != null)
					codeView.Dock = DockStyle.Fill;
				return;
			}
			double averageCodeFactor = GetAverageCodeFactor();
			int averageCodeViewFactor = GetAverageCodeViewFactor();
			foreach(CaptionCodeView captionCodeView in captionCodeViews) {
				if(!captionCodeView.IsCollapsed) {
					int value = 0;
					if(_CodeViewOrientation == CodeViewOrientation.Horizontal) {
						int controlHeight = captionCodeView.Height;
						int codeViewHeight = captionCodeView.CodeView.Height;
						int lineCount = captionCodeView.CodeView.LineCount;
						value = GetCodeViewHeight(captionCodeView, averageCodeFactor, averageCodeViewFactor, codeViewsCount);
						captionCodeView.Height = value;
					}
					else {
						value = GetCodeViewWidth(captionCodeView, averageCodeFactor, averageCodeViewFactor, 10, codeViewsCount);
						if(value < 400)
							value = 400;
						captionCodeView.Width = value;
					}
				}
			}
		}

		List<TreeListNode> GetSelectedNodes() {
			List<TreeListNode> selectedNodes = new List<TreeListNode>();
			if(tlDuplicateClusters.Selection != null) {
				foreach(TreeListNode selectedNode in tlDuplicateClusters.Selection)
					selectedNodes.Add(selectedNode);
			}
			return selectedNodes;
		}

		/// <summary>
		/// Returns the selected nodes plus the focused node if it is not already among them; null
		/// when the tree is empty.
		/// </summary>
		List<TreeListNode> GetSelectedAndFocusedNodes() {
			if(tlDuplicateClusters.Nodes.Count == 0)
				return null;
			// Selected Nodes
			List<TreeListNode> nodes = GetSelectedNodes();
			if(nodes == null)
				return null;
			// Focused node
			TreeListNode focusedNode = tlDuplicateClusters.FocusedNode;
			if(focusedNode != null && !nodes.Contains(focusedNode))
				nodes.Add(focusedNode);
			return nodes;
		}

		void UpdateCodeViews() {
			UpdateCodeViews(GetSelectedAndFocusedNodes());
		}

		void UpdateCodeViews(TreeListNode node) {
			UpdateCodeViews(new TreeListNode[] { node });
		}

		/// <summary>
		/// Disposes the old views, then collects views for each node, stopping after the first node
		/// whose views were truncated, and adds them in reverse. The finally block runs even after
		/// an early return or an error: it sizes the views, resumes layout, scrolls each view to
		/// its top-left with the emphasis visible, and lowers the flag.
		/// </summary>
		void UpdateCodeViews(IEnumerable<TreeListNode> nodes) {
			this._ViewCalculationsIsActive = true;
			this.panelUpdatingText.Visible = true;
			codeViewsPanel.SuspendLayout();
			try {
				this.codeViewsPanel.VerticalScroll.Value = 0;
				ClearCodeViews();
				if(nodes == null)
					return;
				bool isTruncated = false;
				List<CaptionCodeView> codeViews = new List<CaptionCodeView>();
				foreach(TreeListNode node in nodes) {
					List<CaptionCodeView> currentCodeViews = GetCodeViewsForNode(node, out isTruncated);
					if(currentCodeViews != null)
						codeViews.AddRange(currentCodeViews);
					if(isTruncated)
						break;
				}
				if(codeViews == null || codeViews.Count == 0)
					return;
				// Reflects only the last node processed, which is the one that stopped the loop,
				// if any did.
				lblTruncatedViews.Visible = isTruncated;
				for(int i = (codeViews.Count - 1); i >= 0; i--) {
					CaptionCodeView codeView = codeViews[i];
					if(codeView != null)
						AddCodeView(codeView);
				}
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
			finally {
				AdjustCodeViews();
				codeViewsPanel.ResumeLayout();
				foreach(Object control in codeViewsPanel.Controls) {
					CaptionCodeView captionCodeView = control as CaptionCodeView;
					if(captionCodeView != null) {
						captionCodeView.CodeView.LeftPixel = 0;
						captionCodeView.CodeView.TopLine = 0;
						captionCodeView.CodeView.MakeSureEmphasisIsVisible();
					}
				}
				this.panelUpdatingText.Visible = false;
				this._ViewCalculationsIsActive = false;
			}
		}

		double GetScrollRatio(HighlightingCodeView codeView) {
			if(codeView == null)
				return 0.0;
			double textCenter = codeView.LineCount / 2.0 - 1;
			double result = (codeView.TopLine + codeView.VisibleLineCount / 2.0 - textCenter) / codeView.LineCount;
			return result;
		}

		/// <summary>
		/// Applies the ratio to another view. For 60 lines, 20 visible and a ratio of 0.025: 29 +
		/// 1.5 − 10 = 20.5, so the top line is 20; negative results become 0.
		/// </summary>
		void SetScrollRatio(HighlightingCodeView targetView, HighlightingCodeView activeView, double ratio) {
			if(targetView == null || activeView == null)
				return;
			double targetLineCenter = targetView.LineCount / 2.0- 1;
			double lineCountGiven = targetView.LineCount * ratio;
			int topLine = (int)(targetLineCenter + lineCountGiven - targetView.VisibleLineCount / 2.0);
			if(topLine < 0)
				topLine = 0;
			targetView.TopLine = topLine;
		}

		/// <summary>
		/// Runs only while Synchronize scroll bars is checked. The scrolled bar's parent view is
		/// the source, and every other caption view follows it.
		/// </summary>
		void SyncScrollPositions(DevExpress.ZenmeRix.Controls.XtraEditors.VScrollBar targetBar, Control.ControlCollection list) {
			if(targetBar == null || list == null || !biSyncScrollBars.Checked)
				return;
			HighlightingCodeView activeView = targetBar.Parent as HighlightingCodeView;
			if(activeView == null)
				return;
			double ratio = GetScrollRatio(activeView);
			for(int i = 0; i < list.Count; i++) {
				CaptionCodeView c = list[i] as CaptionCodeView;
				if(c != null) {
					HighlightingCodeView currentView = c.CodeView;
					if(currentView != null && currentView != activeView)
						SetScrollRatio(currentView, activeView, ratio);
				}
			}
		}
		
		/// <summary>
		/// Clears the selection before focusing so that only this cluster is shown; a cluster
		/// without a node changes nothing.
		/// </summary>
		void SelectFocusedNode(DuplicateCodeCluster cluster) {
			TreeListNode focusedNode = GetClusterNode(tlDuplicateClusters.Nodes, cluster);
			if(focusedNode != null) {
				TreeListMultiSelection selection = tlDuplicateClusters.Selection;
				if(selection != null)
					selection.Clear();
				tlDuplicateClusters.SetFocusedNode(focusedNode);
			}
		}

		void RemoveSuppressedItems(TreeListNodes nodes, CodeIssueProvider provider) {
			if(nodes == null || provider == null)
				return;
			foreach(TreeListNode node in nodes)
				RemoveSuppressedItems(node, provider);
		}

		/// <summary>
		/// Drops the duplicates suppressed for the provider, walking the indexes downward so that
		/// RemoveAt does not shift those still to be checked. A cluster that keeps two or more
		/// duplicates stays; with one or none, its node is removed from its parent or from the tree
		/// root. The views are refreshed if the node was focused or selected.
		/// </summary>
		void RemoveSuppressedItems(TreeListNode node, CodeIssueProvider provider) {
			if(node == null || provider == null || CodeRush.Issues == null)
				return;
			DuplicateCodeClusterTreeListNodeTag tag = node.Tag as DuplicateCodeClusterTreeListNodeTag;
			if(tag == null)
				return;
			DuplicateCodeCluster cluster = tag.DuplicateCodeCluster;
			for(int i = cluster.DuplicatesCount - 1; i >= 0; i--) {
				DuplicateCodeItem item = tag.DuplicateCodeCluster.GetDuplicateItem(i);
				if(item != null && CodeRush.Issues.IsSuppressed(provider, item.FirstNode))
					cluster.RemoveAt(i);
			}
			if(cluster.DuplicatesCount > 1)
				tag.DuplicateCodeCluster = cluster;
			else if(node.ParentNode != null)
				node.ParentNode.Nodes.Remove(node);
			else if(node.TreeList != null)
				node.TreeList.Nodes.Remove(node);
			Invalidate(true);
			if(NeedToUpdateCodeViewsAfterNodeChange(node))
				UpdateCodeViews();
		}

		bool NeedToUpdateCodeViewsAfterNodeChange(TreeListNode node) {
			if(node == null)
				return false;
			if(node == tlDuplicateClusters.FocusedNode)
				return true;
			List<TreeListNode> nodes = GetSelectedNodes();
			if(nodes != null)
				return nodes.Contains(node);
			return false;
		}

		/// <summary>
		/// Sets extended info on every cluster node and redraws; there is no reload.
		/// </summary>
		void SetUseExtendedClustersView(bool value) {
			try {
				foreach(TreeListNode node in DuplicateCodeClusterTreeListNodeTag.GetClusterNodes(tlDuplicateClusters))
					(node.Tag as DuplicateCodeClusterTreeListNodeTag).CanShowExtendedInfo = value;
				tlDuplicateClusters.Refresh();
			}
			catch(Exception ex) {
				ExceptionDialog.Show(ex);
			}
		}

		/// <summary>
		/// Stops the running check, closes the submenu and drops the check so the next popup starts
		/// fresh.
		/// </summary>
		private void StopPopupMenuConsolidateCheck() {
			if(_PopupMenuConsolidateCheck == null)
				return;
			this._PopupMenuConsolidateCheck.Stop();
			_PopupMenuConsolidateCheck.CloseSubMenu();
			this._PopupMenuConsolidateCheck = null;
		}

		/// <summary>
		/// Restores the toggle states and the orientation; setting them can run their change
		/// handlers, and applying the orientation rebuilds the code views.
		/// </summary>
		void LoadOptions() {
			if(_OwnerWindow == null)
				return;
			DuplicateCodeOptions options = _OwnerWindow.LoadOptions();
			this.biShowProjects.Down = options.ShowProjects;
			this.biShowFiles.Down = options.ShowFiles;
			this.biUseExtendedClustersView.Down = options.UseExtendedClustersView;
			this.biSyncScrollBars.Checked = options.SyncScrollBars;
			this.biShowLog.Down = options.ShowLog;
			SetCodeViewOrientation(options.CodeViewOrientation);
		}
		/// <summary>
		/// Stores the orientation, sets the paired buttons (btnHorzLocation down means Vertical),
		/// then rebuilds the views so docking and sizing follow it. The guard makes the handler
		/// ignore the DownChanged events these button changes raise.
		/// </summary>
		void SetCodeViewOrientation(CodeViewOrientation orientation) {
			if(_LocationChanging)
				return;
			this._LocationChanging = true;
			try {
				_CodeViewOrientation = orientation;
				btnHorzLocation.Down = orientation == CodeViewOrientation.Vertical;
				btnVertLocation.Down = orientation == CodeViewOrientation.Horizontal;
				UpdateCodeViews();
			}
			finally {
				this._LocationChanging = false;
			}
		}
		#endregion

		#region InitializeComponent
		/// <summary>
		/// Stopped is idle, Checking is the engine's analysis reported through ITaskProgress, and
		/// Merging is the builder loading nodes into the tree.
		/// </summary>
		enum ProgressState {
			Stopped,
			Checking,
			Merging
		}

		private System.ComponentModel.IContainer components;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarManager barManager;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnRefresh;
		private TreeList tlDuplicateClusters;
		private DevExpress.ZenmeRix.Controls.XtraBars.Bar barButtons;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem biStatusText;
		private TreeListColumn treeListColumn1;
		private BarButtonItem biExport;
		private BarButtonItem biImport;
		private SaveFileDialog saveFileDialog;
		private OpenFileDialog openFileDialog;
		private DevExpress.ZenmeRix.Controls.XtraBars.Bar barProgress;
		private BarEditItem biProgress;
		private RepositoryItemProgressBar repositoryItemProgressBar1;
		private BarButtonItem biCancel;
		/// <summary>
		/// Log list, hidden until toggled; LogInfo writes to it.
		/// </summary>
		private ListBoxControl lbInfo;
		private BarButtonItem biLogCopy;
		private BarButtonItem biLogCopyAll;
		private BarButtonItem barButtonItem3;
		private BarButtonItem biLogClear;
		private PopupMenu pmLogContextMenu;
		private BarAndDockingController barAndDockingController1;
		private BarButtonItem miOpenFile;
		private BarButtonItem miCopyCluster;
		private BarButtonItem miExpandNodes;
		private BarButtonItem miCollapseNodes;
		private BarButtonItem miClearClusters;
		private PopupMenu pmClustersMenu;
		private BarButtonItem miCompare;
		private BarButtonItem biShowProjects;
		private BarButtonItem biShowFiles;
		private BarButtonItem biShowOptions;
		private BarSubItem barSubItem1;
		private BarButtonItem biExit;
		private BarSubItem barSubItem2;
		private BarSubItem barSubItem3;
		private DevExpress.ZenmeRix.Controls.XtraBars.Bar barMainMenu;
		private SplitterControl splitterControl1;
		private SplitterControl splitterControl2;
		private XtraScrollableControl panel1;
		private BarButtonItem btnVertLocation;
		private BarButtonItem btnHorzLocation;
		private LabelControl lblTruncatedViews;
		/// <summary>
		/// Holds the caption code views; the truncation notice sits beside it in panel1.
		/// </summary>
		private XtraScrollableControl codeViewsPanel;
		/// <summary>
		/// Shown while UpdateCodeViews rebuilds the views.
		/// </summary>
		private PanelControl panelUpdatingText;
		private BarButtonItem biResetState;
		private BarButtonItem biShowLog;
		private BarCheckItem biSyncScrollBars;
		private Bar barStatus;
		private BarButtonItem biCheckConsolidations;
		private BarButtonItem biUseExtendedClustersView;
		private BarSubItem biConsolidate;

		/// <summary>
		/// Designer layout: the main menu, progress and button bars take dock rows 0 to 2 at the
		/// top, and the status bar sits at the bottom. The two layout buttons share group 10, so
		/// only one is down at a time. The tree allows multiple selection and has one fixed-width
		/// column.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.barManager = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
			this.barButtons = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
			this.btnRefresh = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.biCheckConsolidations = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.biImport = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.biExport = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.biShowProjects = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.biShowFiles = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.biUseExtendedClustersView = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.btnVertLocation = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.btnHorzLocation = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.biShowLog = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.biSyncScrollBars = new DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem();
			this.biShowOptions = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.barProgress = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
			this.biProgress = new DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem();
			this.repositoryItemProgressBar1 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemProgressBar();
			this.biCancel = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.barMainMenu = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
			this.barSubItem1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarSubItem();
			this.biExit = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.barSubItem2 = new DevExpress.ZenmeRix.Controls.XtraBars.BarSubItem();
			this.miOpenFile = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.miClearClusters = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.barSubItem3 = new DevExpress.ZenmeRix.Controls.XtraBars.BarSubItem();
			this.barStatus = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
			this.biStatusText = new DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem();
			this.barAndDockingController1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarAndDockingController(this.components);
			this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.biLogCopy = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.biLogCopyAll = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.barButtonItem3 = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.biLogClear = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.miCopyCluster = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.miExpandNodes = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.miCollapseNodes = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.miCompare = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.biResetState = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.biConsolidate = new DevExpress.ZenmeRix.Controls.XtraBars.BarSubItem();
			this.lbInfo = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
			this.pmLogContextMenu = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(this.components);
			this.tlDuplicateClusters = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.treeListColumn1 = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.pmClustersMenu = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(this.components);
			this.splitterControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl();
			this.splitterControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl();
			this.panel1 = new DevExpress.ZenmeRix.Controls.XtraEditors.XtraScrollableControl();
			this.codeViewsPanel = new DevExpress.ZenmeRix.Controls.XtraEditors.XtraScrollableControl();
			this.lblTruncatedViews = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.panelUpdatingText = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lbInfo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pmLogContextMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tlDuplicateClusters)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pmClustersMenu)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelUpdatingText)).BeginInit();
			this.SuspendLayout();
			// 
			// barManager
			// 
			this.barManager.AllowMoveBarOnToolbar = false;
			this.barManager.AllowShowToolbarsPopup = false;
			this.barManager.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
			this.barButtons,
			this.barProgress,
			this.barMainMenu,
			this.barStatus});
			this.barManager.Controller = this.barAndDockingController1;
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.barManager.Images = Images16x16;
			this.barManager.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
			this.btnRefresh,
			this.biStatusText,
			this.biExport,
			this.biImport,
			this.biProgress,
			this.biCancel,
			this.biLogCopy,
			this.biLogCopyAll,
			this.barButtonItem3,
			this.biLogClear,
			this.miOpenFile,
			this.miCopyCluster,
			this.miExpandNodes,
			this.miCollapseNodes,
			this.miClearClusters,
			this.miCompare,
			this.biShowProjects,
			this.biShowFiles,
			this.biShowOptions,
			this.barSubItem1,
			this.biExit,
			this.barSubItem2,
			this.barSubItem3,
			this.btnVertLocation,
			this.btnHorzLocation,
			this.biResetState,
			this.biShowLog,
			this.biSyncScrollBars,
			this.biCheckConsolidations,
			this.biUseExtendedClustersView,
			this.biConsolidate});
			this.barManager.MainMenu = this.barMainMenu;
			this.barManager.MaxItemId = 48;
			this.barManager.RepositoryItems.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem[] {
			this.repositoryItemProgressBar1});
			this.barManager.StatusBar = this.barStatus;
			// 
			// barButtons
			// 
			this.barButtons.BarName = "Default";
			this.barButtons.CanDockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Top;
			this.barButtons.DockCol = 0;
			this.barButtons.DockRow = 2;
			this.barButtons.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
			this.barButtons.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnRefresh),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biCheckConsolidations),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biImport, true),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biExport),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biShowProjects, true),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biShowFiles),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biUseExtendedClustersView),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnVertLocation, true),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnHorzLocation),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biShowLog, true),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biSyncScrollBars),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biShowOptions, true)});
			this.barButtons.OptionsBar.DrawDragBorder = false;
			this.barButtons.OptionsBar.UseWholeRow = true;
			this.barButtons.Text = "Default";
			// 
			// btnRefresh
			// 
			this.btnRefresh.Caption = "Analyze Solution";
			this.btnRefresh.Hint = "Run duplicate code analysis";
			this.btnRefresh.Id = 0;
			this.btnRefresh.ImageIndex = 31;
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnRefresh_ItemClick);
			// 
			// biCheckConsolidations
			// 
			this.biCheckConsolidations.Caption = "Check Consolidations";
			this.biCheckConsolidations.Hint = "Check consolidation availability";
			this.biCheckConsolidations.Id = 44;
			this.biCheckConsolidations.ImageIndex = 409;
			this.biCheckConsolidations.Name = "biCheckConsolidations";
			this.biCheckConsolidations.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biCheckConsolidations_ItemClick);
			// 
			// biImport
			// 
			this.biImport.Caption = "Import...";
			this.biImport.Hint = "Open duplicate code analysis results";
			this.biImport.Id = 3;
			this.biImport.ImageIndex = 46;
			this.biImport.Name = "biImport";
			this.biImport.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biImport_ItemClick);
			// 
			// biExport
			// 
			this.biExport.Caption = "Export...";
			this.biExport.Hint = "Save duplicate code analysis results";
			this.biExport.Id = 2;
			this.biExport.ImageIndex = 404;
			this.biExport.Name = "biExport";
			this.biExport.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biExport_ItemClick);
			// 
			// biShowProjects
			// 
			this.biShowProjects.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
			this.biShowProjects.Caption = "Show Projects";
			this.biShowProjects.Hint = "Group by projects";
			this.biShowProjects.Id = 27;
			this.biShowProjects.ImageIndex = 162;
			this.biShowProjects.Name = "biShowProjects";
			this.biShowProjects.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biShowProjects_DownChanged);
			// 
			// biShowFiles
			// 
			this.biShowFiles.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
			this.biShowFiles.Caption = "Show Files";
			this.biShowFiles.Hint = "Group by files";
			this.biShowFiles.Id = 28;
			this.biShowFiles.ImageIndex = 271;
			this.biShowFiles.Name = "biShowFiles";
			this.biShowFiles.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biShowFiles_DownChanged);
			// 
			// biUseExtendedClustersView
			// 
			this.biUseExtendedClustersView.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
			this.biUseExtendedClustersView.Caption = "Use Extended Clusters View";
			this.biUseExtendedClustersView.Down = true;
			this.biUseExtendedClustersView.Enabled = false;
			this.biUseExtendedClustersView.Hint = "Use extended clusters view";
			this.biUseExtendedClustersView.Id = 45;
			this.biUseExtendedClustersView.ImageIndex = 186;
			this.biUseExtendedClustersView.Name = "biUseExtendedClustersView";
			this.biUseExtendedClustersView.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biUseExtendedClustersView_DownChanged);
			// 
			// btnVertLocation
			// 
			this.btnVertLocation.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
			this.btnVertLocation.Caption = "H";
			this.btnVertLocation.Down = true;
			this.btnVertLocation.GroupIndex = 10;
			this.btnVertLocation.Hint = "Horizontal layout";
			this.btnVertLocation.Id = 36;
			this.btnVertLocation.ImageIndex = 405;
			this.btnVertLocation.Name = "btnVertLocation";
			this.btnVertLocation.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnVertLocation_DownChanged);
			// 
			// btnHorzLocation
			// 
			this.btnHorzLocation.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
			this.btnHorzLocation.Caption = "V";
			this.btnHorzLocation.GroupIndex = 10;
			this.btnHorzLocation.Hint = "Vertical layout";
			this.btnHorzLocation.Id = 37;
			this.btnHorzLocation.ImageIndex = 406;
			this.btnHorzLocation.Name = "btnHorzLocation";
			this.btnHorzLocation.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnVertLocation_DownChanged);
			// 
			// biShowLog
			// 
			this.biShowLog.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
			this.biShowLog.Caption = "Toggle log";
			this.biShowLog.Hint = "Toggle log";
			this.biShowLog.Id = 40;
			this.biShowLog.ImageIndex = 127;
			this.biShowLog.Name = "biShowLog";
			this.biShowLog.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biShowLog_DownChanged);
			this.biShowLog.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biShowLog_ItemClick);
			// 
			// biSyncScrollBars
			// 
			this.biSyncScrollBars.Caption = "Synchronize scroll bars";
			this.biSyncScrollBars.Checked = true;
			this.biSyncScrollBars.Hint = "Synchronize scroll bars";
			this.biSyncScrollBars.Id = 42;
			this.biSyncScrollBars.ImageIndex = 407;
			this.biSyncScrollBars.Name = "biSyncScrollBars";
			// 
			// biShowOptions
			// 
			this.biShowOptions.Caption = "Options";
			this.biShowOptions.Hint = "Options";
			this.biShowOptions.Id = 30;
			this.biShowOptions.ImageIndex = 149;
			this.biShowOptions.Name = "biShowOptions";
			this.biShowOptions.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biShowOptions_ItemClick);
			// 
			// barProgress
			// 
			this.barProgress.BarName = "Progress";
			this.barProgress.CanDockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Top;
			this.barProgress.DockCol = 0;
			this.barProgress.DockRow = 1;
			this.barProgress.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
			this.barProgress.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biProgress),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biCancel)});
			this.barProgress.OptionsBar.AllowQuickCustomization = false;
			this.barProgress.OptionsBar.DisableCustomization = true;
			this.barProgress.OptionsBar.DrawDragBorder = false;
			this.barProgress.OptionsBar.UseWholeRow = true;
			this.barProgress.Text = "Progress";
			this.barProgress.Visible = false;
			// 
			// biProgress
			// 
			this.biProgress.AutoFillWidth = true;
			this.biProgress.Caption = "Checking:";
			this.biProgress.Edit = this.repositoryItemProgressBar1;
			this.biProgress.EditHeight = 14;
			this.biProgress.Id = 4;
			this.biProgress.Name = "biProgress";
			this.biProgress.PaintStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarItemPaintStyle.Caption;
			this.biProgress.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
			// 
			// repositoryItemProgressBar1
			// 
			this.repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
			this.repositoryItemProgressBar1.ProgressViewStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ProgressViewStyle.Solid;
			this.repositoryItemProgressBar1.Step = 1;
			// 
			// biCancel
			// 
			this.biCancel.Alignment = DevExpress.ZenmeRix.Controls.XtraBars.BarItemLinkAlignment.Right;
			this.biCancel.Caption = "Cancel";
			this.biCancel.Hint = "Cancel current operation";
			this.biCancel.Id = 5;
			this.biCancel.Name = "biCancel";
			this.biCancel.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
			this.biCancel.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biCancel_ItemClick);
			// 
			// barMainMenu
			// 
			this.barMainMenu.BarName = "Main menu";
			this.barMainMenu.CanDockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Top;
			this.barMainMenu.DockCol = 0;
			this.barMainMenu.DockRow = 0;
			this.barMainMenu.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
			this.barMainMenu.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(DevExpress.ZenmeRix.Controls.XtraBars.BarLinkUserDefines.PaintStyle, this.barSubItem1, DevExpress.ZenmeRix.Controls.XtraBars.BarItemPaintStyle.Standard),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barSubItem2),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barSubItem3)});
			this.barMainMenu.OptionsBar.AllowQuickCustomization = false;
			this.barMainMenu.OptionsBar.DrawDragBorder = false;
			this.barMainMenu.OptionsBar.MultiLine = true;
			this.barMainMenu.OptionsBar.UseWholeRow = true;
			this.barMainMenu.Text = "Main menu";
			this.barMainMenu.Visible = false;
			// 
			// barSubItem1
			// 
			this.barSubItem1.Caption = "File";
			this.barSubItem1.Id = 31;
			this.barSubItem1.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnRefresh, true),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biCheckConsolidations),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biImport, true),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biExport),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biExit, true)});
			this.barSubItem1.MenuCaption = "File";
			this.barSubItem1.Name = "barSubItem1";
			// 
			// biExit
			// 
			this.biExit.Caption = "Exit";
			this.biExit.Id = 32;
			this.biExit.Name = "biExit";
			this.biExit.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biExit_ItemClick);
			// 
			// barSubItem2
			// 
			this.barSubItem2.Caption = "View";
			this.barSubItem2.Id = 33;
			this.barSubItem2.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.miOpenFile),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.miClearClusters, true)});
			this.barSubItem2.Name = "barSubItem2";
			// 
			// miOpenFile
			// 
			this.miOpenFile.Caption = "Open";
			this.miOpenFile.Id = 19;
			this.miOpenFile.Name = "miOpenFile";
			this.miOpenFile.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.miOpenFile_ItemClick);
			// 
			// miClearClusters
			// 
			this.miClearClusters.Caption = "Clear";
			this.miClearClusters.Id = 25;
			this.miClearClusters.Name = "miClearClusters";
			this.miClearClusters.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.miClearClusters_ItemClick);
			// 
			// barSubItem3
			// 
			this.barSubItem3.Caption = "Tools";
			this.barSubItem3.Id = 34;
			this.barSubItem3.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biShowOptions, true)});
			this.barSubItem3.Name = "barSubItem3";
			// 
			// barStatus
			// 
			this.barStatus.BarName = "Status";
			this.barStatus.CanDockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Bottom;
			this.barStatus.DockCol = 0;
			this.barStatus.DockRow = 0;
			this.barStatus.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Bottom;
			this.barStatus.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(DevExpress.ZenmeRix.Controls.XtraBars.BarLinkUserDefines.PaintStyle, this.biStatusText, DevExpress.ZenmeRix.Controls.XtraBars.BarItemPaintStyle.Standard)});
			this.barStatus.OptionsBar.AllowQuickCustomization = false;
			this.barStatus.OptionsBar.DrawDragBorder = false;
			this.barStatus.OptionsBar.UseWholeRow = true;
			this.barStatus.Text = "Status";
			// 
			// biStatusText
			// 
			this.biStatusText.Border = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.biStatusText.Caption = "Ready";
			this.biStatusText.Id = 1;
			this.biStatusText.Name = "biStatusText";
			this.biStatusText.TextAlignment = System.Drawing.StringAlignment.Near;
			// 
			// barAndDockingController1
			// 
			this.barAndDockingController1.PropertiesBar.AllowLinkLighting = false;
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Size = new System.Drawing.Size(934, 70);
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 579);
			this.barDockControlBottom.Size = new System.Drawing.Size(934, 20);
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 70);
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 509);
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(934, 70);
			this.barDockControlRight.Size = new System.Drawing.Size(0, 509);
			// 
			// biLogCopy
			// 
			this.biLogCopy.Caption = "Copy";
			this.biLogCopy.Id = 6;
			this.biLogCopy.Name = "biLogCopy";
			this.biLogCopy.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biLogCopy_ItemClick);
			// 
			// biLogCopyAll
			// 
			this.biLogCopyAll.Caption = "Copy All";
			this.biLogCopyAll.Id = 7;
			this.biLogCopyAll.Name = "biLogCopyAll";
			this.biLogCopyAll.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biLogCopyAll_ItemClick);
			// 
			// barButtonItem3
			// 
			this.barButtonItem3.Caption = "-";
			this.barButtonItem3.Id = 8;
			this.barButtonItem3.Name = "barButtonItem3";
			// 
			// biLogClear
			// 
			this.biLogClear.Caption = "Clear";
			this.biLogClear.Id = 9;
			this.biLogClear.Name = "biLogClear";
			this.biLogClear.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biLogClear_ItemClick);
			// 
			// miCopyCluster
			// 
			this.miCopyCluster.Caption = "Copy";
			this.miCopyCluster.Id = 20;
			this.miCopyCluster.Name = "miCopyCluster";
			this.miCopyCluster.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.miCopyCluster_ItemClick);
			// 
			// miExpandNodes
			// 
			this.miExpandNodes.Caption = "Expand All";
			this.miExpandNodes.Id = 21;
			this.miExpandNodes.Name = "miExpandNodes";
			this.miExpandNodes.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.miExpandNodes_ItemClick);
			// 
			// miCollapseNodes
			// 
			this.miCollapseNodes.Caption = "Collapse All";
			this.miCollapseNodes.Id = 22;
			this.miCollapseNodes.Name = "miCollapseNodes";
			this.miCollapseNodes.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.miCollapseNodes_ItemClick);
			// 
			// miCompare
			// 
			this.miCompare.Caption = "Compare...";
			this.miCompare.Id = 26;
			this.miCompare.Name = "miCompare";
			this.miCompare.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.miCompare_ItemClick);
			// 
			// biResetState
			// 
			this.biResetState.Caption = "Reset State";
			this.biResetState.Id = 39;
			this.biResetState.Name = "biResetState";
			this.biResetState.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biResetState_ItemClick);
			// 
			// biConsolidate
			// 
			this.biConsolidate.Caption = "Consolidate";
			this.biConsolidate.Id = 47;
			this.biConsolidate.Name = "biConsolidate";
			this.biConsolidate.GetItemData += new System.EventHandler(this.biConsolidate_GetItemData);
			this.biConsolidate.CloseUp += new System.EventHandler(this.biConsolidate_CloseUp);
			this.biConsolidate.Popup += new System.EventHandler(this.biConsolidate_Popup);
			// 
			// lbInfo
			// 
			this.lbInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lbInfo.Location = new System.Drawing.Point(0, 454);
			this.lbInfo.Name = "lbInfo";
			this.barManager.SetPopupContextMenu(this.lbInfo, this.pmLogContextMenu);
			this.lbInfo.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lbInfo.Size = new System.Drawing.Size(934, 125);
			this.lbInfo.TabIndex = 5;
			this.lbInfo.Visible = false;
			// 
			// pmLogContextMenu
			// 
			this.pmLogContextMenu.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biLogCopy),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biLogCopyAll),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biLogClear, true)});
			this.pmLogContextMenu.Manager = this.barManager;
			this.pmLogContextMenu.Name = "pmLogContextMenu";
			// 
			// tlDuplicateClusters
			// 
			this.tlDuplicateClusters.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
			this.treeListColumn1});
			this.tlDuplicateClusters.Dock = System.Windows.Forms.DockStyle.Left;
			this.tlDuplicateClusters.Location = new System.Drawing.Point(0, 70);
			this.tlDuplicateClusters.MenuManager = this.barManager;
			this.tlDuplicateClusters.Name = "tlDuplicateClusters";
			this.tlDuplicateClusters.OptionsMenu.EnableColumnMenu = false;
			this.tlDuplicateClusters.OptionsMenu.EnableFooterMenu = false;
			this.tlDuplicateClusters.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.tlDuplicateClusters.OptionsSelection.MultiSelect = true;
			this.tlDuplicateClusters.OptionsView.ShowIndicator = false;
			this.tlDuplicateClusters.OptionsView.ShowVertLines = false;
			this.tlDuplicateClusters.Size = new System.Drawing.Size(308, 380);
			this.tlDuplicateClusters.TabIndex = 4;
			this.tlDuplicateClusters.GetStateImage += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetStateImageEventHandler(this.tlDuplicateClusters_GetStateImage);
			this.tlDuplicateClusters.CalcNodeHeight += new DevExpress.ZenmeRix.Controls.XtraTreeList.CalcNodeHeightEventHandler(this.tlDuplicateClusters_CalcNodeHeight);
			this.tlDuplicateClusters.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlDuplicateClusters_FocusedNodeChanged);
			this.tlDuplicateClusters.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.tlDuplicateClusters_CompareNodeValues);
			this.tlDuplicateClusters.SelectionChanged += new System.EventHandler(this.tlDuplicateClusters_SelectionChanged);
			this.tlDuplicateClusters.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlDuplicateClusters_CustomDrawNodeCell);
			this.tlDuplicateClusters.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tlDuplicateClusters_MouseDoubleClick);
			// 
			// treeListColumn1
			// 
			this.treeListColumn1.Caption = "Clusters";
			this.treeListColumn1.FieldName = "treeListColumn1";
			this.treeListColumn1.MinWidth = 37;
			this.treeListColumn1.Name = "treeListColumn1";
			this.treeListColumn1.OptionsColumn.AllowEdit = false;
			this.treeListColumn1.OptionsColumn.AllowMove = false;
			this.treeListColumn1.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.treeListColumn1.OptionsColumn.AllowSize = false;
			this.treeListColumn1.OptionsColumn.FixedWidth = true;
			this.treeListColumn1.OptionsColumn.ShowInCustomizationForm = false;
			this.treeListColumn1.Visible = true;
			this.treeListColumn1.VisibleIndex = 0;
			this.treeListColumn1.Width = 293;
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.DefaultExt = "xml";
			this.saveFileDialog.FileName = "DuplicateCodeAnalysisData";
			this.saveFileDialog.Filter = "Xml files|*.xml";
			this.saveFileDialog.Title = "Save Analysis Data";
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "xml";
			this.openFileDialog.FileName = "DuplicateCodeAnalysisData";
			this.openFileDialog.Filter = "Xml files|*.xml";
			this.openFileDialog.Title = "Open Analysis Data";
			// 
			// pmClustersMenu
			// 
			this.pmClustersMenu.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.miOpenFile),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.miCopyCluster),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.miCompare),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biConsolidate),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.miExpandNodes, true),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.miCollapseNodes),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biImport, true),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biExport),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.miClearClusters, true),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biResetState),
			new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biShowOptions)});
			this.pmClustersMenu.Manager = this.barManager;
			this.pmClustersMenu.Name = "pmClustersMenu";
			this.pmClustersMenu.Popup += new System.EventHandler(this.pmClustersMenu_Popup);
			// 
			// splitterControl1
			// 
			this.splitterControl1.Location = new System.Drawing.Point(308, 70);
			this.splitterControl1.Name = "splitterControl1";
			this.splitterControl1.Size = new System.Drawing.Size(4, 380);
			this.splitterControl1.TabIndex = 7;
			this.splitterControl1.TabStop = false;
			// 
			// splitterControl2
			// 
			this.splitterControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitterControl2.Location = new System.Drawing.Point(0, 450);
			this.splitterControl2.Name = "splitterControl2";
			this.splitterControl2.Size = new System.Drawing.Size(934, 4);
			this.splitterControl2.TabIndex = 8;
			this.splitterControl2.TabStop = false;
			this.splitterControl2.Visible = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.codeViewsPanel);
			this.panel1.Controls.Add(this.lblTruncatedViews);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.FireScrollEventOnMouseWheel = true;
			this.panel1.Location = new System.Drawing.Point(312, 70);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(622, 380);
			this.panel1.TabIndex = 9;
			this.panel1.SizeChanged += new System.EventHandler(this.panel1_SizeChanged);
			// 
			// codeViewsPanel
			// 
			this.codeViewsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.codeViewsPanel.FireScrollEventOnMouseWheel = true;
			this.codeViewsPanel.Location = new System.Drawing.Point(0, 0);
			this.codeViewsPanel.Name = "codeViewsPanel";
			this.codeViewsPanel.Size = new System.Drawing.Size(622, 334);
			this.codeViewsPanel.TabIndex = 0;
			// 
			// lblTruncatedViews
			// 
			this.lblTruncatedViews.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(225)))));
			this.lblTruncatedViews.Appearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(180)))), ((int)(((byte)(209)))));
			this.lblTruncatedViews.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblTruncatedViews.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(27)))), ((int)(((byte)(41)))), ((int)(((byte)(62)))));
			this.lblTruncatedViews.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
			this.lblTruncatedViews.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lblTruncatedViews.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Simple;
			this.lblTruncatedViews.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblTruncatedViews.Location = new System.Drawing.Point(0, 334);
			this.lblTruncatedViews.Name = "lblTruncatedViews";
			this.lblTruncatedViews.Padding = new System.Windows.Forms.Padding(10);
			this.lblTruncatedViews.Size = new System.Drawing.Size(622, 46);
			this.lblTruncatedViews.TabIndex = 1;
			this.lblTruncatedViews.Text = "There are too many duplicates blocks to display. Double-click a block above to nav" +
    "igate through all the duplicates.";
			this.lblTruncatedViews.Visible = false;
			// 
			// panelUpdatingText
			// 
			this.panelUpdatingText.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panelUpdatingText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelUpdatingText.Location = new System.Drawing.Point(312, 70);
			this.panelUpdatingText.Name = "panelUpdatingText";
			this.panelUpdatingText.Size = new System.Drawing.Size(622, 380);
			this.panelUpdatingText.TabIndex = 0;
			// 
			// DuplicateCodeUIControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelUpdatingText);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.splitterControl1);
			this.Controls.Add(this.tlDuplicateClusters);
			this.Controls.Add(this.splitterControl2);
			this.Controls.Add(this.lbInfo);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "DuplicateCodeUIControl";
			this.Size = new System.Drawing.Size(934, 599);
			this.Load += new System.EventHandler(this.DuplicateCodeUIControl_Load);
			this.VisibleChanged += new System.EventHandler(this.DuplicateCodeUIControl_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lbInfo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pmLogContextMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tlDuplicateClusters)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pmClustersMenu)).EndInit();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelUpdatingText)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
