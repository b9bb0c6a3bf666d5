/*
 * Hosts a dockable tool window that shows the shared diagnostic log in a grid, with a toolbar to
 * save, open, clear, auto-scroll, toggle logging and choose where a detail pane appears. While the
 * window is shown in real-time mode, the grid is bound to MasterLog.Items. Each list change
 * updates the status-bar count and re-arms a timer that focuses the newest row. Opening a .dxlog
 * file binds the grid to the loaded list and switches to a from-file state until Open is pressed
 * again. Toolbar states persist through option storage, and the grid layout is kept in an XML file
 * beside the options file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraGrid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.CodeRush.Drawing;

namespace DX_MessageLog {
	/// <summary>
	/// Tool window plug-in; SubMenu and Title place it under Diagnostics with the caption Messages.
	/// </summary>
	[Guid("aa5dcf3c-a348-44c0-a0f8-38db6679144c"), SubMenu("&Diagnostics"), Title("Messages")]
	public class MessageWindow : ToolWindowPlugIn
    {
        System.ComponentModel.IContainer           components;
        DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents  events;
        DevExpress.ZenmeRix.Controls.XtraBars.BarManager bars;
        DevExpress.ZenmeRix.Controls.XtraBars.Bar barStandard;
        DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControl1;
        DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControl2;
        DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControl3;
        DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControl4;

        DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu popupLogItems;
        DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdSaveToFile;
        DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdExpandAll;
        DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdCollapseAll;

        System.Windows.Forms.SaveFileDialog dlgSaveFile;

        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdAutoScroll;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdClearLog;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdWordWrap;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdDataView;
        private System.Windows.Forms.Panel pnlDataView;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit memDataView;
        private System.Windows.Forms.Splitter split;
        private System.Windows.Forms.Panel pnlLogItems;
        private System.Windows.Forms.Panel pnlFull;
        private DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu popupDataView;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdDataViewOnRight;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdDataViewOnBottom;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdDataViewDontDisplay;
        

        /// <summary>
        /// Control currently parented to pnlDataView. It starts as memDataView, is replaced by an
        /// item's own viewer, and is set to null when the pane hides, so UpdateData detaches it
        /// before assigning another.
        /// </summary>
        System.Windows.Forms.Control _Viewer;

        enum DockSide
        {
            OnRight,
            OnBottom
        }

        /// <summary>
        /// Side the detail pane was last docked on. It is persisted as its enum name, and the dock
        /// handlers use it to carry the pane's size across, turning a right-side width into a
        /// bottom height and back.
        /// </summary>
        DockSide _LastDataViewDock;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem chkEnableLogging;
		private System.Windows.Forms.Timer tmrAutoScroll;
        private DevExpress.ZenmeRix.Controls.XtraGrid.GridControl gridLogItems;
        private DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridView gridViewLogItems;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnOpenLog;
        /// <summary>
        /// Whether the detail pane is wanted at all. CanShowData returns it, so UpdateData hides
        /// the pane while it is false, even for a row with data.
        /// </summary>
        bool _DisplayDataView;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem biOptions;

        public MessageWindow() 
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the bar manager with a top toolbar and a bottom status bar, both popup menus, the
        /// save dialog, and a panel holding the grid, a splitter and the initially hidden detail
        /// pane. The three data-view items share GroupIndex 1 and act as one choice, with Don't
        /// Display pressed first. The auto-scroll timer starts enabled.
        /// </summary>
        private void InitializeComponent() 
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageWindow));
            this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
            this.bars = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
            this.barStandard = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.cmdSaveToFile = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnOpenLog = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.cmdClearLog = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.cmdAutoScroll = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.cmdWordWrap = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.cmdDataView = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.popupDataView = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(this.components);
            this.cmdDataViewDontDisplay = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.cmdDataViewOnRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.cmdDataViewOnBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.chkEnableLogging = new DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem();
            this.biOptions = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barDockControl1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControl2 = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControl3 = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControl4 = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.cmdExpandAll = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.cmdCollapseAll = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.popupLogItems = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(this.components);
            this.dlgSaveFile = new System.Windows.Forms.SaveFileDialog();
            this.pnlFull = new System.Windows.Forms.Panel();
            this.pnlLogItems = new System.Windows.Forms.Panel();
            this.gridLogItems = new DevExpress.ZenmeRix.Controls.XtraGrid.GridControl();
            this.gridViewLogItems = new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridView();
            this.split = new System.Windows.Forms.Splitter();
            this.pnlDataView = new System.Windows.Forms.Panel();
            this.memDataView = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.tmrAutoScroll = new System.Windows.Forms.Timer(this.components);
            this.bar1 = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.status = new DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bars)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupDataView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupLogItems)).BeginInit();
            this.pnlFull.SuspendLayout();
            this.pnlLogItems.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridLogItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewLogItems)).BeginInit();
            this.pnlDataView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memDataView.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // bars
            // 
            this.bars.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
            this.barStandard,
            this.bar1});
            this.bars.DockControls.Add(this.barDockControl1);
            this.bars.DockControls.Add(this.barDockControl2);
            this.bars.DockControls.Add(this.barDockControl3);
            this.bars.DockControls.Add(this.barDockControl4);
            this.bars.Form = this;
            this.bars.Images = this.Images16x16;
            this.bars.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            this.cmdExpandAll,
            this.cmdCollapseAll,
            this.cmdSaveToFile,
            this.cmdAutoScroll,
            this.cmdClearLog,
            this.cmdWordWrap,
            this.cmdDataView,
            this.cmdDataViewOnRight,
            this.cmdDataViewOnBottom,
            this.cmdDataViewDontDisplay,
            this.chkEnableLogging,
            this.btnOpenLog,
            this.biOptions,
            this.status});
            this.bars.MaxItemId = 15;
            this.bars.StatusBar = this.bar1;
            // 
            // barStandard
            // 
            this.barStandard.BarName = "Standard";
            this.barStandard.DockCol = 0;
            this.barStandard.DockRow = 0;
            this.barStandard.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
            this.barStandard.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.cmdSaveToFile),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnOpenLog),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.cmdClearLog),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.cmdAutoScroll, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.cmdWordWrap),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.cmdDataView),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.chkEnableLogging),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.biOptions)});
            this.barStandard.OptionsBar.AllowQuickCustomization = false;
            this.barStandard.OptionsBar.DrawDragBorder = false;
            this.barStandard.OptionsBar.UseWholeRow = true;
            this.barStandard.Text = "Standard";
            // 
            // cmdSaveToFile
            // 
            this.cmdSaveToFile.Caption = "&Save";
            this.cmdSaveToFile.Hint = "Save log";
            this.cmdSaveToFile.Id = 2;
            this.cmdSaveToFile.ImageIndex = 92;
            this.cmdSaveToFile.ImageIndexDisabled = 93;
            this.cmdSaveToFile.Name = "cmdSaveToFile";
            this.cmdSaveToFile.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.cmdSaveToFile_ItemClick);
            // 
            // btnOpenLog
            // 
            this.btnOpenLog.Caption = "&Open";
            this.btnOpenLog.Id = 12;
            this.btnOpenLog.ImageIndex = 46;
            this.btnOpenLog.Name = "btnOpenLog";
            this.btnOpenLog.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnOpenLog_ItemClick);
            // 
            // cmdClearLog
            // 
            this.cmdClearLog.Caption = "&Clear log";
            this.cmdClearLog.Hint = "Clear log";
            this.cmdClearLog.Id = 4;
            this.cmdClearLog.ImageIndex = 488;
            this.cmdClearLog.ImageIndexDisabled = 489;
            this.cmdClearLog.Name = "cmdClearLog";
            this.cmdClearLog.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.cmdClearLog_ItemClick);
            // 
            // cmdAutoScroll
            // 
            this.cmdAutoScroll.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.cmdAutoScroll.Caption = "&Auto scroll";
            this.cmdAutoScroll.Hint = "Auto scroll";
            this.cmdAutoScroll.Id = 3;
            this.cmdAutoScroll.ImageIndex = 262;
            this.cmdAutoScroll.ImageIndexDisabled = 263;
            this.cmdAutoScroll.Name = "cmdAutoScroll";
            // 
            // cmdWordWrap
            // 
            this.cmdWordWrap.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.cmdWordWrap.Caption = "&Word wrap";
            this.cmdWordWrap.Hint = "Word wrap";
            this.cmdWordWrap.Id = 6;
            this.cmdWordWrap.ImageIndex = 126;
            this.cmdWordWrap.ImageIndexDisabled = 127;
            this.cmdWordWrap.Name = "cmdWordWrap";
            this.cmdWordWrap.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.OnlyInCustomizing;
            this.cmdWordWrap.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.cmdWordWrap_DownChanged);
            // 
            // cmdDataView
            // 
            this.cmdDataView.ActAsDropDown = true;
            this.cmdDataView.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.DropDown;
            this.cmdDataView.Caption = "&Data View";
            this.cmdDataView.DropDownControl = this.popupDataView;
            this.cmdDataView.Hint = "Data view";
            this.cmdDataView.Id = 7;
            this.cmdDataView.ImageIndex = 128;
            this.cmdDataView.ImageIndexDisabled = 129;
            this.cmdDataView.Name = "cmdDataView";
            // 
            // popupDataView
            // 
            this.popupDataView.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.cmdDataViewDontDisplay),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.cmdDataViewOnRight),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.cmdDataViewOnBottom)});
            this.popupDataView.Manager = this.bars;
            this.popupDataView.Name = "popupDataView";
            // 
            // cmdDataViewDontDisplay
            // 
            this.cmdDataViewDontDisplay.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.cmdDataViewDontDisplay.Caption = "&Don\'t Display";
            this.cmdDataViewDontDisplay.Down = true;
            this.cmdDataViewDontDisplay.GroupIndex = 1;
            this.cmdDataViewDontDisplay.Id = 10;
            this.cmdDataViewDontDisplay.Name = "cmdDataViewDontDisplay";
            this.cmdDataViewDontDisplay.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.cmdDataViewDontDisplay_DownChanged);
            // 
            // cmdDataViewOnRight
            // 
            this.cmdDataViewOnRight.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.cmdDataViewOnRight.Caption = "On &Right";
            this.cmdDataViewOnRight.GroupIndex = 1;
            this.cmdDataViewOnRight.Id = 8;
            this.cmdDataViewOnRight.Name = "cmdDataViewOnRight";
            this.cmdDataViewOnRight.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.cmdDataViewOnRight_DownChanged);
            // 
            // cmdDataViewOnBottom
            // 
            this.cmdDataViewOnBottom.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.cmdDataViewOnBottom.Caption = "On &Bottom";
            this.cmdDataViewOnBottom.GroupIndex = 1;
            this.cmdDataViewOnBottom.Id = 9;
            this.cmdDataViewOnBottom.Name = "cmdDataViewOnBottom";
            this.cmdDataViewOnBottom.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.cmdDataViewOnBottom_DownChanged);
            // 
            // chkEnableLogging
            // 
            this.chkEnableLogging.Caption = "Enable";
            this.chkEnableLogging.Checked = true;
            this.chkEnableLogging.Hint = "Enables/Disables message logging.";
            this.chkEnableLogging.Id = 11;
            this.chkEnableLogging.ImageIndex = 485;
            this.chkEnableLogging.Name = "chkEnableLogging";
            this.chkEnableLogging.CheckedChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.chkEnableLogging_CheckedChanged);
            // 
            // biOptions
            // 
            this.biOptions.Caption = "Options";
            this.biOptions.Id = 13;
            this.biOptions.ImageIndex = 149;
            this.biOptions.Name = "biOptions";
            this.biOptions.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.biOptions_ItemClick);
            // 
            // barDockControl1
            // 
            this.barDockControl1.CausesValidation = false;
            this.barDockControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControl1.Location = new System.Drawing.Point(0, 0);
            this.barDockControl1.Size = new System.Drawing.Size(496, 24);
            // 
            // barDockControl2
            // 
            this.barDockControl2.CausesValidation = false;
            this.barDockControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControl2.Location = new System.Drawing.Point(0, 308);
            this.barDockControl2.Size = new System.Drawing.Size(496, 20);
            // 
            // barDockControl3
            // 
            this.barDockControl3.CausesValidation = false;
            this.barDockControl3.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControl3.Location = new System.Drawing.Point(0, 24);
            this.barDockControl3.Size = new System.Drawing.Size(0, 284);
            // 
            // barDockControl4
            // 
            this.barDockControl4.CausesValidation = false;
            this.barDockControl4.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControl4.Location = new System.Drawing.Point(496, 24);
            this.barDockControl4.Size = new System.Drawing.Size(0, 284);
            // 
            // cmdExpandAll
            // 
            this.cmdExpandAll.Caption = "&Expand all";
            this.cmdExpandAll.Id = 0;
            this.cmdExpandAll.Name = "cmdExpandAll";
            this.cmdExpandAll.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.cmdExpandAll_ItemClick);
            // 
            // cmdCollapseAll
            // 
            this.cmdCollapseAll.Caption = "&Collapse all";
            this.cmdCollapseAll.Id = 1;
            this.cmdCollapseAll.Name = "cmdCollapseAll";
            this.cmdCollapseAll.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.cmdCollapseAll_ItemClick);
            // 
            // popupLogItems
            // 
            this.popupLogItems.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.cmdAutoScroll),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.cmdWordWrap),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.cmdExpandAll, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.cmdCollapseAll)});
            this.popupLogItems.Manager = this.bars;
            this.popupLogItems.Name = "popupLogItems";
            // 
            // dlgSaveFile
            // 
            this.dlgSaveFile.Filter = "ZenmeRix Log Files (*.dxlog)|*.dxlog";
            this.dlgSaveFile.Title = "Save ZenmeRix Log";
            // 
            // pnlFull
            // 
            this.pnlFull.Controls.Add(this.pnlLogItems);
            this.pnlFull.Controls.Add(this.split);
            this.pnlFull.Controls.Add(this.pnlDataView);
            this.pnlFull.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFull.Location = new System.Drawing.Point(0, 24);
            this.pnlFull.Name = "pnlFull";
            this.pnlFull.Size = new System.Drawing.Size(496, 284);
            this.pnlFull.TabIndex = 9;
            // 
            // pnlLogItems
            // 
            this.pnlLogItems.Controls.Add(this.gridLogItems);
            this.pnlLogItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLogItems.Location = new System.Drawing.Point(0, 0);
            this.pnlLogItems.Name = "pnlLogItems";
            this.pnlLogItems.Size = new System.Drawing.Size(336, 284);
            this.pnlLogItems.TabIndex = 11;
            // 
            // gridLogItems
            // 
            this.gridLogItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridLogItems.Location = new System.Drawing.Point(0, 0);
            this.gridLogItems.MainView = this.gridViewLogItems;
            this.gridLogItems.Name = "gridLogItems";
            this.gridLogItems.Size = new System.Drawing.Size(336, 284);
            this.gridLogItems.TabIndex = 0;
            this.gridLogItems.ViewCollection.AddRange(new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.BaseView[] {
            this.gridViewLogItems});
            // 
            // gridViewLogItems
            // 
            this.gridViewLogItems.GridControl = this.gridLogItems;
            this.gridViewLogItems.Name = "gridViewLogItems";
            this.gridViewLogItems.OptionsBehavior.Editable = false;
            this.gridViewLogItems.OptionsMenu.EnableFooterMenu = false;
            this.gridViewLogItems.OptionsView.RowAutoHeight = true;
            this.gridViewLogItems.OptionsView.ShowIndicator = false;
            this.gridViewLogItems.CustomDrawCell += new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridViewLogItems_CustomDrawCell);
            this.gridViewLogItems.RowStyle += new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.RowStyleEventHandler(this.gridViewLogItems_RowStyle);
            this.gridViewLogItems.ShowCustomizationForm += new System.EventHandler(this.gridViewLogItems_ShowCustomizationForm);
            this.gridViewLogItems.FocusedRowChanged += new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridViewLogItems_FocusedRowChanged);
            // 
            // split
            // 
            this.split.Dock = System.Windows.Forms.DockStyle.Right;
            this.split.Location = new System.Drawing.Point(336, 0);
            this.split.Name = "split";
            this.split.Size = new System.Drawing.Size(4, 284);
            this.split.TabIndex = 8;
            this.split.TabStop = false;
            this.split.Visible = false;
            // 
            // pnlDataView
            // 
            this.pnlDataView.Controls.Add(this.memDataView);
            this.pnlDataView.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlDataView.Location = new System.Drawing.Point(340, 0);
            this.pnlDataView.Name = "pnlDataView";
            this.pnlDataView.Size = new System.Drawing.Size(156, 284);
            this.pnlDataView.TabIndex = 7;
            this.pnlDataView.Visible = false;
            // 
            // memDataView
            // 
            this.memDataView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memDataView.EditValue = "";
            this.memDataView.Location = new System.Drawing.Point(0, 0);
            this.memDataView.Name = "memDataView";
            this.memDataView.Size = new System.Drawing.Size(156, 284);
            this.memDataView.TabIndex = 0;
            // 
            // tmrAutoScroll
            // 
            this.tmrAutoScroll.Enabled = true;
            this.tmrAutoScroll.Tick += new System.EventHandler(this.tmrAutoScroll_Tick);
            // 
            // bar1
            // 
            this.bar1.BarName = "Custom 3";
            this.bar1.CanDockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Bottom;
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Bottom;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.status)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DrawDragBorder = false;
            this.bar1.OptionsBar.UseWholeRow = true;
            this.bar1.Text = "Custom 3";
            // 
            // status
            // 
            this.status.Border = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.status.Caption = "0 Items";
            this.status.Id = 14;
            this.status.Name = "status";
            // 
            // MessageWindow
            // 
            this.Controls.Add(this.pnlFull);
            this.Controls.Add(this.barDockControl3);
            this.Controls.Add(this.barDockControl4);
            this.Controls.Add(this.barDockControl2);
            this.Controls.Add(this.barDockControl1);
            this.ImageIndex = ((DevExpress.CodeRush.Core.IntSerializedObject)(resources.GetObject("$this.ImageIndex")));
            this.Name = "MessageWindow";
            this.Size = new System.Drawing.Size(496, 328);
            this.HandleCreated += new System.EventHandler(this.EventLogWindow_HandleCreated);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bars)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupDataView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupLogItems)).EndInit();
            this.pnlFull.ResumeLayout(false);
            this.pnlLogItems.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridLogItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewLogItems)).EndInit();
            this.pnlDataView.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memDataView.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// RealTime means the grid shows the live MasterLog.Items. FromFile means it shows a list
        /// loaded by btnOpenLog_ItemClick, and SetDataSource and ResetDataSource then leave the
        /// grid alone.
        /// </summary>
        enum WindowState
        {
            RealTime,
            FromFile
        }

        WindowState _WindowState;
        private DevExpress.ZenmeRix.Controls.XtraBars.Bar bar1;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem status;


        /// <summary>
        /// Reads toolbar states from the Messages Log storage and presses the matching data-view
        /// item, which fires its DownChanged handler and so docks and shows or hides the pane. Runs
        /// at start-up and whenever options change.
        /// </summary>
        private void LoadSettings()
        {
            using (DevExpress.CodeRush.Core.DecoupledStorage storage = CodeRush.Options.GetStorage("Tool Windows\\Messages Log"))
            {
                cmdAutoScroll.Down          = storage.ReadBoolean("General", "AutoScroll", true);
                cmdWordWrap.Down            = storage.ReadBoolean("General", "WordWrap", false);
                _DisplayDataView            = storage.ReadBoolean("General", "DataView", false);
                // Parsing ignores case, so a stored "onbottom" also yields OnBottom; the "OnRight"
                // default applies only when the key is absent.
                _LastDataViewDock           = (DockSide) Enum.Parse(typeof(DockSide), storage.ReadString("General", "DockSide", "OnRight"), true);
            }
            if (_DisplayDataView)
            {
                switch (_LastDataViewDock)
                {
                    case DockSide.OnRight:
                        cmdDataViewOnRight.Down = true;
                        break;
                    case DockSide.OnBottom:
                        cmdDataViewOnBottom.Down = true;
                        break;
                }
            }
            else
            {
                cmdDataViewDontDisplay.Down = true;
            }
            MessageLogOptions options = MessageLogOptions.Load();
            // While _InnerChange is set, chkEnableLogging_CheckedChanged returns at once, so
            // restoring the checkbox neither writes the options back nor touches MasterLog.
            _InnerChange = true;
            try
            {
                chkEnableLogging.Checked    = options.EnableLogging;
            }
            finally
            {
                _InnerChange = false;
            }
        }

        /// <summary>
        /// True only while LoadSettings assigns chkEnableLogging.Checked.
        /// </summary>
        bool _InnerChange = false;

        /// <summary>
        /// Writes the four General keys that LoadSettings reads. The logging flag is not written
        /// here because the checkbox handler saves it through MessageLogOptions as soon as it
        /// changes.
        /// </summary>
        private void SaveSettings()
        {
            using (DevExpress.CodeRush.Core.DecoupledStorage storage = CodeRush.Options.GetStorage("Tool Windows\\Messages Log"))
            {
                storage.WriteBoolean("General", "AutoScroll", cmdAutoScroll.Down);
                storage.WriteBoolean("General", "WordWrap", cmdWordWrap.Down);
                storage.WriteBoolean("General", "DataView", _DisplayDataView);
                storage.WriteString("General", "DockSide", _LastDataViewDock.ToString());
            }
        }


		#region Event handlers

		/// <summary>
		/// Outside the designer, makes the memo the current viewer, restores settings and applies
		/// word wrap, then enters real-time mode. The grid itself is bound later, on handle
		/// creation or window show. FinalizePlugIn removes the three subscriptions made here.
		/// </summary>
		public override void InitializePlugIn()
        {

			if (!this.DesignMode)
			{
                _Viewer = memDataView;
				LoadSettings();
				this.EnableWordWrap();
				// Uses the same shared 16x16 image list that gridViewLogItems_CustomDrawCell
				// indexes by ImageType.
				this.gridViewLogItems.Images = DevExpress.CodeRush.StructuralParser.SharedImages.Images16x16.Images;

			}

            SetWindowState(WindowState.RealTime);
			
			EventNexus.VisualStudioDeactivated	+= new DefaultHandler(this.EventNexus_VisualStudioDeactivated);
			EventNexus.VisualStudioActivated	+= new DefaultHandler(this.EventNexus_VisualStudioActivated);
			EventNexus.OptionsChanged			+= new OptionsChangedEventHandler(this.EventNexus_OptionsChanged);
		}

		/// <summary>
		/// Removes the EventNexus handlers added in InitializePlugIn, then, outside the designer,
		/// saves the toolbar settings and the grid layout.
		/// </summary>
		public override void FinalizePlugIn()
		{
			EventNexus.OptionsChanged			-= new OptionsChangedEventHandler(this.EventNexus_OptionsChanged);
			EventNexus.VisualStudioDeactivated	-= new DefaultHandler(this.EventNexus_VisualStudioDeactivated);
			EventNexus.VisualStudioActivated	-= new DefaultHandler(this.EventNexus_VisualStudioActivated);

			if (!this.DesignMode)
			{
				SaveSettings();
				string fileName = this.GetXmlLayoutFile();

          // Order is important here:
          // First save the layout, then clean up the objects
				if (!string.IsNullOrEmpty(fileName))
				{
					// Both options are enabled so the saved XML holds data settings and column
					// layout, which SetDataSource restores on the next bind.
					this.gridViewLogItems.OptionsLayout.StoreDataSettings = true;
					this.gridViewLogItems.OptionsLayout.Columns.StoreLayout = true;
					this.gridViewLogItems.SaveLayoutToXml(fileName);

					this.gridViewLogItems.Images = null;
					this.gridLogItems.DataSource = null;            
				}
			}
		}

        /// <summary>
        /// Records the mode and swaps btnOpenLog's hint and icon, so one button opens a file in
        /// real-time mode and returns to the live log in from-file mode.
        /// </summary>
        void SetWindowState(WindowState state)
        {
            _WindowState = state;
            if (state == WindowState.FromFile)
            {
                this.btnOpenLog.Hint = "Show logs from Visual Studio";
                this.btnOpenLog.ImageIndex = 487;
            }
            else
            {
                this.btnOpenLog.Hint = "Open log";
                this.btnOpenLog.ImageIndex = 46;
            }
        }

        /// <summary>
        /// Places the layout file in the folder of the OptMessageLog storage file; for example,
        /// ...\Opts\Log.xml gives ...\Opts\MessageWindowLayout.xml. With no storage file name it
        /// returns empty, which callers treat as "no layout".
        /// </summary>
        string GetXmlLayoutFile()
        {
            string xmlLogItemsFile = OptMessageLog.Storage.FileName;
            if (string.IsNullOrEmpty(xmlLogItemsFile))
                return string.Empty;

            string xmlFolder = Path.GetDirectoryName(xmlLogItemsFile);
            return Path.Combine(xmlFolder, "MessageWindowLayout.xml");
        }

		/// <summary>
		/// Always saves the live MasterLog.Items, even while the grid shows a list opened from a
		/// file. A cancelled dialog writes nothing.
		/// </summary>
		private void cmdSaveToFile_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			if (dlgSaveFile.ShowDialog() != DialogResult.OK)
				return;

			MasterLog.Items.SaveToXmlFile(dlgSaveFile.FileName);
		}

		/// <summary>
		/// Empties the shared MasterLog list itself, so a later Save writes none of those entries.
		/// </summary>
		private void cmdClearLog_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			DevExpress.CodeRush.Diagnostics.MasterLog.Items.Clear();
		}

		private void cmdWordWrap_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			this.EnableWordWrap(this.cmdWordWrap.Down);
		}

		// These do nothing:
		private void cmdCollapseAll_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
    }

		private void cmdExpandAll_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{}

		/// <summary>
		/// Works as a one-shot: the tick disables the timer and ehListChanged re-enables it, so a
		/// burst of additions causes one scroll. With auto scroll off, logging disabled or an empty
		/// log, it just stops.
		/// </summary>
		private void tmrAutoScroll_Tick(object sender, EventArgs e)
		{
			try
			{
				tmrAutoScroll.Enabled = false;
				if (!cmdAutoScroll.Down || !chkEnableLogging.Checked || MasterLog.Items.Count == 0)
					return;

				LogItem item = DevExpress.CodeRush.Diagnostics.MasterLog.Items[DevExpress.CodeRush.Diagnostics.MasterLog.Items.Count - 1];
				// FindRowHandle yields InvalidRowHandle when the last item is not among the grid's
				// data rows, for example while a file's list is shown.
				this.gridViewLogItems.FocusedRowHandle = FindRowHandle(this.gridViewLogItems, item);
			}
			catch (Exception ex)
			{
				// Failures are reported to the log instead of escaping a timer tick.
				DevExpress.CodeRush.Diagnostics.UserInterface.Log.SendException(ex);
			}
		}

		/// <summary>
		/// Linear search by reference, using the loop index as the row handle. With three rows and
		/// the item in the third, it returns 2.
		/// </summary>
		private int FindRowHandle(GridView view, LogItem item)
		{
			for (int i = 0; i < view.DataRowCount; i++)
			{
				if (view.GetRow(i) == item)
					return i;
			}
			return GridControl.InvalidRowHandle;
		}

		/// <summary>
		/// Paints a tree-list cell itself: it fills the background, draws the text one pixel left
		/// and inset one pixel at top and bottom, adds a focus rectangle, and sets Handled to skip
		/// default painting. Message cells with an editor, and timestamps with no value, are left
		/// to default painting.
		/// </summary>
		private void tlLogItems_CustomDrawNodeCell(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventArgs e)
		{
			string text = "";
			switch (e.Column.FieldName)
			{
				case "Message":
					if (e.Column.ColumnEdit != null)
						return;
					text = e.Node.GetDisplayText(e.Column.FieldName);
					break;
				case "TimeStamp":
					object val = e.Node.GetValue("TimeStamp");
					if (val == null)
						return;
					// Seven fractional digits give tick precision, for example 14:03:07.1234567,
					// the same format SetupColumns gives the grid column.
					text = ((DateTime)val).ToString("HH:mm:ss.fffffff");
					break;
				default:
					text = e.Node.GetDisplayText(e.Column.FieldName);
					break;
			}
			e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), e.Bounds);
			Rectangle bounds = e.Bounds;
			bounds.X -= 1;
			bounds.Y += 1;
			bounds.Height -= 2;
			e.Graphics.DrawString(text, e.Appearance.GetFont(), e.Appearance.GetForeBrush(e.Cache), bounds, e.Column.AppearanceCell.GetTextOptions().GetStringFormat());
			if (e.Focused)
				System.Windows.Forms.ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds);
			e.Handled = true;
		}

		private void tlLogItems_CustomDrawNodeButton(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeButtonEventArgs e)
		{
	    }
		
		/// <summary>
		/// Follows LastNode down through children to the deepest last node. For root A whose last
		/// child B has last child C, it returns C. Null or empty collections give null.
		/// </summary>
		private TreeListNode GetLastNode(TreeListNodes nodes)
		{
			if (nodes == null) return null;
			TreeListNode result = nodes.LastNode;
			if (result == null) return null;
			if (result.HasChildren)
				return this.GetLastNode(result.Nodes);
			else
				return result;
		}

		/// <summary>
		/// Counts matches by a linear scan: CharCount("a,b,c", ',') is 2.
		/// </summary>
		private int CharCount(string text, char character)
		{
			int result = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == character)
					result++;
			}
			return result;
		}

		/// <summary>
		/// Gives the memo its own array holding the same strings; null stays null.
		/// </summary>
		private string[] CloneStringArray(string[] array)
		{
			if (array == null)
				return null;

			string[] result = new string[array.Length];
			array.CopyTo(result, 0);

			return result;
		}

		private void EnableWordWrap()
		{
			this.EnableWordWrap(this.cmdWordWrap.Down);
		}

		private void EnableWordWrap(bool enable)
		{
	}

		/// <summary>
		/// Lets a row that is not a LogItem, which the "as" cast in UpdateData turns into null,
		/// count as having no data.
		/// </summary>
		private bool HasData(LogItem item)
		{
			if (item == null)
				return false;
			return item.HasData;
		}

		/// <summary>
		/// Suspends layout so the pane and splitter disappear in one pass; the finally block
		/// resumes layout even if a step throws.
		/// </summary>
		private void HideDataView()
		{
			SuspendLayout();
			try
			{
				this.pnlDataView.Visible = false;
				this.split.Visible = false;
			}
			finally
			{
				ResumeLayout(true);
			}
		}

		/// <summary>
		/// FixedWidth with AllowSize off keeps the width from changing through auto-width or user
		/// dragging. The named column must already exist, which holds once the grid is bound.
		/// </summary>
		private void SetColumnWidth(string name, int width)
		{
			GridColumn column = this.gridViewLogItems.Columns[name];
			column.OptionsColumn.FixedWidth = true;
			column.OptionsColumn.AllowSize = false;
			column.Width = width;
		}

		private void SetColumnWidth(System.Drawing.Graphics gr, string name, string text)
		{
			// Width is the measured text in the grid font plus 5 pixels, so text measuring 60.4
			// pixels gives 65.
			int size = (int) gr.MeasureString(text, this.gridLogItems.Font).Width + 5;
			SetColumnWidth(name, size);
		}

		/// <summary>
		/// Runs after binding and after the saved layout is restored, so these widths, the
		/// timestamp format and the ImageType placement override the layout file.
		/// </summary>
		private void SetupColumns()
		{
			// TimeStamp
			GridColumn timestampCol = this.gridViewLogItems.Columns["TimeStamp"];
			FormatInfo formatInfo = timestampCol.DisplayFormat;
			formatInfo.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.DateTime;
			formatInfo.FormatString = "HH:mm:ss.fffffff";
			// Grouping on TimeStamp buckets rows per hour.
			timestampCol.GroupInterval = DevExpress.ZenmeRix.Controls.XtraGrid.ColumnGroupInterval.Hour;
			System.Drawing.Graphics gr = System.Drawing.Graphics.FromHwnd(gridLogItems.Handle);
			// Widths come from sample texts: the current time in the display format, a literal for
			// ThreadId, and runs of 10 and 20 'A's for Category and ThreadName.
			SetColumnWidth(gr, "TimeStamp", DateTime.Now.ToString("HH:mm:ss.fffffff"));

			SetColumnWidth(gr, "ThreadId", "Thread__ID");
			SetColumnWidth(gr, "Category", new string('A', 10));
			SetColumnWidth(gr, "ThreadName", new string('A', 20));
			gr.Dispose();
			SetColumnWidth("ImageType", 20);

			GridColumn imageTypeCol = this.gridViewLogItems.Columns["ImageType"];
			imageTypeCol.ToolTip = "Message type";
			// VisibleIndex 0 puts the icon column first; gridViewLogItems_CustomDrawCell paints
			// its cells.
			imageTypeCol.VisibleIndex = 0;
			imageTypeCol.Caption = "Message type";
		}

		/// <summary>
		/// Real-time mode only. Subscribes ehListChanged, binds the grid to MasterLog.Items,
		/// restores any saved layout, fixes the columns and writes the count. ResetDataSource
		/// undoes the subscription and binding.
		/// </summary>
		private void SetDataSource()
		{
			if (_WindowState == WindowState.FromFile)
				return;

			MasterLog.Items.ListChanged += new ListChangedEventHandler(this.ehListChanged);
			this.gridLogItems.DataSource = MasterLog.Items;
			this.gridViewLogItems.OptionsLayout.StoreDataSettings = true;
			this.gridViewLogItems.OptionsLayout.Columns.StoreLayout = true;

			string fileName = this.GetXmlLayoutFile();
			if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
				this.gridViewLogItems.RestoreLayoutFromXml(GetXmlLayoutFile());

			SetupColumns();
			int count = MasterLog.Items.Count;
			// Uses "1 Item" for exactly one entry, otherwise for example "0 Items" or "12 Items";
			// ehListChanged uses the same wording.
			if (count == 1)
				this.status.Caption = "1 Item";
			else
				this.status.Caption = string.Format("{0} Items", count);

		}
		
		/// <summary>
		/// In file mode, returns without changing anything, so the loaded list stays bound.
		/// </summary>
		private void ResetDataSource()
		{
			if (_WindowState == WindowState.FromFile)
				return;

			MasterLog.Items.ListChanged -= new ListChangedEventHandler(this.ehListChanged);
			this.gridLogItems.DataSource = null;
		}

		/// <summary>
		/// Shows the splitter and pane in one suspended layout pass, mirroring HideDataView.
		/// </summary>
		private void ShowDataView()
		{
			SuspendLayout();
			try
			{
				this.split.Visible = true;
				this.pnlDataView.Visible = true;
				this.split.Left = this.pnlDataView.Left;
			}
			finally
			{
				ResumeLayout(true);
			}
		}

		/// <summary>
		/// Chooses what the detail pane shows. When the pane is enabled and the row is a data row
		/// whose LogItem has data, it uses the item's own viewer if one is supplied, otherwise the
		/// memo filled with Data lines. The previous viewer is detached from pnlDataView first, so
		/// only one control fills it. Otherwise it detaches the viewer, clears _Viewer and hides
		/// the pane.
		/// </summary>
		private void UpdateData(int rowHandle)
		{
			bool isGroupRow = this.gridViewLogItems.IsGroupRow(rowHandle);
			LogItem item = this.gridViewLogItems.GetRow(rowHandle) as LogItem;
			if (CanShowData && !isGroupRow && HasData(item))
			{
				System.Windows.Forms.Control viewer = item.GetViewer();

				if (viewer != null)
				{
					if (_Viewer != null)
						_Viewer.Parent = null;
					_Viewer = viewer;

					_Viewer.Parent = this.pnlDataView;
					_Viewer.Dock = DockStyle.Fill;
				}
				else
				{
					// Reparents the memo only when it is not already the current viewer.
					if (_Viewer != this.memDataView)
					{
						if (_Viewer != null)
							_Viewer.Parent = null;
						_Viewer = this.memDataView;

						_Viewer.Parent = this.pnlDataView;
						_Viewer.Dock = DockStyle.Fill;
					}
					// Data is read from the first selected row, not from rowHandle.
					memDataView.Lines = this.CloneStringArray(Data);
				}

				ShowDataView();
			}
			else
			{
				if (_Viewer != null)
					_Viewer.Parent = null;
				_Viewer = null;
				HideDataView();
			}
		}

    /// <summary>
    /// Attaches the show and hide handlers only once a handle exists, and binds the grid at once
    /// for the first display.
    /// </summary>
    private void EventLogWindow_HandleCreated(object sender, System.EventArgs e) 
    {
      this.WindowShow += new System.EventHandler(this.EventLogWindow_WindowShow);
      this.WindowHide += new System.EventHandler(this.EventLogWindow_WindowHide);
      this.SetDataSource();
    }

    /// <summary>
    /// The column customization form is a separate window, so it is hidden while Visual Studio is
    /// inactive and shown again on return.
    /// </summary>
    void EventNexus_VisualStudioActivated()
    {
      if (gridViewLogItems.CustomizationForm != null)
        gridViewLogItems.CustomizationForm.Visible = true;
    }

    void EventNexus_VisualStudioDeactivated()
    {
      if (gridViewLogItems.CustomizationForm != null)
        gridViewLogItems.CustomizationForm.Visible = false;
    }

		/// <summary>
		/// Reloading re-presses the data-view item and re-reads the logging flag under
		/// _InnerChange.
		/// </summary>
		void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
		{
			LoadSettings();
		}

    /// <summary>
    /// Unbinds from the live log so list changes stop reaching this grid until it is shown again.
    /// </summary>
    private void EventLogWindow_WindowHide(object sender, EventArgs e) {
      this.ResetDataSource();

      if (gridViewLogItems.CustomizationForm != null)
        gridViewLogItems.CustomizationForm.Visible = false;
    }

    private void EventLogWindow_WindowShow(object sender, EventArgs e) {
      this.SetDataSource();

      if (gridViewLogItems.CustomizationForm != null)
        gridViewLogItems.CustomizationForm.Visible = true;
    }

    /// <summary>
    /// Runs for each change to MasterLog.Items while bound. It refreshes the count and only arms
    /// the timer, leaving the scroll to the next tick.
    /// </summary>
    void ehListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
    {
			int count = MasterLog.Items.Count;
      if (count == 1)
				this.status.Caption = "1 Item";
      else
				this.status.Caption = string.Format("{0} Items", count);

			tmrAutoScroll.Enabled = true;
		}

		#endregion

		#region Fields
		/// <summary>
		/// The Data cell of the first selected row as a string array, or null when nothing is
		/// selected or the value is not a string[].
		/// </summary>
		string[] Data 
		{
			get 
			{
				if (this.gridViewLogItems.SelectedRowsCount == 0)
					return null;

				return this.gridViewLogItems.GetRowCellValue(this.gridViewLogItems.GetSelectedRows()[0], "Data") as string[];
			}
		}

        private bool CanShowData
		{
			get
			{
				return _DisplayDataView;
			}
		}
		#endregion
		#region Event Handlers
		/// <summary>
		/// Flips MasterLog.EnableLoggingMessages and the icon, then saves the flag through
		/// MessageLogOptions and calls SetAll.
		/// </summary>
		private void chkEnableLogging_CheckedChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			if (_InnerChange)
				return;

			if (chkEnableLogging.Checked)
			{
				DevExpress.CodeRush.Diagnostics.MasterLog.EnableLoggingMessages = true;
				chkEnableLogging.ImageIndex = 485;
			}
			else
			{
				DevExpress.CodeRush.Diagnostics.MasterLog.EnableLoggingMessages = false;
				chkEnableLogging.ImageIndex = 486;
			}

			MessageLogOptions options = MessageLogOptions.Load();
			options.EnableLogging = chkEnableLogging.Checked;
			options.Save();
			MessageLogOptions.SetAll();
		}

		/// <summary>
		/// Only hides the pane; the current viewer stays parented until the next UpdateData.
		/// </summary>
		private void cmdDataViewDontDisplay_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			_DisplayDataView = false;
			HideDataView();
		}

		/// <summary>
		/// Coming from the right, the old width becomes the new height, so a pane 156 pixels wide
		/// becomes 156 pixels tall. The flags are set before UpdateData so that CanShowData is true
		/// when it decides to show the pane.
		/// </summary>
		private void cmdDataViewOnBottom_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			this.SuspendLayout();
			try
			{
				int width = this.pnlDataView.Width;

				this.pnlDataView.Dock = DockStyle.Bottom;
				this.split.Dock = DockStyle.Bottom;
				this.split.Height = 4;

				if (_LastDataViewDock == DockSide.OnRight)
					this.pnlDataView.Height = width;

			}
			finally
			{
				this.ResumeLayout(true);
			}
			_LastDataViewDock = DockSide.OnBottom;
			_DisplayDataView = true;
			UpdateData(this.gridViewLogItems.FocusedRowHandle);
		}

		/// <summary>
		/// Mirrors the bottom handler: a bottom pane's height becomes the right pane's width.
		/// </summary>
		private void cmdDataViewOnRight_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			this.SuspendLayout();
			try
			{
				int height = this.pnlDataView.Height;

				this.pnlDataView.Dock = DockStyle.Right;
				this.split.Dock = DockStyle.Right;
				this.split.Width = 4;

				if (_LastDataViewDock  == DockSide.OnBottom)
					this.pnlDataView.Width = height;

			}
			finally
			{
				this.ResumeLayout(true);
			}
			_LastDataViewDock = DockSide.OnRight;
			_DisplayDataView = true;
			UpdateData(this.gridViewLogItems.FocusedRowHandle);
		}

		private void biOptions_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			CodeRush.Options.Show(typeof(OptMessageLog));
		}

		private void gridViewLogItems_FocusedRowChanged(object sender, DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			UpdateData(e.FocusedRowHandle);
		}

		/// <summary>
		/// Uses the row's Color value as the text colour, adjusted by MakeVisibleForeColor against
		/// the row background. Rows without a Color keep the default style.
		/// </summary>
		private void gridViewLogItems_RowStyle(object sender, RowStyleEventArgs e)
		{
			object val = this.gridViewLogItems.GetRowCellValue(e.RowHandle, "Color");
			if (val == null)
				return;

			Color newFore = (Color) val;
	
			e.Appearance.ForeColor = GraphicUtilities.MakeVisibleForeColor(e.Appearance.BackColor, newFore);
		}

		/// <summary>
		/// Draws the ImageType icon centred in its cell; a 16-pixel image in a 20x18 cell lands at
		/// offset (2,1). The enum value indexes the shared image list, and other cells keep default
		/// painting.
		/// </summary>
		private void gridViewLogItems_CustomDrawCell(object sender, DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
		{
			if (e.Column.FieldName != "ImageType" || e.CellValue == null || !(e.CellValue is ImageType))
				return;

			e.Handled = true;

			ImageType imageType = (ImageType) e.CellValue;
			Image img = SharedImages.Images16x16.Images[(int) imageType];

			Point p = new Point(e.Bounds.Left + (e.Bounds.Width - img.Width) / 2, e.Bounds.Top + (e.Bounds.Height - img.Height) / 2);
			e.Graphics.DrawImage(img, p);
		}

		/// <summary>
		/// In file mode, returns to the live log and resets the caption. Otherwise it loads the
		/// chosen .dxlog; a null result from FromXml shows an error and leaves the grid unchanged.
		/// </summary>
		private void btnOpenLog_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			if (this._WindowState == WindowState.FromFile)
			{
				SetWindowState(WindowState.RealTime);
				SetDataSource();
				this.Window.Caption = "Messages";
				return;
			}

			System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
			dialog.Filter = "ZenmeRix log files|*.dxlog";
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			DevExpress.CodeRush.Diagnostics.LogItemList items = DevExpress.CodeRush.Diagnostics.LogItemList.FromXml(dialog.FileName);
			if (items == null)
			{
				System.Windows.Forms.MessageBox.Show(string.Format("Error reading the {0} file.", dialog.FileName), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			this.Window.Caption = "Messages : " + Path.GetFileName(dialog.FileName);

			// ResetDataSource must run while the state is still RealTime, because in FromFile it
			// does nothing; the state switches only afterwards.
			ResetDataSource();
			this.gridLogItems.DataSource = items;
			SetWindowState(WindowState.FromFile);
		}

		/// <summary>
		/// Keeps the column customization form above other windows; the Visual Studio activation
		/// handlers hide and show it.
		/// </summary>
		private void gridViewLogItems_ShowCustomizationForm(object sender, EventArgs e)
		{
			((Form) this.gridViewLogItems.CustomizationForm).TopMost = true;
		}

		#endregion
    }
}
