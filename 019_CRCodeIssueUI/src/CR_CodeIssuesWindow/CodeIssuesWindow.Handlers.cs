/*
 * Implements the event handlers of the code issues tool window: the issue-filter popup with its
 * find box, provider list and issue-type checkboxes, the main issue tree with its context menu,
 * the related-issues panel, and the code preview layout buttons. Typing in the find box or
 * toggling the show-errors checkbox restarts tmrFilterIssueProviders, and its tick rebuilds the
 * provider list once input pauses. _AllProviders holds the per-provider on/off state that the
 * provider list, the context menu and the filter controls all edit. The _InnerChange flag is
 * raised while the code itself changes controls, so the handlers that check it skip their work
 * instead of reacting to those changes.
 */
namespace CR_CodeIssuesWindow
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.UserControls;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.ZenmeRix.Controls.XtraBars;
    using DevExpress.ZenmeRix.Threading;
    using DevExpress.CodeRush.Win32;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
    using DevExpress.ZenmeRix.Controls.XtraTreeList;
    using DevExpress.CodeRush.StructuralParser;
    using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

    public partial class CodeIssuesWindow : ToolWindowPlugIn
    {
        private IssueCalculationManager _IssueCalculationManager = new IssueCalculationManager();
        private ZenmeRixTreeListNodePainter _CheckedListBoxPainter = new ZenmeRixTreeListNodePainter();
        private CodeVisualizer _CodeVisualizer = new CodeVisualizer();
        /// <summary>
        /// Maps each known provider to whether it is currently enabled in the filter; only
        /// providers already present as keys are ever updated here, so unknown providers are
        /// ignored rather than added.
        /// </summary>
        private Dictionary<CodeIssueProvider, bool> _AllProviders = new Dictionary<CodeIssueProvider, bool>();
        /// <summary>
        /// The related-issues tree and the main issue tree each get their own visualizer, so
        /// refreshing one leaves the other's styling untouched.
        /// </summary>
        private TreeListVisualizer _RelatedIssuesListVisualizer = new TreeListVisualizer(new VSFontSettingsProvider());
        private TreeListVisualizer _ListVisualizer = new TreeListVisualizer(new VSFontSettingsProvider());
        /// <summary>
        /// Fraction of the window given to the splitter, restored whenever the preview orientation
        /// changes.
        /// </summary>
        double _LastSplitterPercentage = .25;
        int _LastWidth = 300;
        int _LastHeight = 200;
        CodeOrientation _CodeOrientation = CodeOrientation.Portrait;
        /// <summary>
        /// Default grouping of the main tree, by category and by provider.
        /// </summary>
        private DisplayOptions _DisplayOptions = DisplayOptions.DisplayCategories |
                                                 DisplayOptions.DisplayProviders;

        public CodeIssuesWindow()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Keyboard handling for the find box: Escape closes the filter popup, Enter applies the
        /// filter, and Up/PageUp or Down/PageDown move focus into the provider list and step its
        /// selection by one item, clamped at the ends. For example, with five items and index 4
        /// selected, Down leaves the selection at 4.
        /// </summary>
        private void edFind_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    filterIssuesContainer.HidePopup();
                    break;
                case Keys.Return:
                    ApplyIssuesFilter();
                    break;
                case Keys.Prior:
                case Keys.Up:
                    NativeMethods.SetFocus(chkIssueProvidersList.Handle);
                    if (chkIssueProvidersList.SelectedIndex > 0)
                        chkIssueProvidersList.SelectedIndex--;
                    break;
                case Keys.Next:
                case Keys.Down:
                    NativeMethods.SetFocus(chkIssueProvidersList.Handle);
                    if (chkIssueProvidersList.SelectedIndex < chkIssueProvidersList.Items.Count - 1)
                        chkIssueProvidersList.SelectedIndex++;
                    break;
            }
        }

        /// <summary>
        /// Escape and Enter behave as in the find box; Backspace trims the find text so the user
        /// can keep editing the filter while the list has focus.
        /// </summary>
        private void chkIssueProvidersList_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    filterIssuesContainer.HidePopup();
                    break;
                case Keys.Return:
                    ApplyIssuesFilter();
                    break;
                case Keys.Back:
                    string txt = edFind.Text;
                    if (!string.IsNullOrEmpty(txt))
                        txt = txt.Substring(0, txt.Length - 1);
                    edFind.Text = txt;
                    SelectFindBoxAnyChange();
                    break;
            }
        }

        /// <summary>
        /// Type-ahead: letters and digits typed while the provider list has focus are appended to
        /// the find box, which restarts the filter timer through edFind_EditValueChanged.
        /// </summary>
        private void chkIssueProvidersList_KeyPress(object sender, KeyPressEventArgs e)
        {
            char _Char = e.KeyChar;
            if (!char.IsWhiteSpace(_Char) && char.IsLetterOrDigit(_Char))
            {
                edFind.Text += _Char.ToString();
                SelectFindBoxAnyChange();
            }
        }

        /// <summary>
        /// Combines the find box and provider list shortcuts for the error checkbox, acting on key
        /// release rather than key press.
        /// </summary>
        private void chkError_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    filterIssuesContainer.HidePopup();
                    break;
                case Keys.Return:
                    ApplyIssuesFilter();
                    break;
                case Keys.Back:
                    string txt = edFind.Text;
                    if (!string.IsNullOrEmpty(txt))
                        txt = txt.Substring(0, txt.Length - 1);
                    edFind.Text = txt;
                    SelectFindBoxAnyChange();
                    break;
                case Keys.Prior:
                case Keys.Up:
                    NativeMethods.SetFocus(chkIssueProvidersList.Handle);
                    if (chkIssueProvidersList.SelectedIndex > 0)
                        chkIssueProvidersList.SelectedIndex--;
                    break;
                case Keys.Next:
                case Keys.Down:
                    NativeMethods.SetFocus(chkIssueProvidersList.Handle);
                    if (chkIssueProvidersList.SelectedIndex < chkIssueProvidersList.Items.Count - 1)
                        chkIssueProvidersList.SelectedIndex++;
                    break;
            }
        }

        /// <summary>
        /// Same type-ahead as the provider list: letters and digits go to the find box.
        /// </summary>
        private void chkError_KeyPress(object sender, KeyPressEventArgs e)
        {
            char _Char = e.KeyChar;
            if (!char.IsWhiteSpace(_Char) && char.IsLetterOrDigit(_Char))
            {
                edFind.Text += _Char.ToString();
                SelectFindBoxAnyChange();
            }
        }

        /// <summary>
        /// Reacts to an issue-type checkbox changing, then updates the provider checks and rebuilds
        /// the provider list immediately rather than through the timer.
        /// </summary>
        private void chkIssueType_CheckStateChanged(object sender, EventArgs e)
        {
            if (_InnerChange) return;

            CheckEdit _CheckEdit = sender as CheckEdit;
            if (_CheckEdit == null)
                return;
              
            // An indeterminate state reached by a user click is folded to unchecked; the flag is
            // raised around the assignment so the resulting second CheckStateChanged returns early
            // instead of recursing, and finally clears it even if the assignment throws.
            if (_CheckEdit.CheckState == CheckState.Indeterminate)
            {
                _InnerChange = true;
                try
                {
                    _CheckEdit.CheckState = CheckState.Unchecked;
                }
                finally
                {
                    _InnerChange = false;
                }
            }
            UpdateProvidersCheckState(_CheckEdit);
            AddFilteredIssueProvidersToUI();
        }

        #region Prefiltering of CheckedListBox items

        /// <summary>
        /// Restarting the timer debounces rapid toggles so the provider list is rebuilt once after
        /// they stop.
        /// </summary>
        private void chkShowErrors_CheckedChanged(object sender, EventArgs e)
        {
            if (_InnerChange) return;

            tmrFilterIssueProviders.Stop();
            tmrFilterIssueProviders.Start();
        }

        #endregion

        /// <summary>
        /// Records the new check state of a provider-list item in _AllProviders. e.State is the
        /// state being applied, so Checked enables the provider and any other state disables it.
        /// Items whose value is not a provider known to _AllProviders are ignored.
        /// </summary>
        private void chkIssueProvidersList_ItemCheck(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ItemCheckEventArgs e)
        {
            if (_InnerChange) return;

            DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckedListBoxItem _Item = chkIssueProvidersList.Items[e.Index];
            if (_Item == null)
                return;
            CodeIssueProvider provider = _Item.Value as CodeIssueProvider;
            if (provider == null || !_AllProviders.ContainsKey(provider))
                return;
            _AllProviders[provider] = e.State == CheckState.Checked;
            UpdateIssueTypeFilterControl(provider);
        }

        /// <summary>
        /// Stop followed by Start resets the timer interval, so each keystroke postpones the
        /// rebuild; typing several characters quickly triggers a single refilter.
        /// </summary>
        private void edFind_EditValueChanged(object sender, EventArgs e)
        {
            tmrFilterIssueProviders.Stop();
            tmrFilterIssueProviders.Start();
        }

        /// <summary>
        /// Stopping first makes the timer one-shot: it fires once per burst of input until
        /// something restarts it.
        /// </summary>
        private void tmrFilterIssueProviders_Tick(object sender, EventArgs e)
        {
            tmrFilterIssueProviders.Stop();
            AddFilteredIssueProvidersToUI();
        }

        private void btnFilterIssuesOK_Click(object sender, EventArgs e)
{
    ApplyIssuesFilter();
        }

/// <summary>
/// Closes the popup without calling ApplyIssuesFilter.
/// </summary>
private void btnFilterIssuesCancel_Click(object sender, EventArgs e)
{
    filterIssuesContainer.HidePopup();
}

/// <summary>
/// Focus in the main tree selects the main tree as the preview source, restarts the preview delay
/// and refreshes the related-issues panel for the new node.
/// </summary>
private void trlIssues_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
{
    _UseRelatedIssuesListForPreview = false;
    ResetUpdateCodeViewTimer();
    ToggleRelatedIssues();
}

/// <summary>
/// Returns the issue attached to a node, or null when the node is null, its tag is not an
/// IssueNodeInfo, or that info carries no issue.
/// </summary>
private CodeIssue GetCodeIssue(TreeListNode node)
{
    TreeListNode leafNode = node;
    if (leafNode == null)
        return null;
    INodeInfo nodeInfo = leafNode.Tag as INodeInfo;
    if (nodeInfo == null)
        return null;

    IssueNodeInfo issueNodeInfo = nodeInfo as IssueNodeInfo;
    if (issueNodeInfo == null)
        return null;

    CodeIssue issue = issueNodeInfo.Issue;

    if (issue == null)
        return null;
    return issue;
}

/// <summary>
/// Works from the leaf under the focused node, so focusing a group node still resolves to an issue.
/// The panel is hidden when there is no leaf, no issue, or the issue returns null for its related
/// locations.
/// </summary>
private void ToggleRelatedIssues()
{
    TreeListNode focusedNode = TreeListNodeUtils.GetLeafNode(trlIssues.FocusedNode);
    if (focusedNode == null)
    {
        HideRelatedIssues();
        return;
    }
    CodeIssue issue = GetCodeIssue(focusedNode);

    if (issue == null)
    {
        HideRelatedIssues();
        return;
    }

    IEnumerable<CodeIssueRelatedLocation> relatedLocations = issue.GetRelatedLocations();

    if (relatedLocations == null)
    {
        HideRelatedIssues();
        return;
    }

    ShowRelatedIssues(issue, relatedLocations);
}

/// <summary>
/// Turns each related location into a new CodeIssue that copies the parent's provider, type and
/// message but uses the location's range, and groups these by source file. Locations whose file
/// cannot be resolved are dropped, and with no active solution the result is empty. For example,
/// three locations, two in one file and one in another, give two keys with lists of two and one
/// issues.
/// </summary>
private Dictionary<SourceFile, List<CodeIssue>> GroupRelatedCodeIssuesByFile(CodeIssue parentIssue, IEnumerable<CodeIssueRelatedLocation> relatedLocations)
{
    Dictionary<SourceFile, List<CodeIssue>> result = new Dictionary<SourceFile, List<CodeIssue>>();
    SolutionElement solution = CodeRush.Source.ActiveSolution;
    if (solution == null)
        return result;

    foreach (CodeIssueRelatedLocation relatedIssue in relatedLocations)
    {
        SourceFile sourceFile = GetRelatedSourceFile(solution, relatedIssue);

        if (sourceFile == null)
            continue;

        CodeIssue innerIssue = new CodeIssue(parentIssue.Provider, relatedIssue.Range, parentIssue.Type, parentIssue.Message);
        List<CodeIssue> issues;

        if (!result.TryGetValue(sourceFile, out issues))
        {
            issues = new List<CodeIssue>();
            result.Add(sourceFile, issues);
        }
        issues.Add(innerIssue);
    }

    return result;
}

/// <summary>
/// Resolves a location's file. When a project name is given and found, the lookup is confined to
/// that project and tries the parsed source file first, then the disk file. Otherwise, including
/// when the named project is not found, the whole solution is searched.
/// </summary>
private SourceFile GetRelatedSourceFile(SolutionElement solution, CodeIssueRelatedLocation location)
{
    ProjectElement projectElement = null;
    string projectFullName = location.ProjectFullName;
    if (!string.IsNullOrEmpty(projectFullName))
        projectElement = solution.GetProjectByFullName(projectFullName);
    string filePath = location.FilePath;
    SourceFile sourceFile = null;
    if (projectElement != null)
    {
        sourceFile = projectElement.FindSourceFile(filePath);
        if (sourceFile == null)
            sourceFile = projectElement.FindDiskFile(filePath);
    }
    else
    {
        sourceFile = solution.FindSourceFile(filePath);
    }

    return sourceFile;
}

private void ShowRelatedIssues(CodeIssue issue, IEnumerable<CodeIssueRelatedLocation> relatedIssues)
{
    if (relatedIssues == null)
        return;

    // The sequence is copied into a list so it can be counted before grouping. An empty sequence
    // hides the panel.
    List<CodeIssueRelatedLocation> listOfIssues = new List<CodeIssueRelatedLocation>(relatedIssues);

    if (listOfIssues.Count == 0)
    {
        HideRelatedIssues();
        return;
    }

    // The splitter and panel are shown and hidden together so no orphan splitter remains.
    splitterRelatedIssues.Visible = true;
                pnlRelatedIssues.Visible = true;

                Dictionary<SourceFile, List<CodeIssue>> groupedByFileList = GroupRelatedCodeIssuesByFile(issue, relatedIssues);

                // The related tree always uses categories and providers with default scope,
                // independent of the main tree's _DisplayOptions.
                DisplayOptions displayOptions = DisplayOptions.DisplayCategories |
                                                 DisplayOptions.DisplayProviders;
                ScopeOptions scopeOptions = default(ScopeOptions);

                TreeListBuilder.DisplayIssues(_RelatedIssuesNodeCache, trlRelatedIssues, groupedByFileList, displayOptions, scopeOptions, null);
                _RelatedIssuesListVisualizer.Update();
}

private void HideRelatedIssues()
{
    splitterRelatedIssues.Visible = false;
    pnlRelatedIssues.Visible = false;
}

/// <summary>
/// Besides answering, sets the Go To item's visibility and caption as a side effect: shown for
/// issue nodes and file nodes, hidden for everything else, including a null info.
/// </summary>
private bool IsGotoMenuItemVisible(INodeInfo info)
{
    gotoCtxtMenuItem.Visible = false;
    if (info == null)
        return false;

    if (info is IssueNodeInfo || info.NodeType == NodeType.File)
    {
        gotoCtxtMenuItem.Visible = true;
        if (info is IssueNodeInfo)
            gotoCtxtMenuItem.Text = "&Go to code issue";
        else if (info.NodeType == NodeType.File)
            gotoCtxtMenuItem.Text = "&Go to file";
        return true;
    }
    return false;
}
/// <summary>
/// Recomputes which context menu items apply to the current tree and focused node each time the
/// menu opens; any exception is logged instead of escaping the opening event.
/// </summary>
private void BuildContextMenu()
{
    try
    {
        bool canExpandAll, canCollapseAll;
        TreeListNodeUtils.CanExpandAllOrCollapseAll(trlIssues.Nodes, out canExpandAll, out canCollapseAll);

        collapseAllItem.Visible = canCollapseAll;
        expandAllItem.Visible = canExpandAll;
        bool canCollapse = false;
        bool canExpand = false;
        TreeListNode focusedNode = trlIssues.FocusedNode;
        // Expand and collapse of the focused node's children are offered only when the node has
        // children and is itself expanded, since both flags are ANDed with Expanded.
        if (focusedNode != null && focusedNode.HasChildren)
        {
            TreeListNodeUtils.CanExpandAllOrCollapseAll(focusedNode.Nodes, out canExpand, out canCollapse);
            canExpand = canExpand && focusedNode.Expanded;
            canCollapse = canCollapse && focusedNode.Expanded;
        }

        collapseMenuItem.Visible = canCollapse;
        expandMenuItem.Visible = canExpand;
        bool addSeparator = canExpand || canCollapse || canCollapseAll || canExpandAll;
        bool addFilterButton = false;
        dontDisplaySuchCodeIssues.Visible = false;
        // Hiding a kind of issue applies only to issue and provider nodes.
        if (focusedNode != null && (focusedNode.Tag is IssueNodeInfo || focusedNode.Tag is IssueProviderNodeInfo))
        {
            dontDisplaySuchCodeIssues.Visible = true;
            addFilterButton = true;
        }
        if (IsGotoMenuItemVisible(focusedNode != null ? focusedNode.Tag as INodeInfo : null))
            addFilterButton = true;

        // The separator appears only when there are items on both sides of it: a filter or Go To
        // item and at least one expand or collapse item.
        ctxMenuSeparator.Visible = addFilterButton && addSeparator;
    }
    catch (Exception ex)
    {
        DevExpress.CodeRush.Diagnostics.General.Log.SendException(ex);
    }
}

/// <summary>
/// Disabling the timer first makes each preview update fire once per reset; any exception from the
/// update is discarded so the tick does not propagate it.
/// </summary>
private void tmrUpdateCodeView_Tick(object sender, EventArgs e)
{
    try
    {
        tmrUpdateCodeView.Enabled = false;
        UpdateCodeView();
    }
    catch { }
}

/// <summary>
/// Treats the portrait, landscape and references-only buttons as a radio group. Only a button going
/// down is handled; the flag stops the Down assignments below from re-entering this handler.
/// References-only leaves the orientation as None. The saved splitter fraction is reapplied after
/// SetOrientation so the layout change keeps the user's proportions.
/// </summary>
private void btnLandscape_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
{
    if (_InnerChange) return;

    BarButtonItem _Sender = sender as BarButtonItem;
    if (_Sender == null || !_Sender.Down)
        return;

    _InnerChange = true;
    try
    {
        btnPortrait.Down = (sender == btnPortrait);
        btnLandscape.Down = (sender == btnLandscape);
        btnReferencesOnly.Down = (sender == btnReferencesOnly);
        _CodeOrientation = CodeOrientation.None;
        if (btnPortrait.Down)
            _CodeOrientation = CodeOrientation.Portrait;
        else if (btnLandscape.Down)
            _CodeOrientation = CodeOrientation.Landscape;
        SetOrientation();
        SplitterPercentage = _LastSplitterPercentage;
        UpdateCodeView();
    }
    finally
    {
        _InnerChange = false;
    }
}

/// <summary>
/// Saves the fraction so a later orientation switch can restore it.
/// </summary>
private void splitter1_SplitterMoved(object sender, SplitterEventArgs e)
{
    _LastSplitterPercentage = SplitterPercentage;
}

private void trlIssues_DoubleClick(object sender, EventArgs e)
{
    NavigateToFocusedNode(trlIssues);
}

/// <summary>
/// Opens the focused node's location with the flag raised, so handlers triggered by the navigation,
/// such as focus changes, skip their work; finally clears it even if opening fails.
/// </summary>
private void NavigateToFocusedNode(TreeList treeList)
{
    _InnerChange = true;
    try
    {
        TreeListNode focusedNode = treeList.FocusedNode;
        OpenFileForNode(focusedNode);
    }
    finally
    {
        _InnerChange = false;
    }
}

/// <summary>
/// Records the window size on every resize.
/// </summary>
private void CodeIssuesWindow_SizeChanged(object sender, EventArgs e)
{
    _LastWidth = Width;
    _LastHeight = Height;
}

/// <summary>
/// Focus in the related tree makes it the preview source and restarts the preview delay, without
/// touching the related panel itself.
/// </summary>
private void trlRelatedIssues_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
{
    _UseRelatedIssuesListForPreview = true;
    ResetUpdateCodeViewTimer();
}

private void trlRelatedIssues_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
{
    CompareNodeValues(e);
}

private void trlRelatedIssues_DoubleClick(object sender, EventArgs e)
{
    NavigateToFocusedNode(trlRelatedIssues);
}

/// <summary>
/// Dismisses the notification banner and starts a full solution analysis.
/// </summary>
private void lblNotifications_Click(object sender, EventArgs e)
{
    pnlNotifications.Visible = false;
    CodeRush.Issues.RunSolutionAnalysis();
}

#region Popup menu handlers
private void ehCollapseAllItem_Click(object sender, EventArgs e)
{
    TreeListNodeUtils.CollapseAllNodes(trlIssues);
}

private void ehExpandAllItem_Click(object sender, EventArgs e)
{
    TreeListNodeUtils.ExpandAllNodes(trlIssues);
}

/// <summary>
/// Collapses and expands act on the focused node's children.
/// </summary>
private void ehCollapseItem_Click(object sender, EventArgs e)
{
    TreeListNodeUtils.CollapseNodes(trlIssues.FocusedNode.Nodes);
}

private void ehExpandItem_Click(object sender, EventArgs e)
{
    TreeListNodeUtils.ExpandNodes(trlIssues.FocusedNode.Nodes);
}

private void ehContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
{
    if (trlIssues == null)
        return;

    BuildContextMenu();
}
#endregion Popup menu handlers

private void ehGotoCodeIssue_Click(object sender, EventArgs e)
{
    NavigateToFocusedNode(trlIssues);
}

#region Popup menu handlers
/// <summary>
/// Disables the provider behind the focused node and refreshes the issue list. For an issue node
/// that is the issue's own provider; for a provider node the match is by display name, and only the
/// first provider with that name is disabled. Exceptions are logged.
/// </summary>
private void dontDisplaySuchCodeIssues_Click(object sender, EventArgs e)
{
    try
    {
        TreeListNode treeListNode = trlIssues.FocusedNode;
        if (treeListNode == null)
            return;

        if (treeListNode.Tag is IssueNodeInfo)
        {
            CodeIssueProvider provider = ((IssueNodeInfo)treeListNode.Tag).Issue.Provider;
            if (_AllProviders.ContainsKey(provider))
                _AllProviders[provider] = false;
        }
        else if (treeListNode.Tag is IssueProviderNodeInfo)
        {
            string providerName = ((IssueProviderNodeInfo)treeListNode.Tag).DisplayName;
            foreach (CodeIssueProvider provider in _AllProviders.Keys)
            {
                if (provider.DisplayName == providerName)
                {
                    _AllProviders[provider] = false;
                    break;
                }
            }
        }
        UpdateIssuesUI();
    }
    catch (Exception ex)
    {
        DevExpress.CodeRush.Diagnostics.General.Log.SendException(ex);
    }
}
#endregion Popup menu handlers

/// <summary>
/// A right-click on a cell focuses that node first, so the context menu acts on the node under the
/// mouse; right-clicks elsewhere leave focus unchanged.
/// </summary>
private void trlIssues_MouseDown(object sender, MouseEventArgs e)
{
    if (e.Button != MouseButtons.Right)
        return;

    TreeListHitInfo info = trlIssues.CalcHitInfo(new Point(e.X, e.Y));
    if (info.HitInfoType == HitInfoType.Cell)
        trlIssues.FocusedNode = info.Node;
}

private void btnCollapseAll_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
{
    TreeListNodeUtils.CollapseAllNodes(trlIssues);
}

private void btnExpandAll_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
{
    TreeListNodeUtils.ExpandAllNodes(trlIssues);
}

/// <summary>
/// Each options button opens a different page within the same options category.
/// </summary>
private void btnOptCatalog_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
{
    CodeRush.Options.Show(STR_OptCategory, STR_OptCatalog);
}

private void btnOptCodeIssues_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
{
    CodeRush.Options.Show(STR_OptCategory, STR_OptCodeIssues);
}

private void btnOptIssueSupression_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
{
    CodeRush.Options.Show(STR_OptCategory, STR_OptIssueSuppression);
}

/// <summary>
/// Opens the drop-down attached to the options button's first link; does nothing when there is no
/// link.
/// </summary>
private void btnOptions_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
{
    if (btnOptions.Links == null || btnOptions.Links.Count == 0)
        return;

    BarButtonItemLink barButtonItemLink = btnOptions.Links[0] as BarButtonItemLink;
    if (barButtonItemLink != null)
        barButtonItemLink.ShowPopup();
}

/// <summary>
/// The theme change is marshalled through the synchronization manager before the main list's back
/// colors are reset; the related-issues visualizer is not reset here.
/// </summary>
private void ehVSThemeChanged(object sender, EventArgs e)
{
    SynchronizationManager.BeginInvoke(
        new SynchronizedInvoker(() =>
        {
            if (_ListVisualizer != null)
                _ListVisualizer.ReSetBackColors();
        }), null);
}

    }
}
