/*
 * A settings page that loads ImportNamespaceOptions from the storage given to PreparePage, keeps
 * it in _Options, and saves the same object back in CommitChanges. Control handlers change
 * _Options, and UpdateUI then redraws the controls from it. UpdateUI ends by rebuilding the
 * symbols-location list, and each node's Tag holds its SymbolsLocation. Focus changes record the
 * selected location, which decides whether Edit and Delete are enabled. PreparePage must run
 * before any handler, because _Options is null until it does.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using System;
using System.IO;
using System.Windows.Forms;

namespace CR_ImportNamespace.UI
{
    [UserLevel(UserLevel.NewUser)]
    public partial class OptImportNamespace : OptionsPage
    {
        /// <summary>
        /// Null until PreparePage loads it. UpdateUI and the handlers dereference it without
        /// checking.
        /// </summary>
        ImportNamespaceOptions _Options;

        public OptImportNamespace()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keyed by the category and page name that ImportNamespaceOptions reports, so it reads the
        /// settings this page commits.
        /// </summary>
        public static DevExpress.CodeRush.Core.DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }
        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }
        /// <summary>
        /// Category and page name joined by a backslash; Show passes this to the Options command to
        /// open this page.
        /// </summary>
        public static string FullPath { get { return GetCategory() + @"\" + GetPageName(); } }

        public static void Show() { CodeRush.Command.Execute("Options", FullPath); }

        protected override void Initialize() { base.Initialize(); }

        /// <summary>
        /// The icon follows the location's Enabled flag, and ChangeStateImage calls this after each
        /// toggle so the two stay in step.
        /// </summary>
        int GetStateImageIndex(SymbolsLocation item) { return item.Enabled ? 165 : 167; }

        /// <summary>
        /// Rebuilds every node from _Options on each call, so list changes appear only after this
        /// runs.
        /// </summary>
        void UpdateSymbolsLocationList()
        {
            try
            {
                // The unbound load wraps the clear and the appends, and the finally calls
                // EndUnboundLoad even if adding a node throws.
                tlSymbolsLocationList.BeginUnboundLoad();
                tlSymbolsLocationList.Nodes.Clear();
                foreach (SymbolsLocation item in _Options.SymbolsLocationList)
                {
                    // Parent -1 adds the node at root level, and the values fill the Name and
                    // Description columns in order.
                    TreeListNode node = tlSymbolsLocationList.AppendNode(new object[] { item.Name, item.Description }, -1);
                    node.StateImageIndex = GetStateImageIndex(item);
                    node.Tag = item;
                }
                // For example, a 576-pixel list gives Name 172 pixels (576 × 0.3 = 172.8,
                // truncated) and Description the remaining 404.
                int desiredWidthPercent = 30;
                colName.Width = (int)(tlSymbolsLocationList.Width * (desiredWidthPercent / 100f));
                colDescription.Width = tlSymbolsLocationList.Width - colName.Width;
                // Clearing the sort keeps nodes in the order of SymbolsLocationList.
                colName.SortOrder = SortOrder.None;
            }
            finally
            {
                tlSymbolsLocationList.EndUnboundLoad();
            }
            UpdateSymbolsLocationButtons();
            tlSymbolsLocationList.Enabled = _Options.Enabled;
            lbSymbolLocations.Enabled = _Options.Enabled;
        }

        /// <summary>
        /// Edit and Delete need the page enabled and a selected location that is not a system one;
        /// Add needs only the page enabled.
        /// </summary>
        void UpdateSymbolsLocationButtons()
        {
            bool enableButtons = _Options.Enabled && SelectedSymbolsLocation != null && !SelectedSymbolsLocation.System;
            btnEditCustom.Enabled = enableButtons;
            btnDeleteCustom.Enabled = enableButtons;
            btnAddCustom.Enabled = _Options.Enabled;
        }

        /// <summary>
        /// Toggles the object held in Tag, which is the instance taken from SymbolsLocationList, so
        /// the change is saved with the options. A node without a SymbolsLocation is ignored.
        /// </summary>
        void ChangeStateImage(TreeListNode node)
        {
            if (node == null)
                return;
            SymbolsLocation symbolLocation = node.Tag as SymbolsLocation;
            if (symbolLocation == null)
                return;
            symbolLocation.Enabled = !symbolLocation.Enabled;
            node.Tag = symbolLocation;
            node.StateImageIndex = GetStateImageIndex(symbolLocation);
            node.Selected = true;
        }

        public static string GetCategory() { return ImportNamespaceOptions.GetCategory(); }
        public static string GetPageName() { return ImportNamespaceOptions.GetPageName(); }

        const string STR_CurrentCacheSize = "Current cache size: {0} MB";

        /// <summary>
        /// When the page-level Enabled flag is off, every dependent control is greyed out.
        /// </summary>
        public void UpdateUI()
        {
            cbxEnabled.Checked = _Options.Enabled;
            lbCacheLocation.Enabled = _Options.Enabled;
            edCacheLocation.Enabled = _Options.Enabled;
            cbxUseAliasForNestedType.Enabled = _Options.Enabled;
            cbxEnableNotificationsInTheStatusBar.Enabled = _Options.Enabled;
            edCacheLocation.Text = _Options.CacheLocation;
            cbxUseAliasForNestedType.Checked = _Options.UseAliasForNestedType;
            cbxEnableNotificationsInTheStatusBar.Checked = _Options.EnableNotificationsInTheStatusBar;
            const double ConvertBytesToMbFactor = 1024 * 1024;
            // Bytes are converted to megabytes with two decimals, so 5,242,880 bytes shows as
            // 5.00, formatted in the current culture.
            var cacheSize = _Options.GetCurrentCacheSize() / ConvertBytesToMbFactor;
            lbCurrentCacheSize.Text = String.Format(STR_CurrentCacheSize, cacheSize.ToString("0.00"));

            UpdateSymbolsLocationList();
        }

        SymbolsLocation _SelectedSymbolsLocation;
        public SymbolsLocation SelectedSymbolsLocation { get { return _SelectedSymbolsLocation; } }

        /// <summary>
        /// Nothing happens when no location is selected or the selected one is a system location.
        /// The page refreshes only when the dialog returns OK.
        /// </summary>
        void EditSelectedSymbolLocation()
        {
            SymbolsLocation locationToEdit = SelectedSymbolsLocation;
            if (locationToEdit == null || locationToEdit.System)
                return;
            EditSymbolLocation editor = new EditSymbolLocation();
            editor.SymbolsLocation = locationToEdit;
            if (editor.ShowDialog() == DialogResult.OK)
                UpdateUI();
        }

        void OptImportNamespace_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            ImportNamespaceOptions.Save(ea.Storage, _Options);
        }

        void OptImportNamespace_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            _Options = ImportNamespaceOptions.Load(ea.Storage);
            UpdateUI();
        }

        /// <summary>
        /// Starts from the defaults but carries over the user's non-system locations, appended to
        /// the new list. Their Enabled flag is set to false on the existing objects before they are
        /// added.
        /// </summary>
        void OptImportNamespace_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            ImportNamespaceOptions newOptions = ImportNamespaceOptions.Default;
            foreach (SymbolsLocation symbolsLocation in _Options.SymbolsLocationList)
                if (!symbolsLocation.System)
                {
                    symbolsLocation.Enabled = false;
                    newOptions.AddSymbolsLocation(symbolsLocation);
                }

            _Options = newOptions;
            UpdateUI();
        }

        /// <summary>
        /// A full refresh is needed because this flag enables or disables the other controls.
        /// </summary>
        void cbxEnabled_CheckedChanged(object sender, EventArgs e)
        {
            _Options.Enabled = cbxEnabled.Checked;
            UpdateUI();
        }

        /// <summary>
        /// Only stores the value; no other control depends on it, so there is no refresh.
        /// </summary>
        void cbxUseAliasForNestedType_CheckedChanged(object sender, EventArgs e)
        {
            _Options.UseAliasForNestedType = cbxUseAliasForNestedType.Checked;
        }

        void cbxEnableNotificationsInTheStatusBar_CheckedChanged(object sender, EventArgs e)
        {
            _Options.EnableNotificationsInTheStatusBar = cbxEnableNotificationsInTheStatusBar.Checked;
        }

        void edCacheLocation_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // The stored location may contain environment variables; an empty path is passed on
            // as is, while a malformed path makes GetFullPath throw before the dialog opens.
            string path = Environment.ExpandEnvironmentVariables(edCacheLocation.Text);
            if (!String.IsNullOrWhiteSpace(path))
                path = Path.GetFullPath(path);
            folderBrowserDialog.SelectedPath = path;
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                _Options.CacheLocation = folderBrowserDialog.SelectedPath;
                UpdateUI();
            }
        }

        /// <summary>
        /// The service is finalized before the cache is cleared, and the finally restarts it with a
        /// null argument even if clearing throws.
        /// </summary>
        void btnClearCache_Click(object sender, EventArgs e)
        {
            try
            {
                ImportNamespace.FinalizeService();
                _Options.ClearCache();
                UpdateUI();
            }
            finally
            {
                ImportNamespace.InitializeService(null);
            }
        }

        void btnEdit_Click(object sender, EventArgs e)
        {
            EditSelectedSymbolLocation();
        }

        /// <summary>
        /// The new custom location joins the options only when the dialog returns OK; on Cancel it
        /// is discarded.
        /// </summary>
        private void btnAddCustom_Click(object sender, EventArgs e)
        {
            EditSymbolLocation editor = new EditSymbolLocation();
            SymbolsLocation location = SymbolsLocation.CreateCustom();
            editor.SymbolsLocation = location;
            if (editor.ShowDialog() == DialogResult.OK)
            {
                _Options.AddSymbolsLocation(location);
                UpdateUI();
            }
        }

        /// <summary>
        /// This button is enabled only while a non-system location is selected.
        /// </summary>
        private void btnDeleteCustom_Click(object sender, EventArgs e)
        {
            _Options.DeleteSymbolsLocation(SelectedSymbolsLocation);
            UpdateUI();
        }

        /// <summary>
        /// Stores the focused node's location for Edit, Delete and the button states; it becomes
        /// null when no node is focused.
        /// </summary>
        void tlSymbolsLocationList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            _SelectedSymbolsLocation = e.Node != null ? e.Node.Tag as SymbolsLocation : null;
            UpdateSymbolsLocationButtons();
        }

        void tlSymbolsLocationList_StateImageClick(object sender, NodeClickEventArgs e)
        {
            if (e.Node == null)
                return;
            ChangeStateImage(e.Node);
        }

        /// <summary>
        /// Pressing the space bar toggles the focused node, the same as clicking its state image.
        /// </summary>
        void tlSymbolsLocationList_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ' ')
                ChangeStateImage(tlSymbolsLocationList.FocusedNode);
        }

        void tlSymbolsLocationList_DoubleClick(object sender, EventArgs e)
        {
            EditSelectedSymbolLocation();
        }
    }
}
