/*
 * Hosts the advice history as a CodeRush tool window. It tracks whether the window is shown,
 * refreshes the history control when shown and clears its selection when hidden. It also builds a
 * context menu whose items act on the shared FeatureAdvisorHistory singleton. InitializePlugIn
 * stores this instance in a static field and subscribes both the window and its control to hint
 * appearance changes, and FinalizePlugIn removes both subscriptions. ShowContextMenu remembers the
 * advice it was opened for, so the "Don't show this tip" handler later acts on that same advice.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

using EnvDTE;
namespace FeatureAdvisor {
    [Title("Advisor History"), Guid("17f732d1-2971-4bf8-a0f1-b597ad5af9b4")]
    public partial class FeatureAdvisorHistoryWindow : ToolWindowPlugIn {

        /// <summary>
        /// Caller-supplied handler currently attached to the Goto Code item, kept so it can be
        /// detached before the menu is shown again.
        /// </summary>
        EventHandler _EhGotoCode;
        bool _IsVisible = false;
        /// <summary>
        /// Advice the menu was last opened for; null when the menu was opened by a right-click on
        /// the history control.
        /// </summary>
        FeatureAdvice _ActiveAdvice;
        static FeatureAdvisorHistoryWindow _Instance;

        /// <summary>
        /// Performs the main PlugIn setup responsibility.
        /// </summary>
        public override void InitializePlugIn() {
            base.InitializePlugIn();

            // Lets the static Instance property return this host-created window instead of
            // building a new one.
            _Instance = this;
            CodeRush.Hints.Appearance.SubscribeToChanges(this, this.ehHintsAppearanceChanged);
            CodeRush.Hints.Appearance.SubscribeToChanges(historyCtrl, historyCtrl.ehHintsAppearanceChanged);
        }
        
        /// <summary>
        /// Performs PlugIn teardown when Visual Studio unloads.
        /// </summary>
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
            if (CodeRush.Hints != null) {
                CodeRush.Hints.Appearance.UnsubscribeFromChanges(ehHintsAppearanceChanged);
                CodeRush.Hints.Appearance.UnsubscribeFromChanges(historyCtrl.ehHintsAppearanceChanged);
            }
        }

        public bool IsVisible {
            get { return _IsVisible; }
        }

        /// <summary>
        /// Returns the instance stored by InitializePlugIn; if none is stored yet it constructs
        /// one, and this getter does not call InitializePlugIn on it.
        /// </summary>
        public static FeatureAdvisorHistoryWindow Instance {
            get {
                if(_Instance == null)
                    _Instance = new FeatureAdvisorHistoryWindow();
                return _Instance;
            }
        }

        void FeatureAdvisorHistoryWindow_WindowShow(object sender, EventArgs e) {
            _IsVisible = true;
            historyCtrl.UpdateHistory();
        }
        void FeatureAdvisorHistoryWindow_WindowHide(object sender, EventArgs e) {
            _IsVisible = false;
            // An index of -1 leaves no item selected while the window is hidden.
            historyCtrl.SelectItem(-1);
        }

        private void markAllAsViewedToolStripMenuItem_Click(object sender, EventArgs e) {
            FeatureAdvisorHistory.Instance.ViewAll();
        }
        void ClearContextMenuEventHandlers() {
            if (_EhGotoCode != null)
                gotoCodeToolStripMenuItem.Click -= _EhGotoCode;
            _EhGotoCode = null;
        }
        /// <summary>
        /// Each item is enabled or visible only when its flag is set in the matching mask. Mark all
        /// as viewed also needs unviewed advice, and Clear history needs at least one advice. Don't
        /// show this tip ignores both masks: it needs a non-null advice and statistics-based
        /// filtering turned off.
        /// </summary>
        public void ShowContextMenu(Point screenLocation, FeatureAdvice advice, ContextMenuItems enabled = ContextMenuItems.All, ContextMenuItems visible = ContextMenuItems.All, EventHandler ehGotoCode = null) {
            _ActiveAdvice = advice;
            gotoCodeToolStripMenuItem.Enabled = (enabled & ContextMenuItems.GotoCode) == ContextMenuItems.GotoCode;
            gotoCodeToolStripMenuItem.Visible = (visible & ContextMenuItems.GotoCode) == ContextMenuItems.GotoCode;
            var doNotShowEnabled = !FeatureAdvisorHistory.Instance.Options.FilterBasedOnFeatureStatistics && advice != null;
            dontShowThisTipToolStripMenuItem.Enabled = doNotShowEnabled;
            dontShowThisTipToolStripMenuItem.Visible = doNotShowEnabled;

            // Detaching the previous handler first stops Goto Code from also running handlers left
            // from earlier menu openings.
            ClearContextMenuEventHandlers();
            if (ehGotoCode != null) {
                _EhGotoCode = new EventHandler(ehGotoCode);
                gotoCodeToolStripMenuItem.Click += _EhGotoCode;
            }

            markAllAsViewedToolStripMenuItem.Enabled = (enabled & ContextMenuItems.MarkAllAsViewed) == ContextMenuItems.MarkAllAsViewed && FeatureAdvisorHistory.Instance.HasNotViewedAdvices;
            markAllAsViewedToolStripMenuItem.Visible = (visible & ContextMenuItems.MarkAllAsViewed) == ContextMenuItems.MarkAllAsViewed;
            clearHistoryToolStripMenuItem.Enabled = (enabled & ContextMenuItems.ClearHistory) == ContextMenuItems.ClearHistory && FeatureAdvisorHistory.Instance.AdviceCount > 0;
            clearHistoryToolStripMenuItem.Visible = (visible & ContextMenuItems.ClearHistory) == ContextMenuItems.ClearHistory;
            contextMenuStrip.Show(screenLocation);
        }

        private void clearHistoryToolStripMenuItem_Click(object sender, EventArgs e) {
            FeatureAdvisorHistory.Instance.Clear();
        }

        private void historyCtrl_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == System.Windows.Forms.MouseButtons.Right) {
                Point loc = historyCtrl.PointToScreen(e.Location);
                // No advice applies to a right-click on the control, so only the ExceptAdvice
                // items are offered and Don't show this tip stays hidden.
                ShowContextMenu(loc, null, ContextMenuItems.ExceptAdvice, ContextMenuItems.ExceptAdvice, null);
            }
        }
        void ehHintsAppearanceChanged(HintsAppearanceChangedEventArgs ea) {
            // Returns early unless the event is to be handled by this window.
            if (!ea.MustHandleBy(this))
                return;

            BackColor = ea.Appearance.Messages.Background;
            ForeColor = ea.Appearance.Messages.Foreground;
        }

        private void tsmiOptions_Click(object sender, EventArgs e) {
            CodeRush.Options.Show(typeof(OptFeatureAdvisor));
        }

        private void dontShowThisTipToolStripMenuItem_Click(object sender, EventArgs e) {
            // The tip is recorded as suppressed first; the advice is removed from history only if
            // the control still has an item for it.
            FeatureAdvisorHistory.Instance.Options.DontShow(_ActiveAdvice);
            var item = historyCtrl.GetItem(_ActiveAdvice);
            if (item == null)
                return;
            FeatureAdvisorHistory.Instance.RemoveAdvice(item.Advice);
        }

        public FeatureAdvisorHistoryWindow() {
            InitializeComponent();
        }
    }
}
