/*
 * An options page that loads FeatureAdvisorOptions from storage into the private _Options field,
 * copies it into the controls through UpdateUI, and writes each control change straight back into
 * _Options. Nothing reaches storage until CommitChanges saves _Options. PreparePage and
 * HandleOptionsChanged reload it from storage, and RestoreDefaults replaces it with
 * FeatureAdvisorOptions.Default. Suppressed tips are shown as a two-level tree of categories and
 * names, and the Delete menu item removes one entry and rebuilds that tree.
 */
using DevExpress.CodeRush.Core;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using System.Drawing;

namespace FeatureAdvisor {
    [UserLevel(UserLevel.NewUser)]
    public partial class OptFeatureAdvisor : OptionsPage {
        /// <summary>
        /// Working copy that every control handler edits; it is assigned by PreparePage,
        /// HandleOptionsChanged and RestoreDefaults.
        /// </summary>
        FeatureAdvisorOptions _Options;

        public OptFeatureAdvisor() {
            InitializeComponent();
        }

        /// <summary>
        /// Looked up anew on each access, using the same category and page name as this page.
        /// </summary>
        public static DecoupledStorage Storage { get { return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }

        public override string Category { get { return OptFeatureAdvisor.GetCategory(); } }
        public override string PageName { get { return OptFeatureAdvisor.GetPageName(); } }
        /// <summary>
        /// The category and page name joined by a backslash, which Show passes to the "Options"
        /// command to open this page.
        /// </summary>
        public static string FullPath { get { return GetCategory() + @"\" + GetPageName(); } }
        public static void Show() {
            CodeRush.Command.Execute("Options", FullPath);
        }
        protected override void Initialize() {
            base.Initialize();
        }
        public static string GetCategory() {
            return AdvisingHelper.GetOptionCategory();
        }
        public static string GetPageName() {
            return AdvisingHelper.GetOptionPageName();
        }
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
            this._Options = FeatureAdvisorOptions.Load(ea.Storage);
            UpdateUI();
        }
        /// <summary>
        /// A single Enabled flag turns every setting control on or off, and the method ends by
        /// rebuilding the suppressed-tips tree from _Options.
        /// </summary>
        public void UpdateUI() {
            cbxEnabled.Checked = _Options.Enabled;
            lbxAdvisorHistorySize.Enabled = _Options.Enabled;
            edAdvisorHistorySize.Enabled = _Options.Enabled;
            lbxItemsInTheHistory.Enabled = _Options.Enabled;
            cbxAlwaysShowNotificationBar.Enabled = _Options.Enabled;
            cbxFilterBasedOnFeatureStatistics.Enabled = _Options.Enabled;

            lbNotificationStyle.Enabled = _Options.Enabled;
            rbtnMargin.Enabled = _Options.Enabled;
            rbtnSmallIcon.Enabled = _Options.Enabled;
            rbtnStatusBar.Enabled = _Options.Enabled;

            edAdvisorHistorySize.Value = _Options.MaxHistorySize;
            cbxAlwaysShowNotificationBar.Checked = _Options.AlwaysShowNotificationBar;
            cbxFilterBasedOnFeatureStatistics.Checked = _Options.FilterBasedOnFeatureStatistics;

            // All three buttons share radio group 1, so at most one of them ends up checked, the
            // one matching Notification.
            rbtnMargin.Checked = _Options.Notification == FeatureAdvisorNotification.Margin;
            rbtnStatusBar.Checked = _Options.Notification == FeatureAdvisorNotification.StatusBar;
            rbtnSmallIcon.Checked = _Options.Notification == FeatureAdvisorNotification.SmallIcon;

            UpdateDontShow(true);
        }
        /// <summary>
        /// All three radio handlers call this, because each change raises events on both the button
        /// being unchecked and the one being checked. If no button is checked, Notification keeps
        /// its old value.
        /// </summary>
        void UpdateOptNotification() {
            if (rbtnMargin.Checked)
                _Options.Notification = FeatureAdvisorNotification.Margin;
            else if (rbtnStatusBar.Checked)
                _Options.Notification = FeatureAdvisorNotification.StatusBar;
            else if (rbtnSmallIcon.Checked)
                _Options.Notification = FeatureAdvisorNotification.SmallIcon;
        }
        /// <summary>
        /// The list is usable only when the advisor is enabled and statistics filtering is off. The
        /// filter checkbox calls this with reloadItems false, so it only toggles the enabled state.
        /// </summary>
        void UpdateDontShow(bool reloadItems = false) {
            bool enabled = this.cbxEnabled.Checked && !cbxFilterBasedOnFeatureStatistics.Checked;
            lbSupressedTips.Enabled = enabled;
            tlDontShowItems.Enabled = enabled;
            if (reloadItems)
                UdateDontShowItems();
        }
        /// <summary>
        /// Each category gets one parent node, tracked in the dictionary. For example, items (A,x),
        /// (B,y), (A,z) give A with children x and z, then B with child y, in the order categories
        /// first appear.
        /// </summary>
        void UdateDontShowItems() {
            tlDontShowItems.ClearNodes();
            Dictionary<string, TreeListNode> groups = new Dictionary<string, TreeListNode>();
            foreach (DontShowItem item in _Options.DontShowItems) {
                TreeListNode group; 
                if (!groups.TryGetValue(item.Category, out group) || group == null) {
                    group = tlDontShowItems.AppendNode(new string[] { item.Category }, null);
                    groups.Add(item.Category, group);
                }
                tlDontShowItems.AppendNode(new string[] { item.Name }, group);
            }
        }
        /// <summary>
        /// UpdateUI reruns so every dependent control follows the new Enabled state.
        /// </summary>
        void cbxEnabled_CheckedChanged(object sender, System.EventArgs e) {
            _Options.Enabled = cbxEnabled.Checked;
            UpdateUI();
        }
        /// <summary>
        /// The designer limits the spin editor to 5 through 100, so the cast to int gets a whole
        /// value in that range.
        /// </summary>
        void edAdvisorHistorySize_EditValueChanged(object sender, System.EventArgs e) {
            _Options.MaxHistorySize = (int) edAdvisorHistorySize.Value;
        }
        void rbtnMargin_CheckedChanged(object sender, System.EventArgs e) {
            UpdateOptNotification();
        }
        void rbtnStatusBar_CheckedChanged(object sender, System.EventArgs e) {
            UpdateOptNotification();
        }
        void rbtnSmallIcon_CheckedChanged(object sender, System.EventArgs e) {
            UpdateOptNotification();
        }
        void cbxAlwaysShowNotificationBar_CheckedChanged(object sender, System.EventArgs e) {
            _Options.AlwaysShowNotificationBar = cbxAlwaysShowNotificationBar.Checked;
        }
        void cbxFilterBasedOnFeatureStatistics_CheckedChanged(object sender, System.EventArgs e) {
            _Options.FilterBasedOnFeatureStatistics = cbxFilterBasedOnFeatureStatistics.Checked;
            UpdateDontShow();
        }
        /// <summary>
        /// This is the only place _Options is written to storage.
        /// </summary>
        void OptFeatureAdvisor_CommitChanges(object sender, CommitChangesEventArgs ea) {
            FeatureAdvisorOptions.Save(ea.Storage, _Options);
        }
        void OptFeatureAdvisor_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            _Options = FeatureAdvisorOptions.Load(ea.Storage);
            UpdateUI();
        }
        void OptFeatureAdvisor_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            _Options = FeatureAdvisorOptions.Default;
            UpdateUI();
        }
        /// <summary>
        /// Hit-tests at the context menu's screen location, converted to tree coordinates. The
        /// result is null when no node lies under that point.
        /// </summary>
        TreeListNode GetActiveTreListNode() {
            Point p = treeListMenuStrip.Location;
            p = tlDontShowItems.PointToClient(p);
            return tlDontShowItems.CalcHitInfo(p).Node;
        }
        void tsmiDelete_Click(object sender, System.EventArgs e) {
            TreeListNode node = GetActiveTreListNode();
            if (node == null)
                return;
            string item = node.GetValue(0) as string;
            // A top-level category node has no parent, so group becomes empty and the category
            // caption is passed as the item.
            string group = node.ParentNode != null ? node.ParentNode.GetValue(0) as string : string.Empty;
            if (item != null && group != null) {
                _Options.RemoveDontShowItem(group, item);
                UdateDontShowItems();
            }
        }
    }
}
