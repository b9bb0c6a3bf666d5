/*
 * Drives an options page that picks, creates, deletes and edits color schemes, and chooses skin
 * and icon settings. Preparing the page clears the cached setting groups, copies stored skin
 * settings into the controls, loads the schemes inside a change bracket on every group, then fills
 * the scheme combo boxes and a tree whose node Tags hold either a ColorSettingOptGroup or a
 * ColorSettingOptItem. Cell edits in the tree write the chosen color or redirection into the
 * focused item and apply it to the live groups, and external color change notifications flow the
 * other way into the tree cells. Commit saves group changes, skin settings and schemes; cancel
 * rolls the groups back and reloads the active scheme from them. Two flags, _Updating for
 * page-wide loads and _UpdatingItem for single-cell writes, keep the page's own control changes
 * from being handled as user edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Messages;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace WelbeVik
{
    [UserLevel(UserLevel.NewUser)]
    public partial class OptColorSchemes : OptionsPage
    {
        /// <summary>
        /// Set while page-wide state is loaded or rebuilt; the combo box, check box, focus and
        /// notification handlers return early while it is true, and TransferOptionsToControls does
        /// nothing while it is set, so that call has to come after any enclosing block has cleared
        /// it.
        /// </summary>
        bool _Updating;
        /// <summary>
        /// Set while one setting's cells are written, so color editor events and
        /// ColorSettingsChanged notifications caused by those writes are ignored instead of looping
        /// back into the item.
        /// </summary>
        bool _UpdatingItem;
        /// <summary>
        /// Lazy cache filled by the Groups property and reset to null in OnPreparePage, so each
        /// preparation picks up the host's current group list.
        /// </summary>
        List<ColorSettingGroup> _Groups;
        /// <summary>
        /// Records that the last press in the tree was the right button, so MouseUp opens the popup
        /// only for a right-click.
        /// </summary>
        bool m_RightButtonDown;

        public OptColorSchemes() {
            InitializeComponent();
        }

        protected override void Initialize() {
            base.Initialize();
        }

        protected override void Dispose(bool disposing) {
            // Removes the subscription that PreparePage adds. PreparePage keeps at most one
            // subscription, so it goes away here.
            EventNexus.ColorSettingsChanged -= new ColorSettingsChangedEventHandler(EventNexus_ColorSettingsChanged);
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The empty category and the page name together form the storage key and the options path.
        /// </summary>
        public static string GetCategory() {
            return "";
        }

        public static string GetPageName() {
            return "Visual Experience";
        }

        /// <summary>
        /// Not cached: every access asks the options service for the storage under the current
        /// category and page name.
        /// </summary>
        public static DecoupledStorage Storage {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        public override string Category {
            get { return GetCategory(); }
        }

        public override string PageName {
            get { return GetPageName(); }
        }

        /// <summary>
        /// With the empty category this yields "\" followed by the page name, for example "\Visual
        /// Experience".
        /// </summary>
        public static string FullPath {
            get { return GetCategory() + "\\" + GetPageName(); }
        }

        /// <summary>
        /// Opens the options dialog on this page by running the "Options" command with FullPath.
        /// </summary>
        public static void Show() {
            CodeRush.Command.Execute("Options", FullPath);
        }

        /// <summary>
        /// Callers pair this with EndChanges in a finally block, so each group that received
        /// BeginChange also receives EndChange even when a step in between throws.
        /// </summary>
        void BeginChanges() {
            foreach (ColorSettingGroup group in Groups) {
                group.BeginChange();
            }
        }

        void OnPrepareOptionsPage() {
            foreach (ColorSettingGroup group in Groups) {
                group.OnPrepareOptionsPage();
            }
        }

        void OnCommitChanges() {
            foreach (ColorSettingGroup group in Groups) {
                group.CommitChanges();
            }
        }

        /// <summary>
        /// Reads the field rather than the Groups property, so cancelling never builds the cache
        /// just to roll it back; a null cache means nothing was loaded and nothing is undone.
        /// </summary>
        void RestoreValues() {
            if (_Groups == null)
                return;
            foreach (ColorSettingGroup group in _Groups) {
                group.CancelChanges();
            }
        }

        void EndChanges() {
            foreach (ColorSettingGroup group in Groups) {
                group.EndChange();
            }
        }

        /// <summary>
        /// Holds _Updating and the group change bracket while each group and the scheme collection
        /// prepare, then syncs the active scheme and marks it viewed. The early return on null
        /// Themes still runs the finally, so EndChanges stays matched with BeginChanges.
        /// </summary>
        void LoadOptions() {
            try {
                _Updating = true;
                BeginChanges();
                OnPrepareOptionsPage();
                if (Themes == null)
                    return;
                Themes.OnPrepareOptionsPage();
                Themes.ActiveTheme.Sync();
                Themes.Viewed(Themes.ActiveTheme);
            }
            finally {
                _Updating = false;
                EndChanges();
            }
        }

        /// <summary>
        /// The stored skin settings are read first so that only the four values FromControls sets
        /// are replaced before writing; the skin is then applied or reset, and schemes are saved
        /// only when a scheme collection exists.
        /// </summary>
        void SaveOptions() {
            SkinSettings skinSettings = new SkinSettings();
            skinSettings.Read();
            FromControls(skinSettings);
            skinSettings.Write();
            SkinHelper.ApplyOrResetSkin();
            if (Themes != null)
                Themes.Save();
        }

        /// <summary>
        /// Does nothing without an active scheme; the ascending sort on the name column is set in
        /// the finally so it holds even when building the tree throws.
        /// </summary>
        void BuildTreeList() {
            if (Themes == null ||
                 Themes.ActiveTheme == null)
                return;
            try {
                ColorTreeListBuilder.BuildTreeList(Themes.ActiveTheme, trlColorGroups);
            }
            finally {
                cmnNodes.SortOrder = SortOrder.Ascending;
            }
        }

        void SetFocuse(TreeListNode node) {
            if (node == null)
                return;
            // Ancestors are expanded before focusing so the focused node is visible.
            ExpandParentBranchIfNeeded(node);
            trlColorGroups.SetFocusedNode(node);
        }

        /// <summary>
        /// Walks upward from the parent and stops at the first ancestor that is already expanded.
        /// Example: for a node under collapsed B under expanded A, only B is expanded and the loop
        /// stops at A.
        /// </summary>
        void ExpandParentBranchIfNeeded(TreeListNode node) {
            if (node == null)
                return;
            for (node = node.ParentNode; node != null && !node.Expanded; node = node.ParentNode) {
                node.Expanded = true;
            }
        }

        /// <summary>
        /// Focuses the first child of the first top-level node that has children; when no top-level
        /// node has children, focus is left unchanged.
        /// </summary>
        void SetFocuseToFirstSettingNode() {
            TreeListNodes nodes = trlColorGroups.Nodes;
            if (nodes == null || trlColorGroups.Nodes.Count == 0)
                return;
            foreach(TreeListNode node in nodes) {
                if (node.Nodes != null && node.Nodes.Count > 0) {
                    SetFocuse(node.Nodes[0]);
                    return;
                }
            }
        }

        /// <summary>
        /// All three combo boxes get the same list of scheme names, and each Text is set after its
        /// items are replaced. Callers run this under _Updating, so the SelectedValueChanged
        /// handlers ignore these assignments.
        /// </summary>
        void BuildComboBoxes() {
            string[] schemes = Themes.GetExsistingSchemes();

            editSheme.Properties.Items.Clear();
            editSheme.Properties.Items.AddRange(schemes);

            cmbDark.Properties.Items.Clear();
            cmbDark.Properties.Items.AddRange(schemes);
            cmbDark.Text = Themes.DarkThemeName;

            cmbDefault.Properties.Items.Clear();
            cmbDefault.Properties.Items.AddRange(schemes);
            cmbDefault.Text = Themes.LightThemeName;

            editSheme.Text = Themes.ActiveThemeName;
        }

        /// <summary>
        /// Returns at once while _Updating is set, which is why BuildNewTheme calls it only after
        /// its own finally. Otherwise it rebuilds the scheme controls and the tree under _Updating.
        /// </summary>
        void TransferOptionsToControls() {
            if (Themes == null || _Updating)
                return;
            _Updating = true;
            try {
                // Delete is disabled for the default scheme and when no scheme is active.
                btnDelete.Enabled = Themes != null && Themes.ActiveTheme != null && !Themes.ActiveTheme.IsDefaultTheme;
                chkAdjustToVSTheme.Checked = Themes.AdjustToVSTheme;
                AdjustToVSThemeToggle();
                BuildComboBoxes();
                BuildTreeList();
            }
            finally {
                _Updating = false;
            }
        }

        /// <summary>
        /// With adjust-to-theme checked, the explicit scheme picker is disabled and the dark and
        /// light pickers are enabled; unchecked, the reverse.
        /// </summary>
        void AdjustToVSThemeToggle() {
            bool enable = chkAdjustToVSTheme.Checked;
            editSheme.Enabled = !enable;
            lblDark.Enabled = enable;
            lblDefault.Enabled = enable;
            cmbDark.Enabled = enable;
            cmbDefault.Enabled = enable;
        }

        /// <summary>
        /// Finds the node holding this exact item and rewrites its color and binding path cells. It
        /// does not set _UpdatingItem itself; RestoreDefaultsForFocusedNode holds that flag around
        /// these calls.
        /// </summary>
        void TransferOptItemToControls(ColorSettingOptItem item) {
            if (item == null)
                return;
            TreeListNode node = FindNode(item);
            if (node == null) 
                return;
            Color editColor = GetEditColor(item);
            node.SetValue(cmnColor, editColor);
            node.SetValue(cmnRedirection, item.GetBindingPath());
        }

        /// <summary>
        /// Works on the focused node only and holds _UpdatingItem while writing cells, so editor
        /// events raised by SetValue do not reach TransferControlsToOptItem. Exceptions are logged,
        /// not rethrown.
        /// </summary>
        void TransferOptItemToControls() {
            TreeListNode node = trlColorGroups.FocusedNode;
            ColorSettingOptItem item = GetSettingItem(node);
            if (item == null)
                return;
            try {
                _UpdatingItem = true;
                var color = GetEditColor(item);
                node.SetValue(cmnColor, color);
                node.SetValue(cmnRedirection, item.GetBindingPath());
            }
            catch (Exception e) {
                Log.SendException(e);
            }
            finally {
                _UpdatingItem = false;
            }
        }

        /// <summary>
        /// The displayed color is resolved by ColorTreeListBuilder against the active scheme.
        /// </summary>
        Color GetEditColor(ColorSettingOptItem item) {
            return ColorTreeListBuilder.GetEditColor(item, Themes.ActiveTheme);
        }

        /// <summary>
        /// Picking a color explicitly clears both binding fields, so the item stops redirecting to
        /// another setting. Apply(Groups) then pushes the value into the live groups, and the
        /// redirection cell is set to null so it shows the editor's "No" text.
        /// </summary>
        void TransferControlsToOptItem(Color color) {
            TreeListNode node = trlColorGroups.FocusedNode;
            ColorSettingOptItem item = GetSettingItem(node);
            if (item == null) return;
            try {
                _UpdatingItem = true;
                item.Color = color;
                item.BindingColorGroup = null;
                item.BindingColorSetting = null;
                item.Apply(Groups);

                if (node != null) {
                    node.SetValue(cmnColor, color);
                    node.SetValue(cmnRedirection, null);
                }
            }
            catch (Exception e) {
                Log.SendException(e);
            }
            finally {
                _UpdatingItem = false;
            }
        }

        /// <summary>
        /// Makes the named scheme active and applies it to the live groups inside the _Updating
        /// flag and the change bracket, then refreshes the controls and focus. Empty names and a
        /// missing scheme collection do nothing, and exceptions are logged.
        /// </summary>
        void BuildNewTheme(String name) {
            try {
                if (String.IsNullOrEmpty(name))
                    return;
                if (Themes == null)
                    return;
                try {
                    _Updating = true;
                    BeginChanges();
                    Themes.SetActiveTheme(name, Groups);
                    Themes.ActiveTheme.Apply(Groups);
                }
                finally {
                    _Updating = false;
                    EndChanges();
                }
                // Runs only after _Updating is cleared above, because TransferOptionsToControls
                // returns immediately while that flag is set.
                TransferOptionsToControls();
                RestoreLastFocusedNode();
            }
            catch (Exception e) {
                Log.SendException(e);
            }
        }

        /// <summary>
        /// Resets the whole scheme collection to defaults, applies the resulting active scheme and
        /// marks it viewed; the control refresh runs inside the change bracket.
        /// </summary>
        void ResetToDefaults() {
            try {
                BeginChanges();
                Themes.ResetToDefaults(Groups);
                Themes.ActiveTheme.Apply(Groups);
                Themes.Viewed(Themes.ActiveTheme);
                TransferOptionsToControls();
                RestoreLastFocusedNode();
            }
            finally {
                EndChanges();
            }
        }

        /// <summary>
        /// Restores defaults for the active scheme only, then refreshes controls and focus within
        /// the change bracket.
        /// </summary>
        void ResetActiveThemeToDefaults() {
            try {
                BeginChanges();
                Themes.ActiveTheme.RestoreDefaults(Groups);
                TransferOptionsToControls();
                RestoreLastFocusedNode();
            }
            finally {
                EndChanges();
            }
        }

        ColorSettingOptItem GetFocusedSettingItem() {
            return GetSettingItem(trlColorGroups.FocusedNode);
        }

        ColorSettingOptGroup GetFocusedSettingGroup() {
            return GetSettingGroup(trlColorGroups.FocusedNode);
        }

        /// <summary>
        /// Resolves the group for any node: a setting node gives its parent group, a group node
        /// gives itself, and any other node gives the nearest ancestor tagged with a group. Returns
        /// null when no such node exists.
        /// </summary>
        ColorSettingOptGroup GetSettingGroup(TreeListNode node) {
            if (node == null) return null;
            ColorSettingOptItem item = GetSettingItem(node);
            if (item != null)
                return item.ParentGroup;
            ColorSettingOptGroup group = node.Tag as ColorSettingOptGroup;
            if (group != null)
                return group;
            for (node = node.ParentNode; node != null; node = node.ParentNode) {
                group = node.Tag as ColorSettingOptGroup;
                if (group != null)
                    return group;
            }
            return null;
        }

        ColorSettingOptItem GetSettingItem(TreeListNode node) {
            if (node == null) return null;
            return node.Tag as ColorSettingOptItem;
        }

        /// <summary>
        /// The preview is cleared first, so a failed or missing preview leaves the container empty.
        /// When a group node is focused, its first item, group[0], stands in for it. Invalidate
        /// sits in the finally so the container repaints after clearing in every case.
        /// </summary>
        void UpdatePreview() {
            ClearPreview();
            try {
                ColorSettingOptItem settingItem = GetFocusedSettingItem();
                if (settingItem == null) {
                    ColorSettingOptGroup group = GetFocusedSettingGroup();
                    if (group != null)
                        settingItem = group[0];
                }
                if (settingItem == null || settingItem.Provider == null) return;
                IColorSamplePreviewProvider previewProvider = settingItem.Provider.PreviewProvider;
                if (previewProvider == null)
                    return;
                Control preview = previewProvider.GetPreview(settingItem.Provider);
                SetPreviewControl(preview);
            }
            finally {
                previewContainer.Invalidate();
            }
        }

        void SetPreviewControl(Control control) {
            if (control == null)
                return;
            previewContainer.Controls.Add(control);
        }

        void ClearPreview() {
            previewContainer.Controls.Clear();
        }

        /// <summary>
        /// Searches the tree's nodes for the node whose group Name equals the given name; null or
        /// empty names give null.
        /// </summary>
        TreeListNode GetGroupNode(String name) {
            if (String.IsNullOrEmpty(name))
                return null;
            Predicate<TreeListNode> predicate = delegate(TreeListNode obj)
            {
                if (obj == null) return false;
                ColorSettingOptGroup item = obj.Tag as ColorSettingOptGroup;
                if (item == null) return false;
                return item.Name == name;
            };
            return TreeListNodeUtils.FindNode(trlColorGroups.Nodes, predicate);            
        }

        /// <summary>
        /// Searches only the given node collection, the group's own children, and matches on the
        /// item's Name.
        /// </summary>
        TreeListNode GetSettingNode(TreeListNodes nodes, string name) {
            if (String.IsNullOrEmpty(name))
                return null;
            Predicate<TreeListNode> predicate = delegate(TreeListNode obj)
            {
                if (obj == null) return false;
                ColorSettingOptItem item = obj.Tag as ColorSettingOptItem;
                if (item == null) return false;
                return item.Name == name;
            };
            return TreeListNodeUtils.FindNode(nodes, predicate);
        }

        /// <summary>
        /// Uses the names saved by StoreLastFocusedNode. Example: a saved group name that matches a
        /// node but an empty setting name gives no setting node, so the group node itself is
        /// focused; a group name with no matching node falls back to the first setting node.
        /// </summary>
        void RestoreLastFocusedNode() {
            TreeListNode groupNode = GetGroupNode(Themes.LastFocusedGroup);
            if (groupNode != null) {
                TreeListNode settingNode = GetSettingNode(groupNode.Nodes, Themes.LastFocusedSetting);
                settingNode = settingNode ?? groupNode;
                SetFocuse(settingNode);
            }
            else
                SetFocuseToFirstSettingNode();
        }

        /// <summary>
        /// Saves the focused group's name, plus an empty setting name when the focused node is a
        /// group rather than a setting, so restore then focuses the group itself.
        /// </summary>
        void StoreLastFocusedNode() {
            if (trlColorGroups.FocusedNode == null)
                return;
            ColorSettingOptGroup group = GetFocusedSettingGroup();
            if (group == null)
                return;
            Themes.LastFocusedGroup = group.Name;
            ColorSettingOptItem settingItem = GetFocusedSettingItem();
            Themes.LastFocusedSetting = settingItem != null ? settingItem.Name : String.Empty;
        }

        /// <summary>
        /// A focused setting is reset alone; a focused group is reset as a whole inside its
        /// provider's change bracket and then each child's cells are refreshed. Exceptions are
        /// logged.
        /// </summary>
        void RestoreDefaultsForFocusedNode() {
            try {
                ColorSettingOptItem item = GetFocusedSettingItem();
                if (item != null) {
                    try {
                        _UpdatingItem = true;
                        item.RestoreDefaults(Themes.ActiveTheme.Name, Groups);
                    }
                    finally {
                        _UpdatingItem = false;
                        // Called after the flag is cleared, because this overload sets and clears
                        // _UpdatingItem itself.
                        TransferOptItemToControls();
                    }
                }
                else {
                    ColorSettingOptGroup group = GetFocusedSettingGroup();
                    if (group != null) {
                        try {
                            _UpdatingItem = true;
                            group.Provider.BeginChange();
                            group.RestoreDefaults(Themes.ActiveTheme.Name, Groups);
                            group.Provider.EndChange();
                            foreach (ColorSettingOptItem childItem in group) {
                                TransferOptItemToControls(childItem);
                            }
                        }
                        finally {
                            _UpdatingItem = false;
                        }
                    }
                }
            }
            catch (Exception e) {
                Log.SendException(e);
            }
        }

        /// <summary>
        /// Reloads every scheme while _Updating is held, then clears it before OnPreparePage so
        /// TransferOptionsToControls inside can run.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
            try {
                _Updating = true;
                ColorSchemesEngine.Instance.ReloadAll();
            }
            finally {
                _Updating = false;
            }
            OnPreparePage();
        }

        /// <summary>
        /// Built once per preparation from the host's groups; it is an empty list, not null, when
        /// the host returns null or no groups.
        /// </summary>
        List<ColorSettingGroup> Groups {
            get {
                if (_Groups == null) {
                    _Groups = new List<ColorSettingGroup>();
                    var groups = CodeRush.Color.ColorSettingGroups;
                    if (groups != null && groups.Length > 0)
                        _Groups.AddRange(groups);
                }
                return _Groups;
            }
        }

        /// <summary>
        /// Not cached: each access reads the scheme collection the engine currently holds.
        /// </summary>
        ColorSchemes Themes {
            get { return ColorSchemesEngine.Instance.Themes; }
        }

        /// <summary>
        /// Group changes are committed before skin settings are written and schemes are saved.
        /// </summary>
        private void OptColorsAndThemes_CommitChanges(object sender, CommitChangesEventArgs ea) {
            OnCommitChanges();
            SaveOptions();
        }

        /// <summary>
        /// Raised by the options page when it is prepared.
        /// </summary>
        private void OptColorsAndThemes_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            // Any earlier subscription is removed first, so repeated preparations keep one handler.
            EventNexus.ColorSettingsChanged -= new ColorSettingsChangedEventHandler(EventNexus_ColorSettingsChanged);
            EventNexus.ColorSettingsChanged += new ColorSettingsChangedEventHandler(EventNexus_ColorSettingsChanged);
            OnPreparePage();
        }

        /// <summary>
        /// The group cache is dropped before anything reads Groups. LoadOptions runs before
        /// TransferOptionsToControls so the active scheme is synced before the combo boxes and the
        /// tree read it, and focus is restored before the preview is built from the focused node.
        /// </summary>
        void OnPreparePage() {
            _Groups = null;
            SkinSettings skinSettings = new SkinSettings();
            skinSettings.Read();
            InitControls(skinSettings);
            LoadOptions();
            TransferOptionsToControls();
            RestoreLastFocusedNode();
            UpdatePreview();
        }

        /// <summary>
        /// The skin controls are filled from a new SkinSettings that is never read, so they show
        /// its initial values rather than the stored ones; the schemes are then reset.
        /// </summary>
        private void OptColorsAndThemes_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            SkinSettings skinSettings = new SkinSettings();
            InitControls(skinSettings);
            if (Themes == null) return;
            ResetToDefaults();
        }

        /// <summary>
        /// Each group cancels its pending changes, the active scheme reloads from those groups, and
        /// the collection cancels its own changes, all under _Updating and the change bracket.
        /// </summary>
        private void OptColorsAndThemes_CancelChanges(object sender, OptionsPageStorageEventArgs ea) {
            try {
                _Updating = true;
                BeginChanges();
                RestoreValues();
                Themes.ActiveTheme.Load(_Groups);
                Themes.CancelChanges();
            }
            finally {
                EndChanges();
                _Updating = false;
            }
        }

        /// <summary>
        /// Ignored during loads, so rebuilding the tree does not overwrite the saved last-focused
        /// names; exceptions from the preview are logged here.
        /// </summary>
        private void trlColorGroups_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
            if (_Updating) return;
            try {
                StoreLastFocusedNode();
                UpdatePreview();
            }
            catch (Exception ex) { Log.SendException(ex); }
        }

        /// <summary>
        /// Choosing a scheme in the combo box switches the page to it.
        /// </summary>
        private void editSheme_SelectedValueChanged(object sender, EventArgs e) {
            if (_Updating || Themes == null || editSheme.SelectedItem == null)
                return;
            string newTheme = editSheme.SelectedItem.ToString();
            BuildNewTheme(newTheme);
        }

        /// <summary>
        /// Adjust-to-theme is switched off before the new scheme becomes active; the refresh in
        /// BuildNewTheme then unchecks the box and re-enables the scheme picker.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e) {
            if (_Updating) return;
            try {
                string name = GetSchemeNameForm.GetSchemeName(Themes);
                if (String.IsNullOrEmpty(name))
                    return;
                Themes.AdjustToVSTheme = false;
                BuildNewTheme(name);
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// The button is disabled for the default scheme by TransferOptionsToControls; the refresh
        /// afterwards rebuilds the lists and tree.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e) {
            try {
                Themes.DeleteActive();
                TransferOptionsToControls();
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Handles color changes raised outside the page. It is skipped during the page's own
        /// writes and loads, and when no active scheme is loaded. For each changed setting, the
        /// matching item in the active scheme is looked up by group and setting name, synced from
        /// the live setting, and its color cell updated.
        /// </summary>
        void EventNexus_ColorSettingsChanged(ColorSettingsChangedEventArgs e) {
            if (_UpdatingItem || _Updating || Themes == null || !Themes.IsActiveThemeLoaded)
                return;
            bool selectedNodeChanged = false;
            foreach (var setting in e.ChangedItems) {
                var optItem = Themes.ActiveTheme.GetColorSetting(e.Group.Name, setting.Name);
                if (optItem == null)
                    continue;
                optItem.Sync();
                var node = FindNode(optItem);
                if (node == null) continue;
                // Once any changed node is found focused, the flag stays true, so the preview is
                // rebuilt once at the end rather than per setting.
                if (!selectedNodeChanged) selectedNodeChanged = node.Focused;
                try {
                    _UpdatingItem = true;
                    node.SetValue(cmnColor, optItem.Color);
                }
                finally {
                    _UpdatingItem = false;
                }
            }
            if (selectedNodeChanged)
                UpdatePreview();
        }

        /// <summary>
        /// Compares each node's Tag by reference, so only the exact item instance placed in the
        /// tree is found.
        /// </summary>
        TreeListNode FindNode(ColorSettingOptItem item) {
            if (item == null)
                return null;
            Predicate<TreeListNode> predicate = delegate(TreeListNode node)
            {
                return node != null && node.Tag == item;
            };
            return TreeListNodeUtils.FindNode(trlColorGroups, predicate);
        }

        private void trlColorGroups_MouseDown(object sender, MouseEventArgs e) {
            m_RightButtonDown = e.Button == MouseButtons.Right;
        }

        /// <summary>
        /// The popup opens only when a right press ends over a cell. The hit node is focused first,
        /// so the menu actions work on it. The options-page item is enabled only when the preview
        /// provider is itself an options page. The reset caption uses the node's name text, so a
        /// node shown as "Braces" gives "Reset 'Braces' to defaults".
        /// </summary>
        private void trlColorGroups_MouseUp(object sender, MouseEventArgs e) {
            if (!m_RightButtonDown)
                return;
            TreeListHitInfo trlHitInfo = trlColorGroups.CalcHitInfo(new Point(e.X, e.Y));
            if(trlHitInfo.HitInfoType == HitInfoType.Cell) {
                trlColorGroups.FocusedNode = trlHitInfo.Node;
                ColorSettingOptItem settingItem = GetFocusedSettingItem();
                if (settingItem == null) {
                    ColorSettingOptGroup group = GetFocusedSettingGroup();
                    if (group != null)
                        settingItem = group[0];
                }
                bbtnShowOptionsPage.Enabled = 
                    settingItem != null && settingItem.Provider != null && 
                    settingItem.Provider.PreviewProvider is OptionsPage;
                string nodeText = trlHitInfo.Node.GetDisplayText(cmnNodes);
                bbtnResetToDefaults.Caption = String.Format("Reset '{0}' to defaults", nodeText);
                trlGroupsPopupMenu.ShowPopup(trlColorGroups.PointToScreen(new Point(e.X, e.Y)));
            }
            // Cleared on every right-button release, whether or not the popup opened.
            m_RightButtonDown = false;
        }

        private void bbtnResetToDefaults_ItemClick(object sender, ItemClickEventArgs e) {
            RestoreDefaultsForFocusedNode();
            UpdatePreview();
        }

        /// <summary>
        /// Uses the same group fallback as UpdatePreview and opens the options page whose type
        /// matches the preview provider.
        /// </summary>
        private void bbtnShowOptionsPage_ItemClick(object sender, ItemClickEventArgs e) {
            ColorSettingOptItem settingItem = GetFocusedSettingItem();
            if(settingItem == null) {
                ColorSettingOptGroup group = GetFocusedSettingGroup();
                if (group != null)
                    settingItem = group[0];
            }
            OptionsPage page = settingItem.Provider.PreviewProvider as OptionsPage;
            if (page != null)
                CodeRush.Options.Show(page.GetType());
        }

        /// <summary>
        /// Left collapses an expanded node that has children, and Right expands a collapsed one.
        /// </summary>
        private void trlColorGroups_KeyDown(object sender, KeyEventArgs e) {
            try {
                TreeListNode node = trlColorGroups.FocusedNode;
                if (node == null)
                    return;
                Keys keyCode = e.KeyCode;
                switch(keyCode) {
                    case Keys.Left:
                        if (node.Nodes.Count > 0 && node.Expanded)
                            node.Expanded = false;
                        break;
                    case Keys.Right:
                        if (node.Nodes.Count > 0 && !node.Expanded)
                            node.Expanded = true; 
                        break;
                }
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Does nothing when the stored flag already matches the box. Changing the flag can change
        /// ActiveThemeName; when it no longer equals the loaded scheme's name, the page switches to
        /// that scheme, otherwise it only refreshes. The preview is rebuilt only if the active name
        /// differs from the one read before the change.
        /// </summary>
        private void chkAdjustToVSTheme_CheckedChanged(object sender, EventArgs e) {
            try {
                if (_Updating || Themes == null)
                    return;
                if (Themes.AdjustToVSTheme == chkAdjustToVSTheme.Checked)
                    return;
                string activeTheme = Themes.ActiveThemeName;
                Themes.AdjustToVSTheme = chkAdjustToVSTheme.Checked;
                if (Themes.ActiveTheme != null &&
                    Themes.ActiveTheme.Name != Themes.ActiveThemeName) {
                    BuildNewTheme(Themes.ActiveThemeName);
                }
                else {
                    TransferOptionsToControls();
                    RestoreLastFocusedNode();
                }
                if (activeTheme != Themes.ActiveThemeName) {
                    UpdatePreview();
                }
            }
            catch (Exception ex) { Log.SendException(ex); }
        }

        /// <summary>
        /// Same pattern as the adjust-to-theme handler, driven by the dark scheme name: switch when
        /// the active name no longer matches the loaded scheme, and rebuild the preview only when
        /// the active name changed.
        /// </summary>
        private void cmbDark_SelectedValueChanged(object sender, EventArgs e) {
            try {
                if (_Updating || Themes == null || cmbDark.SelectedItem == null)
                    return;
                string activeTheme = Themes.ActiveThemeName;
                Themes.DarkThemeName = cmbDark.SelectedItem.ToString();
                if (Themes.ActiveTheme != null &&
                    Themes.ActiveTheme.Name != Themes.ActiveThemeName) {
                    BuildNewTheme(Themes.ActiveThemeName);
                }
                else {
                    TransferOptionsToControls();
                    RestoreLastFocusedNode();
                }
                if (activeTheme != Themes.ActiveThemeName) {
                    UpdatePreview();
                }
            }
            catch (Exception ex) { Log.SendException(ex); }
        }

        /// <summary>
        /// Same pattern for the light scheme name.
        /// </summary>
        private void cmbDefault_SelectedValueChanged(object sender, EventArgs e) {
            try {
                if (_Updating || Themes == null || cmbDefault.SelectedItem == null)
                    return;
                string activeTheme = Themes.ActiveThemeName;
                Themes.LightThemeName = cmbDefault.SelectedItem.ToString();
                if (Themes.ActiveTheme != null &&
                    Themes.ActiveTheme.Name != Themes.ActiveThemeName) {
                    BuildNewTheme(Themes.ActiveThemeName);
                }
                else {
                    TransferOptionsToControls();
                    RestoreLastFocusedNode();
                }
                if (activeTheme != Themes.ActiveThemeName) {
                    UpdatePreview();
                }
            }
            catch (Exception ex) { Log.SendException(ex); }
        }

        /// <summary>
        /// When skin adjustment is checked and the host supports it, all skin picker controls are
        /// disabled; otherwise the enable box stays usable and the name list, label and bonus box
        /// follow its check state. The bonus button's visibility is then recomputed.
        /// </summary>
        void EnableOrDisableSkinsPickerSection() {
            try {
                if (chkAdjustToVSTheme1.Checked && SkinHelper.CanAdjustToVSTheme()) {
                    cbSkinNames.Enabled = false;
                    chkEnableSkin.Enabled = false;
                    chkEnableBonusSkinks.Enabled = false;
                    lSkins.Enabled = false;
                }
                else {
                    cbSkinNames.Enabled = chkEnableSkin.Checked;
                    chkEnableSkin.Enabled = true;
                    lSkins.Enabled = chkEnableSkin.Checked;
                    chkEnableBonusSkinks.Enabled = chkEnableSkin.Checked;
                }
                ShowOrHideLoadBonusSkinsButton();
            }
            catch (Exception e) { Log.SendException(e); }
        }

        /// <summary>
        /// Lists every registered skin and selects the stored skin name when it is among them.
        /// </summary>
        void LoadSkinsComboBox(SkinSettings settings) {
            var activeSkinName = settings.SkinName;
            cbSkinNames.Properties.Items.Clear();
            foreach (DevExpress.ZenmeRix.Controls.Skins.SkinContainer skin in DevExpress.ZenmeRix.Controls.Skins.SkinManager.Default.Skins) {
                cbSkinNames.Properties.Items.Add(skin.SkinName);
                if (skin.SkinName == activeSkinName)
                    cbSkinNames.SelectedItem = activeSkinName;
            }
        }
        /// <summary>
        /// Copies the four stored skin values into the controls. The skin adjustment box is hidden
        /// when the host cannot adjust to the theme, and enable states are computed last, after all
        /// check states are set.
        /// </summary>
        void InitControls(SkinSettings settings) {
            chkEnableSkin.Checked = settings.EnableSkin;
            LoadSkinsComboBox(settings);
            cbSkinNames.Enabled = chkEnableSkin.Checked;
            chkAdjustToVSTheme1.Visible = SkinHelper.CanAdjustToVSTheme();
            chkAdjustToVSTheme1.Checked = settings.AdjustToVSTheme;
            chkEnableBonusSkinks.Checked = settings.EnableBonusSkins;
            EnableOrDisableSkinsPickerSection();
        }

        /// <summary>
        /// The skin name is null when the selection is not a string, for example when nothing is
        /// selected.
        /// </summary>
        void FromControls(SkinSettings settings) {
            settings.EnableSkin = chkEnableSkin.Checked;
            settings.SkinName = cbSkinNames.SelectedItem as string;
            settings.AdjustToVSTheme = chkAdjustToVSTheme1.Checked;
            settings.EnableBonusSkins = chkEnableBonusSkinks.Checked;
        }

        /// <summary>
        /// The load button shows only when skins and bonus skins are both enabled and bonus skins
        /// are not yet registered.
        /// </summary>
        void ShowOrHideLoadBonusSkinsButton() {
            if (chkEnableSkin.Checked && chkEnableBonusSkinks.Checked && !SkinHelper.BonusSkinsRegistered) {
                btnLoadBonusSkins.Visible = true;
            }
            else {
                btnLoadBonusSkins.Visible = false;
            }
        }
        void chkEnableSkin_CheckedChanged(object sender, EventArgs e) {
            EnableOrDisableSkinsPickerSection();
        }

        void chkAdjustToVSTheme1_CheckedChanged(object sender, EventArgs e) {
            EnableOrDisableSkinsPickerSection();
        }

        void chkEnableBonusSkinks_CheckedChanged(object sender, EventArgs e) {
            ShowOrHideLoadBonusSkinsButton();
        }

        /// <summary>
        /// After registering, the settings are read again and the skin list refilled so the new
        /// skins appear; exceptions are logged.
        /// </summary>
        void btnLoadBonusSkins_Click(object sender, EventArgs e) {
            if (chkEnableBonusSkinks.Checked) {
                try {
                    SkinHelper.RegisterBonusSkins();
                    SkinSettings skinSettings = new SkinSettings();
                    skinSettings.Read();
                    LoadSkinsComboBox(skinSettings);
                    btnLoadBonusSkins.Visible = false;
                }
                catch (Exception ex) { Log.SendException(ex); }
            }
        }

        private void bbtnRestoreDefaults_ItemClick(object sender, ItemClickEventArgs e) {
            ResetActiveThemeToDefaults();
        }

        /// <summary>
        /// Called for each cell to pick its editor. The name column keeps its default editor, and
        /// non-setting nodes such as groups get no custom editor. Setting nodes get a color picker,
        /// read-only for fixed values, and a button editor for redirection that shows "No" when
        /// empty and has its first button disabled for fixed values. A new editor and handler are
        /// created each time the event fires.
        /// </summary>
        private void trlColorGroups_CustomNodeCellEdit(object sender, GetCustomNodeCellEditEventArgs ea) {
            if (ea.Column == cmnNodes)
                return;
            var item = GetSettingItem(ea.Node);
            bool isOptionSettingItem = item != null;
            bool fixedValue = item != null && item.Provider != null && item.Provider.HasFixedValue;
            if (!isOptionSettingItem)
                ea.RepositoryItem = null;
            else if (ea.Column == cmnColor) {
                RepositoryItemColorPickEdit repository = new RepositoryItemColorPickEdit();
                ea.RepositoryItem = repository;
                if (fixedValue)
                    repository.ReadOnly = true;
                repository.ColorChanged += new EventHandler(riColorEdit_ColorChanged);
            }
            else if (ea.Column == cmnRedirection) {
                RepositoryItemButtonEdit repository = new RepositoryItemButtonEdit();
                ea.RepositoryItem = repository;
                repository.NullText = "No";
                if (fixedValue && repository.Buttons.Count > 0)
                    repository.Buttons[0].Enabled = false;
                repository.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
                repository.ButtonClick += new ButtonPressedEventHandler(redirectionEdit_ButtonClick);
            }
        }

        /// <summary>
        /// Ignored during the page's own writes; otherwise the picked color becomes the focused
        /// item's explicit color and the preview is rebuilt.
        /// </summary>
        private void riColorEdit_ColorChanged(object sender, EventArgs e) {
            if (_UpdatingItem || _Updating) return;
            ColorSettingOptItem optItem = GetFocusedSettingItem();
            ColorPickEdit colorEdit = sender as ColorPickEdit;
            if (colorEdit == null) return;
            TransferControlsToOptItem(colorEdit.Color);            
            UpdatePreview();
        }

        /// <summary>
        /// Ignored while a cell write is in progress and for settings with fixed values. On OK with
        /// a result, the item is bound to the result's group and name, applied to the live groups,
        /// and its cells and the preview are refreshed.
        /// </summary>
        private void redirectionEdit_ButtonClick(object sender, ButtonPressedEventArgs e) {
            if (_UpdatingItem)
                return;
            try {
                var focusedNode = trlColorGroups.FocusedNode;
                ColorSettingOptItem optItem = GetSettingItem(focusedNode);
                if (focusedNode == null || optItem == null)
                    return;
                if (optItem != null && optItem.Provider != null && optItem.Provider.HasFixedValue)
                    return; // Value can't be changed manually
                // Held for the whole dialog so cell writes do not trigger the page's own handlers;
                // the finally clears it on every exit, including early returns.
                _UpdatingItem = true;
                using (BindingDialog binding = new BindingDialog(Themes.ActiveTheme, optItem))
                if (binding.ShowDialog(this) == DialogResult.OK) {
                    ColorSettingOptItem resultBinding = binding.ResultBinding;
                    if (resultBinding == null)
                        return;
                    optItem.BindingColorGroup = resultBinding.ParentGroup.Name;
                    optItem.BindingColorSetting = resultBinding.Name;
                    optItem.Apply(Groups);
                    Color editColor = GetEditColor(optItem);
                    focusedNode.SetValue(cmnColor, editColor);
                    focusedNode.SetValue(cmnRedirection, optItem.GetBindingPath());
                    UpdatePreview();
                }
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
            finally {
                _UpdatingItem = false;
            }
        }
    }
}
