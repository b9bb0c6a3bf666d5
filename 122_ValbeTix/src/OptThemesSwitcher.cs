/*
 * Options page for picking, adding and deleting settings schemes, with a panel of quick-setting
 * controls gathered from other options pages. SetupPage fills the scheme combo, selects the active
 * scheme, and the first time through collects pages whose type supports quick settings. It groups
 * their visualizer controls by category and stacks the groups in a scrolling panel, each control
 * with a "…" button that opens its parent page. Switching a scheme goes through SchemesHelper,
 * reloads all options unless the combo is being filled, and prepares the providers again. Commit
 * and cancel compare against the scheme recorded when the page was prepared; a new scheme is a
 * copy of the current scheme folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace ValbeTix
{
    [UserLevel(UserLevel.NewUser)]
    public class OptThemesSwitcher : OptionsPage
    {
        #region OptThemesSwitcher.QuickSettings
        /// <summary>
        /// Maps each visualizer control back to its provider; PlaceGroup uses it to find the page
        /// that the "…" button should open.
        /// </summary>
        private Dictionary<Control, OptionsPageQuickSettingProvider> _Controls = new Dictionary<Control, OptionsPageQuickSettingProvider>();
        /// <summary>
        /// Providers in collection order; the prepare, commit and restore-defaults loops walk this
        /// list.
        /// </summary>
        private List<OptionsPageQuickSettingProvider> _QuickSettingProviders = new List<OptionsPageQuickSettingProvider>();
        /// <summary>
        /// Category name to its visualizer controls; PlaceControls draws one GroupControl per key.
        /// </summary>
        private Dictionary<string, List<Control>> _QuickSettingGroups = new Dictionary<string, List<Control>>();
        /// <summary>
        /// Provider to the FullName of the page that supplied it; the name becomes the Tag of that
        /// control's "…" button.
        /// </summary>
        private Dictionary<OptionsPageQuickSettingProvider, string> _ProvidersParentPages = new Dictionary<OptionsPageQuickSettingProvider, string>();
        /// <summary>
        /// Page FullName to provider, so an options-changed event can prepare only the providers of
        /// the pages that changed.
        /// </summary>
        private Dictionary<string, OptionsPageQuickSettingProvider> _OptionPageQuickSettingProviders = new Dictionary<string, OptionsPageQuickSettingProvider>();
        /// <summary>
        /// FullNames of the pages that contributed quick settings, checked against each
        /// changed-pages collection.
        /// </summary>
        private List<string> _NestedPages = new List<string>();

        #endregion

        /// <summary>
        /// Base for generated scheme names; GetUniqueThemeName appends 1, 2, … when a folder with
        /// the name already exists.
        /// </summary>
        const string STR_NewThemeBaseName = "NewScheme";
        /// <summary>
        /// Starting layout coordinates, copied into the running fields before each rebuild of the
        /// quick-settings panel.
        /// </summary>
        const int INT_LastGroupBottom = 10;
        const int INT_LastGroupRight = 10;
        const int INT_LastGroupLeft = 5;

        /// <summary>
        /// Running layout state: each new group goes 5 px below _LastGroupBottom, at x =
        /// _LastGroupLeft, which is also added to the group's height.
        /// </summary>
        int _LastGroupBottom;
        int _LastGroupRight;
        int _LastGroupLeft;
        /// <summary>
        /// Scheme that was active when the page was prepared, or "Default" when none was set;
        /// commit and cancel compare against it.
        /// </summary>
        string _InitialSchemeName;
        /// <summary>
        /// True while SetupPage fills and selects the combo, so the SelectedIndexChanged raised by
        /// that selection switches the scheme without reloading all options.
        /// </summary>
        bool _InitializingSchemesBox;

        private System.ComponentModel.IContainer components;
        private LabelControl lblChooseTheme;
        private ComboBoxEdit cmbThemeChooser;
        private SimpleButton btnAddNew;
        private SimpleButton btnDeleteTheme;
        private PanelControl pnlQuickSettings;

        public OptThemesSwitcher()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removes the OptionsChanged handler added in Initialize whatever the value of disposing,
        /// so the event no longer calls into a disposed page.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Subscribes to OptionsChanged so the page reacts when options are saved, including by
        /// other pages.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            EventNexus.OptionsChanged += EventNexus_OptionsChanged;
        }

        /// <summary>
        /// An empty category makes FullPath "\Settings schemes".
        /// </summary>
        public static string GetCategory()
        {
            return "";
        }

        public static string GetPageName()
        {
            return "Settings schemes";
        }

        /// <summary>
        /// Returns the nested page names found in the changed collection, in _NestedPages order;
        /// the result is empty until CollectControls has run.
        /// </summary>
        List<string> GetModifiedNestedOptionPages(OptionsPageCollection allChangedPages)
        {
            List<string> result = new List<string>();
            for (int i = 0; i < this._NestedPages.Count; i++)
            {
                string optsPage = this._NestedPages[i];
                if (allChangedPages.Contains(optsPage))
                    result.Add(optsPage);
            }
            return result;
        }

        /// <summary>
        /// If this page's own type changed, the whole page is set up again; otherwise only the
        /// providers of changed nested pages are prepared, and nothing happens when none changed.
        /// </summary>
        void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(GetType()))
            {
                SetupPage();
                return;
            }

            List<string> modifiedNestedOptionsPages = GetModifiedNestedOptionPages(ea.OptionsPages);
            if (modifiedNestedOptionsPages.Count == 0)
                return;

            SetupQuickSettingForModifiedPages(modifiedNestedOptionsPages);
        }

        /// <summary>
        /// Names with no registered provider, or with a null one, are skipped.
        /// </summary>
        void SetupQuickSettingForModifiedPages(List<string> modifiedNestedOptionsPages)
        {
            for (int i = 0; i < modifiedNestedOptionsPages.Count; i++)
            {
                OptionsPageQuickSettingProvider quickSettingProvider = null;
                if (_OptionPageQuickSettingProviders.TryGetValue(modifiedNestedOptionsPages[i], out quickSettingProvider))
                {
                    if (quickSettingProvider != null)
                        quickSettingProvider.OnPrepareControls();
                }
            }
        }

        void FillThemesComboBox()
        {
            // Clearing first keeps repeated calls from adding duplicate entries; items keep the
            // order returned by GetSchemesList.
            this.cmbThemeChooser.Properties.Items.Clear();

            List<string> schemesList = SchemesHelper.GetSchemesList();
            cmbThemeChooser.Properties.Items.AddRange(schemesList.ToArray());
        }

        /// <summary>
        /// Prepares the provider, then shows the visualizer directly on this page at (300, 300)
        /// rather than inside a group.
        /// </summary>
        void PlaceControl(Control settingVisualizer, OptionsPageQuickSettingProvider quickSettingProvider)
        {
            quickSettingProvider.OnPrepareControls();

            settingVisualizer.Left = 300;
            settingVisualizer.Top = 300;

            settingVisualizer.Parent = this;

            settingVisualizer.Visible = true;
        }

        /// <summary>
        /// Stores the provider's index in the control's Tag for ControlTagComparer. An empty
        /// category or null control is ignored, so that control is never placed, although its
        /// provider still takes part in prepare, commit and restore.
        /// </summary>
        void AddQuickSettingProviderToGroup(string category, Control settingVisualizer, int index)
        {
            if (string.IsNullOrEmpty(category) || settingVisualizer == null)
                return;

            List<Control> groupControls = null;
            if (_QuickSettingGroups.ContainsKey(category))
                groupControls = _QuickSettingGroups[category];
            else
            {
                groupControls = new List<Control>();
                _QuickSettingGroups.Add(category, groupControls);
            }

            settingVisualizer.Tag = index;
            groupControls.Add(settingVisualizer);
        }

        /// <summary>
        /// Rebuilds every map from scratch, creating one page instance per options page type. Types
        /// that are null or lack quick settings are skipped, as are pages that fail to instantiate
        /// and providers without a visualizer control.
        /// </summary>
        void CollectControls()
        {
            int optsPagesCount = CodeRush.Options.PageCount;
            this._Controls.Clear();
            this._QuickSettingProviders.Clear();
            this._ProvidersParentPages.Clear();
            this._QuickSettingGroups.Clear();
            this._OptionPageQuickSettingProviders.Clear();
            this._NestedPages.Clear();

            for (int i = 0; i < optsPagesCount; i++)
            {
                OptionsPageType pageType = CodeRush.Options[i];
                if (pageType == null || (!pageType.SupportsQuickSettings))
                    continue;

                OptionsPage optsPage = pageType.CreateInstance();
                if (optsPage == null)
                    continue;

                OptionsPageQuickSettingProvider quickSettingProvider = optsPage.QuickSettingProvider;
                if (quickSettingProvider == null || quickSettingProvider.SettingVisualizer == null)
                    continue;

                // Dictionary.Add throws on a duplicate key, so each visualizer control and each
                // page FullName must be unique across pages.
                _Controls.Add(quickSettingProvider.SettingVisualizer, quickSettingProvider);
                _QuickSettingProviders.Add(quickSettingProvider);

                string fullName = optsPage.FullName;
                _ProvidersParentPages.Add(quickSettingProvider, fullName);
                _OptionPageQuickSettingProviders.Add(fullName, quickSettingProvider);
                _NestedPages.Add(fullName);
                AddQuickSettingProviderToGroup(quickSettingProvider.Category, quickSettingProvider.SettingVisualizer, quickSettingProvider.Index);
            }
        }

        /// <summary>
        /// Sorts the group in place by Tag index and returns the sum of the control heights, which
        /// PlaceGroup uses to size the group box.
        /// </summary>
        void SortControls(List<Control> groupControls, out int groupHeight)
        {
            groupHeight = 0;

            groupControls.Sort(new ControlTagComparer());

            for (int i = 0; i < groupControls.Count; i++)
            {
                Control control = groupControls[i];
                groupHeight += control.Height;
            }
        }

        private class ControlTagComparer : IComparer<Control>
        {
            /// <summary>
            /// Unboxes both Tags as int, which holds for controls added by
            /// AddQuickSettingProviderToGroup; for example Tags 3, 1, 2 sort to 1, 2, 3.
            /// </summary>
            public int Compare(Control x, Control y)
            {
                int tag1 = (int)x.Tag;
                int tag2 = (int)y.Tag;
                if (tag1 > tag2)
                    return 1;
                if (tag1 == tag2)
                    return 0;
                return -1;
            }
        }

        /// <summary>
        /// Sizes and positions one group box below the previous one, then stacks its controls.
        /// Example: two controls of heights 20 and 30, DisplayRectangle.Top 20, controlsWidth 200
        /// and _LastGroupLeft 5 give height 5·2+50+20+10+5 = 95 and width 30+200+20 = 250. The
        /// panel width then becomes 290.
        /// </summary>
        void PlaceGroup(string groupName, List<Control> groupControls, int controlsWidth)
        {
            const int miscButtonWidth = 20;
            const int miscButtonHeight = 20;

            GroupControl groupControl = new GroupControl();
            groupControl.Text = groupName;
            groupControl.Visible = true;
            int groupHeight = 0;

            SortControls(groupControls, out groupHeight);
            pnlQuickSettings.Controls.Add(groupControl);
            int dimensionHAdjustment = 5 * groupControls.Count + groupHeight + groupControl.DisplayRectangle.Top;
            int innerDimensionWAdjustment = 30 + controlsWidth + miscButtonWidth;

            groupControl.Left = _LastGroupLeft;
            groupControl.Top = _LastGroupBottom + 5;
            groupControl.Width = innerDimensionWAdjustment;
            groupControl.Height = dimensionHAdjustment + 10 + _LastGroupLeft;
            // The panel width is reset for every group, so the last group placed decides it; all
            // groups share the same width.
            pnlQuickSettings.Width = groupControl.Width + 30 + 10;

            // Records where this group ends so the next group starts 5 px below it.
            _LastGroupBottom = groupControl.Bottom;
            _LastGroupRight = groupControl.Right;

            //Place group controls
            int top = groupControl.DisplayRectangle.Top;
            for (int i = 0; i < groupControls.Count; i++)
            {
                Control groupControl_MoreOptsLabel = groupControls[i];
                groupControl_MoreOptsLabel.Visible = true;
                // Each control sits 5 px below the previous control's bottom, starting at the top
                // of the group's display area, 10 px from the left.
                groupControl_MoreOptsLabel.Top = 5 + top;
                groupControl_MoreOptsLabel.Left = 10;
                top = groupControl_MoreOptsLabel.Bottom;
                groupControl.Controls.Add(groupControl_MoreOptsLabel);

                // Each control gets a "…" button that is right-aligned and vertically centred on
                // it. For example, a control of height 30 and the 20 px button give an offset of
                // (30−20)/2 = 5.
                SimpleButton btnMoreOptions = new SimpleButton();
                btnMoreOptions.Text = "…";
                btnMoreOptions.Click += btnShowMoreOptions_Click;
                btnMoreOptions.Width = miscButtonWidth;
                btnMoreOptions.Height = miscButtonHeight;
                btnMoreOptions.Left = groupControl.DisplayRectangle.Right - miscButtonWidth - 10;
                btnMoreOptions.Top = groupControl_MoreOptsLabel.Top + ((groupControl_MoreOptsLabel.Height - btnMoreOptions.Height) / 2);
                // This lookup succeeds because every grouped control was added to _Controls and
                // _ProvidersParentPages in the same CollectControls pass.
                OptionsPageQuickSettingProvider quickSettingsProvider = _Controls[groupControl_MoreOptsLabel];
                string parentPageFullPath = _ProvidersParentPages[quickSettingsProvider];

                btnMoreOptions.Tag = parentPageFullPath;
                groupControl.Controls.Add(btnMoreOptions);
            }
        }

        /// <summary>
        /// Returns the widest visualizer width, shared by all groups, or −1 when there are no
        /// controls.
        /// </summary>
        int GetMaxQuickSettingControlWidth()
        {
            int result = -1;
            foreach (Control control in _Controls.Keys)
            {
                if (control == null)
                    continue;

                if (control.Width > result)
                    result = control.Width;
            }

            return result;
        }

        void PlaceControls()
        {
            int maxControlWidth = GetMaxQuickSettingControlWidth();
            foreach (string groupName in _QuickSettingGroups.Keys)
            {
                List<Control> groupControls = _QuickSettingGroups[groupName];
                PlaceGroup(groupName, groupControls, maxControlWidth);
            }
        }

        /// <summary>
        /// Rebuilds the layout only while the panel is empty, so later calls keep the existing
        /// groups. Control values are prepared on every call.
        /// </summary>
        void CreateLandingPage()
        {
            if (pnlQuickSettings.Controls == null || pnlQuickSettings.Controls.Count == 0)
            {
                _LastGroupBottom = INT_LastGroupBottom;
                _LastGroupLeft = INT_LastGroupLeft;
                _LastGroupRight = INT_LastGroupRight;
                CollectControls();
                PlaceControls();
            }
            SetControlsValues();
        }

        /// <summary>
        /// Asks each provider to prepare its controls; SwitchScheme calls this after every switch
        /// so the controls follow the active scheme.
        /// </summary>
        void SetControlsValues()
        {
            for (int i = 0; i < _QuickSettingProviders.Count; i++)
                _QuickSettingProviders[i].OnPrepareControls();
        }

        void SetupPage()
        {
            // The flag is cleared in finally, so an exception while filling the combo cannot leave
            // scheme switches without a reload.
            _InitializingSchemesBox = true;
            try
            {
                FillThemesComboBox();

                string schemeName = ZenmeRixPaths.GetInstance().OptionsSchemeName;
                // With no active scheme name the first item is selected; a name missing from the
                // list makes IndexOf return −1.
                if (String.IsNullOrEmpty(schemeName))
                    cmbThemeChooser.SelectedIndex = 0;
                else
                    cmbThemeChooser.SelectedIndex = cmbThemeChooser.Properties.Items.IndexOf(schemeName);

                CreateLandingPage();
            }
            finally
            {
                _InitializingSchemesBox = false;
            }
        }

        /// <summary>
        /// Records the initial scheme after SetupPage, normalising an empty name to "Default" as
        /// CancelChanges does.
        /// </summary>
        void OptThemesSwitcher_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            SetupPage();
            _InitialSchemeName = ZenmeRixPaths.GetInstance().OptionsSchemeName;
            if (String.IsNullOrEmpty(_InitialSchemeName))
                _InitialSchemeName = "Default";
        }

        /// <summary>
        /// Tries "NewScheme", then "NewScheme1", "NewScheme2", … until no folder exists; if
        /// "NewScheme" and "NewScheme1" exist, the result is "NewScheme2".
        /// </summary>
        string GetUniqueThemeName()
        {
            string result = STR_NewThemeBaseName;

            string newThemePath = ZenmeRixPaths.GetInstance().GetSchemeFolderPath(result);
            int counter = 1;
            while (Directory.Exists(newThemePath))
            {
                result = STR_NewThemeBaseName + counter;
                newThemePath = ZenmeRixPaths.GetInstance().GetSchemeFolderPath(result);
                counter++;
            }

            return result;
        }

        /// <summary>
        /// Copies only the top-level files, keeping their names; File.Copy without overwrite throws
        /// if the destination file already exists.
        /// </summary>
        void CopyFiles(string source, string destination)
        {
            string[] files = Directory.GetFiles(source);
            if (files == null)
                return;

            for (int i = 0; i < files.Length; i++)
            {
                string currentFilePath = files[i];
                string fileNameOnly = Path.GetFileName(currentFilePath);
                File.Copy(files[i], Path.Combine(destination, fileNameOnly));
            }
        }

        /// <summary>
        /// Subfolders whose names begin with "_Scheme_" are left out of a scheme copy.
        /// </summary>
        bool IsSettingsThemeDirectory(string subDirectoryName)
        {
            return subDirectoryName.StartsWith("_Scheme_");
        }

        /// <summary>
        /// Recursively copies subfolders, creating missing destination folders and skipping
        /// "_Scheme_" folders at every level.
        /// </summary>
        void CopyDirectories(string source, string destination)
        {
            DirectoryInfo sourceDirectory = new DirectoryInfo(source);
            DirectoryInfo[] subDirectories = sourceDirectory.GetDirectories();
            if (subDirectories == null)
                return;

            for (int i = 0; i < subDirectories.Length; i++)
            {
                string subDirName = subDirectories[i].Name;
                if (IsSettingsThemeDirectory(subDirName))
                    continue;

                string destinationDir = Path.Combine(destination, subDirName);
                if (!Directory.Exists(destinationDir))
                    Directory.CreateDirectory(destinationDir);

                CopyFiles(subDirectories[i].FullName, destinationDir);
                CopyDirectories(subDirectories[i].FullName, destinationDir);
            }
        }

        void CopySettings(string source, string destination)
        {
            // A missing source copies nothing, leaving the destination folder as created.
            if (!Directory.Exists(source))
                return;

            CopyFiles(source, destination);
            CopyDirectories(source, destination);
        }

        /// <summary>
        /// Creates the target folder if needed and copies into it; the source folder is left in
        /// place.
        /// </summary>
        void MoveSettings(string currentThemePath, string newThemePath)
        {
            if (!Directory.Exists(newThemePath))
                Directory.CreateDirectory(newThemePath);

            CopySettings(currentThemePath, newThemePath);
        }

        /// <summary>
        /// Shows the name dialog with the generated name as its suggestion; an empty or null result
        /// makes AddNewThemeFromExisting stop.
        /// </summary>
        string GetThemeNamePrompt(string generatedNewThemeName)
        {
            return GetSchemeNameForm.GetSchemeName(generatedNewThemeName);
        }

        void btnShowMoreOptions_Click(object sender, EventArgs e)
        {
            SimpleButton clickedButton = sender as SimpleButton;
            if (clickedButton == null)
                return;

            // The Tag holds the parent page FullName set in PlaceGroup, which Options.Show opens.
            string parentPage = clickedButton.Tag as string;
            if (parentPage == null)
                return;

            CodeRush.Options.Show(parentPage);
        }

        /// <summary>
        /// Resolves the active scheme's folder, suggests a unique name and lets the user edit it.
        /// It then copies the folder, refills the combo and switches to the new scheme. An empty
        /// name stops before anything is written to disk.
        /// </summary>
        void AddNewThemeFromExisting()
        {
            string currentThemeName = ZenmeRixPaths.GetInstance().OptionsSchemeName;
            string currentThemePath = ZenmeRixPaths.GetInstance().GetSchemeFolderPath(currentThemeName);

            string newThemeName = GetUniqueThemeName();
            newThemeName = GetThemeNamePrompt(newThemeName);
            if (String.IsNullOrEmpty(newThemeName))
                return;

            string newThemePath = ZenmeRixPaths.GetInstance().GetSchemeFolderPath(newThemeName);

            MoveSettings(currentThemePath, newThemePath);
            FillThemesComboBox();
            SwitchScheme(newThemeName);
        }

        void btnAddNew_Click(object sender, EventArgs e)
        {
            AddNewThemeFromExisting();
        }

        /// <summary>
        /// Passes the commit to every collected provider.
        /// </summary>
        private void QuickSettingControlsCommitChanges()
        {
            for (int i = 0; i < _QuickSettingProviders.Count; i++)
                _QuickSettingProviders[i].OnCommitChanges();
        }

        /// <summary>
        /// Providers commit before any scheme switch, and the switch is called only when the
        /// combo's item differs from the scheme recorded at preparation.
        /// </summary>
        void OptThemesSwitcher_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            string selectedThemeName = this.cmbThemeChooser.SelectedItem.ToString();
            QuickSettingControlsCommitChanges();

            if (selectedThemeName != _InitialSchemeName)
                SchemesHelper.SwitchScheme(selectedThemeName);
        }

        /// <summary>
        /// Marks this options page as the scheme switcher.
        /// </summary>
        public override bool IsSchemeSwitcherPage
        {
            get
            {
                return true;
            }
        }

        private void QuickSettingControlsRestoreDefaults()
        {
            for (int i = 0; i < _QuickSettingProviders.Count; i++)
                _QuickSettingProviders[i].OnRestoreDefaults();
        }

        /// <summary>
        /// Deletes the selected scheme's folder recursively and switches to a neighbour; "Default"
        /// is never deleted. The index kept after refilling selects the next item, or the first
        /// item when the last was deleted. For example, with A, B, C, deleting B (index 1) selects
        /// C, and deleting C (index 2) selects A.
        /// </summary>
        void DeleteCurrentScheme()
        {
            const string strDefaultThemeName = "Default";

            string currentThemeName = cmbThemeChooser.Text;
            if (currentThemeName == strDefaultThemeName)
                return;

            string currentThemePath = ZenmeRixPaths.GetInstance().GetSchemeFolderPath(currentThemeName);

            int index = 0;
            int currentIndex = cmbThemeChooser.SelectedIndex;
            if (currentIndex >= (cmbThemeChooser.Properties.Items.Count - 1))
                index = 0;
            else
                index = currentIndex;

            Directory.Delete(currentThemePath, true);
            FillThemesComboBox();
            string newSelectedThemeName = cmbThemeChooser.Properties.Items[index].ToString();

            SwitchScheme(newSelectedThemeName);
        }

        void OptThemesSwitcher_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            QuickSettingControlsRestoreDefaults();
        }

        void btnDeleteTheme_Click(object sender, EventArgs e)
        {
            // Deletion happens only after the user confirms with Yes.
            if (MessageBox.Show("Delete current scheme?", "Delete scheme", MessageBoxButtons.YesNo) == DialogResult.Yes)
                DeleteCurrentScheme();
        }

        void cmbThemeChooser_TextChanged(object sender, EventArgs e)
        {
            // The button is disabled for "Default" and "FrictionFree"; DeleteCurrentScheme itself
            // refuses only "Default".
            btnDeleteTheme.Enabled = cmbThemeChooser.Text != "Default" && cmbThemeChooser.Text != "FrictionFree";
        }

        /// <summary>
        /// The wait cursor is restored in finally, even if ReloadAll throws.
        /// </summary>
        void ReloadOptions()
        {
            Cursor originalCursor = this.Cursor;
            try
            {
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                CodeRush.Options.ReloadAll();
            }
            finally
            {
                this.Cursor = originalCursor;
            }
        }

        /// <summary>
        /// This also fires when SetupPage sets SelectedIndex; _InitializingSchemesBox then
        /// suppresses the reload inside SwitchScheme.
        /// </summary>
        void cmbThemeChooser_SelectedIndexChanged(object sender, EventArgs e)
        {
            string selectedThemeName = this.cmbThemeChooser.SelectedItem.ToString();
            SwitchScheme(selectedThemeName);
        }


        /// <summary>
        /// Order matters: the scheme is switched, options are reloaded unless initializing, and
        /// then providers prepare their controls against the new settings.
        /// </summary>
        private void SwitchScheme(string schemeName)
        {
            SchemesHelper.SwitchScheme(schemeName);
            if (!_InitializingSchemesBox)
                ReloadOptions();
            SetControlsValues();
        }


        void OptThemesSwitcher_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            // An empty active name counts as "Default", matching how _InitialSchemeName was
            // normalised, so the comparison does not report a false change.
            string lastModifiedSchemeName = ZenmeRixPaths.GetInstance().OptionsSchemeName;
            if (String.IsNullOrEmpty(lastModifiedSchemeName))
                lastModifiedSchemeName = "Default";

            // Switches back and reloads only when the active scheme differs from the one present
            // when the page was prepared.
            if (lastModifiedSchemeName != _InitialSchemeName)
            {
                SchemesHelper.SwitchScheme(_InitialSchemeName);
                ReloadOptions();
            }
        }

        /// <summary>
        /// Builds the scheme controls and the scrolling quick-settings panel, and wires the page's
        /// prepare, commit, cancel and restore-defaults events to this class's handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblChooseTheme = new LabelControl();
            this.cmbThemeChooser = new ComboBoxEdit();
            this.btnAddNew = new SimpleButton();
            this.btnDeleteTheme = new SimpleButton();
            this.pnlQuickSettings = new PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // lblChooseTheme
            // 
            this.lblChooseTheme.AutoSize = true;
            this.lblChooseTheme.Location = new System.Drawing.Point(25, 22);
            this.lblChooseTheme.Name = "lblChooseTheme";
            this.lblChooseTheme.Size = new System.Drawing.Size(87, 13);
            this.lblChooseTheme.TabIndex = 0;
            this.lblChooseTheme.Text = "Current scheme:";
            // 
            // cmbThemeChooser
            // 
            this.cmbThemeChooser.Location = new System.Drawing.Point(28, 38);
            this.cmbThemeChooser.Name = "cmbThemeChooser";
            this.cmbThemeChooser.Size = new System.Drawing.Size(255, 21);
            this.cmbThemeChooser.TabIndex = 1;
            this.cmbThemeChooser.SelectedIndexChanged += new EventHandler(this.cmbThemeChooser_SelectedIndexChanged);
            this.cmbThemeChooser.TextChanged += new EventHandler(this.cmbThemeChooser_TextChanged);
            // 
            // btnAddNew
            // 
            this.btnAddNew.Location = new System.Drawing.Point(28, 65);
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(117, 23);
            this.btnAddNew.TabIndex = 2;
            this.btnAddNew.Text = "Add new scheme...";
            this.btnAddNew.Click += new EventHandler(this.btnAddNew_Click);
            // 
            // btnDeleteTheme
            // 
            this.btnDeleteTheme.Location = new System.Drawing.Point(166, 65);
            this.btnDeleteTheme.Name = "btnDeleteTheme";
            this.btnDeleteTheme.Size = new System.Drawing.Size(117, 23);
            this.btnDeleteTheme.TabIndex = 3;
            this.btnDeleteTheme.Text = "Delete scheme";
            this.btnDeleteTheme.Click += new EventHandler(this.btnDeleteTheme_Click);
            // 
            // pnlQuickSettings
            // 
            this.pnlQuickSettings.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.pnlQuickSettings.AutoScroll = true;
            this.pnlQuickSettings.Location = new System.Drawing.Point(20, 94);
            this.pnlQuickSettings.Name = "pnlQuickSettings";
            this.pnlQuickSettings.Size = new System.Drawing.Size(540, 369);
            this.pnlQuickSettings.TabIndex = 4;
            // 
            // OptThemesSwitcher
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.pnlQuickSettings);
            this.Controls.Add(this.btnDeleteTheme);
            this.Controls.Add(this.btnAddNew);
            this.Controls.Add(this.cmbThemeChooser);
            this.Controls.Add(this.lblChooseTheme);
            this.Name = "OptThemesSwitcher";
            this.Size = new System.Drawing.Size(572, 507);
            this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptThemesSwitcher_CommitChanges);
            this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptThemesSwitcher_PreparePage);
            this.CancelChanges += new OptionsPage.CancelChangesEventHandler(this.OptThemesSwitcher_CancelChanges);
            this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptThemesSwitcher_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Storage is keyed by this page's category and page name.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get
            {
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
        }

        public override string Category
        {
            get
            {
                return GetCategory();
            }
        }

        public override string PageName
        {
            get
            {
                return GetPageName();
            }
        }

        /// <summary>
        /// With the empty category this yields "\Settings schemes".
        /// </summary>
        public static string FullPath
        {
            get
            {
                return GetCategory() + "\\" + GetPageName();
            }
        }

        /// <summary>
        /// Opens this page by running the "Options" command with FullPath; "new" hides the
        /// inherited Show.
        /// </summary>
        public static new void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }
    }
}
