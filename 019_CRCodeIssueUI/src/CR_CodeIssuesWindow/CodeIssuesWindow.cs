/*
 * Implements a dockable code issues window that collects issue providers, filters them by issue
 * type and by name, and builds a tree of issues from the calculation manager's per-file issue map.
 * The filter state is the _AllProviders map of provider to enabled flag: the six type check boxes
 * and the provider check list both read it and write it, and _InnerChange marks updates made by
 * code rather than by the user. Tree updates are posted to the tree's UI thread with BeginInvoke,
 * either as a full rebuild or as a sync of one file. After each update the view is re-sorted and
 * repainted, the code preview is refreshed and the status bar count is rewritten. InitializePlugIn
 * creates the node caches, starts both visualizers and subscribes to events, and FinalizePlugIn
 * detaches the same handlers and stops the visualizers before the base call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.General;
using PopupMenu = DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu;

namespace CR_CodeIssuesWindow {
    [Guid("ec4fca5b-33ae-4bf3-92a7-7a6abce380f7"), Title("Code Issues")]
    public partial class CodeIssuesWindow : ToolWindowPlugIn {
        /// <summary>
        /// Node cache for the main issues tree. It is handed to TreeListBuilder on every rebuild
        /// and every per-file sync, and it is cleared whenever the tree's nodes are cleared, so the
        /// cache and the tree stay in step.
        /// </summary>
        private NodeCache _IssuesNodeCache;

        /// <summary>
        /// When true, UpdateCodeView previews the focused node of the related issues tree instead
        /// of the focused node of the main issues tree.
        /// </summary>
        private bool _UseRelatedIssuesListForPreview = false;
        /// <summary>
        /// Node cache for the related issues tree; it is cleared together with that tree's nodes in
        /// ClearIssuesUIIfNeeded and again in FinalizePlugIn.
        /// </summary>
        private NodeCache _RelatedIssuesNodeCache;

        #region Options constants
        /// <summary>
        /// Category and key names under which the window's settings are stored; the persisted names
        /// are these strings, not the constant names.
        /// </summary>
        private const string STR_ToolWindowsCategory = "Tool Windows";
        private const string STR_IssuesWindowDrawingOptions = "CodeIssues Painting";
        private const string STR_IssuesWindowLayoutOptions = "CodeIssues Layout";
        private const string STR_BoundsKey = "Bounds";
        private const string STR_LayoutKey = "Layout";
        private const string STR_FiltersKey = "Filters";

        private const string STR_ProvidersKey = "Providers";
        private const string STR_FontKey = "Font";
        private const string STR_ShowMembers = "ShowMembers";
        private const string STR_ShowClasses = "ShowClasses";
        private const string STR_ShowFiles = "ShowFiles";
        private const string STR_ShowNamespaces = "ShowNamespaces";
        private const string STR_ShowProjects = "ShowProjects";
        private const string STR_ShowIssueTypes = "ShowIssueTypes";
        private const string STR_Scale = "Scale";
        private const string STR_SplitterPos = "SplitterPos";
        private const string STR_Sorting = "Sorting";
        private const string STR_CodeOrientation = "CodeOrientation";
        private const string STR_Width = "Width";
        private const string STR_Height = "Height";

        /// <summary>
        /// Keys for the toggle state of the show buttons, one for each of the six issue types that
        /// have a filter check box.
        /// </summary>
        private const string STR_ShowErrors = "ShowErrors";
        private const string STR_ShowHints = "ShowHints";
        private const string STR_ShowWarnings = "ShowWarnings";
        private const string STR_ShowDeadCode = "ShowDeadCode";
        private const string STR_ShowDuplicateCode = "ShowDuplicateCode";
        private const string STR_ShowCodeSmells = "ShowCodeSmells";

        /// <summary>
        /// Per-type keys for the same six issue types, without the Show prefix.
        /// </summary>
        private const string STR_Errors = "Errors";
        private const string STR_Hints = "Hints";
        private const string STR_Warnings = "Warnings";
        private const string STR_DeadCode = "DeadCode";
        private const string STR_DuplicateCode = "DuplicateCode";
        private const string STR_CodeSmells = "CodeSmells";
        #endregion

        #region Options UI constants
        /// <summary>
        /// Options page path and page titles; the category uses a backslash to separate the path
        /// levels.
        /// </summary>
        private const string STR_OptCategory = "Editor\\Code Analysis";
        private const string STR_OptCodeIssues = "Code Issues";
        private const string STR_OptCatalog = "Catalog";
        private const string STR_OptIssueSuppression = "Issue Suppression"; 
        #endregion

        /// <summary>
        /// Runs the base initialization first, then sets the menu icons, prepares both trees and
        /// their visualizers, and subscribes to calculation, document activation, suppression and
        /// theme events.
        /// </summary>
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            this.expandAllItem.Image = SharedImages.Images16x16.Images[399];
            this.collapseAllItem.Image = SharedImages.Images16x16.Images[400];
            this.expandMenuItem.Image = SharedImages.Images16x16.Images[226];
            this.collapseMenuItem.Image = SharedImages.Images16x16.Images[227];

            // The cache is created before the CalculationStateChanged subscription, because a
            // calculation event can lead to UpdateIssuesUIInternal, which passes this cache to
            // TreeListBuilder.
            this._IssuesNodeCache = new NodeCache();
            this.trlIssues.StateImageList = CodeRush.Resources.SourceModelImages;
            // The visualizer is bound to the tree and to the column it draws.
            this._ListVisualizer.Start(this.trlIssues, this.trLsIssues);

            _IssueCalculationManager.CalculationStateChanged += _IssueCalculationManager_CalculationStateChanged;

            this._RelatedIssuesNodeCache = new NodeCache();
            this.trlRelatedIssues.StateImageList = CodeRush.Resources.SourceModelImages;
            // The related tree gets the same image list and its own visualizer, bound to its
            // single column.
            this._RelatedIssuesListVisualizer.Start(this.trlRelatedIssues, treeListColumn1);

            EventNexus.DocumentActivated += new DocumentEventHandler(EventNexus_DocumentActivated);
            EventNexus.CodeIssueSuppressionChanged += new System.EventHandler<CodeIssueSuppressionChangedEventArgs>(ehIssuesCodeIssueSuppressionChanged);
            // The theme handler is attached only when the settings object exists; FinalizePlugIn
            // checks the same condition before detaching it.
            if (CodeRush.VSSettings != null)
                CodeRush.VSSettings.VSThemeChanged += new EventHandler(ehVSThemeChanged);
            // The Error filter check box shows an image from the shared 16x16 list, and UseImage
            // must be set for that image to appear.
            chkError.Properties.Appearance.Image = Images16x16.Images[78];
            chkError.Properties.Appearance.Options.UseImage = true;
        }

        /// <summary>
        /// Detaches each handler that InitializePlugIn attached, clears both caches and stops both
        /// visualizers. Removing a handler through a newly created delegate works because delegate
        /// equality compares the target and the method.
        /// </summary>
        public override void FinalizePlugIn() {
            if (CodeRush.VSSettings != null)
                CodeRush.VSSettings.VSThemeChanged -= new EventHandler(ehVSThemeChanged);
            
            this._IssuesNodeCache.Clear();
            this._ListVisualizer.Stop();

            _IssueCalculationManager.CalculationStateChanged -= _IssueCalculationManager_CalculationStateChanged;

            this._RelatedIssuesNodeCache.Clear();
            this._RelatedIssuesListVisualizer.Stop();

            EventNexus.DocumentActivated -= new DocumentEventHandler(EventNexus_DocumentActivated);
            EventNexus.CodeIssueSuppressionChanged -= new System.EventHandler<CodeIssueSuppressionChangedEventArgs>(ehIssuesCodeIssueSuppressionChanged);
            base.FinalizePlugIn();
        }

        private void SelectFindBoxAnyChange() { // Set focus to Find box and position the cursor at the end of the text
            // Focus is set through the edit box's native window handle.
            NativeMethods.SetFocus((HWND)edFind.Handle);
            string text = edFind.Text;
            // For non-empty text, the caret goes after the last character: for text "Null",
            // SelectionStart becomes 4. Zero selection length then leaves nothing highlighted.
            if (!string.IsNullOrEmpty(text))
                edFind.SelectionStart = text.Length;
            else
                edFind.SelectionStart = 0;
            edFind.SelectionLength = 0;
        }

        #region Apperance
        /// <summary>
        /// Only issue nodes carry an issue type. A null info, any other kind of node info, or an
        /// issue node without an issue all map to Unknown, so such nodes compare as equal in
        /// CompareSeverity.
        /// </summary>
        private CodeIssueType GetIssueType(INodeInfo info) {
            IssueNodeInfo infoIssue = info as IssueNodeInfo;
            if (infoIssue == null || infoIssue.Issue == null)
                return CodeIssueType.Unknown;
            else
                return infoIssue.Issue.Type;
        }

        private int ComparePosition(INodeInfo info1, INodeInfo info2) {
            if (info1.Range.Start.Line == info2.Range.Start.Line)
                return info1.Range.Start.Offset - info2.Range.Start.Offset;
            return info1.Range.Start.Line - info2.Range.Start.Line;
        }

        /// <summary>
        /// Subtracts the numeric enum values of the two issue types, so severity order follows the
        /// declared numeric order of the CodeIssueType members.
        /// </summary>
        private int CompareSeverity(INodeInfo info1, INodeInfo info2) {
            CodeIssueType issue1Type = GetIssueType(info1);
            CodeIssueType issue2Type = GetIssueType(info2);
            return issue1Type - issue2Type;
        }
        #endregion

        #region Filtering

        /// <summary>
        /// Fills _AllProviders only once, with every provider enabled; a non-empty map returns at
        /// once. Null providers and providers whose default type is Unknown are skipped, because no
        /// filter check box exists for Unknown.
        /// </summary>
        private void UpdateIssueProvidersIfNeeded() {
            if (_AllProviders.Count > 0)
                return;
            foreach (CodeIssueProvider provider in CodeRush.Issues.Providers) {
                if (provider == null || provider.DefaultIssueType == CodeIssueType.Unknown)
                    continue;
                _AllProviders.Add(provider, true);
            }
        }

        /// <summary>
        /// Maps a filter check box back to its issue type by reference identity. Any other control
        /// yields Unknown, which matches no entry in _AllProviders, since Unknown providers are
        /// never added.
        /// </summary>
        private CodeIssueType FilterControlToIssueType(CheckEdit chekEdit) {
            CodeIssueType retVal = CodeIssueType.Unknown;
            if (ReferenceEquals(chekEdit, chkError))
                retVal = CodeIssueType.Error;
            else if (ReferenceEquals(chekEdit, chkHint))
                retVal = CodeIssueType.Hint;
            else if (ReferenceEquals(chekEdit, chkWarning))
                retVal = CodeIssueType.Warning;
            else if (ReferenceEquals(chekEdit, chkDeadCode))
                retVal = CodeIssueType.DeadCode;
            else if (ReferenceEquals(chekEdit, chkDuplicateCode))
                retVal = CodeIssueType.DuplicateCode;
            else if (ReferenceEquals(chekEdit, chkCodeSmell))
                retVal = CodeIssueType.CodeSmell;
            return retVal;
        }

        /// <summary>
        /// Inverse of FilterControlToIssueType. It returns null for Unknown or for any unlisted
        /// type, and callers return early on null.
        /// </summary>
        private CheckEdit IssueTypeToFilterControl(CodeIssueType issueType) {
            switch (issueType) {
                case CodeIssueType.Error:
                    return chkError;
                case CodeIssueType.Hint:
                    return chkHint;
                case CodeIssueType.Warning:
                    return chkWarning;
                case CodeIssueType.DeadCode:
                    return chkDeadCode;
                case CodeIssueType.DuplicateCode:
                    return chkDuplicateCode;
                case CodeIssueType.CodeSmell:
                    return chkCodeSmell;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Applies one type check box to every provider of that type, so all of them are enabled or
        /// disabled together.
        /// </summary>
        private void UpdateProvidersCheckState(CheckEdit checkEdit) {
            if (checkEdit == null)
                return;
            CodeIssueType issueType = this.FilterControlToIssueType(checkEdit);
            bool status = checkEdit.Checked;
            // The keys are copied into a new list first, because assigning to the dictionary while
            // enumerating its live key collection would throw.
            foreach (CodeIssueProvider provider in new List<CodeIssueProvider>(_AllProviders.Keys)) {
                if (provider == null || provider.DefaultIssueType != issueType)
                    continue;
                _AllProviders[provider] = status;
            }
        }

        /// <summary>
        /// Recomputes a type check box's three-state value from the providers of that type: all
        /// enabled gives Checked, all disabled gives Unchecked, and a mix gives Indeterminate. With
        /// three such providers, two enabled and one disabled, the box becomes Indeterminate. If no
        /// provider has the type, both counts stay 0 and the box becomes Checked.
        /// </summary>
        private void UpdateIssueTypeFilterControl(CodeIssueProvider provider) {
            if (provider == null)
                return;
            CodeIssueType issueType = provider.DefaultIssueType;
            CheckEdit checkEdit = this.IssueTypeToFilterControl(issueType);
            if (checkEdit == null)
                return;

            // _InnerChange is raised while the check box is set, and the finally block clears it
            // on every exit, including both early returns.
            this._InnerChange = true;
            try {
                int enabledCount = 0;
                int disabledCount = 0;
                foreach (CodeIssueProvider p in _AllProviders.Keys) {
                    if (p.DefaultIssueType != issueType)
                        continue;
                    if (_AllProviders[p])
                        enabledCount++;
                    else
                        disabledCount++;
                }

                if (disabledCount == 0) {
                    checkEdit.CheckState = CheckState.Checked;
                    return;
                }
                if (enabledCount == 0) {
                    checkEdit.CheckState = CheckState.Unchecked;
                    return;
                }
                checkEdit.CheckState = CheckState.Indeterminate;
            } finally {
                this._InnerChange = false;
            }
        }

        /// <summary>
        /// Yields the types whose check boxes are checked, in a fixed order. As an iterator it
        /// reads the check boxes only when enumerated, so its caller turns it into a list once
        /// before filtering.
        /// </summary>
        private IEnumerable<CodeIssueType> GetFilteredIssueTypes() {
            if (this.chkError.Checked) yield return CodeIssueType.Error;
            if (this.chkHint.Checked) yield return CodeIssueType.Hint;
            if (this.chkWarning.Checked) yield return CodeIssueType.Warning;
            if (this.chkDeadCode.Checked) yield return CodeIssueType.DeadCode;
            if (this.chkDuplicateCode.Checked) yield return CodeIssueType.DuplicateCode;
            if (this.chkCodeSmell.Checked) yield return CodeIssueType.CodeSmell;
        }

        /// <summary>
        /// Refills the provider check list from _AllProviders. It keeps a provider only if its type
        /// check box is checked and a word of its display name starts with the Find text, ignoring
        /// case. For the text "dup", "Remove Unused Duplicate" matches on its third word, but
        /// "Reduplicated" does not, because matching is done only at the start of each word. Empty
        /// Find text accepts every name.
        /// </summary>
        private void AddFilteredIssueProvidersToUI() {
            this._InnerChange = true;
            try {
                string filterText = edFind.Text;
                bool filterIsEmpty = string.IsNullOrEmpty(filterText);
                List<CodeIssueType> filteredIssueTypes = new List<CodeIssueType>(GetFilteredIssueTypes());
                chkIssueProvidersList.AddRange<CodeIssueProvider>(_AllProviders, true, delegate(CodeIssueProvider issueProvider) {
                    if (issueProvider == null)
                        return false;
                    bool nameMatches = false;
                    if (!filterIsEmpty) {
                        // Splitting on single spaces with RemoveEmptyEntries means that repeated
                        // spaces produce no empty words.
                        foreach (string word in issueProvider.DisplayName.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
                            if (word.StartsWith(filterText, true, CultureInfo.InvariantCulture)) {
                                nameMatches = true;
                                break;
                            }
                        }
                    } else
                        nameMatches = true;
                    bool issueTypeMatches = issueProvider != null && filteredIssueTypes.Contains(issueProvider.DefaultIssueType);
                    // Both operands are already computed booleans, so the non-short-circuit &
                    // gives the same result as &&.
                    return nameMatches & issueTypeMatches;
                });
            }
            finally {
                // The ascending sort and the reset of _InnerChange are in the finally block, so
                // they happen even if adding the items throws.
                chkIssueProvidersList.SortOrder = SortOrder.Ascending;
                this._InnerChange = false;
            }
        }

        /// <summary>
        /// Returns a filled list rather than a lazy sequence, so the tree builder works on a fixed
        /// set of enabled providers even if _AllProviders changes later.
        /// </summary>
        private IEnumerable<CodeIssueProvider> GetFilteredProviders() {
            List<CodeIssueProvider> list = new List<CodeIssueProvider>();
            foreach (CodeIssueProvider provider in _AllProviders.Keys)
                if (_AllProviders[provider])
                    list.Add(provider);
            return list;
        }

        /// <summary>
        /// Closes the filter popup, then queues a full rebuild that uses the new set of enabled
        /// providers.
        /// </summary>
        private void ApplyIssuesFilter() {
            filterIssuesContainer.HidePopup();
            this.UpdateIssuesUI();
        }
        #endregion

        #region UI methods
        private void RepaintIssues() {
            this._ListVisualizer.Update();
        }

        /// <summary>
        /// Landscape docks the preview panel and its splitter to the right of the tree. Every other
        /// orientation, including Hidden, docks them at the bottom, and UpdateCodeView decides
        /// separately whether they are visible.
        /// </summary>
        private void SetOrientation() {
            if (_CodeOrientation == CodeOrientation.Landscape) {
                this.splitter1.Dock = DockStyle.Right;
                this.pnlCodePreview.Dock = DockStyle.Right;
            }
            else {
                this.splitter1.Dock = DockStyle.Bottom;
                this.pnlCodePreview.Dock = DockStyle.Bottom;
            }
        }

        /// <summary>
        /// Setting None before Ascending forces the column to sort again even when it is already
        /// Ascending, so nodes added by a rebuild or a sync are put in order.
        /// </summary>
        private void SortView() {
            this.trLsIssues.SortOrder = SortOrder.None;
            this.trLsIssues.SortOrder = SortOrder.Ascending;
        }

        /// <summary>
        /// Turning the timer off and on restarts its interval, so repeated calls push the next tick
        /// back. UpdateCodeView turns the timer off on entry, so no tick is left pending after the
        /// preview is refreshed.
        /// </summary>
        private void ResetUpdateCodeViewTimer() {
            this.tmrUpdateCodeView.Enabled = false;
            this.tmrUpdateCodeView.Enabled = true;
        }

        /// <summary>
        /// Opens the editor at the range of the node's INodeInfo. A null node, a node without info
        /// or info without a source file returns without doing anything, and any exception thrown
        /// while showing the code is swallowed.
        /// </summary>
        private void OpenFileForNode(TreeListNode node) {
            try {
                if (node == null)
                    return;
                INodeInfo info = (node.Tag as INodeInfo);
                if (info == null)
                    return;
                SourceFile sourceFile = info.File;
                if (sourceFile == null)
                    return;
                CodeRush.Documents.ShowCode(sourceFile, info.Range);
            }
            catch {}
        }
        #endregion

        /// <summary>
        /// Switches the status bar from the text item to the progress item. It shows the name of
        /// the file being checked, without its directory, and uses the percentage as the bar's
        /// value; visibility is assigned only when it differs.
        /// </summary>
        private void DisplayProgressInStatus(WideAnalysisProgressInfo info) {
            if (barStatusText.Visibility != BarItemVisibility.Never)
                barStatusText.Visibility = BarItemVisibility.Never;
            if (barStatus.Visibility != BarItemVisibility.Always)
                barStatus.Visibility = BarItemVisibility.Always;
            this.barStatus.Caption = string.Format("Progress: file {0} is checking.", Path.GetFileName(info.ActiveFile));
            this.barStatus.EditValue = info.Percent;
        }
        /// <summary>
        /// Selects the nodes whose INodeInfo has NodeType.Reference; these are the nodes counted as
        /// issues in the status statistic.
        /// </summary>
        private IEnumerable<TreeListNode> EnumReferenceNodes(TreeList list) {
            return TreeListNodeUtils.GetNodes(list, delegate(TreeListNode node) {
                if (node == null)
                    return false;
                INodeInfo info = node.Tag as INodeInfo;
                if (info == null || info.NodeType != NodeType.Reference)
                    return false;
                return true;
            });
        }

        /// <summary>
        /// Counts each reference node that has a source file as one issue, and counts the distinct
        /// file paths among those nodes, ignoring case. Issues in A.cs, a.cs and B.cs give
        /// issueCount 3 and fileCount 2. The dictionary only serves as a set, with each path stored
        /// as both key and value.
        /// </summary>
        private void GetTreeListStatistic(out int fileCount, out int issueCount) {
            IEnumerable<TreeListNode> nodes = this.EnumReferenceNodes(this.trlIssues);
            Dictionary<string, string> filesDict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            issueCount = 0;
            foreach (TreeListNode node in nodes) {
                if (node == null)
                    continue;
                INodeInfo info = node.Tag as INodeInfo;
                if (info == null)
                    continue;
                if (info.File == null)
                    continue;
                issueCount++;
                string filePath = info.File.FilePath;
                if (!filesDict.ContainsKey(filePath)) {
                    filesDict.Add(filePath, filePath);
                }
            }
            fileCount = filesDict.Count;
        }
	
        /// <summary>
        /// Builds the status text from the statistic. With zero files the file part is left out;
        /// otherwise the file count chooses singular or plural, so 5 issues in 1 file gives "Found
        /// 5 issues in 1 file".
        /// </summary>
        private void DisplayIssuesCountInStatus() {
	        int fileCount = 0;
            int issueCount = 0;
            GetTreeListStatistic(out fileCount, out issueCount);
            string msg = string.Empty;
            if (fileCount == 0) {
                msg = string.Format("Found {0} issues", issueCount);
            }
            else if (fileCount == 1) {
                msg = string.Format("Found {0} issues in {1} file", issueCount, fileCount);
            }
            else if (fileCount > 1) {
                msg = string.Format("Found {0} issues in {1} files", issueCount, fileCount);
            }
	        DisplayCustomInfoInStatus(msg);
        }

        /// <summary>
        /// Shows the text item and hides the progress item, the reverse of DisplayProgressInStatus.
        /// </summary>
        private void DisplayCustomInfoInStatus(string message) {
            barStatusText.Visibility = BarItemVisibility.Always;
            barStatus.Visibility = BarItemVisibility.Never;
            barStatusText.Caption = message;
        }

        /// <summary>
        /// Stops the preview timer, then shows the preview panel and splitter only when the
        /// orientation is not Hidden and the main tree has root nodes. Otherwise both are hidden
        /// and nothing is rendered. Visibility always depends on the main tree, even when the
        /// related tree supplies the focused node.
        /// </summary>
        private void UpdateCodeView() {
            tmrUpdateCodeView.Enabled = false;
            bool visible = (_CodeOrientation != CodeOrientation.Hidden && this.trlIssues.Nodes.Count > 0);
            pnlCodePreview.Visible = visible;
            splitter1.Visible = visible;
            if (!visible)
                return;
            TreeList activeList = this.trlIssues;
            if (this._UseRelatedIssuesListForPreview)
                activeList = this.trlRelatedIssues;
            this._CodeVisualizer.ShowNodeInCodeView(this.codeView, this.lblParentName, this.pbElementIcon, activeList.FocusedNode);
        }

        #region IssueCalculationManager dependences
        /// <summary>
        /// Full rebuild. The manager's issue map is copied while the manager is locked, so the tree
        /// is built from a fixed snapshot; if the manager has no map, null is passed to the
        /// builder. Exceptions are logged instead of being thrown, because this method runs as a
        /// posted UI callback.
        /// </summary>
        private void UpdateIssuesUIInternal() {
            try {
                Dictionary<SourceFile, List<CodeIssue>> currentIssues = null;
                if (_IssueCalculationManager.Issues != null) {
                    lock (_IssueCalculationManager) {
                        currentIssues = new Dictionary<SourceFile, List<CodeIssue>>(_IssueCalculationManager.Issues);
                    }
                }
                IEnumerable<CodeIssueProvider> filteredProviders = GetFilteredProviders();
                TreeListBuilder.DisplayIssues(this._IssuesNodeCache, this.trlIssues, currentIssues, this._DisplayOptions, this._ScopeOptions, filteredProviders);
                // Sorting and repainting come first, so the preview and the count are based on the
                // updated tree.
                this.SortView();
                this.RepaintIssues();
                this.UpdateCodeView();
                this.DisplayIssuesCountInStatus();
            }
            catch (Exception e) {
                Log.SendException(e);
            }
        }

        /// <summary>
        /// Per-file update that replaces only one file's issues in the tree. A null list becomes an
        /// empty list, so the file is synced as having no issues.
        /// </summary>
        private void SyncIssuesUIInternal(SourceFile file, List<CodeIssue> issues) {
            try {
                if (issues == null)
                    issues = new List<CodeIssue>();
                IEnumerable<CodeIssueProvider> filteredProviders = GetFilteredProviders();
                TreeListBuilder.SyncIssuesForFile(this._IssuesNodeCache, this.trlIssues, file, issues, this._DisplayOptions, this._ScopeOptions, filteredProviders);
                this.SortView();
                this.RepaintIssues();
                this.UpdateCodeView();
                this.DisplayIssuesCountInStatus();
            }
            catch (Exception e) {
                Log.SendException(e);
            }
        }

        private void UpdateIssuesUI() {
            // Posts the rebuild to the thread that owns trlIssues and returns at once; BeginInvoke
            // requires the tree's window handle to exist.
            this.trlIssues.BeginInvoke(new TreeListBuildFunction(this.UpdateIssuesUIInternal));
        }

        private void UpdateIssuesUI(SourceFile file, List<CodeIssue> issues) {
            // Same as the overload above, but for one file; the file and its issues are passed as
            // invoke arguments to SyncIssuesUIInternal.
            this.trlIssues.BeginInvoke(new TreeListSyncFunction(this.SyncIssuesUIInternal), file, issues);
        }
        #endregion

        #region Settings
        /// <summary>
        /// Scope settings passed to every rebuild and every sync.
        /// </summary>
        private ScopeOptions _ScopeOptions = new ScopeOptions();
        #endregion
        
        /// <summary>
        /// Paths of the active file and project; both start out empty.
        /// </summary>
        private string _ActiveFilePath = string.Empty;
        private string _ActiveProjectPath = string.Empty;
        /// <summary>
        /// Empties both trees and both node caches together, and only when the main tree has nodes;
        /// the related tree is left as it is otherwise. The preview is refreshed in either case,
        /// and with an empty main tree this hides it.
        /// </summary>
        private void ClearIssuesUIIfNeeded() {
            if (this.trlIssues.Nodes.Count != 0) {
                this.trlIssues.Nodes.Clear();
                this._IssuesNodeCache.Clear();

                this.trlRelatedIssues.Nodes.Clear();
                this._RelatedIssuesNodeCache.Clear();

                this.RepaintIssues();
            }
            this.UpdateCodeView();
        }
        private SortOptions _SortOptions = new SortOptions();

        /// <summary>
        /// True while code, not the user, changes filter controls. UpdateIssueTypeFilterControl and
        /// AddFilteredIssueProvidersToUI set it and clear it in their finally blocks.
        /// </summary>
        private bool _InnerChange;

        /// <summary>
        /// Components and controls of the window: toolbar, filter popup, trees, code preview,
        /// status bar and context menus.
        /// </summary>
        private IContainer components;
        private ZenmeRixEvents events;
        private BarManager barManager;
        private Bar barStandart;
        private Bar bar3;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem btnRefresh;
        private BarButtonItem btnSortBySeverity;
        private BarButtonItem btnSortByLocation;
        private BarButtonItem btnShowProjects;
        private BarButtonItem btnShowFiles;
        private BarButtonItem btnShowNamespaces;
        private BarButtonItem btnShowClasses;
        private BarButtonItem btnShowMembers;
        private BarButtonItem btnFontIncrease;
        private BarButtonItem btnFontDecrease;
        private BarButtonItem btnLandscape;
        private BarButtonItem btnPortrait;
        private BarButtonItem btnReferencesOnly;
        private PanelControl pnlCommon;
        private TreeList trlIssues;
        private TreeListColumn trLsIssues;
        private PanelControl pnlCodePreview;
        private System.Windows.Forms.Splitter splitter1;
        private RepositoryItemCheckedComboBoxEdit filterByIssueNameContainer;
        private PopupControlContainer filterIssuesContainer;
        private CheckedListBoxControl chkIssueProvidersList;
        private BarButtonItem btnFilterIssuesByName;
        private SimpleButton btnFilterIssuesCancel;
        private SimpleButton btnFilterIssuesOK;
        private PanelControl panelControl3;
        private LabelControl labelControl1;
        private TextEdit edFind;
        private System.Windows.Forms.Timer tmrFilterIssueProviders;
        private PanelControl panelControl4;
        private LabelControl lblParentName;
        private CodeView codeView;
        private System.Windows.Forms.Timer tmrUpdateCodeView;
        private System.Windows.Forms.PictureBox pbElementIcon;
        private BarEditItem barEditItem1;
        private RepositoryItemProgressBar progressCheckedIssues;
        private BarStaticItem barStatusText;
        private BarEditItem barStatus;
        private BarButtonItem btnSolutionScope;
        private BarButtonItem btnProjectScope;
        private BarButtonItem btnFileScope;
        /// <summary>
        /// Type filter check boxes, mapped to issue types by FilterControlToIssueType and
        /// IssueTypeToFilterControl.
        /// </summary>
        private ImageCheckEdit chkDeadCode;
        private ImageCheckEdit chkWarning;
        private ImageCheckEdit chkHint;
        private ImageCheckEdit chkError;
        private PanelControl panelControl1;
        /// <summary>
        /// Show toggle buttons, one for each issue type, matching the ShowErrors through
        /// ShowCodeSmells keys.
        /// </summary>
        private CheckButton chkShowErrors;
        private CheckButton chkShowDeadCode;
        private CheckButton chkShowWarnings;
        private CheckButton chkShowHints;
        private BarButtonItem btnShowIssueTypes;
        private LabelControl labelControl2;
        private System.Windows.Forms.Panel pnlPreviewContent;
        private TreeList trlRelatedIssues;
        private TreeListColumn treeListColumn1;
        private System.Windows.Forms.Splitter splitterRelatedIssues;
        private System.Windows.Forms.Panel pnlRelatedIssues;
        private System.Windows.Forms.Panel pnlRelatedIssuesInfo;
        private System.Windows.Forms.Label label1;
        private ImageCheckEdit chkCodeSmell;
        private ImageCheckEdit chkDuplicateCode;
        private CheckButton chkShowCodeSmells;
        private CheckButton chkShowDuplicateCode;
        private System.Windows.Forms.Panel pnlNotifications;
        private LabelControl lblNotifications;
        /// <summary>
        /// Context menu of the issues tree; its expand and collapse items get their icons in
        /// InitializePlugIn.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuCodeIssuesTree;
        private System.Windows.Forms.ToolStripMenuItem collapseAllItem;
        private System.Windows.Forms.ToolStripMenuItem expandAllItem;
        private System.Windows.Forms.ToolStripMenuItem collapseMenuItem;
        private System.Windows.Forms.ToolStripMenuItem expandMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gotoCtxtMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dontDisplaySuchCodeIssues;
        private System.Windows.Forms.ToolStripSeparator ctxMenuSeparator;
        private BarButtonItem btnCollapseAll;
        private BarButtonItem btnExpandAll;
        private BarButtonItem btnOptions;
        private PopupMenu popupOptions;
        private BarButtonItem btnOptCatalog;
        private BarButtonItem btnOptCodeIssues;
        private BarButtonItem btnOptIssueSupression;
    }
}
