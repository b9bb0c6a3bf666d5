/*
 * Registers the plugin as the host's code smell engine and attaches a code issue UI to open
 * document views while the enabled option is on. InitializePlugIn creates one of two UIs, chosen
 * by the Visual Studio version. Document-open, load, unload and option-change events go through
 * UpdateCodeIssues and the Add/Remove helpers, which ask the active UI whether each document can
 * be shown. Solution Explorer actions locate the selected project or item by walking the UI
 * hierarchy, and pass enable/disable toggles and item add, remove and rename events to the
 * suppression engine. FinalizePlugIn undoes each event subscription made at start-up and clears
 * the hint manager singleton.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Project = EnvDTE.Project;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using Property = EnvDTE.Property;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.CodeIssues;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.TextMarkers;
using DevExpress.CodeRush.UserControls;

using DevExpress.CodeRush.VSCore;

namespace CR_CodeIssueUI
{
	public class CodeSmellEnginePlugIn : StandardPlugIn, ICodeSmellEngine {
		#region Fields
		/// <summary>
		/// After InitializePlugIn exactly one of these two UIs is non-null, and after
		/// FinalizePlugIn both are null, so every helper null-checks each one instead of assuming
		/// which exists.
		/// </summary>
		private ICodeIssueUI _GdiCodeIssueUI;
		private ICodeIssueUI _WpfCodeIssueUI;

		/// <summary>
		/// Each action is created, named and wired to its handlers in InitializeComponent and is
		/// owned by the components container.
		/// </summary>
		private DevExpress.CodeRush.Core.Action actCodeIssueShowFixes;
		private DevExpress.CodeRush.Core.Action actCodeIssueToggle;
		private DevExpress.CodeRush.Core.Action actCodeIssueDisableForActiveFile;
		private DevExpress.CodeRush.Core.Action actNextIssue;
		private DevExpress.CodeRush.Core.Action actPreviousIssue;
		private DevExpress.CodeRush.Core.Action actProjectCodeIssuesToggle;
		private DevExpress.CodeRush.Core.Action actFolderCodeIssuesToggle;
		private DevExpress.CodeRush.Core.Action actFileCodeIssuesToggle;
		private IContainer components;
		#endregion
		#region InitializePlugIn/FinalizePlugIn
		/// <summary>
		/// The UI is started with the Options singleton, and the event subscriptions come last, so
		/// no handler can run before one of the UI fields has been assigned.
		/// </summary>
		public override void InitializePlugIn(){
			base.InitializePlugIn();
			InitSolutionExplorerActions();
			StartOptions();
			CodeRush.Interfaces.RegisterCodeSmellEngine(this);
			// Visual Studio 2010 and later get the WPF UI; earlier versions get the window-based
			// GDI UI.
			if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010)) {
				_WpfCodeIssueUI = this.CreateWpfCodeIssueUI();
				_WpfCodeIssueUI.Start(this.Options);
			}
			else {
				_GdiCodeIssueUI = this.CreateGdiCodeIssueUI();
				_GdiCodeIssueUI.Start(this.Options);
			}
			EventNexus.DocumentOpened += EventNexus_DocumentOpened;
			EventNexus.ZenmeRixLoaded += EventNexus_ZenmeRixLoaded;
			EventNexus.ZenmeRixUnloading += EventNexus_ZenmeRixUnloading;
			EventNexus.VisualStudioDeactivated += EventNexus_VisualStudioDeactivated;
			EventNexus.ProjectItemAdded += EventNexus_ProjectItemAdded;
			EventNexus.ProjectItemRemoved += EventNexus_ProjectItemRemoved;
			EventNexus.ProjectItemRenamed += EventNexus_ProjectItemRenamed;
		}
		
		/// <summary>
		/// Each bar is checked before the move, so a host without an Item or Folder context menu is
		/// left unchanged.
		/// </summary>
		void InitSolutionExplorerActions() {
			if (CodeRush.Menus.Bars.Exists("Item"))
				MoveActionContextMenuButtonToEnd("Item", "CodeRush.FileCodeIssuesToggle");

			if (CodeRush.Menus.Bars.Exists("Folder"))
				MoveActionContextMenuButtonToEnd("Folder", "CodeRush.FolderCodeIssuesToggle");
		}

		/// <summary>
		/// Scans the bar's buttons in order and moves only the first one whose caption matches. Any
		/// exception is logged and swallowed, so a menu problem cannot stop plugin initialization.
		/// </summary>
		void MoveActionContextMenuButtonToEnd(string menuBarName, string caption) {
			try {
				MenuBar menuBar = CodeRush.Menus.Bars[menuBarName];

				if (menuBar != null)
				{
					for (int i = 0; i < menuBar.Count; ++i)
					{
						if (menuBar[i] != null)
							if (menuBar[i].Caption == caption)
							{
								menuBar[i].MoveToEnd(menuBar);
								return;
							}
					}
				}
			} catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Does nothing when the item, its project, the project name, the new full path or the old
		/// name is missing. Otherwise it passes all three strings to the suppression engine in
		/// lower case.
		/// </summary>
		void EventNexus_ProjectItemRenamed(EnvDTE.ProjectItem projectItem, string oldName) {
			if (projectItem == null)
				return;
			Project project = projectItem.ContainingProject;
			if (project == null || string.IsNullOrEmpty(project.FullName))
				return;
			string newName = GetFullPath(projectItem);
			if (string.IsNullOrEmpty(newName) || string.IsNullOrEmpty(oldName))
				return;
			IssueSuppressionPlugIn.SuppressionEngine.RenameItem(
				newName.ToLower(),
				oldName.ToLower(),
				project.FullName.ToLower());
		}
		/// <summary>
		/// GetChangedItems gathers the removed item's path and the paths of all its descendants, so
		/// removing a folder also removes the entries for its files. The project name is passed in
		/// its original case.
		/// </summary>
		void EventNexus_ProjectItemRemoved(EnvDTE.ProjectItem projectItem) {
			if (projectItem == null)
				return;
			Project project = projectItem.ContainingProject;
			if (project == null || string.IsNullOrEmpty(project.FullName))
				return;
			List<string> itemPaths = new List<string>();
			GetChangedItems(projectItem, itemPaths);
			if (itemPaths.Count == 0)
				return;
			IssueSuppressionPlugIn.SuppressionEngine.RemoveItems(
				itemPaths,
				project.FullName
				);
		}
		/// <summary>
		/// An added item must belong either to another project item, such as a folder, or directly
		/// to the project; any other parent is ignored. parentPath stays empty when the item is
		/// added at the project root.
		/// </summary>
		void EventNexus_ProjectItemAdded(EnvDTE.ProjectItem projectItem) {
			if (projectItem == null || projectItem.Collection == null)
				return;
			Project project = projectItem.ContainingProject;
			if (project == null || string.IsNullOrEmpty(project.FullName))
				return;

			string parentPath = string.Empty;
			ProjectItem parent = projectItem.Collection.Parent as ProjectItem;
			if (parent == null && !(projectItem.Collection.Parent is Project))
				return;

			if (parent != null)
				parentPath = GetFullPath(parent);

			List<string> itemPaths = new List<string>();
			GetChangedItems(projectItem, itemPaths);
			if (itemPaths.Count == 0)
				return;

			IssueSuppressionPlugIn.SuppressionEngine.AddItems(
				itemPaths, 
				project.FullName,
				parentPath
				);
		}
		/// <summary>
		/// A stopped UI field is set to null so that any later Invalidate or Remove call skips it.
		/// Every event subscribed in InitializePlugIn is removed here before the hint singleton is
		/// cleared and the base finalizer runs.
		/// </summary>
		public override void FinalizePlugIn() {
			StopOptions();
			CodeRush.Interfaces.UnregisterCodeSmellEngine();
			if (_GdiCodeIssueUI != null) {
				_GdiCodeIssueUI.Stop();
				_GdiCodeIssueUI = null;
			}
			if (_WpfCodeIssueUI != null) {
				_WpfCodeIssueUI.Stop();
				_WpfCodeIssueUI = null;
			}
			EventNexus.DocumentOpened -= EventNexus_DocumentOpened;
			EventNexus.ZenmeRixLoaded -= EventNexus_ZenmeRixLoaded;
			EventNexus.ZenmeRixUnloading -= EventNexus_ZenmeRixUnloading;
			EventNexus.VisualStudioDeactivated -= EventNexus_VisualStudioDeactivated;
			EventNexus.ProjectItemAdded -= EventNexus_ProjectItemAdded;
			EventNexus.ProjectItemRemoved -= EventNexus_ProjectItemRemoved;
			EventNexus.ProjectItemRenamed -= EventNexus_ProjectItemRenamed;
			CodeFixHintManager.ClearInstance();
			base.FinalizePlugIn();
		}
		#endregion
		#region Properties
		/// <summary>
		/// Both the start and the stop of this singleton are controlled by StartOptions and
		/// StopOptions.
		/// </summary>
		private CodeIssueUIOptionsImpl Options {
			get { return CodeIssueUIOptionsImpl.Instance; }
		}
		#endregion
		#region ICodeSmellEngine implementation
		bool ICodeSmellEngine.CodeFixHintIsActive {
			get { return CodeFixHintManager.Instance.HintIsVisible; }
		}
		/// <summary>
		/// Returns Point.Empty instead of failing when no hint exists; CodeFixHintSize follows the
		/// same rule with Size.Empty.
		/// </summary>
		Point ICodeSmellEngine.CodeFixHintLocation {
			get {
				CodeFixHint hint = CodeFixHintManager.Instance.Hint;
				if (hint != null)
					return hint.Location;
				else
					return Point.Empty;
			}
		}
		Size ICodeSmellEngine.CodeFixHintSize {
			get {
				CodeFixHint hint = CodeFixHintManager.Instance.Hint;
				if (hint != null)
					return hint.Size;
				else
					return Size.Empty;
			}
		}
		ICodeFixHint ICodeSmellEngine.CodeFixHint {
			get { return CodeFixHintManager.Instance.Hint; }
		}
		void ICodeSmellEngine.CloseCodeFixHint() {
			CodeFixHintManager.Instance.CloseHint();
		}
		/// <summary>
		/// Each NavigateToIssue overload passes its arguments unchanged to the hint manager
		/// singleton.
		/// </summary>
		public void NavigateToIssue(CodeIssue nextIssue) { 
			CodeFixHintManager.Instance.NavigateToIssue(nextIssue);
		}
		public void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, bool setMouseCursorPos, bool moveHintAboveTheCode) {
			CodeFixHintManager.Instance.NavigateToIssue(targetFilePath, targetPoint, setMouseCursorPos, moveHintAboveTheCode);
		}
		public void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, CodeIssue issue, bool setMouseCursorPos, bool moveHintAboveTheCode) {
			CodeFixHintManager.Instance.NavigateToIssue(targetFilePath, targetPoint, issue, setMouseCursorPos, moveHintAboveTheCode);
		}
		public void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, CodeIssue issue, bool moveHintAboveTheCode, TargetButtonMouseCursorPosition mouseCursorPosition) {
			CodeFixHintManager.Instance.NavigateToIssue(targetFilePath, targetPoint, issue, moveHintAboveTheCode, mouseCursorPosition);
		}
		#endregion
		#region CreateCodeIssueUI
		ICodeIssueUI CreateGdiCodeIssueUI() {
			return new CR_CodeIssueUI.WindowCodeIssueUI();
		}
		ICodeIssueUI CreateWpfCodeIssueUI() {
			return new CR_CodeIssueUI.WpfCodeIssuesUI();
		}
		#endregion
		#region Options
		void StartOptions() {
			CodeIssueUIOptionsImpl.Instance.AddChangedHandler(this._Options_Changed);
		}

		/// <summary>
		/// Stops the whole options instance rather than detaching the handler that StartOptions
		/// added.
		/// </summary>
		void StopOptions() {
			CodeIssueUIOptionsImpl.StopInstance();
		}
		#endregion

		bool CanShowGdiUI(TextDocument document) {
			if (_GdiCodeIssueUI == null)
				return false;
			return _GdiCodeIssueUI.CanShow(CodeRush.Source.ActiveSolution, document);
		}
		bool CanShowWpfUI(TextDocument document) {
			if (_WpfCodeIssueUI == null)
				return false;
			return _WpfCodeIssueUI.CanShow(CodeRush.Source.ActiveSolution, document);
		}
		/// <summary>
		/// True when whichever UI exists accepts the document. A UI that was never created counts
		/// as false.
		/// </summary>
		bool CanShowCodeIssueUI(TextDocument document) {
			return CanShowGdiUI(document) || CanShowWpfUI(document);
		}
		/// <summary>
		/// Every view of the document receives the UI, so a document shown in several windows is
		/// decorated in each of them.
		/// </summary>
		void AddCodeIssueUI(TextDocument document) {
			if (!CanShowCodeIssueUI(document))
				return;
			TextView[] views = document.GetTextViews();
			if (views == null || views.Length == 0)
				return;
			foreach (TextView view in views)
				AddCodeIssueUI(view);
		}
		/// <summary>
		/// Adds the view to each non-null UI.
		/// </summary>
		void AddCodeIssueUI(TextView view) {
			if (view == null)
				return;
			if (_GdiCodeIssueUI != null)
				_GdiCodeIssueUI.Add(view);
			if (_WpfCodeIssueUI != null)
				_WpfCodeIssueUI.Add(view);
		}
		/// <summary>
		/// Returns early when no documents are open; otherwise it offers every text document to
		/// AddCodeIssueUI, which applies the CanShow check.
		/// </summary>
		void AddCodeIssueUIToAllDocuments() {
			if (CodeRush.Documents.Count == 0)
				return;
			ReadOnlyDocumentCollection documents = CodeRush.Documents.AllTextDocuments;
			if (documents == null || documents.Count == 0)
				return;
			foreach (TextDocument document in documents)
				AddCodeIssueUI(document);
		}
		/// <summary>
		/// Iterates every document, but RemoveCodeIssueUI(document) acts only on documents that no
		/// UI can show any more, so eligible documents keep their UI.
		/// </summary>
		void RemoveCodeIssueUIFromDisabledDocuments() {
			if (CodeRush.Documents.Count == 0)
				return;
			ReadOnlyDocumentCollection documents = CodeRush.Documents.AllTextDocuments;
			if (documents == null || documents.Count == 0)
				return;
			foreach (TextDocument document in documents)
				RemoveCodeIssueUI(document);
		}
		/// <summary>
		/// Invalidates the cached text markers of each open text document.
		/// </summary>
		void RemoveIssueMarkersFromAllDocuments() {
			if (CodeRush.Documents.Count == 0)
				return;
			ReadOnlyDocumentCollection documents = CodeRush.Documents.AllTextDocuments;
			if (documents == null || documents.Count == 0)
				return;
			foreach (TextDocument document in documents)
				CodeRush.Issues.InvalidateTextMarkersCache(document);
		}
		/// <summary>
		/// This guard is the inverse of the one in AddCodeIssueUI: views are removed only when no
		/// UI accepts the document.
		/// </summary>
		void RemoveCodeIssueUI(TextDocument document) {
			if (CanShowCodeIssueUI(document))
				return;
			TextView[] views = document.GetTextViews();
			if (views == null || views.Length == 0)
				return;
			foreach (TextView view in views)
				RemoveCodeIssueUI(view);
		}
		/// <summary>
		/// Removes the UI from every text view, whether or not its document is eligible, and then
		/// clears both UIs. When there are no text views the method returns before Clear is
		/// reached.
		/// </summary>
		void RemoveCodeIssueUIFromAllViews() {
			TextViewServices textViewServices = CodeRush.TextViews;
			if (textViewServices == null)
				return;
			if (textViewServices.Count == 0)
				return;
			foreach (TextView view in textViewServices)
				RemoveCodeIssueUI(view);
			if (_GdiCodeIssueUI != null)
				_GdiCodeIssueUI.Clear();
			if (_WpfCodeIssueUI != null)
				_WpfCodeIssueUI.Clear();
		}
		void RemoveCodeIssueUI(TextView view) {
			if (_GdiCodeIssueUI != null)
				_GdiCodeIssueUI.Remove(view);
			if (_WpfCodeIssueUI != null)
				_WpfCodeIssueUI.Remove(view);
		}
		/// <summary>
		/// Without action parameters or a non-empty "filter" parameter, navigation covers all
		/// issues. Otherwise the filter string is turned into a predicate by CodeIssuePredicates.
		/// </summary>
		Predicate<CodeIssue> GetNavigationPredicate(ExecuteEventArgs ea) {
			DevExpress.CodeRush.Core.ParameterCollection parameters = ea.Action.Parameters;
			if (parameters == null || parameters.Count == 0)
				return CodeIssuePredicates.AllIssues;
			string filter = ea.Action.Parameters.GetString("filter", null);
			if (string.IsNullOrEmpty(filter))
				return CodeIssuePredicates.AllIssues; 
			return CodeIssuePredicates.FromFilterString(filter);
		}
		/// <summary>
		/// Returns null when no source file is active. The caller treats null as "nothing to
		/// suppress".
		/// </summary>
		ScopeLocation GetActiveFileScopeLocation() {
			SourceFile sourceFile = CodeRush.Source.ActiveSourceFile;
			if (sourceFile == null)
				return null;
			return ScopeLocation.GetFileLocation(sourceFile);
		}
		#region ICodeSmellEngine Members
		/// <summary>
		/// Forwards invalidation to whichever UI exists.
		/// </summary>
		public void InvalidateUI() {
			if (_GdiCodeIssueUI != null)
				_GdiCodeIssueUI.Invalidate();
			if (_WpfCodeIssueUI != null)
				_WpfCodeIssueUI.Invalidate();
		}
		public void InvalidateSolutionUI() {
			if (_GdiCodeIssueUI != null)
				_GdiCodeIssueUI.InvalidateSolution();
			if (_WpfCodeIssueUI != null)
				_WpfCodeIssueUI.InvalidateSolution();
		}
		public ITextMarker CreateTextMarker(TextMarkerType markerType, TextDocument document, SourceRange range) {
			return TextMarkerFactory.CreateTextMarker(markerType, document, range);
		}
		/// <summary>
		/// A null provider or element counts as not suppressed, and the suppression engine is not
		/// consulted.
		/// </summary>
		public bool IsSuppressed(CodeIssueProvider provider, IElement element) {
			if (provider == null || element == null)
				return false;
			return IssueSuppressionPlugIn.Suppression.IsSuppressed(provider, element);
		}
		public bool IsSuppressed(CodeIssueProvider provider, ISuppressionScope scope) {
			if (provider == null || scope == null)
				return false;
			return IssueSuppressionPlugIn.Suppression.IsSuppressed(provider, scope);
		}
		/// <summary>
		/// A null element yields no scope without calling the suppression engine.
		/// </summary>
		public ISuppressionScope GetSuppressionScope(IElement element) {
			if (element == null)
				return null;
			return IssueSuppressionPlugIn.Suppression.GetSuppressionScope(element);
		}
		#endregion
		#region Event Handling

		/// <summary>
		/// Documents opened while the feature is disabled get no UI. UpdateCodeIssues adds it
		/// later, when the option is turned on.
		/// </summary>
		void EventNexus_DocumentOpened(DocumentEventArgs ea) {
			if (!Options.IsEnabled)
				return;
			TextDocument document = ea.Document as TextDocument;
			AddCodeIssueUI(document);
		}

		void CodeSmellEnginePlugIn_AfterParse(AfterParseEventArgs ea) {
		}
		/// <summary>
		/// Attaches the UI to every open document that passes the CanShow check.
		/// </summary>
		void EventNexus_ZenmeRixLoaded(ZenmeRixLoadedEventArgs ea) {
			if (!Options.IsEnabled)
				return;
			AddCodeIssueUIToAllDocuments();
		}
		/// <summary>
		/// Detaches the UI from all views only when the feature is enabled; when it is disabled,
		/// UpdateCodeIssues has already removed it.
		/// </summary>
		void EventNexus_ZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea) {
			if (!Options.IsEnabled)
				return;
			RemoveCodeIssueUIFromAllViews();
		}
		/// <summary>
		/// When enabled, the UI is first removed from documents that are no longer eligible, for
		/// example after a project or file was disabled, and is then added to all eligible
		/// documents. When disabled, it is removed from every view.
		/// </summary>
		void UpdateCodeIssues() {
			if (Options.IsEnabled) {
				RemoveCodeIssueUIFromDisabledDocuments();
				bool synchBars = Options.IsSolutionWide ? Options.ShowProjectBar : false;
				AddCodeIssueUIToAllDocuments();
			} else
				RemoveCodeIssueUIFromAllViews();
		}
		/// <summary>
		/// Every options change recomputes which views carry the UI.
		/// </summary>
		void _Options_Changed(object sender, EventArgs ea) {
			UpdateCodeIssues();
		}
		/// <summary>
		/// Hides the floating file hint and zoom window when Visual Studio loses focus.
		/// </summary>
		void EventNexus_VisualStudioDeactivated() {
			FileHint.HideHint();
			FileZoomWindow.HideWindow(true);
		}
		/// <summary>
		/// The latched state makes the toolbar button appear pressed while code issues are enabled.
		/// </summary>
		private void actCodeIssueToggle_BeforeQueryStatus(QueryStatusEventArgs ea) {
			ea.Action.Latched = Options.IsEnabled;
		}
		/// <summary>
		/// Only flips the option; this handler does not add or remove any UI itself.
		/// </summary>
		private void actCodeIssueToggle_Execute(ExecuteEventArgs ea) {
			bool newState = !Options.IsEnabled;
			Options.SetEnabled(newState);
		}
		private void actCodeIssueShowFixes_Execute(ExecuteEventArgs ea) {
			// We need this to avoid show while disabled
			if (!Options.IsEnabled || !Options.ShowCodeFixHint)
				return;
			// Shows the hint for the issue at the caret position.
			CR_CodeIssueUI.CodeFixShowPlugin.ShowCodeFixHintAtCaret();
		}
		/// <summary>
		/// A new navigation object is built on each call. Nothing happens when no earlier issue
		/// matches the predicate.
		/// </summary>
		private void actPreviousIssue_Execute(ExecuteEventArgs ea) {
			Predicate<CodeIssue> predicate = GetNavigationPredicate(ea);
			CodeIssueNavigation navigation = new CodeIssueNavigation();
			CodeIssue prevIssue = navigation.GetPreviousIssue(predicate);
			if (prevIssue != null)
				CodeIssueNavigation.NavigateToIssue(prevIssue);
		}
		/// <summary>
		/// A new navigation object is built on each call. Nothing happens when no later issue
		/// matches the predicate.
		/// </summary>
		private void actNextIssue_Execute(ExecuteEventArgs ea) {
			Predicate<CodeIssue> predicate = GetNavigationPredicate(ea);
			CodeIssueNavigation navigation = new CodeIssueNavigation();
			CodeIssue nextIssue = navigation.GetNextIssue(predicate);
			if (nextIssue != null)
				CodeIssueNavigation.NavigateToIssue(nextIssue);
		}
		/// <summary>
		/// After the file scope is suppressed, the active document's issues are refreshed so that
		/// its markers reflect the new suppression.
		/// </summary>
		private void actCodeIssueDisableForActiveFile_Execute(ExecuteEventArgs ea) {
			IProviderSuppressionEngine engine = IssueSuppressionPlugIn.Suppression;
			if (engine == null)
				return;
			ScopeLocation location = GetActiveFileScopeLocation();
			if (location == null)
				return;
			engine.Suppress(location);
			CodeRush.Issues.RefreshActiveDocumentIssues();
		}
		public bool ZoomWindowHintIsActive {
			get { return DocumentBarZoomWindow.IsActive; }
		}

		#endregion
		public bool IsEnabled {
			get { return Options.IsEnabled; }
		}

		public bool IsSolutionWide {
			get { return Options.IsSolutionWide; }
		}

		/// <summary>
		/// SelectedItems may be a single hierarchy item or an array. An array counts only when it
		/// holds exactly one element; otherwise the search falls back to a depth-first walk from
		/// the first root item, using COM's 1-based index.
		/// </summary>
		UIHierarchyItem GetSelectedSolutionExplorerItem() {
			UIHierarchy solutionExplorer = (CodeRush.ApplicationObject as _DTE).Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer).Object as UIHierarchy;
			if (solutionExplorer == null || solutionExplorer.SelectedItems == null)
				return null;

			UIHierarchyItem result = solutionExplorer.SelectedItems as UIHierarchyItem;
			if (result != null)
				return result;

			object[] selectedItems = solutionExplorer.SelectedItems as object[];
			if (selectedItems != null && selectedItems.Length == 1) {
				result = selectedItems[0] as UIHierarchyItem;
				if (result != null)
					return result;
			}

			if (solutionExplorer != null && solutionExplorer.UIHierarchyItems != null && solutionExplorer.UIHierarchyItems.Count > 0) {
				return GetSelectedSolutionExplorerItem(solutionExplorer.UIHierarchyItems.Item(1));
			}
			return null;
		}

		/// <summary>
		/// Depth-first walk over the children with 1-based indexes. It returns the first selected
		/// child or the first selected descendant found, and null when the subtree has no
		/// selection.
		/// </summary>
		UIHierarchyItem GetSelectedSolutionExplorerItem(UIHierarchyItem item) {
			if (item == null)
				return null;
			int count = item.UIHierarchyItems.Count;
			if (count <= 0)
				return null;

			for (int i = 1; i <= count; i++) 
			{
				UIHierarchyItem child = item.UIHierarchyItems.Item(i);
				if (child != null && child.IsSelected)
					return child;
				UIHierarchyItem selectedChild = GetSelectedSolutionExplorerItem(child);
				if (selectedChild != null && selectedChild.IsSelected)
					return selectedChild;
			}
			return null;
		}

		/// <summary>
		/// isDisabled actually means "the project is currently enabled". For example, if
		/// ProjectIsDisabled returns true, isDisabled becomes false and the caption reads "Enable
		/// Code Issues". With no selected project the caption reads "Disable Code Issues".
		/// </summary>
		private void actProjectCodeIssuesToggle_QueryStatus(QueryStatusEventArgs ea) {
			ProjectElement project = GetSelectedProject();

			bool isDisabled = true;
			if (project != null) {
				string projectName = project.FullName.ToLower();
				isDisabled = !IssueSuppressionPlugIn.SuppressionEngine.ProjectIsDisabled(projectName);
			}
			if (isDisabled)
				ea.Text = "Disable Code Issues";
			else
				ea.Text = "Enable Code Issues";
		}

		/// <summary>
		/// Accepts either a selected project or an item inside a project. The DTE project is then
		/// mapped to the parser's ProjectElement by its full name.
		/// </summary>
		ProjectElement GetSelectedProject() {
			UIHierarchyItem item = GetSelectedSolutionExplorerItem();
			if (item == null)
				return null;

			Project project = item.Object as Project;
			if (project == null) {
				ProjectItem projectItem = item.Object as ProjectItem;
				if (projectItem != null)
					project = projectItem.ContainingProject;
			}
			if (project == null)
				return null;

			return CodeRush.Source.ActiveSolution.GetProjectByFullName(project.FullName);
		}

		/// <summary>
		/// Toggles the project under its lower-case name. It then refreshes every document, because
		/// disabling a project changes which documents pass CanShow.
		/// </summary>
		private void actProjectCodeIssuesToggle_Execute(ExecuteEventArgs ea) {
			ProjectElement project = GetSelectedProject();
			if (project == null)
				return;
			string projectName = project.FullName.ToLower();
			IssueSuppressionPlugIn.SuppressionEngine.ToggleProjectDisableStatus(projectName);
			UpdateCodeIssues();
		}
		/// <summary>
		/// Reads the item's "FullPath" property. Any exception is logged and yields an empty
		/// string; a non-string value gives null through the cast, which callers treat like empty.
		/// </summary>
		string GetFullPath(EnvDTE.ProjectItem projectItem) {
			try {
				if (projectItem == null || projectItem.Properties == null)
					return string.Empty;
				Property property = projectItem.Properties.Item("FullPath");
				if (property == null || property.Value == null)
					return string.Empty;
				return property.Value as string;
			} catch (Exception ex) {
				Log.SendException(ex);
				return string.Empty;
			}
		}
		/// <summary>
		/// When any step fails, ea.Text is left as it was, so the button keeps its earlier or
		/// default caption. An enabled item shows "Disable Code Issues".
		/// </summary>
		void ItemCodeIssuesToggleQueryStatus(QueryStatusEventArgs ea) {
			EnvDTE.ProjectItem projectItem = GetSelectedProjectItem();
			if (projectItem == null)
				return;
			Project project = projectItem.ContainingProject;
			if (project == null || string.IsNullOrEmpty(project.FullName))
				return;
			string itemPath = GetFullPath(projectItem);
			if (string.IsNullOrEmpty(itemPath))
				return;
			// Set button text
			if (string.IsNullOrEmpty(itemPath))
				return;
			if (IssueSuppressionPlugIn.SuppressionEngine.GetProjectItemCodeIssuesEnabledStatus(project.FullName, itemPath))
				ea.Text = "Disable Code Issues";
			else
				ea.Text = "Enable Code Issues";
		}

		/// <summary>
		/// Folders share the caption logic used for files.
		/// </summary>
		private void actFolderCodeIssuesToggle_QueryStatus(QueryStatusEventArgs ea) {
			ItemCodeIssuesToggleQueryStatus(ea);
		}
		/// <summary>
		/// Returns null when the selection is a project or solution node rather than a project
		/// item.
		/// </summary>
		EnvDTE.ProjectItem GetSelectedProjectItem() {
			UIHierarchyItem item = GetSelectedSolutionExplorerItem();
			if (item == null)
				return null;
			return item.Object as EnvDTE.ProjectItem;
		}
		/// <summary>
		/// Pre-order recursion with 1-based child indexes. For a folder F holding files a and b,
		/// the result is [F path, a path, b path]. An item without a FullPath is skipped, but its
		/// children are still visited. parentItem must be non-null.
		/// </summary>
		void GetChangedItems(EnvDTE.ProjectItem parentItem, List<string> result) {
			string itemPath = GetFullPath(parentItem);
			if (!string.IsNullOrEmpty(itemPath))
				result.Add(itemPath); // Item
			if (parentItem.ProjectItems == null)
				return;
			int count = parentItem.ProjectItems.Count;
			for (int i = 1; i <= count; i++) {
				EnvDTE.ProjectItem childItem = parentItem.ProjectItems.Item(i);
				if (childItem != null)
					GetChangedItems(childItem, result);
			}
		}

		/// <summary>
		/// Changes the enabled status of the selected item and every descendant in one call, using
		/// the lower-case project name. UpdateCodeIssues then re-evaluates every open document.
		/// </summary>
		void ProjectItemToggleStatus() {
			UIHierarchyItem item = GetSelectedSolutionExplorerItem();
			if (item == null)
				return;
			EnvDTE.ProjectItem projectItem = item.Object as EnvDTE.ProjectItem;
			if (projectItem == null)
				return;
			Project project = projectItem.ContainingProject;
			if (project == null || string.IsNullOrEmpty(project.FullName))
				return;

			List<string> selectedItems = new List<string>();
			GetChangedItems(projectItem, selectedItems);
			if (selectedItems.Count == 0)
				return;

			string projectFullName = project.FullName.ToLower();
			IssueSuppressionPlugIn.SuppressionEngine.ChangeProjectItemsCodeIssueEnabledStatus(projectFullName, selectedItems);

			UpdateCodeIssues();
		}

		/// <summary>
		/// Folder and file toggles share one implementation, since GetChangedItems handles both a
		/// single file and a whole subtree.
		/// </summary>
		private void actFolderCodeIssuesToggle_Execute(ExecuteEventArgs ea) {
			ProjectItemToggleStatus();
		}

		private void actFileCodeIssuesToggle_Execute(ExecuteEventArgs ea) {
			ProjectItemToggleStatus();
		}

		private void actFileCodeIssuesToggle_QueryStatus(QueryStatusEventArgs ea) {
			ItemCodeIssuesToggleQueryStatus(ea);
		}

		/// <summary>
		/// Wired to the file toggle's PositionMenuButton event in InitializeComponent; it places
		/// that button at the end of its menu.
		/// </summary>
		private void actProjectCodeIssuesToggle_PositionMenuButton(PositionMenuButtonEventArgs ea) {
			ea.Button.MoveToEnd();
		}
		#region Component Designer generated code
		/// <summary>
		/// The designer code must run first so that the actions exist before the host calls
		/// InitializePlugIn.
		/// </summary>
		public CodeSmellEnginePlugIn() {
			InitializeComponent();
		}
		/// <summary>
		/// Disposing the container also disposes every action it owns.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Creates each action inside the components container, sets its name, menu placement and
		/// captions, and wires its handlers. The BeginInit/EndInit pair brackets all property
		/// assignments so each component finishes initializing only after its settings are
		/// complete.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			this.actCodeIssueShowFixes = new DevExpress.CodeRush.Core.Action(this.components);
			this.actCodeIssueToggle = new DevExpress.CodeRush.Core.Action(this.components);
			this.actCodeIssueDisableForActiveFile = new DevExpress.CodeRush.Core.Action(this.components);
			this.actNextIssue = new DevExpress.CodeRush.Core.Action(this.components);
			this.actPreviousIssue = new DevExpress.CodeRush.Core.Action(this.components);
			this.actProjectCodeIssuesToggle = new DevExpress.CodeRush.Core.Action(this.components);
			this.actFolderCodeIssuesToggle = new DevExpress.CodeRush.Core.Action(this.components);
			this.actFileCodeIssuesToggle = new DevExpress.CodeRush.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeIssueShowFixes)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeIssueToggle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeIssueDisableForActiveFile)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actNextIssue)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actPreviousIssue)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actProjectCodeIssuesToggle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actFolderCodeIssuesToggle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actFileCodeIssuesToggle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actCodeIssueShowFixes
			// 
			this.actCodeIssueShowFixes.ActionName = "CodeIssueShowFixes";
			this.actCodeIssueShowFixes.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actCodeIssueShowFixes.Description = "Shows fixes for the active code issue.";
			this.actCodeIssueShowFixes.ImageBackColor = System.Drawing.Color.Empty;
			this.actCodeIssueShowFixes.ToolbarItem.ButtonIsPressed = false;
			this.actCodeIssueShowFixes.ToolbarItem.Caption = null;
			this.actCodeIssueShowFixes.ToolbarItem.Enabled = true;
			this.actCodeIssueShowFixes.ToolbarItem.Image = null;
			this.actCodeIssueShowFixes.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCodeIssueShowFixes_Execute);
			// 
			// actCodeIssueToggle
			// 
			this.actCodeIssueToggle.ActionName = "CodeIssueToggle";
			this.actCodeIssueToggle.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actCodeIssueToggle.Description = "Toggles code issues.";
			this.actCodeIssueToggle.ImageBackColor = System.Drawing.Color.Empty;
			this.actCodeIssueToggle.RegisterInVS = true;
			this.actCodeIssueToggle.ToolbarItem.ButtonIsPressed = false;
			this.actCodeIssueToggle.ToolbarItem.Caption = "Code Issues";
			this.actCodeIssueToggle.ToolbarItem.Enabled = true;
			this.actCodeIssueToggle.ToolbarItem.Image = null;
			this.actCodeIssueToggle.ToolbarItem.ImageIndex = 173;
			this.actCodeIssueToggle.ToolbarItem.Index = 0;
			this.actCodeIssueToggle.ToolbarItem.PlaceIntoToolbar = true;
			this.actCodeIssueToggle.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
			this.actCodeIssueToggle.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCodeIssueToggle_Execute);
			this.actCodeIssueToggle.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actCodeIssueToggle_BeforeQueryStatus);
			// 
			// actCodeIssueDisableForActiveFile
			// 
			this.actCodeIssueDisableForActiveFile.ActionName = "CodeIssueDisableForActiveFile";
			this.actCodeIssueDisableForActiveFile.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actCodeIssueDisableForActiveFile.Description = "Disable code issues for active file.";
			this.actCodeIssueDisableForActiveFile.ImageBackColor = System.Drawing.Color.Empty;
			this.actCodeIssueDisableForActiveFile.ToolbarItem.ButtonIsPressed = false;
			this.actCodeIssueDisableForActiveFile.ToolbarItem.Caption = null;
			this.actCodeIssueDisableForActiveFile.ToolbarItem.Enabled = true;
			this.actCodeIssueDisableForActiveFile.ToolbarItem.Image = null;
			this.actCodeIssueDisableForActiveFile.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCodeIssueDisableForActiveFile_Execute);
			// 
			// actNextIssue
			// 
			this.actNextIssue.ActionName = "NextIssue";
			this.actNextIssue.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actNextIssue.Description = "Navigate to next issue.";
			this.actNextIssue.ImageBackColor = System.Drawing.Color.Empty;
			this.actNextIssue.ToolbarItem.ButtonIsPressed = false;
			this.actNextIssue.ToolbarItem.Caption = null;
			this.actNextIssue.ToolbarItem.Enabled = true;
			this.actNextIssue.ToolbarItem.Image = null;
			this.actNextIssue.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actNextIssue_Execute);
			// 
			// actPreviousIssue
			// 
			this.actPreviousIssue.ActionName = "PreviousIssue";
			this.actPreviousIssue.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actPreviousIssue.Description = "Navigate to previous issue.";
			this.actPreviousIssue.ImageBackColor = System.Drawing.Color.Empty;
			this.actPreviousIssue.ToolbarItem.ButtonIsPressed = false;
			this.actPreviousIssue.ToolbarItem.Caption = null;
			this.actPreviousIssue.ToolbarItem.Enabled = true;
			this.actPreviousIssue.ToolbarItem.Image = null;
			this.actPreviousIssue.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actPreviousIssue_Execute);
			// 
			// actProjectCodeIssuesToggle
			// 
			this.actProjectCodeIssuesToggle.ActionName = "ProjectContextToggleIssues";
			this.actProjectCodeIssuesToggle.ButtonText = "Disable Code Issues";
			this.actProjectCodeIssuesToggle.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.ProjectContext;
			this.actProjectCodeIssuesToggle.Description = "Toggles code issues.";
			this.actProjectCodeIssuesToggle.ImageBackColor = System.Drawing.Color.Empty;
			this.actProjectCodeIssuesToggle.Position = 0;
			this.actProjectCodeIssuesToggle.RegisterInVS = true;
			this.actProjectCodeIssuesToggle.ToolbarItem.ButtonIsPressed = false;
			this.actProjectCodeIssuesToggle.ToolbarItem.Caption = "";
			this.actProjectCodeIssuesToggle.ToolbarItem.Enabled = true;
			this.actProjectCodeIssuesToggle.ToolbarItem.Image = null;
			this.actProjectCodeIssuesToggle.ToolbarItem.Index = 0;
			this.actProjectCodeIssuesToggle.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actProjectCodeIssuesToggle_Execute);
			this.actProjectCodeIssuesToggle.QueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actProjectCodeIssuesToggle_QueryStatus);
			// 
			// actFolderCodeIssuesToggle
			// 
			this.actFolderCodeIssuesToggle.ActionName = "FolderCodeIssuesToggle";
			this.actFolderCodeIssuesToggle.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actFolderCodeIssuesToggle.Description = "Toggles code issues.";
			this.actFolderCodeIssuesToggle.ImageBackColor = System.Drawing.Color.Empty;
			this.actFolderCodeIssuesToggle.ParentMenu = "Folder";
			this.actFolderCodeIssuesToggle.Position = 0;
			this.actFolderCodeIssuesToggle.RegisterInVS = true;
			this.actFolderCodeIssuesToggle.ToolbarItem.ButtonIsPressed = false;
			this.actFolderCodeIssuesToggle.ToolbarItem.Caption = "";
			this.actFolderCodeIssuesToggle.ToolbarItem.Enabled = true;
			this.actFolderCodeIssuesToggle.ToolbarItem.Image = null;
			this.actFolderCodeIssuesToggle.ToolbarItem.Index = 0;
			this.actFolderCodeIssuesToggle.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actFolderCodeIssuesToggle_Execute);
			this.actFolderCodeIssuesToggle.QueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actFolderCodeIssuesToggle_QueryStatus);
			// 
			// actFileCodeIssuesToggle
			// 
			this.actFileCodeIssuesToggle.ActionName = "FileCodeIssuesToggle";
			this.actFileCodeIssuesToggle.ButtonText = "Disable Code Issues";
			this.actFileCodeIssuesToggle.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actFileCodeIssuesToggle.Description = "Toggles code issues.";
			this.actFileCodeIssuesToggle.ImageBackColor = System.Drawing.Color.Empty;
			this.actFileCodeIssuesToggle.ParentMenu = "Item";
			this.actFileCodeIssuesToggle.Position = -1;
			this.actFileCodeIssuesToggle.RegisterInVS = true;
			this.actFileCodeIssuesToggle.ToolbarItem.ButtonIsPressed = false;
			this.actFileCodeIssuesToggle.ToolbarItem.Caption = "";
			this.actFileCodeIssuesToggle.ToolbarItem.Enabled = true;
			this.actFileCodeIssuesToggle.ToolbarItem.Image = null;
			this.actFileCodeIssuesToggle.ToolbarItem.Index = 0;
			this.actFileCodeIssuesToggle.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actFileCodeIssuesToggle_Execute);
			this.actFileCodeIssuesToggle.QueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actFileCodeIssuesToggle_QueryStatus);
			this.actFileCodeIssuesToggle.PositionMenuButton += new DevExpress.CodeRush.Core.PositionMenuButtonEventHandler(this.actProjectCodeIssuesToggle_PositionMenuButton);
			// 
			// CodeSmellEnginePlugIn
			// 
			this.AfterParse += new DevExpress.CodeRush.Core.AfterParseEventHandler(this.CodeSmellEnginePlugIn_AfterParse);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeIssueShowFixes)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeIssueToggle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeIssueDisableForActiveFile)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actNextIssue)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actPreviousIssue)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actProjectCodeIssuesToggle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actFolderCodeIssuesToggle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actFileCodeIssuesToggle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
	}
}
