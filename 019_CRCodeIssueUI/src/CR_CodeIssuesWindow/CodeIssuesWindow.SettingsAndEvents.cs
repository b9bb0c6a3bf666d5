/*
 * Persists the issues window's layout and filter settings and reacts to window,
 * calculation-manager and toolbar events. LoadSettings reads stored values into fields and check
 * boxes, chooses how provider filters are restored, then calls TransferSettingsToUI to push the
 * fields onto the toolbar buttons; SaveSettings writes the same keys back. Showing the window
 * loads settings before starting the issue calculation manager, and hiding it stops the manager,
 * saves, clears the issue UI and forgets the active paths. The shared _InnerChange flag is raised
 * while code itself changes state, so handlers fired by those changes return early. Toolbar
 * handlers turn button states into _ScopeOptions, _DisplayOptions and _SortOptions and then
 * refresh or re-sort the issue tree.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CR_CodeIssuesWindow
{
    public partial class CodeIssuesWindow : DevExpress.CodeRush.PlugInCore.ToolWindowPlugIn
    {

        #region settings
        /// <summary>
        /// Load and save both open the same options category and page, so every key SaveSettings
        /// writes is one LoadSettings reads back.
        /// </summary>
        private DevExpress.CodeRush.Core.DecoupledStorage GetLayoutStorage()
        {
            return CodeRush.Options.GetStorage(STR_ToolWindowsCategory, STR_IssuesWindowLayoutOptions);
        }
        /// <summary>
        /// Called at the end of LoadSettings while _InnerChange is true, so setting Down on buttons
        /// here makes their DownChanged handlers return without rebuilding the view.
        /// </summary>
        private void TransferSettingsToUI()
        {
            this.Width = _LastWidth;
            this.Height = _LastHeight;
            btnSortBySeverity.Down = _SortOptions == SortOptions.BySeverity;
            btnSortByLocation.Down = _SortOptions == SortOptions.ByLocation;
            btnShowProjects.Down = OptionUtils.DisplayOptionIsSet(_DisplayOptions, DisplayOptions.Projects);
            btnShowFiles.Down = OptionUtils.DisplayOptionIsSet(_DisplayOptions, DisplayOptions.Files);
            btnShowNamespaces.Down = OptionUtils.DisplayOptionIsSet(_DisplayOptions, DisplayOptions.Namespaces);
            btnShowClasses.Down = OptionUtils.DisplayOptionIsSet(_DisplayOptions, DisplayOptions.Classes);
            btnShowMembers.Down = OptionUtils.DisplayOptionIsSet(_DisplayOptions, DisplayOptions.Members);
            btnShowIssueTypes.Down = OptionUtils.DisplayOptionIsSet(_DisplayOptions, DisplayOptions.IssueType);
            btnPortrait.Down = _CodeOrientation == CodeOrientation.Portrait;
            btnLandscape.Down = _CodeOrientation == CodeOrientation.Landscape;
            btnReferencesOnly.Down = _CodeOrientation == CodeOrientation.None;
            // Both sort buttons are disabled whenever issue-type grouping is shown, the same rule
            // btnDisplay_DownChanged applies.
            btnSortBySeverity.Enabled = !btnShowIssueTypes.Down;
            btnSortByLocation.Enabled = !btnShowIssueTypes.Down;
            btnSortByLocation.Down = _SortOptions == SortOptions.ByLocation;
            // The stored splitter fraction is applied after SetOrientation, and its setter picks
            // the panel's width or height from the already loaded _CodeOrientation.
            SetOrientation();
            SplitterPercentage = _LastSplitterPercentage;
            AddFilteredIssueProvidersToUI();
        }
        /// <summary>
        /// Marks each known provider as filtered in exactly when its ProviderName is in the list. A
        /// null array leaves all flags untouched, while an empty array turns every flag off.
        /// Duplicates collapse in the dictionary, so ["A","A","B"] gives keys A and B and a
        /// provider named C gets false.
        /// </summary>
        private void SetFilteredProviders(string[] filteredProviders)
        {
            if (filteredProviders == null)
                return;
            Dictionary<string, string> uniqueStrings = new Dictionary<string, string>();
            foreach (string s in filteredProviders)
                if (!uniqueStrings.ContainsKey(s))
                    uniqueStrings.Add(s, s);
            // The provider map is refreshed first so that providers registered since the last load
            // also receive a flag.
            UpdateIssueProvidersIfNeeded();
            // A copy of the keys is iterated because assigning through the indexer while
            // enumerating the dictionary's own Keys would invalidate the enumerator.
            foreach (CodeIssueProvider provider in new List<CodeIssueProvider>(_AllProviders.Keys))
                _AllProviders[provider] = uniqueStrings.ContainsKey(provider.ProviderName);
        }
        /// <summary>
        /// Used when no provider list was saved. It derives provider flags from the six category
        /// check boxes, so those boxes must already hold their loaded states.
        /// </summary>
        private void SetFilteredProvidersFromControls()
        {
            UpdateIssueProvidersIfNeeded();
            UpdateProvidersCheckState(chkError);
            UpdateProvidersCheckState(chkHint);
            UpdateProvidersCheckState(chkWarning);
            UpdateProvidersCheckState(chkDeadCode);
            UpdateProvidersCheckState(chkDuplicateCode);
            UpdateProvidersCheckState(chkCodeSmell);
        }
        /// <summary>
        /// _InnerChange stays true for the whole load so the check-box and button assignments do
        /// not trigger handlers, and the finally block clears it even if a storage read throws.
        /// </summary>
        private void LoadSettings()
        {
            _InnerChange = true;
            try
            {
                using (DevExpress.CodeRush.Core.DecoupledStorage storage = GetLayoutStorage())
                {
                    // The defaults of 300 by 200 apply on first run, when the bounds keys are
                    // absent.
                    _LastWidth = storage.ReadInt32(STR_BoundsKey, STR_Width, 300);
                    _LastHeight = storage.ReadInt32(STR_BoundsKey, STR_Height, 200);
                    // Display options start from All and each option whose stored flag is false is
                    // removed. With no stored values, projects, files and issue types stay and
                    // namespaces, classes and members are dropped.
                    _DisplayOptions = DisplayOptions.All;
                    if (!storage.ReadBoolean(STR_LayoutKey, STR_ShowProjects, true))
                        OptionUtils.ExcludeDisplayOption(ref _DisplayOptions, DisplayOptions.Projects);
                    if (!storage.ReadBoolean(STR_LayoutKey, STR_ShowNamespaces, false))
                        OptionUtils.ExcludeDisplayOption(ref _DisplayOptions, DisplayOptions.Namespaces);
                    if (!storage.ReadBoolean(STR_LayoutKey, STR_ShowFiles, true))
                        OptionUtils.ExcludeDisplayOption(ref _DisplayOptions, DisplayOptions.Files);
                    if (!storage.ReadBoolean(STR_LayoutKey, STR_ShowClasses, false))
                        OptionUtils.ExcludeDisplayOption(ref _DisplayOptions, DisplayOptions.Classes);
                    if (!storage.ReadBoolean(STR_LayoutKey, STR_ShowMembers, false))
                        OptionUtils.ExcludeDisplayOption(ref _DisplayOptions, DisplayOptions.Members);
                    if (!storage.ReadBoolean(STR_LayoutKey, STR_ShowIssueTypes, true))
                        OptionUtils.ExcludeDisplayOption(ref _DisplayOptions, DisplayOptions.IssueType);
                    // The splitter is stored as a fraction of the common panel, defaulting to a
                    // quarter, and not as pixels, so it survives window resizing.
                    _LastSplitterPercentage = storage.ReadDouble(STR_LayoutKey, STR_SplitterPos, 0.25);
                    _CodeOrientation = storage.ReadEnum<CodeOrientation>(STR_LayoutKey, STR_CodeOrientation, CodeOrientation.Landscape);
                    _SortOptions = storage.ReadEnum<SortOptions>(STR_LayoutKey, STR_Sorting, SortOptions.ByLocation);
                    // One stored scale is shared by both visualizers, matching how the font
                    // buttons keep them equal.
                    _ListVisualizer.FontScale = (float)storage.ReadDouble(STR_FontKey, STR_Scale, 1);
                    _RelatedIssuesListVisualizer.FontScale = _ListVisualizer.FontScale;
                    chkShowErrors.Checked = storage.ReadBoolean(STR_LayoutKey, STR_ShowErrors, true);
                    chkShowHints.Checked = storage.ReadBoolean(STR_LayoutKey, STR_ShowHints, true);
                    chkShowWarnings.Checked = storage.ReadBoolean(STR_LayoutKey, STR_ShowWarnings, true);
                    chkShowDeadCode.Checked = storage.ReadBoolean(STR_LayoutKey, STR_ShowDeadCode, true);
                    chkShowDuplicateCode.Checked = storage.ReadBoolean(STR_LayoutKey, STR_ShowDuplicateCode, true);
                    chkShowCodeSmells.Checked = storage.ReadBoolean(STR_LayoutKey, STR_ShowCodeSmells, true);
                    // The category boxes are tri-state, so their full CheckState is stored as an
                    // enum, defaulting to Checked.
                    chkError.CheckState = storage.ReadEnum<CheckState>(STR_LayoutKey, STR_Errors, CheckState.Checked);
                    chkHint.CheckState = storage.ReadEnum<CheckState>(STR_LayoutKey, STR_Hints, CheckState.Checked);
                    chkWarning.CheckState = storage.ReadEnum<CheckState>(STR_LayoutKey, STR_Warnings, CheckState.Checked);
                    chkDeadCode.CheckState = storage.ReadEnum<CheckState>(STR_LayoutKey, STR_DeadCode, CheckState.Checked);
                    chkDuplicateCode.CheckState = storage.ReadEnum<CheckState>(STR_LayoutKey, STR_DuplicateCode, CheckState.Checked);
                    chkCodeSmell.CheckState = storage.ReadEnum<CheckState>(STR_LayoutKey, STR_CodeSmells, CheckState.Checked);
                    // This read comes after the check boxes are loaded because the fallback for a
                    // missing or empty list reads their states.
                    string[] filters = storage.ReadStrings(STR_FiltersKey, STR_ProvidersKey);
                    if ((filters == null) || (filters.Length == 0))
                        SetFilteredProvidersFromControls();
                    else
                        SetFilteredProviders(filters);
                    // Runs last so the buttons reflect every field read above, including the
                    // provider filter.
                    TransferSettingsToUI();
                }
            }
            finally
            {
                _InnerChange = false;
            }
        }
        /// <summary>
        /// Mirrors LoadSettings key for key under the same _InnerChange guard, taking display flags
        /// from _DisplayOptions and category states straight from the check boxes.
        /// </summary>
        private void SaveSettings()
        {
            _InnerChange = true;
            try
            {
                using (DevExpress.CodeRush.Core.DecoupledStorage storage = GetLayoutStorage())
                {
                    storage.WriteInt32(STR_BoundsKey, STR_Width, _LastWidth);
                    storage.WriteInt32(STR_BoundsKey, STR_Height, _LastHeight);
                    storage.WriteBoolean(STR_LayoutKey, STR_ShowMembers, OptionUtils.DisplayOptionIsSet(_DisplayOptions, DisplayOptions.Members));
                    storage.WriteBoolean(STR_LayoutKey, STR_ShowClasses, OptionUtils.DisplayOptionIsSet(_DisplayOptions, DisplayOptions.Classes));
                    storage.WriteBoolean(STR_LayoutKey, STR_ShowFiles, OptionUtils.DisplayOptionIsSet(_DisplayOptions, DisplayOptions.Files));
                    storage.WriteBoolean(STR_LayoutKey, STR_ShowNamespaces, OptionUtils.DisplayOptionIsSet(_DisplayOptions, DisplayOptions.Namespaces));
                    storage.WriteBoolean(STR_LayoutKey, STR_ShowProjects, OptionUtils.DisplayOptionIsSet(_DisplayOptions, DisplayOptions.Projects));
                    storage.WriteBoolean(STR_LayoutKey, STR_ShowIssueTypes, OptionUtils.DisplayOptionIsSet(_DisplayOptions, DisplayOptions.IssueType));
                    storage.WriteDouble(STR_LayoutKey, STR_SplitterPos, _LastSplitterPercentage);
                    storage.WriteEnum(STR_LayoutKey, STR_CodeOrientation, _CodeOrientation);
                    storage.WriteEnum(STR_LayoutKey, STR_Sorting, _SortOptions);
                    storage.WriteBoolean(STR_LayoutKey, STR_ShowErrors, chkShowErrors.Checked);
                    storage.WriteBoolean(STR_LayoutKey, STR_ShowHints, chkShowHints.Checked);
                    storage.WriteBoolean(STR_LayoutKey, STR_ShowWarnings, chkShowWarnings.Checked);
                    storage.WriteBoolean(STR_LayoutKey, STR_ShowDeadCode, chkShowDeadCode.Checked);
                    storage.WriteBoolean(STR_LayoutKey, STR_ShowDuplicateCode, chkShowDuplicateCode.Checked);
                    storage.WriteBoolean(STR_LayoutKey, STR_ShowCodeSmells, chkShowCodeSmells.Checked);
                    storage.WriteEnum(STR_LayoutKey, STR_Errors, chkError.CheckState);
                    storage.WriteEnum(STR_LayoutKey, STR_Hints, chkHint.CheckState);
                    storage.WriteEnum(STR_LayoutKey, STR_Warnings, chkWarning.CheckState);
                    storage.WriteEnum(STR_LayoutKey, STR_DeadCode, chkDeadCode.CheckState);
                    storage.WriteEnum(STR_LayoutKey, STR_DuplicateCode, chkDuplicateCode.CheckState);
                    storage.WriteEnum(STR_LayoutKey, STR_CodeSmells, chkCodeSmell.CheckState);
                    // Only the main visualizer's scale is saved, since the font handlers always
                    // copy it to the related-issues visualizer.
                    storage.WriteDouble(STR_FontKey, STR_Scale, _ListVisualizer.FontScale);
                    // The names of the filtered providers are saved. Saving an empty list makes
                    // the next load fall back to the category check boxes.
                    List<string> filters = new List<string>();
                    foreach (CodeIssueProvider provider in GetFilteredProviders())
                        filters.Add(provider.ProviderName);
                    storage.WriteStrings(STR_FiltersKey, STR_ProvidersKey, filters.ToArray());
                }
            }
            finally
            {
                _InnerChange = false;
            }
        }
        #endregion

        /// <summary>
        /// With both paths empty, the next DocumentActivated in project or file scope sees any
        /// document as a change and refreshes.
        /// </summary>
        private void ClearTempData()
        {
            _ActiveFilePath = string.Empty;
            _ActiveProjectPath = string.Empty;
        }
        /// <summary>
        /// The fraction of the common panel taken by the preview panel, measured along the width in
        /// landscape and along the height otherwise. For example, with a common panel 800 wide in
        /// landscape, setting 0.25 makes the preview 200 wide, and reading then returns 200/800 =
        /// 0.25.
        /// </summary>
        private double SplitterPercentage
        {
            get
            {
                if (_CodeOrientation == CodeOrientation.Landscape)
                {
                    return (double)pnlCodePreview.Width / (double)pnlCommon.Width;
                }
                else
                {
                    return (double)pnlCodePreview.Height / (double)pnlCommon.Height;
                }
            }
            set
            {
                // The product is rounded to whole pixels, so a read after a set can differ
                // slightly from the value set.
                if (_CodeOrientation == CodeOrientation.Landscape)
                    pnlCodePreview.Width = (int)Math.Round(value * pnlCommon.Width);
                else
                    pnlCodePreview.Height = (int)Math.Round(value * pnlCommon.Height);
            }
        }
#region PlugIn

#region Window events
        /// <summary>
        /// Settings are loaded, with _InnerChange cleared again, before calculation starts, so
        /// calculation events are handled against the restored scope and filters.
        /// </summary>
        private void CodeIssuesWindow_WindowShow(object sender, System.EventArgs e)
        {
            LoadSettings();
            _IssueCalculationManager.Start();
        }
        /// <summary>
        /// Calculation is stopped before settings are saved and the tree cleared. The active paths
        /// are then reset so the next show compares documents from scratch.
        /// </summary>
        private void CodeIssuesWindow_WindowHide(object sender, System.EventArgs e)
        {
            _IssueCalculationManager.Stop();
            SaveSettings();
            ClearIssuesUIIfNeeded();
            ClearTempData();
        }
#endregion

#region calculation manager handlers
        /// <summary>
        /// Ignored during internal changes. Unloaded clears the tree and status, ItemChecked merges
        /// one file's issues into the view, Loaded rebuilds the whole view, and any other state
        /// only clears the status text.
        /// </summary>
        private void _IssueCalculationManager_CalculationStateChanged(object sender, IssueCalculationArgs e)
        {
            if (_InnerChange)
                return;
            switch (e.State)
            {
                case IssueCalculationState.Unloaded:
                    ClearIssuesUIIfNeeded();
                    DisplayCustomInfoInStatus(string.Empty);
                    break;
                case IssueCalculationState.ItemChecked:
                    UpdateIssuesUI(e.File, e.Issues);
                    break;
                case IssueCalculationState.Loaded:
                    UpdateIssuesUI();
                    break;
                default:
                    DisplayCustomInfoInStatus(string.Empty);
                    break;
            }
        }
#endregion

#region issue calculation
        /// <summary>
        /// The notification panel is shown only when the suppression change re-enables some issues
        /// while issues are computed solution wide. Nothing here ever hides it again.
        /// </summary>
        private void ehIssuesCodeIssueSuppressionChanged(object sender, DevExpress.CodeRush.Core.CodeIssueSuppressionChangedEventArgs args)
        {
            DevExpress.CodeRush.Core.CodeIssueSuppressionChanges changes = args.Changes;
            if (changes == null)
                return;
            if (changes.HasEnabledCodeIssues() && CodeRush.Issues.IsSolutionWide)
                pnlNotifications.Visible = true;
        }
#endregion

#region Controls events

        /// <summary>
        /// Shared by the three scope buttons, which act as a radio group. Only a press that puts a
        /// button down is processed, so the button released by the group update returns early.
        /// </summary>
        private void btnScope_DownChanged(object sender, ItemClickEventArgs e)
        {
            if (_InnerChange)
                return;
            BarButtonItem button = sender as BarButtonItem;
            if ((button == null) || (!button.Down))
                return;
            _InnerChange = true;
            try
            {
                // These assignments would re-enter this handler, and the _InnerChange set just
                // above makes those calls return at once.
                btnSolutionScope.Down = sender == btnSolutionScope;
                btnProjectScope.Down = sender == btnProjectScope;
                btnFileScope.Down = sender == btnFileScope;
                // The else branch falls back to Solution if no scope button ends up down.
                if(btnSolutionScope.Down)
                    _ScopeOptions = DevExpress.CodeRush.UserControls.ScopeOptions.Solution;
                else if(btnProjectScope.Down)
                    _ScopeOptions = DevExpress.CodeRush.UserControls.ScopeOptions.Project;
                else if (btnFileScope.Down)
                    _ScopeOptions = DevExpress.CodeRush.UserControls.ScopeOptions.File;
                else
                    _ScopeOptions = DevExpress.CodeRush.UserControls.ScopeOptions.Solution;
                UpdateIssuesUI();
            }
            finally
            {
                _InnerChange = false;
            }
        }

        /// <summary>
        /// Tracks the active document so that project or file scope can refresh when it changes.
        /// Solution scope never refreshes here, because its issue set does not depend on the active
        /// document.
        /// </summary>
        private void EventNexus_DocumentActivated(DevExpress.CodeRush.Core.DocumentEventArgs ea)
        {
            if (_InnerChange)
                return;
            _InnerChange = true;
            // The paths are computed before the try so the finally block can record them even on
            // the early return.
            string activeProjectPath = ea.Document != null && ea.Document.Project != null ? ea.Document.Project.FullName : string.Empty;
            string activeFilePath = ea.Document != null ? ea.Document.FullName : string.Empty;
            try
            {
                if ((ea.Document == null) || (_ScopeOptions == DevExpress.CodeRush.UserControls.ScopeOptions.Solution))
                    return;
                // Because && binds tighter than ||, this reads as project scope with a different
                // project, or file scope with a different file, both compared ignoring case. For
                // example, in project scope, switching between two files of the same project
                // leaves the paths equal and skips the refresh.
                if((_ScopeOptions == DevExpress.CodeRush.UserControls.ScopeOptions.Project) && (string.Compare(_ActiveProjectPath, activeProjectPath, true) != 0) || 
                    (_ScopeOptions == DevExpress.CodeRush.UserControls.ScopeOptions.File) && (string.Compare(_ActiveFilePath, activeFilePath, true) != 0))
                {
                    UpdateIssuesUI();
                }
            }
            finally
            {
                // The paths are recorded on every exit, including solution scope and a null
                // document, so a later switch to a narrower scope compares against the latest
                // document.
                _ActiveProjectPath = activeProjectPath;
                _ActiveFilePath = activeFilePath;
                _InnerChange = false;
            }
        }

        /// <summary>
        /// Display buttons are independent toggles, so both pressing and releasing are handled. The
        /// options are rebuilt from All minus each button that is up, rather than by flipping the
        /// single option that changed.
        /// </summary>
        private void btnDisplay_DownChanged(object sender, ItemClickEventArgs e)
        {
            if (_InnerChange)
                return;
            BarButtonItem button = sender as BarButtonItem;
            if (button == null)
                return;
            _InnerChange = true;
            try
            {
                _DisplayOptions = DisplayOptions.All;
                if (!btnShowFiles.Down)
                    OptionUtils.ToggleDisplayOption(ref _DisplayOptions, DisplayOptions.Files, false);
                if (!btnShowProjects.Down)
                    OptionUtils.ToggleDisplayOption(ref _DisplayOptions, DisplayOptions.Projects, false);
                if (!btnShowNamespaces.Down)
                    OptionUtils.ToggleDisplayOption(ref _DisplayOptions, DisplayOptions.Namespaces, false);
                if (!btnShowClasses.Down)
                    OptionUtils.ToggleDisplayOption(ref _DisplayOptions, DisplayOptions.Classes, false);
                if (!btnShowMembers.Down)
                    OptionUtils.ToggleDisplayOption(ref _DisplayOptions, DisplayOptions.Members, false);
                if (!btnShowIssueTypes.Down)
                    OptionUtils.ToggleDisplayOption(ref _DisplayOptions, DisplayOptions.IssueType, false);

                // Sorting applies only without issue-type grouping, so the sort buttons follow
                // that button's state.
                btnSortBySeverity.Enabled = !btnShowIssueTypes.Down;
                btnSortByLocation.Enabled = !btnShowIssueTypes.Down;
                UpdateIssuesUI();
            }
            finally
            {
                _InnerChange = false;
            }
        }
        /// <summary>
        /// The two sort buttons form a radio pair, so a release is ignored. ByLocation is the
        /// default unless the severity button is down, and SortView re-sorts the existing nodes
        /// without recalculating issues.
        /// </summary>
        private void btnSort_DownChanged(object sender, ItemClickEventArgs e)
        {
            if (_InnerChange)
                return;
            BarButtonItem button = sender as BarButtonItem;
            if ((button == null) || (!button.Down))
                return;
            _InnerChange = true;
            try
            {
                btnSortByLocation.Down = sender == btnSortByLocation;
                btnSortBySeverity.Down = sender == btnSortBySeverity;
                _SortOptions = SortOptions.ByLocation;
                if (btnSortBySeverity.Down)
                    _SortOptions = SortOptions.BySeverity;
                SortView();
            }
            finally
            {
                _InnerChange = false;
            }
        }
        /// <summary>
        /// Each click multiplies the scale by 1.1, so 1.0 becomes 1.1 and then 1.21. No upper or
        /// lower bound is applied in either font handler.
        /// </summary>
        private void btnFontIncrease_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (_InnerChange)
                return;
            _ListVisualizer.FontScale *= 1.1f;
            _RelatedIssuesListVisualizer.FontScale = _ListVisualizer.FontScale;
        }
        private void btnFontDecrease_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (_InnerChange)
                return;
            // Dividing by the same factor undoes an increase up to floating-point rounding, and
            // the related-issues list is kept at the same scale.
            _ListVisualizer.FontScale /= 1.1f;
            _RelatedIssuesListVisualizer.FontScale = _ListVisualizer.FontScale;
        }
        private void trlIssues_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
        {
            CompareNodeValues(e);
        }
        /// <summary>
        /// Orders sibling nodes. Message nodes come before any other node, two other nodes compare
        /// by Text with culture-sensitive String.Compare, and only two message nodes use position
        /// or severity according to _SortOptions. Both tags are read as INodeInfo.
        /// </summary>
        private void CompareNodeValues(CompareNodeValuesEventArgs e)
        {
            INodeInfo info1 = e.Node1.Tag as INodeInfo;
            INodeInfo info2 = e.Node2.Tag as INodeInfo;
            bool bIsMessage1 = info1.NodeType == NodeType.Message;
            bool bIsMessage2 = info2.NodeType == NodeType.Message;
            if (bIsMessage1 && !bIsMessage2)
            {
                e.Result = -1;
                return;
            }
            else if (!bIsMessage1 && bIsMessage2)
            {
                e.Result = 1;
                return;
            }
            else if (!bIsMessage1 && !bIsMessage2)
            {
                e.Result = String.Compare(info1.Text, info2.Text);
                return;
            }
            if (_SortOptions == SortOptions.ByLocation)
                e.Result = ComparePosition(info1, info2);
            else
                e.Result = CompareSeverity(info1, info2);
        }
        /// <summary>
        /// The provider list is refreshed each time the popup opens, so providers added since the
        /// last popup appear, and native focus goes to the list for keyboard use.
        /// </summary>
        private void filterIssuesByNameContainer_Popup(object sender, System.EventArgs e)
        {
            UpdateIssueProvidersIfNeeded();
            AddFilteredIssueProvidersToUI();
            DevExpress.CodeRush.Win32.NativeMethods.SetFocus((DevExpress.CodeRush.Win32.HWND)chkIssueProvidersList.Handle);
        }
        /// <summary>
        /// Clearing the search box on close makes the next popup start with an unfiltered list.
        /// </summary>
        private void filterIssuesContainer_CloseUp(object sender, System.EventArgs e)
        {
            edFind.Text = string.Empty;
        }
        /// <summary>
        /// Applies the provider selection made in the popup by refreshing the provider map and
        /// rebuilding the issue tree.
        /// </summary>
        private void btnFilterIssues_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (_InnerChange)
                return;
            UpdateIssueProvidersIfNeeded();
            UpdateIssuesUI();
        }
#endregion

#region Provider selector handlers
        /// <summary>
        /// Owner-draws each provider list entry through one shared painter. The name comes from
        /// DisplayName for a provider and from Name for the select-all entry, and stays empty for
        /// anything else.
        /// </summary>
        private void chkIssueProvidersList_DrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            if (e.Item == null)
                return;
            string name = string.Empty;
            object item = e.Item;
            if (item is CodeIssueProvider)
                name = ((DevExpress.CodeRush.Core.PlugInExtension)((CodeIssueProvider)item)).DisplayName;
            else if (item is SelectAllItem)
                name = ((SelectAllItem)item).Name;
            _CheckedListBoxPainter.DrawSelector = true;
            // Both icon indices are reset to -1 for every item because the painter is shared.
            // Otherwise an item with no matching case would inherit the previous item's icon.
            _CheckedListBoxPainter.IconIndex = -1;
            _CheckedListBoxPainter.AdditionalIconIndex = -1;
            // The entry's check state selects the primary icon index.
            switch (chkIssueProvidersList.Items[e.Index].CheckState)
            {
                case CheckState.Unchecked:
                    _CheckedListBoxPainter.IconIndex = 166;
                    break;
                case CheckState.Indeterminate:
                    _CheckedListBoxPainter.IconIndex = 168;
                    break;
                case CheckState.Checked:
                    _CheckedListBoxPainter.IconIndex = 165;
                    break;
            }
            // Only providers get a secondary icon, chosen from their default issue type. Types
            // without a case keep the secondary icon at -1.
            if (e.Item is CodeIssueProvider)
            {
                switch (((CodeIssueProvider)e.Item).DefaultIssueType)
                {
                    case CodeIssueType.Error: _CheckedListBoxPainter.AdditionalIconIndex = 78; break;
                    case CodeIssueType.Warning: _CheckedListBoxPainter.AdditionalIconIndex = 79; break;
                    case CodeIssueType.Hint: _CheckedListBoxPainter.AdditionalIconIndex = 81; break;
                    case CodeIssueType.HintInformation: _CheckedListBoxPainter.AdditionalIconIndex = 80; break;
                    case CodeIssueType.DeadCode: _CheckedListBoxPainter.AdditionalIconIndex = 30; break;
                    case CodeIssueType.ExtraCodeClue: _CheckedListBoxPainter.AdditionalIconIndex = 82; break;
                }
            }
            _CheckedListBoxPainter.Signature = name;
            _CheckedListBoxPainter.Name = name;
            _CheckedListBoxPainter.NodeBackgroundColor = e.Appearance.BackColor;
            _CheckedListBoxPainter.NodeTextColor = e.Appearance.ForeColor;
            // The selection highlight is decided by comparing the item index with the list's
            // SelectedIndex, and setting Handled stops the control's default drawing.
            _CheckedListBoxPainter.Draw(e.Graphics, e.Bounds, e.Index == chkIssueProvidersList.SelectedIndex);
            e.Handled = true;
        }
        /// <summary>
        /// Every row gets a fixed height of 18 pixels, regardless of the font scale used by the
        /// issue lists.
        /// </summary>
        private void chkIssueProvidersList_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            e.ItemHeight = 18;
        }
#endregion
#endregion
    }
}
