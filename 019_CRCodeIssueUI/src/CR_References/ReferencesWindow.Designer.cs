#region #UsingDirectives
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;

using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

using System.Collections.Generic;

using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraTab;
using DevExpress.ZenmeRix.Controls.XtraEditors;
#endregion #UsingDirectives


namespace CR_References
{
    public partial class ReferencesWindow : DevExpress.CodeRush.PlugInCore.ToolWindowPlugIn
    {
        /// <summary>
        /// Designer-generated setup: every BeginInit/SuspendLayout is paired with
        /// EndInit/ResumeLayout at the end. Keep control creation before property assignment, and
        /// dock order in Controls.Add, since WinForms docks later-added controls first.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReferencesWindow));
            this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
            this.tlReferences = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.trLsReferences = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.mnuTreeList = new System.Windows.Forms.ContextMenu();
            this.itmCollapseAll = new System.Windows.Forms.MenuItem();
            this.itmCollapseChildren = new System.Windows.Forms.MenuItem();
            this.itmExpandAll = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.itmReferenceColor = new System.Windows.Forms.MenuItem();
            this.itmLayout = new System.Windows.Forms.MenuItem();
            this.itmPortrait = new System.Windows.Forms.MenuItem();
            this.itmLandscape = new System.Windows.Forms.MenuItem();
            this.itmReferencesOnly = new System.Windows.Forms.MenuItem();
            this.tmrUpdateView = new System.Windows.Forms.Timer(this.components);
            this.tmrUpdateCodeView = new System.Windows.Forms.Timer(this.components);
            this.tmrUpdateSplitter = new System.Windows.Forms.Timer(this.components);
            this.tipController = new DevExpress.ZenmeRix.Controls.Utils.ToolTipController(this.components);
            this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.codeView1 = new DevExpress.CodeRush.UserControls.CodeView();
            this.pnlReferences = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.splitter1 = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl();
            this.lblMainStatus = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.pnlCodePreview = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.pnlParentInfo = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.lblParentName = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.pnlIcon = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.bars = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
            this.barStandard = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.btnRefresh = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnLiveSyncToggle = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnSnapshot = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnSortByReference = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnSortAlphabetically = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.CmbSortBy = new DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem();
            this.repositoryItemComboBox1 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox();
            this.btnShowProjectNodes = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowFiles = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowNamespaces = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowClasses = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowMembers = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnFontIncrease = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnFontDecrease = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowLines = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnLandscape = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnPortrait = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnReferencesOnly = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnVisualize = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barButtonItem3 = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barButtonItem4 = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnDistinguishTypesAndConstructors = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.bar3 = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.stcStatus = new DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem();
            this.barButtonItem1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barButtonItem2 = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.tmrCalculateColumnWidth = new System.Windows.Forms.Timer(this.components);
            this.tbsSnapshots = new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage();
            this.xtraTabPage2 = new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlReferences)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.codeView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlReferences)).BeginInit();
            this.pnlReferences.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlCodePreview)).BeginInit();
            this.pnlCodePreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlParentInfo)).BeginInit();
            this.pnlParentInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bars)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbsSnapshots)).BeginInit();
            this.tbsSnapshots.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // events
            // 
            this.events.DocumentActivated += new DevExpress.CodeRush.Core.DocumentEventHandler(this.events_DocumentActivated);
            this.events.AfterClosingSolution += new DevExpress.CodeRush.Core.DefaultHandler(this.events_AfterClosingSolution);
            this.events.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.events_OptionsChanged);
            this.events.EditorFontChanged += new DevExpress.CodeRush.Core.SimpleEventHandler(this.events_EditorFontChanged);
            this.events.TextChanged += new DevExpress.CodeRush.Core.TextChangedEventHandler(this.events_TextChanged);
            // 
            // tlReferences
            // 
            this.tlReferences.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Flat;
            this.tlReferences.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.trLsReferences});
            this.tlReferences.ContextMenu = this.mnuTreeList;
            this.tlReferences.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlReferences.Location = new System.Drawing.Point(0, 0);
            this.tlReferences.Name = "tlReferences";
            this.tlReferences.OptionsBehavior.AutoNodeHeight = false;
            this.tlReferences.OptionsBehavior.Editable = false;
            this.tlReferences.OptionsView.AutoWidth = false;
            this.tlReferences.OptionsView.ShowColumns = false;
            this.tlReferences.OptionsView.ShowHorzLines = false;
            this.tlReferences.OptionsView.ShowVertLines = false;
            this.tlReferences.Size = new System.Drawing.Size(437, 238);
            this.tlReferences.TabIndex = 0;
            this.tlReferences.AfterExpand += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlReferences_AfterCollapseOrExpand);
            this.tlReferences.AfterCollapse += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlReferences_AfterCollapseOrExpand);
            this.tlReferences.CalcNodeHeight += new DevExpress.ZenmeRix.Controls.XtraTreeList.CalcNodeHeightEventHandler(this.tlReferences_CalcNodeHeight);
            this.tlReferences.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlReferences_FocusedNodeChanged);
            this.tlReferences.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.tlReferences_CompareNodeValues);
            this.tlReferences.CustomDrawNodeIndicator += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeIndicatorEventHandler(this.tlReferences_CustomDrawNodeIndicator);
            this.tlReferences.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlReferences_CustomDrawNodeCell);
            this.tlReferences.CustomDrawEmptyArea += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawEmptyAreaEventHandler(this.tlReferences_CustomDrawTopLayer);
            this.tlReferences.CustomDrawNodeImages += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeImagesEventHandler(this.tlReferences_CustomDrawNodeImages);
            this.tlReferences.CustomDrawNodeButton += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeButtonEventHandler(this.tlReferences_CustomDrawNodeButton);
            this.tlReferences.TopVisibleNodeIndexChanged += new System.EventHandler(this.tlReferences_TopVisibleNodeIndexChanged);
            this.tlReferences.SizeChanged += new System.EventHandler(this.tlReferences_SizeChanged);
            this.tlReferences.DoubleClick += new System.EventHandler(this.tlReferences_DoubleClick);
            this.tlReferences.Enter += new System.EventHandler(this.tlReferences_EnterOrLeave);
            this.tlReferences.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tlReferences_KeyDown);
            this.tlReferences.Leave += new System.EventHandler(this.tlReferences_EnterOrLeave);
            // 
            // trLsReferences
            // 
            this.trLsReferences.Caption = "Reference";
            this.trLsReferences.FieldName = "Reference";
            this.trLsReferences.Name = "trLsReferences";
            this.trLsReferences.OptionsColumn.AllowMove = false;
            this.trLsReferences.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.trLsReferences.OptionsColumn.AllowSort = false;
            this.trLsReferences.OptionsColumn.ReadOnly = true;
            this.trLsReferences.OptionsColumn.ShowInCustomizationForm = false;
            this.trLsReferences.Visible = true;
            this.trLsReferences.VisibleIndex = 0;
            // 
            // mnuTreeList
            // 
            this.mnuTreeList.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.itmCollapseAll,
            this.itmCollapseChildren,
            this.itmExpandAll,
            this.menuItem2,
            this.itmReferenceColor,
            this.itmLayout});
            this.mnuTreeList.Popup += new System.EventHandler(this.mnuTreeList_Popup);
            // 
            // itmCollapseAll
            // 
            this.itmCollapseAll.Index = 0;
            this.itmCollapseAll.Text = "Collapse All";
            this.itmCollapseAll.Click += new System.EventHandler(this.itmCollapseAll_Click);
            // 
            // itmCollapseChildren
            // 
            this.itmCollapseChildren.Index = 1;
            this.itmCollapseChildren.Text = "Collapse Children";
            this.itmCollapseChildren.Click += new System.EventHandler(this.itmCollapseChildren_Click);
            // 
            // itmExpandAll
            // 
            this.itmExpandAll.Index = 2;
            this.itmExpandAll.Text = "Expand All";
            this.itmExpandAll.Click += new System.EventHandler(this.itmExpandAll_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 3;
            this.menuItem2.Text = "-";
            // 
            // itmReferenceColor
            // 
            this.itmReferenceColor.Index = 4;
            this.itmReferenceColor.Text = "Reference Highlight Color…";
            this.itmReferenceColor.Click += new System.EventHandler(this.itmReferenceColor_Click);
            // 
            // itmLayout
            // 
            this.itmLayout.Index = 5;
            this.itmLayout.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.itmPortrait,
            this.itmLandscape,
            this.itmReferencesOnly});
            this.itmLayout.Text = STR_LayoutKey;
            this.itmLayout.Popup += new System.EventHandler(this.itmLayout_Popup);
            // 
            // itmPortrait
            // 
            this.itmPortrait.Index = 0;
            this.itmPortrait.RadioCheck = true;
            this.itmPortrait.Text = STR_Portrait;
            this.itmPortrait.Click += new System.EventHandler(this.itmPortrait_Click);
            // 
            // itmLandscape
            // 
            this.itmLandscape.Index = 1;
            this.itmLandscape.RadioCheck = true;
            this.itmLandscape.Text = STR_Landscape;
            this.itmLandscape.Click += new System.EventHandler(this.itmLandscape_Click);
            // 
            // itmReferencesOnly
            // 
            this.itmReferencesOnly.Index = 2;
            this.itmReferencesOnly.RadioCheck = true;
            this.itmReferencesOnly.Text = "References Only";
            this.itmReferencesOnly.Click += new System.EventHandler(this.itmReferencesOnly_Click);
            // 
            // tmrUpdateView
            // 
            this.tmrUpdateView.Interval = INT_TimerUpdateShort;
            this.tmrUpdateView.Tick += new System.EventHandler(this.tmrUpdateView_Tick);
            // 
            // tmrUpdateCodeView
            // 
            this.tmrUpdateCodeView.Interval = 160;
            this.tmrUpdateCodeView.Tick += new System.EventHandler(this.tmrUpdateCodeView_Tick);
            // 
            // tmrUpdateSplitter
            // 
            this.tmrUpdateSplitter.Interval = 250;
            this.tmrUpdateSplitter.Tick += new System.EventHandler(this.tmrUpdateSplitter_Tick);
            // 
            // tipController
            // 
            this.tipController.AutoPopDelay = 2500;
            this.tipController.GetActiveObjectInfo += new DevExpress.ZenmeRix.Controls.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.tipController_GetActiveObjectInfo);
            this.tipController.BeforeShow += new DevExpress.ZenmeRix.Controls.Utils.ToolTipControllerBeforeShowEventHandler(this.tipController_BeforeShow);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(700, 24);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 284);
            this.barDockControlBottom.Size = new System.Drawing.Size(700, 20);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 24);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 260);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(700, 24);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 260);
            // 
            // codeView1
            // 
            this.codeView1.BorderColor = System.Drawing.Color.Empty;
            this.codeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.codeView1.LanguageID = "CSharp";
            this.codeView1.LeftPixel = 0;
            this.codeView1.Location = new System.Drawing.Point(0, 26);
            this.codeView1.Name = "codeView1";
            this.codeView1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.codeView1.Size = new System.Drawing.Size(259, 212);
            this.codeView1.TabIndex = 5;
            this.codeView1.TextChangeEffect = DevExpress.CodeRush.UserControls.TextChangeEffect.Default;
            this.codeView1.TopLine = 0;
            this.codeView1.TransitionTime = 450;
            this.codeView1.DoubleClick += new System.EventHandler(this.codeView1_DoubleClick);
            // 
            // pnlReferences
            // 
            this.pnlReferences.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlReferences.Controls.Add(this.tlReferences);
            this.pnlReferences.Controls.Add(this.splitter1);
            this.pnlReferences.Controls.Add(this.lblMainStatus);
            this.pnlReferences.Controls.Add(this.pnlCodePreview);
            this.pnlReferences.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlReferences.Location = new System.Drawing.Point(0, 46);
            this.pnlReferences.Name = "pnlReferences";
            this.pnlReferences.Size = new System.Drawing.Size(700, 238);
            this.pnlReferences.TabIndex = 6;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(437, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(4, 238);
            this.splitter1.TabIndex = INT_SummarySpacing;
            this.splitter1.TabStop = false;
            this.splitter1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter1_SplitterMoved);
            // 
            // lblMainStatus
            // 
            this.lblMainStatus.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.lblMainStatus.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.lblMainStatus.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.lblMainStatus.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.NoWrap;
            this.lblMainStatus.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblMainStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMainStatus.LineLocation = DevExpress.ZenmeRix.Controls.XtraEditors.LineLocation.Bottom;
            this.lblMainStatus.Location = new System.Drawing.Point(0, 0);
            this.lblMainStatus.Name = "lblMainStatus";
            this.lblMainStatus.Size = new System.Drawing.Size(120, 13);
            this.lblMainStatus.TabIndex = 7;
            this.lblMainStatus.Text = "(no references available)";
            this.lblMainStatus.Visible = false;
            this.lblMainStatus.Click += new System.EventHandler(this.lblMainStatus_Click);
            // 
            // pnlCodePreview
            // 
            this.pnlCodePreview.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlCodePreview.Controls.Add(this.codeView1);
            this.pnlCodePreview.Controls.Add(this.pnlParentInfo);
            this.pnlCodePreview.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlCodePreview.Location = new System.Drawing.Point(441, 0);
            this.pnlCodePreview.Name = "pnlCodePreview";
            this.pnlCodePreview.Size = new System.Drawing.Size(259, 238);
            this.pnlCodePreview.TabIndex = 9;
            // 
            // pnlParentInfo
            // 
            this.pnlParentInfo.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlParentInfo.Controls.Add(this.lblParentName);
            this.pnlParentInfo.Controls.Add(this.pnlIcon);
            this.pnlParentInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlParentInfo.Location = new System.Drawing.Point(0, 0);
            this.pnlParentInfo.Name = "pnlParentInfo";
            this.pnlParentInfo.Size = new System.Drawing.Size(259, 26);
            this.pnlParentInfo.TabIndex = 6;
            // 
            // lblParentName
            // 
            this.lblParentName.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.lblParentName.Appearance.TextOptions.Trimming = DevExpress.ZenmeRix.Controls.Utils.Trimming.EllipsisCharacter;
            this.lblParentName.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.lblParentName.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            this.lblParentName.Location = new System.Drawing.Point(26, 6);
            this.lblParentName.Name = "lblParentName";
            this.lblParentName.Size = new System.Drawing.Size(89, 13);
            this.lblParentName.TabIndex = 0;
            this.lblParentName.Text = "Class name {(My)}";
            // 
            // pnlIcon
            // 
            this.pnlIcon.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlIcon.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlIcon.Location = new System.Drawing.Point(0, 0);
            this.pnlIcon.Name = "pnlIcon";
            this.pnlIcon.Size = new System.Drawing.Size(20, 26);
            this.pnlIcon.TabIndex = 0;
            this.pnlIcon.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlIcon_Paint);
            // 
            // bars
            // 
            this.bars.AllowShowToolbarsPopup = false;
            this.bars.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
            this.barStandard,
            this.bar3});
            this.bars.DockControls.Add(this.barDockControlTop);
            this.bars.DockControls.Add(this.barDockControlBottom);
            this.bars.DockControls.Add(this.barDockControlLeft);
            this.bars.DockControls.Add(this.barDockControlRight);
            this.bars.Form = this;
            this.bars.Images = this.Images16x16;
            this.bars.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            this.stcStatus,
            this.btnShowProjectNodes,
            this.btnShowClasses,
            this.btnShowFiles,
            this.CmbSortBy,
            this.barButtonItem1,
            this.btnReferencesOnly,
            this.btnShowMembers,
            this.btnLandscape,
            this.btnPortrait,
            this.btnLiveSyncToggle,
            this.btnShowNamespaces,
            this.btnFontIncrease,
            this.btnFontDecrease,
            this.btnRefresh,
            this.barButtonItem2,
            this.btnSortByReference,
            this.btnSortAlphabetically,
            this.btnSnapshot,
            this.btnVisualize,
            this.barButtonItem3,
            this.barButtonItem4,
            this.btnShowLines,
            this.btnDistinguishTypesAndConstructors});
            this.bars.MaxItemId = 28;
            this.bars.RepositoryItems.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemComboBox1});
            this.bars.StatusBar = this.bar3;
            // 
            // barStandard
            // 
            this.barStandard.BarName = "Standard";
            this.barStandard.CanDockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Top | DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Bottom;
            this.barStandard.DockCol = 0;
            this.barStandard.DockRow = 0;
            this.barStandard.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
            this.barStandard.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnRefresh),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnLiveSyncToggle),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnSnapshot),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnSortByReference, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnSortAlphabetically),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(DevExpress.ZenmeRix.Controls.XtraBars.BarLinkUserDefines.Width, this.CmbSortBy, "", true, true, true, 116),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowProjectNodes, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowFiles),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowNamespaces),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowClasses),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowMembers),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnFontIncrease, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnFontDecrease),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowLines),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnLandscape, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnPortrait),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnReferencesOnly),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnVisualize, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barButtonItem3),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barButtonItem4),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnDistinguishTypesAndConstructors)});
            this.barStandard.OptionsBar.AllowQuickCustomization = false;
            this.barStandard.OptionsBar.DisableClose = true;
            this.barStandard.OptionsBar.DrawDragBorder = false;
            this.barStandard.OptionsBar.UseWholeRow = true;
            this.barStandard.Text = "Standard";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Id = 15;
            this.btnRefresh.ImageIndex = 375;
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnRefresh_ItemClick);
            // 
            // btnLiveSyncToggle
            // 
            this.btnLiveSyncToggle.Caption = "On Command";
            this.btnLiveSyncToggle.Hint = STR_LiveSyncHint;
            this.btnLiveSyncToggle.Id = 11;
            this.btnLiveSyncToggle.ImageIndex = INT_RedLightStop;
            this.btnLiveSyncToggle.Name = "btnLiveSyncToggle";
            this.btnLiveSyncToggle.PaintStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.btnLiveSyncToggle.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnLiveSyncToggle_ItemClick);
            // 
            // btnSnapshot
            // 
            this.btnSnapshot.Hint = "Take a snapshot of these results";
            this.btnSnapshot.Id = 19;
            this.btnSnapshot.ImageIndex = 96;
            this.btnSnapshot.Name = "btnSnapshot";
            this.btnSnapshot.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
            this.btnSnapshot.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnSnapshot_ItemClick);
            // 
            // btnSortByReference
            // 
            this.btnSortByReference.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnSortByReference.Hint = "Sort by reference count";
            this.btnSortByReference.Id = 17;
            this.btnSortByReference.ImageIndex = 446;
            this.btnSortByReference.Name = "btnSortByReference";
            this.btnSortByReference.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnSortOptionChanged);
            // 
            // btnSortAlphabetically
            // 
            this.btnSortAlphabetically.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnSortAlphabetically.Down = true;
            this.btnSortAlphabetically.Hint = "Sort alphabetically";
            this.btnSortAlphabetically.Id = 18;
            this.btnSortAlphabetically.ImageIndex = 447;
            this.btnSortAlphabetically.Name = "btnSortAlphabetically";
            this.btnSortAlphabetically.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnSortOptionChanged);
            // 
            // CmbSortBy
            // 
            this.CmbSortBy.Edit = this.repositoryItemComboBox1;
            this.CmbSortBy.EditValue = STR_GroupByLocation;
            this.CmbSortBy.Id = 5;
            this.CmbSortBy.Name = "CmbSortBy";
            this.CmbSortBy.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
            this.CmbSortBy.EditValueChanged += new System.EventHandler(this.CmbSortBy_EditValueChanged);
            // 
            // repositoryItemComboBox1
            // 
            this.repositoryItemComboBox1.AutoHeight = false;
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox1.Items.AddRange(new object[] {
            STR_GroupByUsage,
            STR_GroupByLocation});
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            this.repositoryItemComboBox1.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // btnShowProjectNodes
            // 
            this.btnShowProjectNodes.AllowAllUp = true;
            this.btnShowProjectNodes.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowProjectNodes.Hint = "Show parenting project nodes";
            this.btnShowProjectNodes.Id = 1;
            this.btnShowProjectNodes.ImageIndex = 56;
            this.btnShowProjectNodes.Name = "btnShowProjectNodes";
            this.btnShowProjectNodes.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowProjectNodes_DownChanged);
            // 
            // btnShowFiles
            // 
            this.btnShowFiles.AllowAllUp = true;
            this.btnShowFiles.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowFiles.Hint = "Show parenting file nodes";
            this.btnShowFiles.Id = 3;
            this.btnShowFiles.ImageIndex = 261;
            this.btnShowFiles.Name = "btnShowFiles";
            this.btnShowFiles.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowFiles_DownChanged);
            // 
            // btnShowNamespaces
            // 
            this.btnShowNamespaces.AllowAllUp = true;
            this.btnShowNamespaces.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowNamespaces.Down = true;
            this.btnShowNamespaces.Hint = "Show parenting namespace nodes";
            this.btnShowNamespaces.Id = 12;
            this.btnShowNamespaces.ImageIndex = 353;
            this.btnShowNamespaces.Name = "btnShowNamespaces";
            this.btnShowNamespaces.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowNamespaces_DownChanged);
            // 
            // btnShowClasses
            // 
            this.btnShowClasses.AllowAllUp = true;
            this.btnShowClasses.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowClasses.Down = true;
            this.btnShowClasses.Hint = "Show parenting class nodes";
            this.btnShowClasses.Id = 2;
            this.btnShowClasses.ImageIndex = 57;
            this.btnShowClasses.Name = "btnShowClasses";
            this.btnShowClasses.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowClasses_DownChanged);
            // 
            // btnShowMembers
            // 
            this.btnShowMembers.AllowAllUp = true;
            this.btnShowMembers.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowMembers.Down = true;
            this.btnShowMembers.Hint = "Show parenting member nodes";
            this.btnShowMembers.Id = 8;
            this.btnShowMembers.ImageIndex = 138;
            this.btnShowMembers.Name = "btnShowMembers";
            this.btnShowMembers.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowMembers_DownChanged);
            // 
            // btnFontIncrease
            // 
            this.btnFontIncrease.Id = 13;
            this.btnFontIncrease.ImageIndex = 374;
            this.btnFontIncrease.Name = "btnFontIncrease";
            this.btnFontIncrease.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnFontIncrease_ItemClick);
            // 
            // btnFontDecrease
            // 
            this.btnFontDecrease.Id = 14;
            this.btnFontDecrease.ImageIndex = 373;
            this.btnFontDecrease.Name = "btnFontDecrease";
            this.btnFontDecrease.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnFontDecrease_ItemClick);
            // 
            // btnShowLines
            // 
            this.btnShowLines.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowLines.Caption = "Show Horizontal Lines and Indicator";
            this.btnShowLines.Hint = "Show horizontal lines and indicator";
            this.btnShowLines.Id = 24;
            this.btnShowLines.ImageIndex = 505;
            this.btnShowLines.Name = "btnShowLines";
            this.btnShowLines.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowLines_DownChanged);
            // 
            // btnLandscape
            // 
            this.btnLandscape.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnLandscape.Down = true;
            this.btnLandscape.GroupIndex = 1;
            this.btnLandscape.Hint = "Landscape layout (code preview on right)";
            this.btnLandscape.Id = 9;
            this.btnLandscape.ImageIndex = 326;
            this.btnLandscape.Name = "btnLandscape";
            this.btnLandscape.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.OrientationButton_DownChanged);
            // 
            // btnPortrait
            // 
            this.btnPortrait.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnPortrait.GroupIndex = 1;
            this.btnPortrait.Hint = "Portrait layout (code preview below)";
            this.btnPortrait.Id = INT_SummarySpacing;
            this.btnPortrait.ImageIndex = 370;
            this.btnPortrait.Name = "btnPortrait";
            this.btnPortrait.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.OrientationButton_DownChanged);
            // 
            // btnReferencesOnly
            // 
            this.btnReferencesOnly.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnReferencesOnly.GroupIndex = 1;
            this.btnReferencesOnly.Hint = "References only (no code preview)";
            this.btnReferencesOnly.Id = 7;
            this.btnReferencesOnly.ImageIndex = 169;
            this.btnReferencesOnly.Name = "btnReferencesOnly";
            this.btnReferencesOnly.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.OrientationButton_DownChanged);
            // 
            // btnVisualize
            // 
            this.btnVisualize.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnVisualize.Caption = "Visualize";
            this.btnVisualize.Down = true;
            this.btnVisualize.Hint = "Visualize references search";
            this.btnVisualize.Id = 21;
            this.btnVisualize.ImageIndex = 327;
            this.btnVisualize.Name = "btnVisualize";
            this.btnVisualize.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnVisualize_DownChanged);
            // 
            // barButtonItem3
            // 
            this.barButtonItem3.Caption = "++";
            this.barButtonItem3.Id = 22;
            this.barButtonItem3.Name = "barButtonItem3";
            this.barButtonItem3.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
            this.barButtonItem3.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.barButtonItem3_ItemClick);
            // 
            // barButtonItem4
            // 
            this.barButtonItem4.Caption = "--";
            this.barButtonItem4.Id = 23;
            this.barButtonItem4.Name = "barButtonItem4";
            this.barButtonItem4.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
            this.barButtonItem4.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.barButtonItem4_ItemClick);
            // 
            // btnDistinguishTypesAndConstructors
            // 
            this.btnDistinguishTypesAndConstructors.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnDistinguishTypesAndConstructors.Caption = STR_DistinguishTypesAndConstructors;
            this.btnDistinguishTypesAndConstructors.Hint = "Distinguish references to types, constructors and destructors";
            this.btnDistinguishTypesAndConstructors.Id = 27;
            this.btnDistinguishTypesAndConstructors.ImageIndex = 366;
            this.btnDistinguishTypesAndConstructors.Name = "btnDistinguishTypesAndConstructors";
            this.btnDistinguishTypesAndConstructors.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnDistinguishTypesAndConstructors_DownChanged);
            // 
            // bar3
            // 
            this.bar3.BarName = "Custom 4";
            this.bar3.CanDockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Bottom;
            this.bar3.DockCol = 0;
            this.bar3.DockRow = 0;
            this.bar3.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Bottom;
            this.bar3.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.stcStatus)});
            this.bar3.OptionsBar.AllowQuickCustomization = false;
            this.bar3.OptionsBar.DrawDragBorder = false;
            this.bar3.OptionsBar.UseWholeRow = true;
            this.bar3.Text = "Custom 4";
            // 
            // stcStatus
            // 
            this.stcStatus.AutoSize = DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItemSize.Spring;
            this.stcStatus.Border = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.stcStatus.Id = 0;
            this.stcStatus.Name = "stcStatus";
            this.stcStatus.TextAlignment = System.Drawing.StringAlignment.Near;
            this.stcStatus.Width = 32;
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "btnShowMembers";
            this.barButtonItem1.Id = 6;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // barButtonItem2
            // 
            this.barButtonItem2.Caption = "barButtonItem2";
            this.barButtonItem2.Id = INT_IconSide;
            this.barButtonItem2.Name = "barButtonItem2";
            // 
            // tmrCalculateColumnWidth
            // 
            this.tmrCalculateColumnWidth.Interval = 900;
            this.tmrCalculateColumnWidth.Tick += new System.EventHandler(this.tmrCalculateColumnWidth_Tick);
            // 
            // tbsSnapshots
            // 
            this.tbsSnapshots.Dock = System.Windows.Forms.DockStyle.Top;
            this.tbsSnapshots.HeaderButtons = DevExpress.ZenmeRix.Controls.XtraTab.TabButtons.Close | DevExpress.ZenmeRix.Controls.XtraTab.TabButtons.Default;
            this.tbsSnapshots.Location = new System.Drawing.Point(0, 24);
            this.tbsSnapshots.Name = "tbsSnapshots";
            this.tbsSnapshots.SelectedTabPage = this.xtraTabPage1;
            this.tbsSnapshots.Size = new System.Drawing.Size(700, 22);
            this.tbsSnapshots.TabIndex = 7;
            this.tbsSnapshots.TabPages.AddRange(new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2});
            this.tbsSnapshots.Visible = false;
            this.tbsSnapshots.CloseButtonClick += new System.EventHandler(this.tbsSnapshots_CloseButtonClick);
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new System.Drawing.Size(692, 0);
            this.xtraTabPage1.Text = "xtraTabPage1";
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.Size = new System.Drawing.Size(692, -6);
            this.xtraTabPage2.Text = "xtraTabPage2";
            // 
            // ReferencesWindow
            // 
            this.Controls.Add(this.pnlReferences);
            this.Controls.Add(this.tbsSnapshots);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.ImageIndex = ((DevExpress.CodeRush.Core.IntSerializedObject)(resources.GetObject("$this.ImageIndex")));
            this.Name = "ReferencesWindow";
            this.Size = new System.Drawing.Size(700, 304);
            this.WindowHide += new System.EventHandler(this.ReferencesWindow_WindowHide);
            this.WindowShow += new System.EventHandler(this.ReferencesWindow_WindowShow);
            this.Load += new System.EventHandler(this.ReferencesWindow_Load);
            this.Resize += new System.EventHandler(this.ReferencesWindow_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlReferences)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.codeView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlReferences)).EndInit();
            this.pnlReferences.ResumeLayout(false);
            this.pnlReferences.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlCodePreview)).EndInit();
            this.pnlCodePreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlParentInfo)).EndInit();
            this.pnlParentInfo.ResumeLayout(false);
            this.pnlParentInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bars)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbsSnapshots)).EndInit();
            this.tbsSnapshots.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
