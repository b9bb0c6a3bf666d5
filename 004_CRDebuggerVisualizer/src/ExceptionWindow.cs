/*
 * A CodeRush tool window that shows exceptions and call stacks as HTML reports, one tab per
 * report. Text on the clipboard is parsed into an ExceptionInfo. NavigateTo merges it with the
 * debugger's current call stack and then either selects a tab whose navigator already holds an
 * equal ExceptionInfo or builds a new tab. Each tab holds a WebBrowser, and its Tag holds the
 * navigator that renders the report. Toolbar toggles write to the shared static Options, save
 * them, and re-render every tab. _StackViewLatched stops the two mutually exclusive view buttons
 * from re-entering each other's handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.CallStack;
using DevExpress.CodeRush.Diagnostics.ToolWindows;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraTab.ViewInfo;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraTab;
using PopupMenu = DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu;

namespace CR_DebuggerVisualizer
{
    [Guid("475f8e4e-ee68-401f-a11d-3d3b0acc8626"), ComVisible(true)]
    [DevExpress.CodeRush.Core.Title("Call Stacks and Exceptions")]
    public class ExceptionWindow : ToolWindowPlugIn
    {
        public const string STR_Title = "Call Stacks and Exceptions";           
        /// <summary>
        /// Set in InitializePlugIn; FinalizePlugIn clears it in a finally block, so it is reset
        /// even if tab cleanup throws.
        /// </summary>
        internal static ExceptionWindow Instance;

        /// <summary>
        /// Static and lazily created by the Options getter, so every window shares one settings
        /// object.
        /// </summary>
        private static ExceptionWindowOptions _Options;
        private bool _Visible;
        /// <summary>
        /// Set true on show and false only on close, so a hidden window still counts as open and
        /// can still be auto-filled.
        /// </summary>
        private bool _Open;
        /// <summary>
        /// True while code sets the two stack-view buttons, so their CheckedChanged handlers return
        /// early instead of calling SetStackTraceView again.
        /// </summary>
        private bool _StackViewLatched;

        private IContainer components;
        private BarManager barManager1;
        private Bar bar1;
        private BarCheckItem btnShowHResult;
        private BarCheckItem btnCompactStackTrace;
        private BarCheckItem btnAutoPasteFromClipboard;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private PopupMenu ctxGroups;
        private BarCheckItem btnStackLineView;
        private BarCheckItem btnStackGroupedView;
        private BarCheckItem btnShowStackLineWithIssue;
        private XtraTabControl xtraTabControl1;
        private ContextMenuStrip ctxTab;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripMenuItem closeAllToolStripMenuItem;
        private ToolStripMenuItem closeAllButThisToolStripMenuItem;

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // A second load is only logged; Instance is still replaced by the newer plugin.
            if (Instance != null)
                Log.SendErrorWithStackTrace("Double loading toolwindow plugin");
            Instance = this;

            BindEvents();
            LoadSettings();
        }

        public override void FinalizePlugIn()
        {
            try
            {
                // Every navigator is cleaned up before events are unbound and the base class
                // finalizes.
                foreach (XtraTabPage tabPage in xtraTabControl1.TabPages)
                {
                    ExceptionNavigator navigator = tabPage.Tag as ExceptionNavigator;
                    if (navigator != null)
                        navigator.CleanUp();
                }
                UnbindEvents();
                base.FinalizePlugIn();
            }
            finally
            {
                Instance = null;
            }  
        }

        internal static ExceptionWindowOptions Options
        {
            get
            {
                // The first access creates the options and loads their stored values; later
                // accesses reuse the same object.
                if (_Options == null)
                {
                    _Options = new ExceptionWindowOptions();
                    _Options.Load();
                }
                return _Options;
            }
        }

        public bool IsVisible
        {
            get { return _Visible; }
        }

        public bool IsOpen
        {
            get { return _Open; }
        }

        /// <summary>
        /// Returns without doing anything when the window is closed, when the clipboard holds no
        /// text or empty text, or when ExceptionInfo.FromString returns null.
        /// </summary>
        public void FillFromClipboard()
        {
            if (!IsOpen)
                return;
            if (!CodeRush.Clipboard.HasText)
                return;
            string text = CodeRush.Clipboard.AsText;
            if (string.IsNullOrEmpty(text))
                return;
            ExceptionInfo info = ExceptionInfo.FromString(text);
            if (info == null)
                return;
            NavigateTo(info);
        }

        private void BindEvents()
        {
            EventNexus.ClipboardChanged += new ClipboardChangedEventHandler(EventNexus_ClipboardChanged);
            EventNexus.OptionsChanged += new OptionsChangedEventHandler(EventNexus_OptionsChanged);
        }

        private void UnbindEvents()
        {
            EventNexus.ClipboardChanged -= new ClipboardChangedEventHandler(EventNexus_ClipboardChanged);
            EventNexus.OptionsChanged -= new OptionsChangedEventHandler(EventNexus_OptionsChanged);
        }

        /// <summary>
        /// The two view buttons are set to opposite values, so exactly one of them is checked.
        /// </summary>
        private void LoadSettings()
        {
            btnShowHResult.Checked = Options.DisplayHResult;
            btnCompactStackTrace.Checked = Options.CompactRecurrentStackLines;
            btnShowStackLineWithIssue.Checked = Options.OutlineLines;
            btnAutoPasteFromClipboard.Checked = Options.AutomaticallyPasteFromClipboard;
            btnStackGroupedView.Checked = Options.ShowStackInTreeView;
            btnStackLineView.Checked = !Options.ShowStackInTreeView;
        }

        /// <summary>
        /// Persists the chosen view and keeps the two buttons mutually exclusive. Setting the other
        /// button's Checked can raise its handler, and the latch held by the callers stops that
        /// handler.
        /// </summary>
        private void SetStackTraceView(bool inTree)
        {
            Options.ShowStackInTreeView = inTree;
            Options.Save();
            btnStackLineView.Checked = !inTree;
            btnStackGroupedView.Checked = inTree;
            RefreshInfoInBrowser();
        }

        /// <summary>
        /// Re-renders every tab under the current options. Tabs whose Tag is not a
        /// CallStackNavigator are skipped.
        /// </summary>
        private void RefreshInfoInBrowser()
        {
            foreach (XtraTabPage tabPage in xtraTabControl1.TabPages)
            {
                CallStackNavigator navigator = tabPage.Tag as CallStackNavigator;
                if (navigator != null)
                    navigator.RefreshBrowser();
            }
        }

        /// <summary>
        /// A null info adds no tab. The tab title is the exception type, or "Call Stack" when the
        /// type is empty. CSS from both builders is added before either body, so the exception
        /// section comes before the stack section. The navigator is given NavigateTo as a callback.
        /// </summary>
        private void CreateNewTab(ExceptionInfo info)
        {
            if (info == null)
                return;
            WebBrowser webBrowser = new WebBrowser()
            {
                AllowWebBrowserDrop = false,
                Dock = DockStyle.Fill,
                IsWebBrowserContextMenuEnabled = false,
                Location = new Point(0, 0),
                MinimumSize = new Size(20, 20),
                ScriptErrorsSuppressed = true,
                Size = new Size(441, 272),
                TabIndex = 0,
                TabStop = false,
                ContextMenuStrip = this.ctxTab
            };
            XtraTabPage tabPage = new XtraTabPage();
            tabPage.Controls.Add(webBrowser);
            tabPage.Size = new Size(441, 272);
            if (!string.IsNullOrEmpty(info.Type))
                tabPage.Text = info.Type;
            else
                tabPage.Text = "Call Stack";
            ExceptionHtmlReportBuilder exceptionBuilder = new ExceptionHtmlReportBuilder(info, Options);
            CallStackHtmlReportBuilder stackBuilder = new CallStackHtmlReportBuilder(Options, info.StackTrace);
            HtmlReport htmlReport = new HtmlReport(tabPage.Text);
            htmlReport.AddCssStyles(exceptionBuilder);
            htmlReport.AddCssStyles(stackBuilder);
            htmlReport.AddBody(exceptionBuilder);
            htmlReport.AddBody(stackBuilder);
            ExceptionNavigator navigator = new ExceptionNavigator(htmlReport, info, webBrowser, NavigateTo);
            tabPage.Tag = navigator;
            xtraTabControl1.TabPages.Add(tabPage);
            xtraTabControl1.SelectedTabPage = tabPage;
        }

        /// <summary>
        /// Merging comes first, so an existing tab is found by the merged info. For example, text
        /// equal to an open tab's info after the merge only selects that tab; otherwise a new tab
        /// is created.
        /// </summary>
        private void NavigateTo(ExceptionInfo info)
        {
            info = MergeExceptionWithCallStack(info, DebuggerVisualizerPlugIn.CurrentExceptionCallStack);
            foreach (XtraTabPage tabPage in this.xtraTabControl1.TabPages)
            {
                ExceptionNavigator navigator = tabPage.Tag as ExceptionNavigator;
                if (navigator == null)
                    continue;
                ExceptionInfo oldInfo = navigator.Info;
                if (oldInfo == null || !oldInfo.Equals(info))
                    continue;
                this.xtraTabControl1.SelectedTabPage = tabPage;
                return;
            }
            CreateNewTab(info);
        }

        /// <summary>
        /// If both inputs are null, it returns null and CreateNewTab adds nothing. When both are
        /// present, Merge is called on exceptionInfo itself, and that same object is returned.
        /// </summary>
        private ExceptionInfo MergeExceptionWithCallStack(ExceptionInfo exceptionInfo, ExceptionInfo runtimeCallStack)
        {
            if (runtimeCallStack == null)
                return exceptionInfo;
            if (exceptionInfo == null)
                return runtimeCallStack;
            exceptionInfo.Merge(runtimeCallStack.StackTrace);
            return exceptionInfo;
        }

        public ExceptionWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the designer container that owns the bar manager, the popup menu and the tab
        /// context menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. The items with a true second LinkPersistInfo argument start new
        /// toolbar groups, and MaxItemId 8 is above the highest item Id used, which is 7.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExceptionWindow));
            this.barManager1 = new BarManager(this.components);
            this.bar1 = new Bar();
            this.btnAutoPasteFromClipboard = new BarCheckItem();
            this.btnShowHResult = new BarCheckItem();
            this.btnCompactStackTrace = new BarCheckItem();
            this.btnShowStackLineWithIssue = new BarCheckItem();
            this.btnStackLineView = new BarCheckItem();
            this.btnStackGroupedView = new BarCheckItem();
            this.barDockControlTop = new BarDockControl();
            this.barDockControlBottom = new BarDockControl();
            this.barDockControlLeft = new BarDockControl();
            this.barDockControlRight = new BarDockControl();
            this.ctxGroups = new PopupMenu(this.components);
            this.xtraTabControl1 = new XtraTabControl();
            this.ctxTab = new ContextMenuStrip(this.components);
            this.closeToolStripMenuItem = new ToolStripMenuItem();
            this.closeAllToolStripMenuItem = new ToolStripMenuItem();
            this.closeAllButThisToolStripMenuItem = new ToolStripMenuItem();
            ((ISupportInitialize)(this.Images16x16)).BeginInit();
            ((ISupportInitialize)(this.barManager1)).BeginInit();
            ((ISupportInitialize)(this.ctxGroups)).BeginInit();
            ((ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.ctxTab.SuspendLayout();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new Bar[] {
            this.bar1});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Images = this.Images16x16;
            this.barManager1.Items.AddRange(new BarItem[] {
            this.btnShowHResult,
            this.btnCompactStackTrace,
            this.btnAutoPasteFromClipboard,
            this.btnStackLineView,
            this.btnStackGroupedView,
            this.btnShowStackLineWithIssue});
            this.barManager1.MaxItemId = 8;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(this.btnAutoPasteFromClipboard),
            new LinkPersistInfo(this.btnShowHResult),
            new LinkPersistInfo(this.btnCompactStackTrace, true),
            new LinkPersistInfo(this.btnShowStackLineWithIssue),
            new LinkPersistInfo(this.btnStackLineView, true),
            new LinkPersistInfo(this.btnStackGroupedView)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.Text = "Tools";
            // 
            // btnAutoPasteFromClipboard
            // 
            this.btnAutoPasteFromClipboard.Hint = "Automatically paste exception or call stack from clipboard";
            this.btnAutoPasteFromClipboard.Id = 2;
            this.btnAutoPasteFromClipboard.ImageIndex = 434;
            this.btnAutoPasteFromClipboard.Name = "btnAutoPasteFromClipboard";
            this.btnAutoPasteFromClipboard.CheckedChanged += new ItemClickEventHandler(this.btnAutoPasteFromClipboard_CheckedChanged);
            // 
            // btnShowHResult
            // 
            this.btnShowHResult.Hint = "Display HResult value for exceptions";
            this.btnShowHResult.Id = 0;
            this.btnShowHResult.ImageIndex = 436;
            this.btnShowHResult.Name = "btnShowHResult";
            this.btnShowHResult.CheckedChanged += new ItemClickEventHandler(this.btnShowHResult_CheckedChanged);
            // 
            // btnCompactStackTrace
            // 
            this.btnCompactStackTrace.Hint = "Collapse recursive calls";
            this.btnCompactStackTrace.Id = 1;
            this.btnCompactStackTrace.ImageIndex = 435;
            this.btnCompactStackTrace.Name = "btnCompactStackTrace";
            this.btnCompactStackTrace.CheckedChanged += new ItemClickEventHandler(this.btnCompactStackTrace_CheckedChanged);
            // 
            // btnShowStackLineWithIssue
            // 
            this.btnShowStackLineWithIssue.Hint = "Show stack line with possible cause of ArgumentException";
            this.btnShowStackLineWithIssue.Id = 7;
            this.btnShowStackLineWithIssue.ImageIndex = 433;
            this.btnShowStackLineWithIssue.Name = "btnShowStackLineWithIssue";
            this.btnShowStackLineWithIssue.CheckedChanged += new ItemClickEventHandler(this.btnShowStackLineWithIssue_CheckedChanged);
            // 
            // btnStackLineView
            // 
            this.btnStackLineView.Caption = "btnStackLineView";
            this.btnStackLineView.Hint = "Use traditional call stack view";
            this.btnStackLineView.Id = 5;
            this.btnStackLineView.ImageIndex = 473;
            this.btnStackLineView.Name = "btnStackLineView";
            this.btnStackLineView.CheckedChanged += new ItemClickEventHandler(this.btnStackLineView_CheckedChanged);
            // 
            // btnStackGroupedView
            // 
            this.btnStackGroupedView.Caption = "btnStackGroupedView";
            this.btnStackGroupedView.Hint = "Group calls by class";
            this.btnStackGroupedView.Id = 6;
            this.btnStackGroupedView.ImageIndex = 466;
            this.btnStackGroupedView.Name = "btnStackGroupedView";
            this.btnStackGroupedView.CheckedChanged += new ItemClickEventHandler(this.btnStackGroupedView_CheckedChanged);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = DockStyle.Top;
            this.barDockControlTop.Location = new Point(0, 0);
            this.barDockControlTop.Size = new Size(443, 26);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = DockStyle.Bottom;
            this.barDockControlBottom.Location = new Point(0, 328);
            this.barDockControlBottom.Size = new Size(443, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = DockStyle.Left;
            this.barDockControlLeft.Location = new Point(0, 26);
            this.barDockControlLeft.Size = new Size(0, 302);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = DockStyle.Right;
            this.barDockControlRight.Location = new Point(443, 26);
            this.barDockControlRight.Size = new Size(0, 302);
            // 
            // ctxGroups
            // 
            this.ctxGroups.Manager = this.barManager1;
            this.ctxGroups.Name = "ctxGroups";
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.ClosePageButtonShowMode = ClosePageButtonShowMode.InTabControlHeader;
            this.xtraTabControl1.Dock = DockStyle.Fill;
            this.xtraTabControl1.Location = new Point(0, 26);
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.Size = new Size(443, 302);
            this.xtraTabControl1.TabIndex = 5;
            this.xtraTabControl1.CloseButtonClick += new EventHandler(this.xtraTabControl1_CloseButtonClick);
            this.xtraTabControl1.MouseDown += new MouseEventHandler(this.xtraTabControl1_MouseDown);
            // 
            // ctxTab
            // 
            this.ctxTab.Items.AddRange(new ToolStripItem[] {
            this.closeToolStripMenuItem,
            this.closeAllToolStripMenuItem,
            this.closeAllButThisToolStripMenuItem});
            this.ctxTab.Name = "ctxTab";
            this.ctxTab.Size = new Size(167, 92);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new Size(166, 22);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // closeAllToolStripMenuItem
            // 
            this.closeAllToolStripMenuItem.Name = "closeAllToolStripMenuItem";
            this.closeAllToolStripMenuItem.Size = new Size(166, 22);
            this.closeAllToolStripMenuItem.Text = "Close All";
            this.closeAllToolStripMenuItem.Click += new EventHandler(this.closeAllToolStripMenuItem_Click);
            // 
            // closeAllButThisToolStripMenuItem
            // 
            this.closeAllButThisToolStripMenuItem.Name = "closeAllButThisToolStripMenuItem";
            this.closeAllButThisToolStripMenuItem.Size = new Size(166, 22);
            this.closeAllButThisToolStripMenuItem.Text = "Close All But This";
            this.closeAllButThisToolStripMenuItem.Click += new EventHandler(this.closeAllButThisToolStripMenuItem_Click);
            // 
            // ExceptionWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.ImageIndex = ((IntSerializedObject)(resources.GetObject("$this.ImageIndex")));
            this.Name = "ExceptionWindow";
            this.Size = new Size(443, 328);
            this.WindowHide += new EventHandler(this.ExceptionWindow_WindowHide);
            this.WindowShow += new EventHandler(this.ExceptionWindow_WindowShow);
            this.WindowClose += new EventHandler(this.ExceptionWindow_WindowClose);
            ((ISupportInitialize)(this.Images16x16)).EndInit();
            ((ISupportInitialize)(this.barManager1)).EndInit();
            ((ISupportInitialize)(this.ctxGroups)).EndInit();
            ((ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.ctxTab.ResumeLayout(false);
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// This toggle and the next two each change how reports render, so each saves and then
        /// refreshes all tabs.
        /// </summary>
        private void btnShowHResult_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            Options.DisplayHResult = btnShowHResult.Checked;
            Options.Save();
            RefreshInfoInBrowser();
        }

        private void btnCompactStackTrace_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            Options.CompactRecurrentStackLines = btnCompactStackTrace.Checked;
            Options.Save();
            RefreshInfoInBrowser();
        }

        private void btnShowStackLineWithIssue_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            Options.OutlineLines = btnShowStackLineWithIssue.Checked;
            Options.Save();
            RefreshInfoInBrowser();
        }

        /// <summary>
        /// Only affects future clipboard events, so no tabs are refreshed.
        /// </summary>
        private void btnAutoPasteFromClipboard_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            Options.AutomaticallyPasteFromClipboard = btnAutoPasteFromClipboard.Checked;
            Options.Save();
        }

        /// <summary>
        /// The latch stops the recursion caused when SetStackTraceView unchecks the grouped-view
        /// button.
        /// </summary>
        private void btnStackLineView_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            if (_StackViewLatched)
                return;
            _StackViewLatched = true;
            try
            {
                SetStackTraceView(false);
            }
            finally
            {
                _StackViewLatched = false;
            }
        }

        private void btnStackGroupedView_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            if (_StackViewLatched)
                return;
            _StackViewLatched = true;
            try
            {
                SetStackTraceView(true);
            }
            finally
            {
                _StackViewLatched = false;
            }
        }

        #region EventNexus handlers

        /// <summary>
        /// Clipboard changes are ignored unless auto-paste is enabled.
        /// </summary>
        private void EventNexus_ClipboardChanged(ClipboardChangedEventArgs ea)
        {
            if (!Options.AutomaticallyPasteFromClipboard)
                return;
            FillFromClipboard();
        }

        /// <summary>
        /// Reacts only when the exception window or call stack options page changed. It reloads the
        /// options, pushes them into the buttons under the latch so their handlers do not save the
        /// options again, then re-renders the tabs.
        /// </summary>
        private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (!(ea.OptionsPages.Contains(typeof(OptExceptionWindow)) || ea.OptionsPages.Contains(typeof(OptCallStack))))
                return;
            Options.Load();
            _StackViewLatched = true;
            try
            {
                LoadSettings();
            }
            finally
            {
                _StackViewLatched = false;
            }
            RefreshInfoInBrowser();
        }

        #endregion

        /// <summary>
        /// Looks up the window by the Guid attribute on this class.
        /// </summary>
        public static EnvDTE.Window ShowWindow()
        {
            return CodeRush.ToolWindows.Show(typeof(ExceptionWindow).GUID);
        }

        public static EnvDTE.Window HideWindow()
        {
            return CodeRush.ToolWindows.Hide(typeof(ExceptionWindow).GUID);
        }

        /// <summary>
        /// Closes the selected tab, which the header close button applies to.
        /// </summary>
        private void xtraTabControl1_CloseButtonClick(object sender, EventArgs e)
        {
            CloseTab(xtraTabControl1.SelectedTabPage);
        }

        /// <summary>
        /// A null page is ignored. Navigator cleanup runs before the page is removed and disposed.
        /// </summary>
        private void CloseTab(XtraTabPage selectedTabPage)
        {
            if (selectedTabPage == null)
                return;
            CallStackNavigator navigator = selectedTabPage.Tag as CallStackNavigator;
            if (navigator != null)
                navigator.CleanUp();
            xtraTabControl1.TabPages.Remove(selectedTabPage);
            selectedTabPage.Dispose();
        }

        private void ExceptionWindow_WindowHide(object sender, EventArgs e)
        {
            _Visible = false;
        }

        private void ExceptionWindow_WindowShow(object sender, EventArgs e)
        {
            _Visible = true;
            _Open = true;
        }

        private void ExceptionWindow_WindowClose(object sender, EventArgs e)
        {
            _Open = false;
        }

        /// <summary>
        /// Only a right-click on a tab header opens the tab menu, placed at the click converted to
        /// screen coordinates.
        /// </summary>
        private void xtraTabControl1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            Point clickedPoint = new Point(e.X, e.Y);
            if (((BaseTabHitInfo) this.xtraTabControl1.CalcHitInfo(clickedPoint)).HitTest == XtraTabHitTest.PageHeader)
                this.ctxTab.Show(this.xtraTabControl1.PointToScreen(clickedPoint));
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CloseTab(xtraTabControl1.SelectedTabPage);
        }

        /// <summary>
        /// Always closes index 0 until none are left, which avoids indexing into a collection that
        /// shrinks.
        /// </summary>
        private void closeAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            while (xtraTabControl1.TabPages.Count > 0)
                CloseTab(xtraTabControl1.TabPages[0]);
        }

        /// <summary>
        /// Closes the first tab, or the second when the first is selected, until one remains. With
        /// tabs A (selected), B and C, B is closed, then C, and A remains.
        /// </summary>
        private void closeAllButThisToolStripMenuItem_Click(object sender, EventArgs e)
        {
            while (xtraTabControl1.TabPages.Count > 1)
            {
                XtraTabPage currentTab = xtraTabControl1.TabPages[0];
                if (xtraTabControl1.SelectedTabPage == currentTab)
                    currentTab = xtraTabControl1.TabPages[1];
                CloseTab(currentTab);
            }
        }
    }
}
