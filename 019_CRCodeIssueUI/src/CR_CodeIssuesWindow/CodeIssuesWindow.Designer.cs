using System;
using System.Xml.XPath;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using System.Collections.Generic;
using CR_CodeIssuesWindow;
using DevExpress.ZenmeRix.Controls.XtraBars;
using System.Drawing;
using System.Windows.Forms;

namespace CR_CodeIssuesWindow
{
	public partial class CodeIssuesWindow : ToolWindowPlugIn
	{
		#region Designer generated code

		/// <summary>
		/// Designer-generated layout; all controls are wired here, and each BeginInit or
		/// SuspendLayout must stay paired with its EndInit or ResumeLayout below.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            DevExpress.ZenmeRix.Controls.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.ZenmeRix.Controls.Utils.SerializableAppearanceObject();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CodeIssuesWindow));
            this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
            this.barManager = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
            this.barStandart = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.btnRefresh = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnSortByLocation = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnSortBySeverity = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnCollapseAll = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnExpandAll = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnSolutionScope = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnProjectScope = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnFileScope = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowProjects = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowFiles = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowNamespaces = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowClasses = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowMembers = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowIssueTypes = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnFilterIssuesByName = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.filterIssuesContainer = new DevExpress.ZenmeRix.Controls.XtraBars.PopupControlContainer(this.components);
            this.panelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.chkCodeSmell = new ImageCheckEdit();
            this.chkDuplicateCode = new ImageCheckEdit();
            this.chkDeadCode = new ImageCheckEdit();
            this.chkWarning = new ImageCheckEdit();
            this.chkHint = new ImageCheckEdit();
            this.chkError = new ImageCheckEdit();
            this.btnFilterIssuesCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnFilterIssuesOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.chkIssueProvidersList = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckedListBoxControl();
            this.panelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.chkShowCodeSmells = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
            this.chkShowDuplicateCode = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
            this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.chkShowDeadCode = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
            this.chkShowWarnings = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
            this.chkShowHints = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
            this.chkShowErrors = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.edFind = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.btnFontIncrease = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnFontDecrease = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnLandscape = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnPortrait = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnReferencesOnly = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnOptions = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.popupOptions = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(this.components);
            this.btnOptCatalog = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnOptCodeIssues = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnOptIssueSupression = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.bar3 = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.barStatusText = new DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem();
            this.barStatus = new DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem();
            this.progressCheckedIssues = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemProgressBar();
            this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barEditItem1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem();
            this.filterByIssueNameContainer = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit();
            this.pnlCommon = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.trlIssues = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.trLsIssues = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.contextMenuCodeIssuesTree = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.dontDisplaySuchCodeIssues = new System.Windows.Forms.ToolStripMenuItem();
            this.gotoCtxtMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.collapseAllItem = new System.Windows.Forms.ToolStripMenuItem();
            this.expandAllItem = new System.Windows.Forms.ToolStripMenuItem();
            this.collapseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.expandMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitterRelatedIssues = new System.Windows.Forms.Splitter();
            this.pnlRelatedIssues = new System.Windows.Forms.Panel();
            this.trlRelatedIssues = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.treeListColumn1 = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.pnlRelatedIssuesInfo = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pnlCodePreview = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.pnlPreviewContent = new System.Windows.Forms.Panel();
            this.codeView = new DevExpress.CodeRush.UserControls.CodeView();
            this.panelControl4 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.lblParentName = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.pbElementIcon = new System.Windows.Forms.PictureBox();
            this.pnlNotifications = new System.Windows.Forms.Panel();
            this.lblNotifications = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.tmrFilterIssueProviders = new System.Windows.Forms.Timer(this.components);
            this.tmrUpdateCodeView = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterIssuesContainer)).BeginInit();
            this.filterIssuesContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkCodeSmell.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDuplicateCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDeadCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkWarning.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkHint.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkError.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIssueProvidersList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).BeginInit();
            this.panelControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edFind.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressCheckedIssues)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterByIssueNameContainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlCommon)).BeginInit();
            this.pnlCommon.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trlIssues)).BeginInit();
            this.contextMenuCodeIssuesTree.SuspendLayout();
            this.pnlRelatedIssues.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trlRelatedIssues)).BeginInit();
            this.pnlRelatedIssuesInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlCodePreview)).BeginInit();
            this.pnlCodePreview.SuspendLayout();
            this.pnlPreviewContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.codeView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl4)).BeginInit();
            this.panelControl4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbElementIcon)).BeginInit();
            this.pnlNotifications.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager
            // 
            this.barManager.AllowCustomization = false;
            this.barManager.AllowMoveBarOnToolbar = false;
            this.barManager.AllowQuickCustomization = false;
            this.barManager.AllowShowToolbarsPopup = false;
            this.barManager.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
            this.barStandart,
            this.bar3});
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Images = this.Images16x16;
            this.barManager.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            this.btnSortByLocation,
            this.btnSortBySeverity,
            this.btnRefresh,
            this.btnShowProjects,
            this.btnShowFiles,
            this.btnShowNamespaces,
            this.btnShowClasses,
            this.btnShowMembers,
            this.btnShowIssueTypes,
            this.btnFontIncrease,
            this.btnFontDecrease,
            this.btnLandscape,
            this.btnPortrait,
            this.btnReferencesOnly,
            this.btnFilterIssuesByName,
            this.barEditItem1,
            this.barStatusText,
            this.barStatus,
            this.btnSolutionScope,
            this.btnProjectScope,
            this.btnFileScope,
            this.btnCollapseAll,
            this.btnExpandAll,
            this.btnOptions,
            this.btnOptCatalog,
            this.btnOptCodeIssues,
            this.btnOptIssueSupression});
            this.barManager.MaxItemId = 38;
            this.barManager.RepositoryItems.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem[] {
            this.filterByIssueNameContainer,
            this.progressCheckedIssues});
            this.barManager.StatusBar = this.bar3;
            // 
            // barStandart
            // 
            this.barStandart.BarName = "Sandart";
            this.barStandart.DockCol = 0;
            this.barStandart.DockRow = 0;
            this.barStandart.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
            this.barStandart.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(DevExpress.ZenmeRix.Controls.XtraBars.BarLinkUserDefines.PaintStyle, this.btnRefresh, "", true, true, true, 0, null, DevExpress.ZenmeRix.Controls.XtraBars.BarItemPaintStyle.Standard),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnSortByLocation),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnSortBySeverity),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnCollapseAll, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnExpandAll),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnSolutionScope, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnProjectScope),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnFileScope),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowProjects, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowFiles),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowNamespaces),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowClasses),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowMembers),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowIssueTypes),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnFilterIssuesByName, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnFontIncrease, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnFontDecrease),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnLandscape, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnPortrait),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnReferencesOnly),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnOptions, true)});
            this.barStandart.OptionsBar.AllowQuickCustomization = false;
            this.barStandart.OptionsBar.DrawDragBorder = false;
            this.barStandart.OptionsBar.RotateWhenVertical = false;
            this.barStandart.Text = "Standart";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Hint = "Refresh";
            this.btnRefresh.Id = 1;
            this.btnRefresh.ImageIndex = 375;
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
            this.btnRefresh.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnDisplay_DownChanged);
            // 
            // btnSortByLocation
            // 
            this.btnSortByLocation.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnSortByLocation.Down = true;
            this.btnSortByLocation.Hint = "Sort by location";
            this.btnSortByLocation.Id = 4;
            this.btnSortByLocation.ImageIndex = 376;
            this.btnSortByLocation.Name = "btnSortByLocation";
            this.btnSortByLocation.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnSort_DownChanged);
            // 
            // btnSortBySeverity
            // 
            this.btnSortBySeverity.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnSortBySeverity.Hint = "Sort by severity";
            this.btnSortBySeverity.Id = 3;
            this.btnSortBySeverity.ImageIndex = 377;
            this.btnSortBySeverity.Name = "btnSortBySeverity";
            this.btnSortBySeverity.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnSort_DownChanged);
            // 
            // btnCollapseAll
            // 
            this.btnCollapseAll.Caption = "Collapse All";
            this.btnCollapseAll.Hint = "Collapse All Nodes";
            this.btnCollapseAll.Id = 32;
            this.btnCollapseAll.ImageIndex = 400;
            this.btnCollapseAll.Name = "btnCollapseAll";
            this.btnCollapseAll.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnCollapseAll_ItemClick);
            // 
            // btnExpandAll
            // 
            this.btnExpandAll.Caption = "Expand All";
            this.btnExpandAll.Hint = "Expand All Nodes";
            this.btnExpandAll.Id = 33;
            this.btnExpandAll.ImageIndex = 399;
            this.btnExpandAll.Name = "btnExpandAll";
            this.btnExpandAll.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnExpandAll_ItemClick);
            // 
            // btnSolutionScope
            // 
            this.btnSolutionScope.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnSolutionScope.Down = true;
            this.btnSolutionScope.Hint = "Show code issues from active solution";
            this.btnSolutionScope.Id = 26;
            this.btnSolutionScope.ImageIndex = 161;
            this.btnSolutionScope.Name = "btnSolutionScope";
            this.btnSolutionScope.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnScope_DownChanged);
            // 
            // btnProjectScope
            // 
            this.btnProjectScope.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnProjectScope.Hint = "Show code issues from active project";
            this.btnProjectScope.Id = 27;
            this.btnProjectScope.ImageIndex = 163;
            this.btnProjectScope.Name = "btnProjectScope";
            this.btnProjectScope.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnScope_DownChanged);
            // 
            // btnFileScope
            // 
            this.btnFileScope.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnFileScope.Hint = "Show code issues from active file";
            this.btnFileScope.Id = 28;
            this.btnFileScope.ImageIndex = 43;
            this.btnFileScope.Name = "btnFileScope";
            this.btnFileScope.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnScope_DownChanged);
            // 
            // btnShowProjects
            // 
            this.btnShowProjects.AllowAllUp = true;
            this.btnShowProjects.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowProjects.Down = true;
            this.btnShowProjects.Hint = "Show parenting project nodes";
            this.btnShowProjects.Id = 5;
            this.btnShowProjects.ImageIndex = 162;
            this.btnShowProjects.Name = "btnShowProjects";
            this.btnShowProjects.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnDisplay_DownChanged);
            // 
            // btnShowFiles
            // 
            this.btnShowFiles.AllowAllUp = true;
            this.btnShowFiles.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowFiles.Down = true;
            this.btnShowFiles.Hint = "Show parenting file nodes";
            this.btnShowFiles.Id = 6;
            this.btnShowFiles.ImageIndex = 271;
            this.btnShowFiles.Name = "btnShowFiles";
            this.btnShowFiles.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnDisplay_DownChanged);
            // 
            // btnShowNamespaces
            // 
            this.btnShowNamespaces.AllowAllUp = true;
            this.btnShowNamespaces.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowNamespaces.Hint = "Show parenting namespace nodes";
            this.btnShowNamespaces.Id = 7;
            this.btnShowNamespaces.ImageIndex = 353;
            this.btnShowNamespaces.Name = "btnShowNamespaces";
            this.btnShowNamespaces.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
            this.btnShowNamespaces.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnDisplay_DownChanged);
            // 
            // btnShowClasses
            // 
            this.btnShowClasses.AllowAllUp = true;
            this.btnShowClasses.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowClasses.Hint = "Show parenting class nodes";
            this.btnShowClasses.Id = 8;
            this.btnShowClasses.ImageIndex = 57;
            this.btnShowClasses.Name = "btnShowClasses";
            this.btnShowClasses.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
            this.btnShowClasses.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnDisplay_DownChanged);
            // 
            // btnShowMembers
            // 
            this.btnShowMembers.AllowAllUp = true;
            this.btnShowMembers.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowMembers.Hint = "Show parenting member nodes";
            this.btnShowMembers.Id = 9;
            this.btnShowMembers.ImageIndex = 137;
            this.btnShowMembers.Name = "btnShowMembers";
            this.btnShowMembers.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
            this.btnShowMembers.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnDisplay_DownChanged);
            // 
            // btnShowIssueTypes
            // 
            this.btnShowIssueTypes.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowIssueTypes.Down = true;
            this.btnShowIssueTypes.Hint = "Show code issue types";
            this.btnShowIssueTypes.Id = 3;
            this.btnShowIssueTypes.ImageIndex = 300;
            this.btnShowIssueTypes.Name = "btnShowIssueTypes";
            this.btnShowIssueTypes.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnDisplay_DownChanged);
            // 
            // btnFilterIssuesByName
            // 
            this.btnFilterIssuesByName.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.DropDown;
            this.btnFilterIssuesByName.DropDownControl = this.filterIssuesContainer;
            this.btnFilterIssuesByName.Id = 18;
            this.btnFilterIssuesByName.ImageIndex = 378;
            this.btnFilterIssuesByName.Name = "btnFilterIssuesByName";
            this.btnFilterIssuesByName.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnFilterIssues_ItemClick);
            // 
            // filterIssuesContainer
            // 
            this.filterIssuesContainer.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.filterIssuesContainer.Controls.Add(this.panelControl1);
            this.filterIssuesContainer.Controls.Add(this.btnFilterIssuesCancel);
            this.filterIssuesContainer.Controls.Add(this.btnFilterIssuesOK);
            this.filterIssuesContainer.Controls.Add(this.chkIssueProvidersList);
            this.filterIssuesContainer.Controls.Add(this.panelControl3);
            this.filterIssuesContainer.Location = new System.Drawing.Point(60, 55);
            this.filterIssuesContainer.Manager = this.barManager;
            this.filterIssuesContainer.Name = "filterIssuesContainer";
            this.filterIssuesContainer.Padding = new System.Windows.Forms.Padding(3);
            this.filterIssuesContainer.Size = new System.Drawing.Size(332, 284);
            this.filterIssuesContainer.TabIndex = 0;
            this.filterIssuesContainer.Visible = false;
            this.filterIssuesContainer.CloseUp += new System.EventHandler(this.filterIssuesContainer_CloseUp);
            this.filterIssuesContainer.Popup += new System.EventHandler(this.filterIssuesByNameContainer_Popup);
            // 
            // panelControl1
            // 
            this.panelControl1.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.chkCodeSmell);
            this.panelControl1.Controls.Add(this.chkDuplicateCode);
            this.panelControl1.Controls.Add(this.chkDeadCode);
            this.panelControl1.Controls.Add(this.chkWarning);
            this.panelControl1.Controls.Add(this.chkHint);
            this.panelControl1.Controls.Add(this.chkError);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(3, 212);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(326, 44);
            this.panelControl1.TabIndex = 14;
            // 
            // chkCodeSmell
            // 
            this.chkCodeSmell.EditValue = true;
            this.chkCodeSmell.ImageIndex = 82;
            this.chkCodeSmell.Location = new System.Drawing.Point(217, 22);
            this.chkCodeSmell.Name = "chkCodeSmell";
            this.chkCodeSmell.Properties.AllowFocused = false;
            this.chkCodeSmell.Properties.AllowGrayed = true;
            this.chkCodeSmell.Properties.Caption = "Code smell";
            this.chkCodeSmell.Size = new System.Drawing.Size(95, 18);
            this.chkCodeSmell.TabIndex = 4;
            this.chkCodeSmell.CheckStateChanged += new System.EventHandler(this.chkIssueType_CheckStateChanged);
            this.chkCodeSmell.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chkError_KeyPress);
            this.chkCodeSmell.KeyUp += new System.Windows.Forms.KeyEventHandler(this.chkError_KeyUp);
            // 
            // chkDuplicateCode
            // 
            this.chkDuplicateCode.EditValue = true;
            this.chkDuplicateCode.ImageIndex = 30;
            this.chkDuplicateCode.Location = new System.Drawing.Point(90, 3);
            this.chkDuplicateCode.Name = "chkDuplicateCode";
            this.chkDuplicateCode.Properties.AllowFocused = false;
            this.chkDuplicateCode.Properties.AllowGrayed = true;
            this.chkDuplicateCode.Properties.Caption = "Duplicate code";
            this.chkDuplicateCode.Size = new System.Drawing.Size(121, 18);
            this.chkDuplicateCode.TabIndex = 1;
            this.chkDuplicateCode.CheckStateChanged += new System.EventHandler(this.chkIssueType_CheckStateChanged);
            this.chkDuplicateCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chkError_KeyPress);
            this.chkDuplicateCode.KeyUp += new System.Windows.Forms.KeyEventHandler(this.chkError_KeyUp);
            // 
            // chkDeadCode
            // 
            this.chkDeadCode.EditValue = true;
            this.chkDeadCode.ImageIndex = 81;
            this.chkDeadCode.Location = new System.Drawing.Point(90, 22);
            this.chkDeadCode.Name = "chkDeadCode";
            this.chkDeadCode.Properties.AllowFocused = false;
            this.chkDeadCode.Properties.AllowGrayed = true;
            this.chkDeadCode.Properties.Caption = "Dead code";
            this.chkDeadCode.Size = new System.Drawing.Size(121, 18);
            this.chkDeadCode.TabIndex = 3;
            this.chkDeadCode.CheckStateChanged += new System.EventHandler(this.chkIssueType_CheckStateChanged);
            this.chkDeadCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chkError_KeyPress);
            this.chkDeadCode.KeyUp += new System.Windows.Forms.KeyEventHandler(this.chkError_KeyUp);
            // 
            // chkWarning
            // 
            this.chkWarning.EditValue = true;
            this.chkWarning.ImageIndex = 80;
            this.chkWarning.Location = new System.Drawing.Point(217, 3);
            this.chkWarning.Name = "chkWarning";
            this.chkWarning.Properties.AllowFocused = false;
            this.chkWarning.Properties.AllowGrayed = true;
            this.chkWarning.Properties.Caption = "Warning";
            this.chkWarning.Size = new System.Drawing.Size(95, 18);
            this.chkWarning.TabIndex = 0;
            this.chkWarning.CheckStateChanged += new System.EventHandler(this.chkIssueType_CheckStateChanged);
            this.chkWarning.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chkError_KeyPress);
            this.chkWarning.KeyUp += new System.Windows.Forms.KeyEventHandler(this.chkError_KeyUp);
            // 
            // chkHint
            // 
            this.chkHint.EditValue = true;
            this.chkHint.ImageIndex = 79;
            this.chkHint.Location = new System.Drawing.Point(3, 22);
            this.chkHint.Name = "chkHint";
            this.chkHint.Properties.AllowFocused = false;
            this.chkHint.Properties.AllowGrayed = true;
            this.chkHint.Properties.Caption = "Hint";
            this.chkHint.Size = new System.Drawing.Size(72, 18);
            this.chkHint.TabIndex = 2;
            this.chkHint.CheckStateChanged += new System.EventHandler(this.chkIssueType_CheckStateChanged);
            this.chkHint.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chkError_KeyPress);
            this.chkHint.KeyUp += new System.Windows.Forms.KeyEventHandler(this.chkError_KeyUp);
            // 
            // chkError
            // 
            this.chkError.EditValue = true;
            this.chkError.ImageIndex = 78;
            this.chkError.Location = new System.Drawing.Point(3, 3);
            this.chkError.Name = "chkError";
            this.chkError.Properties.AllowFocused = false;
            this.chkError.Properties.AllowGrayed = true;
            this.chkError.Properties.Caption = "Error";
            this.chkError.Properties.ImageIndexChecked = 165;
            this.chkError.Properties.ImageIndexGrayed = 168;
            this.chkError.Properties.ImageIndexUnchecked = 166;
            this.chkError.Properties.Images = this.Images16x16;
            this.chkError.Size = new System.Drawing.Size(72, 18);
            this.chkError.TabIndex = 1;
            this.chkError.CheckStateChanged += new System.EventHandler(this.chkIssueType_CheckStateChanged);
            this.chkError.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chkError_KeyPress);
            this.chkError.KeyUp += new System.Windows.Forms.KeyEventHandler(this.chkError_KeyUp);
            // 
            // btnFilterIssuesCancel
            // 
            this.btnFilterIssuesCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFilterIssuesCancel.Location = new System.Drawing.Point(266, 258);
            this.btnFilterIssuesCancel.Name = "btnFilterIssuesCancel";
            this.btnFilterIssuesCancel.Size = new System.Drawing.Size(63, 23);
            this.btnFilterIssuesCancel.TabIndex = 9;
            this.btnFilterIssuesCancel.Text = "Cancel";
            this.btnFilterIssuesCancel.Click += new System.EventHandler(this.btnFilterIssuesCancel_Click);
            // 
            // btnFilterIssuesOK
            // 
            this.btnFilterIssuesOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFilterIssuesOK.Location = new System.Drawing.Point(200, 258);
            this.btnFilterIssuesOK.Name = "btnFilterIssuesOK";
            this.btnFilterIssuesOK.Size = new System.Drawing.Size(63, 23);
            this.btnFilterIssuesOK.TabIndex = 8;
            this.btnFilterIssuesOK.Text = "OK";
            this.btnFilterIssuesOK.Click += new System.EventHandler(this.btnFilterIssuesOK_Click);
            // 
            // chkIssueProvidersList
            // 
            this.chkIssueProvidersList.CheckOnClick = true;
            this.chkIssueProvidersList.Dock = System.Windows.Forms.DockStyle.Top;
            this.chkIssueProvidersList.Location = new System.Drawing.Point(3, 54);
            this.chkIssueProvidersList.Name = "chkIssueProvidersList";
            this.chkIssueProvidersList.Size = new System.Drawing.Size(326, 158);
            this.chkIssueProvidersList.TabIndex = 3;
            this.chkIssueProvidersList.ItemCheck += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ItemCheckEventHandler(this.chkIssueProvidersList_ItemCheck);
            this.chkIssueProvidersList.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.chkIssueProvidersList_DrawItem);
            this.chkIssueProvidersList.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.chkIssueProvidersList_MeasureItem);
            this.chkIssueProvidersList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.chkIssueProvidersList_KeyDown);
            this.chkIssueProvidersList.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chkIssueProvidersList_KeyPress);
            // 
            // panelControl3
            // 
            this.panelControl3.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl3.Controls.Add(this.chkShowCodeSmells);
            this.panelControl3.Controls.Add(this.chkShowDuplicateCode);
            this.panelControl3.Controls.Add(this.labelControl2);
            this.panelControl3.Controls.Add(this.chkShowDeadCode);
            this.panelControl3.Controls.Add(this.chkShowWarnings);
            this.panelControl3.Controls.Add(this.chkShowHints);
            this.panelControl3.Controls.Add(this.chkShowErrors);
            this.panelControl3.Controls.Add(this.labelControl1);
            this.panelControl3.Controls.Add(this.edFind);
            this.panelControl3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl3.Location = new System.Drawing.Point(3, 3);
            this.panelControl3.Name = "panelControl3";
            this.panelControl3.Size = new System.Drawing.Size(326, 51);
            this.panelControl3.TabIndex = 3;
            // 
            // chkShowCodeSmells
            // 
            this.chkShowCodeSmells.AllowFocus = false;
            this.chkShowCodeSmells.Appearance.BackColor = Color.Transparent;
            this.chkShowCodeSmells.Appearance.Options.UseBackColor = true;
            this.chkShowCodeSmells.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.chkShowCodeSmells.Checked = true;
            this.chkShowCodeSmells.ImageIndex = 82;
            this.chkShowCodeSmells.ImageList = this.Images16x16;
            this.chkShowCodeSmells.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.chkShowCodeSmells.Location = new System.Drawing.Point(303, 26);
            this.chkShowCodeSmells.Name = "chkShowCodeSmells";
            this.chkShowCodeSmells.Size = new System.Drawing.Size(20, 20);
            this.chkShowCodeSmells.TabIndex = 10;
            this.chkShowCodeSmells.ToolTip = "Code smell";
            this.chkShowCodeSmells.CheckedChanged += new System.EventHandler(this.chkShowErrors_CheckedChanged);
            this.chkShowCodeSmells.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chkError_KeyPress);
            this.chkShowCodeSmells.KeyUp += new System.Windows.Forms.KeyEventHandler(this.chkError_KeyUp);
            // 
            // chkShowDuplicateCode
            // 
            this.chkShowDuplicateCode.AllowFocus = false;
            this.chkShowDuplicateCode.Appearance.BackColor = Color.Transparent;
            this.chkShowDuplicateCode.Appearance.Options.UseBackColor = true;
            this.chkShowDuplicateCode.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.chkShowDuplicateCode.Checked = true;
            this.chkShowDuplicateCode.ImageIndex = 30;
            this.chkShowDuplicateCode.ImageList = this.Images16x16;
            this.chkShowDuplicateCode.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.chkShowDuplicateCode.Location = new System.Drawing.Point(215, 26);
            this.chkShowDuplicateCode.Name = "chkShowDuplicateCode";
            this.chkShowDuplicateCode.Size = new System.Drawing.Size(20, 20);
            this.chkShowDuplicateCode.TabIndex = 9;
            this.chkShowDuplicateCode.ToolTip = "Duplicate code";
            this.chkShowDuplicateCode.CheckedChanged += new System.EventHandler(this.chkShowErrors_CheckedChanged);
            this.chkShowDuplicateCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chkError_KeyPress);
            this.chkShowDuplicateCode.KeyUp += new System.Windows.Forms.KeyEventHandler(this.chkError_KeyUp);
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(161, 29);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(26, 13);
            this.labelControl2.TabIndex = 7;
            this.labelControl2.Text = "View:";
            // 
            // chkShowDeadCode
            // 
            this.chkShowDeadCode.AllowFocus = false;
            this.chkShowDeadCode.Appearance.BackColor = Color.Transparent;
            this.chkShowDeadCode.Appearance.Options.UseBackColor = true;
            this.chkShowDeadCode.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.chkShowDeadCode.Checked = true;
            this.chkShowDeadCode.ImageIndex = 81;
            this.chkShowDeadCode.ImageList = this.Images16x16;
            this.chkShowDeadCode.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.chkShowDeadCode.Location = new System.Drawing.Point(281, 26);
            this.chkShowDeadCode.Name = "chkShowDeadCode";
            this.chkShowDeadCode.Size = new System.Drawing.Size(20, 20);
            this.chkShowDeadCode.TabIndex = 6;
            this.chkShowDeadCode.ToolTip = "Dead code";
            this.chkShowDeadCode.CheckedChanged += new System.EventHandler(this.chkShowErrors_CheckedChanged);
            this.chkShowDeadCode.KeyDown += new System.Windows.Forms.KeyEventHandler(this.chkError_KeyUp);
            this.chkShowDeadCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chkError_KeyPress);
            // 
            // chkShowWarnings
            // 
            this.chkShowWarnings.AllowFocus = false;
            this.chkShowWarnings.Appearance.BackColor = Color.Transparent;
            this.chkShowWarnings.Appearance.Options.UseBackColor = true;
            this.chkShowWarnings.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.chkShowWarnings.Checked = true;
            this.chkShowWarnings.ImageIndex = 80;
            this.chkShowWarnings.ImageList = this.Images16x16;
            this.chkShowWarnings.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.chkShowWarnings.Location = new System.Drawing.Point(237, 26);
            this.chkShowWarnings.Name = "chkShowWarnings";
            this.chkShowWarnings.Size = new System.Drawing.Size(20, 20);
            this.chkShowWarnings.TabIndex = 5;
            this.chkShowWarnings.ToolTip = "Warning";
            this.chkShowWarnings.CheckedChanged += new System.EventHandler(this.chkShowErrors_CheckedChanged);
            this.chkShowWarnings.KeyDown += new System.Windows.Forms.KeyEventHandler(this.chkError_KeyUp);
            this.chkShowWarnings.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chkError_KeyPress);
            // 
            // chkShowHints
            // 
            this.chkShowHints.AllowFocus = false;
            this.chkShowHints.Appearance.BackColor = Color.Transparent;
            this.chkShowHints.Appearance.Options.UseBackColor = true;
            this.chkShowHints.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.chkShowHints.Checked = true;
            this.chkShowHints.ImageIndex = 79;
            this.chkShowHints.ImageList = this.Images16x16;
            this.chkShowHints.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.chkShowHints.Location = new System.Drawing.Point(259, 26);
            this.chkShowHints.Name = "chkShowHints";
            this.chkShowHints.Size = new System.Drawing.Size(20, 20);
            this.chkShowHints.TabIndex = 4;
            this.chkShowHints.ToolTip = "Hint";
            this.chkShowHints.CheckedChanged += new System.EventHandler(this.chkShowErrors_CheckedChanged);
            this.chkShowHints.KeyDown += new System.Windows.Forms.KeyEventHandler(this.chkError_KeyUp);
            this.chkShowHints.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chkError_KeyPress);
            // 
            // chkShowErrors
            // 
            this.chkShowErrors.AllowFocus = false;
            this.chkShowErrors.Appearance.BackColor = Color.Transparent;
            this.chkShowErrors.Appearance.Options.UseBackColor = true;
            this.chkShowErrors.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.chkShowErrors.Checked = true;
            this.chkShowErrors.ImageIndex = 78;
            this.chkShowErrors.ImageList = this.Images16x16;
            this.chkShowErrors.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.chkShowErrors.Location = new System.Drawing.Point(193, 26);
            this.chkShowErrors.Name = "chkShowErrors";
            this.chkShowErrors.Size = new System.Drawing.Size(20, 20);
            this.chkShowErrors.TabIndex = 3;
            this.chkShowErrors.ToolTip = "Error";
            this.chkShowErrors.CheckedChanged += new System.EventHandler(this.chkShowErrors_CheckedChanged);
            this.chkShowErrors.KeyDown += new System.Windows.Forms.KeyEventHandler(this.chkError_KeyUp);
            this.chkShowErrors.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chkError_KeyPress);
            this.chkShowErrors.KeyUp += new System.Windows.Forms.KeyEventHandler(this.chkError_KeyUp);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(4, 7);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(20, 13);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = "Find";
            // 
            // edFind
            // 
            this.edFind.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.edFind.Location = new System.Drawing.Point(40, 4);
            this.edFind.Name = "edFind";
            this.edFind.Size = new System.Drawing.Size(286, 20);
            this.edFind.TabIndex = 2;
            this.edFind.EditValueChanged += new System.EventHandler(this.edFind_EditValueChanged);
            this.edFind.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edFind_KeyDown);
            // 
            // btnFontIncrease
            // 
            this.btnFontIncrease.Hint = "Increase font";
            this.btnFontIncrease.Id = 10;
            this.btnFontIncrease.ImageIndex = 374;
            this.btnFontIncrease.Name = "btnFontIncrease";
            this.btnFontIncrease.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnFontIncrease_ItemClick);
            // 
            // btnFontDecrease
            // 
            this.btnFontDecrease.Hint = "Decrease font";
            this.btnFontDecrease.Id = 11;
            this.btnFontDecrease.ImageIndex = 373;
            this.btnFontDecrease.Name = "btnFontDecrease";
            this.btnFontDecrease.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnFontDecrease_ItemClick);
            // 
            // btnLandscape
            // 
            this.btnLandscape.AllowAllUp = true;
            this.btnLandscape.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnLandscape.Hint = "Landscape layout (code preview on right)";
            this.btnLandscape.Id = 12;
            this.btnLandscape.ImageIndex = 326;
            this.btnLandscape.Name = "btnLandscape";
            this.btnLandscape.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnLandscape_DownChanged);
            // 
            // btnPortrait
            // 
            this.btnPortrait.AllowAllUp = true;
            this.btnPortrait.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnPortrait.Hint = "Portrait layout (code preview below)";
            this.btnPortrait.Id = 13;
            this.btnPortrait.ImageIndex = 370;
            this.btnPortrait.Name = "btnPortrait";
            this.btnPortrait.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnLandscape_DownChanged);
            // 
            // btnReferencesOnly
            // 
            this.btnReferencesOnly.AllowAllUp = true;
            this.btnReferencesOnly.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnReferencesOnly.Hint = "References only (no code preview)";
            this.btnReferencesOnly.Id = 14;
            this.btnReferencesOnly.ImageIndex = 169;
            this.btnReferencesOnly.Name = "btnReferencesOnly";
            this.btnReferencesOnly.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnLandscape_DownChanged);
            // 
            // btnOptions
            // 
            this.btnOptions.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.DropDown;
            this.btnOptions.Caption = "Options";
            this.btnOptions.DropDownControl = this.popupOptions;
            this.btnOptions.Hint = "Show options";
            this.btnOptions.Id = 34;
            this.btnOptions.ImageIndex = 149;
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnOptions_ItemClick);
            // 
            // popupOptions
            // 
            this.popupOptions.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnOptCatalog),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnOptCodeIssues),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnOptIssueSupression)});
            this.popupOptions.Manager = this.barManager;
            this.popupOptions.Name = "popupOptions";
            // 
            // btnOptCatalog
            // 
            this.btnOptCatalog.Caption = STR_OptCatalog;
            this.btnOptCatalog.Id = 35;
            this.btnOptCatalog.Name = "btnOptCatalog";
            this.btnOptCatalog.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnOptCatalog_ItemClick);
            // 
            // btnOptCodeIssues
            // 
            this.btnOptCodeIssues.Caption = STR_OptCodeIssues;
            this.btnOptCodeIssues.Id = 36;
            this.btnOptCodeIssues.Name = "btnOptCodeIssues";
            this.btnOptCodeIssues.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnOptCodeIssues_ItemClick);
            // 
            // btnOptIssueSupression
            // 
            this.btnOptIssueSupression.Caption = "Issue Supression";
            this.btnOptIssueSupression.Id = 37;
            this.btnOptIssueSupression.Name = "btnOptIssueSupression";
            this.btnOptIssueSupression.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnOptIssueSupression_ItemClick);
            // 
            // bar3
            // 
            this.bar3.BarName = "Status bar";
            this.bar3.CanDockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Bottom;
            this.bar3.DockCol = 0;
            this.bar3.DockRow = 0;
            this.bar3.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Bottom;
            this.bar3.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barStatusText),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(DevExpress.ZenmeRix.Controls.XtraBars.BarLinkUserDefines.Width, this.barStatus, "", false, true, true, 690)});
            this.bar3.OptionsBar.AllowQuickCustomization = false;
            this.bar3.OptionsBar.DrawDragBorder = false;
            this.bar3.OptionsBar.UseWholeRow = true;
            this.bar3.Text = "Status bar";
            // 
            // barStatusText
            // 
            this.barStatusText.AutoSize = DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItemSize.Content;
            this.barStatusText.Id = 23;
            this.barStatusText.Name = "barStatusText";
            this.barStatusText.TextAlignment = StringAlignment.Near;
            this.barStatusText.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
            this.barStatusText.Width = 32;
            // 
            // barStatus
            // 
            this.barStatus.AutoFillWidth = true;
            this.barStatus.Caption = "barStatus";
            this.barStatus.Edit = this.progressCheckedIssues;
            this.barStatus.Id = 25;
            this.barStatus.Name = "barStatus";
            this.barStatus.Width = 200;
            // 
            // progressCheckedIssues
            // 
            this.progressCheckedIssues.AutoHeight = true;
            this.progressCheckedIssues.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Simple;
            this.progressCheckedIssues.LookAndFeel.Style = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelStyle.Flat;
            this.progressCheckedIssues.Name = "progressCheckedIssues";
            this.progressCheckedIssues.ShowTitle = true;
            this.progressCheckedIssues.Step = 1;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(720, 24);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 414);
            this.barDockControlBottom.Size = new System.Drawing.Size(720, 21);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 24);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 390);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(720, 24);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 390);
            // 
            // barEditItem1
            // 
            this.barEditItem1.Caption = "barEditItem1";
            this.barEditItem1.Edit = this.progressCheckedIssues;
            this.barEditItem1.Id = 21;
            this.barEditItem1.Name = "barEditItem1";
            // 
            // filterByIssueNameContainer
            // 
            this.filterByIssueNameContainer.AutoHeight = false;
            this.filterByIssueNameContainer.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.ZenmeRix.Controls.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", null, null, false)});
            this.filterByIssueNameContainer.ButtonsStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Flat;
            this.filterByIssueNameContainer.Name = "filterByIssueNameContainer";
            this.filterByIssueNameContainer.PopupSizeable = false;
            this.filterByIssueNameContainer.ShowPopupCloseButton = false;
            this.filterByIssueNameContainer.ShowPopupShadow = false;
            this.filterByIssueNameContainer.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.filterByIssueNameContainer.UseParentBackground = true;
            // 
            // pnlCommon
            // 
            this.pnlCommon.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlCommon.Controls.Add(this.filterIssuesContainer);
            this.pnlCommon.Controls.Add(this.trlIssues);
            this.pnlCommon.Controls.Add(this.splitterRelatedIssues);
            this.pnlCommon.Controls.Add(this.pnlRelatedIssues);
            this.pnlCommon.Controls.Add(this.splitter1);
            this.pnlCommon.Controls.Add(this.pnlCodePreview);
            this.pnlCommon.Controls.Add(this.pnlNotifications);
            this.pnlCommon.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCommon.Location = new System.Drawing.Point(0, 24);
            this.pnlCommon.Name = "pnlCommon";
            this.pnlCommon.Size = new System.Drawing.Size(720, 390);
            this.pnlCommon.TabIndex = 4;
            // 
            // trlIssues
            // 
            this.trlIssues.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Flat;
            this.trlIssues.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.trLsIssues});
            this.trlIssues.ContextMenuStrip = this.contextMenuCodeIssuesTree;
            this.trlIssues.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trlIssues.Location = new System.Drawing.Point(0, 38);
            this.trlIssues.Name = "trlIssues";
            this.trlIssues.OptionsBehavior.AutoNodeHeight = false;
            this.trlIssues.OptionsBehavior.Editable = false;
            this.trlIssues.OptionsView.AutoWidth = false;
            this.trlIssues.OptionsView.ShowColumns = false;
            this.trlIssues.OptionsView.ShowVertLines = false;
            this.trlIssues.Size = new System.Drawing.Size(454, 246);
            this.trlIssues.TabIndex = 0;
            this.trlIssues.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trlIssues_MouseDown);
            this.trlIssues.DoubleClick += new System.EventHandler(this.trlIssues_DoubleClick);
            this.trlIssues.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.trlIssues_FocusedNodeChanged);
            this.trlIssues.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.trlIssues_CompareNodeValues);
            // 
            // trLsIssues
            // 
            this.trLsIssues.Caption = "treeListColumn1";
            this.trLsIssues.FieldName = "treeListColumn1";
            this.trLsIssues.Name = "trLsIssues";
            this.trLsIssues.OptionsColumn.AllowMove = false;
            this.trLsIssues.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.trLsIssues.OptionsColumn.AllowSort = false;
            this.trLsIssues.OptionsColumn.ReadOnly = true;
            this.trLsIssues.OptionsColumn.ShowInCustomizationForm = false;
            this.trLsIssues.Visible = true;
            this.trLsIssues.VisibleIndex = 0;
            // 
            // contextMenuCodeIssuesTree
            // 
            this.contextMenuCodeIssuesTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dontDisplaySuchCodeIssues,
            this.gotoCtxtMenuItem,
            this.ctxMenuSeparator,
            this.collapseAllItem,
            this.expandAllItem,
            this.collapseMenuItem,
            this.expandMenuItem});
            this.contextMenuCodeIssuesTree.Name = "contextMenuStrip1";
            this.contextMenuCodeIssuesTree.Size = new System.Drawing.Size(239, 142);
            this.contextMenuCodeIssuesTree.Opening += new System.ComponentModel.CancelEventHandler(this.ehContextMenu_Opening);
            // 
            // dontDisplaySuchCodeIssues
            // 
            this.dontDisplaySuchCodeIssues.Name = "dontDisplaySuchCodeIssues";
            this.dontDisplaySuchCodeIssues.Size = new System.Drawing.Size(238, 22);
            this.dontDisplaySuchCodeIssues.Text = "&Don\'t Display Such Code Issues";
            this.dontDisplaySuchCodeIssues.Click += new System.EventHandler(this.dontDisplaySuchCodeIssues_Click);
            // 
            // gotoCtxtMenuItem
            // 
            this.gotoCtxtMenuItem.Name = "gotoCtxtMenuItem";
            this.gotoCtxtMenuItem.Size = new System.Drawing.Size(238, 22);
            this.gotoCtxtMenuItem.Text = "&Go to Code Issue";
            this.gotoCtxtMenuItem.Click += new System.EventHandler(this.ehGotoCodeIssue_Click);
            // 
            // ctxMenuSeparator
            // 
            this.ctxMenuSeparator.Name = "ctxMenuSeparator";
            this.ctxMenuSeparator.Size = new System.Drawing.Size(235, 6);
            // 
            // collapseAllItem
            // 
            this.collapseAllItem.Name = "collapseAllItem";
            this.collapseAllItem.Size = new System.Drawing.Size(238, 22);
            this.collapseAllItem.Text = "Collapse &All";
            this.collapseAllItem.Click += new System.EventHandler(this.ehCollapseAllItem_Click);
            // 
            // expandAllItem
            // 
            this.expandAllItem.Name = "expandAllItem";
            this.expandAllItem.Size = new System.Drawing.Size(238, 22);
            this.expandAllItem.Text = "E&xpand All";
            this.expandAllItem.Click += new System.EventHandler(this.ehExpandAllItem_Click);
            // 
            // collapseMenuItem
            // 
            this.collapseMenuItem.Name = "collapseMenuItem";
            this.collapseMenuItem.Size = new System.Drawing.Size(238, 22);
            this.collapseMenuItem.Text = "Collap&se  Children";
            this.collapseMenuItem.Click += new System.EventHandler(this.ehCollapseItem_Click);
            // 
            // expandMenuItem
            // 
            this.expandMenuItem.Name = "expandMenuItem";
            this.expandMenuItem.Size = new System.Drawing.Size(238, 22);
            this.expandMenuItem.Text = "&Expand Children";
            this.expandMenuItem.Click += new System.EventHandler(this.ehExpandItem_Click);
            // 
            // splitterRelatedIssues
            // 
            this.splitterRelatedIssues.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitterRelatedIssues.Location = new System.Drawing.Point(0, 284);
            this.splitterRelatedIssues.Name = "splitterRelatedIssues";
            this.splitterRelatedIssues.Size = new System.Drawing.Size(454, 6);
            this.splitterRelatedIssues.TabIndex = 4;
            this.splitterRelatedIssues.TabStop = false;
            this.splitterRelatedIssues.Visible = false;
            // 
            // pnlRelatedIssues
            // 
            this.pnlRelatedIssues.Controls.Add(this.trlRelatedIssues);
            this.pnlRelatedIssues.Controls.Add(this.pnlRelatedIssuesInfo);
            this.pnlRelatedIssues.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlRelatedIssues.Location = new System.Drawing.Point(0, 290);
            this.pnlRelatedIssues.Name = "pnlRelatedIssues";
            this.pnlRelatedIssues.Size = new System.Drawing.Size(454, 100);
            this.pnlRelatedIssues.TabIndex = 5;
            this.pnlRelatedIssues.Visible = false;
            // 
            // trlRelatedIssues
            // 
            this.trlRelatedIssues.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Flat;
            this.trlRelatedIssues.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn1});
            this.trlRelatedIssues.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trlRelatedIssues.Location = new System.Drawing.Point(0, 21);
            this.trlRelatedIssues.Name = "trlRelatedIssues";
            this.trlRelatedIssues.OptionsBehavior.AutoNodeHeight = false;
            this.trlRelatedIssues.OptionsBehavior.Editable = false;
            this.trlRelatedIssues.OptionsView.AutoWidth = false;
            this.trlRelatedIssues.OptionsView.ShowColumns = false;
            this.trlRelatedIssues.OptionsView.ShowVertLines = false;
            this.trlRelatedIssues.Size = new System.Drawing.Size(454, 79);
            this.trlRelatedIssues.TabIndex = 1;
            this.trlRelatedIssues.DoubleClick += new System.EventHandler(this.trlRelatedIssues_DoubleClick);
            this.trlRelatedIssues.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.trlRelatedIssues_FocusedNodeChanged);
            this.trlRelatedIssues.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.trlRelatedIssues_CompareNodeValues);
            // 
            // treeListColumn1
            // 
            this.treeListColumn1.Caption = "treeListColumn1";
            this.treeListColumn1.FieldName = "treeListColumn1";
            this.treeListColumn1.Name = "treeListColumn1";
            this.treeListColumn1.OptionsColumn.AllowMove = false;
            this.treeListColumn1.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.treeListColumn1.OptionsColumn.AllowSort = false;
            this.treeListColumn1.OptionsColumn.ReadOnly = true;
            this.treeListColumn1.OptionsColumn.ShowInCustomizationForm = false;
            this.treeListColumn1.Visible = true;
            this.treeListColumn1.VisibleIndex = 0;
            // 
            // pnlRelatedIssuesInfo
            // 
            this.pnlRelatedIssuesInfo.Controls.Add(this.label1);
            this.pnlRelatedIssuesInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlRelatedIssuesInfo.Location = new System.Drawing.Point(0, 0);
            this.pnlRelatedIssuesInfo.Name = "pnlRelatedIssuesInfo";
            this.pnlRelatedIssuesInfo.Size = new System.Drawing.Size(454, 21);
            this.pnlRelatedIssuesInfo.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Related Issues:";
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(454, 38);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(6, 352);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            this.splitter1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter1_SplitterMoved);
            // 
            // pnlCodePreview
            // 
            this.pnlCodePreview.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlCodePreview.Controls.Add(this.pnlPreviewContent);
            this.pnlCodePreview.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlCodePreview.Location = new System.Drawing.Point(460, 38);
            this.pnlCodePreview.Name = "pnlCodePreview";
            this.pnlCodePreview.Size = new System.Drawing.Size(260, 352);
            this.pnlCodePreview.TabIndex = 1;
            // 
            // pnlPreviewContent
            // 
            this.pnlPreviewContent.Controls.Add(this.codeView);
            this.pnlPreviewContent.Controls.Add(this.panelControl4);
            this.pnlPreviewContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPreviewContent.Location = new System.Drawing.Point(0, 0);
            this.pnlPreviewContent.Name = "pnlPreviewContent";
            this.pnlPreviewContent.Size = new System.Drawing.Size(260, 352);
            this.pnlPreviewContent.TabIndex = 0;
            // 
            // codeView
            // 
            this.codeView.BorderColor = Color.Empty;
            this.codeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.codeView.LanguageID = "CSharp";
            this.codeView.LeftPixel = 0;
            this.codeView.Location = new System.Drawing.Point(0, 23);
            this.codeView.Name = "codeView";
            this.codeView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.codeView.Size = new System.Drawing.Size(260, 329);
            this.codeView.TabIndex = 1;
            this.codeView.TextChangeEffect = DevExpress.CodeRush.UserControls.TextChangeEffect.SlideFromTop;
            this.codeView.TopLine = 0;
            this.codeView.TransitionTime = 450;
            // 
            // panelControl4
            // 
            this.panelControl4.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl4.Controls.Add(this.lblParentName);
            this.panelControl4.Controls.Add(this.pbElementIcon);
            this.panelControl4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl4.Location = new System.Drawing.Point(0, 0);
            this.panelControl4.Name = "panelControl4";
            this.panelControl4.Size = new System.Drawing.Size(260, 23);
            this.panelControl4.TabIndex = 0;
            // 
            // lblParentName
            // 
            this.lblParentName.Appearance.BackColor = SystemColors.InactiveCaption;
            this.lblParentName.Appearance.Font = new Font("Arial", 13.5F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblParentName.Appearance.ForeColor = SystemColors.InactiveCaptionText;
            this.lblParentName.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.lblParentName.Appearance.TextOptions.Trimming = DevExpress.ZenmeRix.Controls.Utils.Trimming.EllipsisCharacter;
            this.lblParentName.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.lblParentName.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            this.lblParentName.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblParentName.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblParentName.Location = new System.Drawing.Point(29, 0);
            this.lblParentName.Margin = new System.Windows.Forms.Padding(0);
            this.lblParentName.Name = "lblParentName";
            this.lblParentName.Size = new System.Drawing.Size(159, 21);
            this.lblParentName.TabIndex = 0;
            this.lblParentName.Text = "Class name {(My)}";
            // 
            // pbElementIcon
            // 
            this.pbElementIcon.BackColor = Color.Transparent;
            this.pbElementIcon.Dock = System.Windows.Forms.DockStyle.Left;
            this.pbElementIcon.Location = new System.Drawing.Point(0, 0);
            this.pbElementIcon.Name = "pbElementIcon";
            this.pbElementIcon.Size = new System.Drawing.Size(29, 23);
            this.pbElementIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pbElementIcon.TabIndex = 3;
            this.pbElementIcon.TabStop = false;
            // 
            // pnlNotifications
            // 
            this.pnlNotifications.Controls.Add(this.lblNotifications);
            this.pnlNotifications.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlNotifications.Location = new System.Drawing.Point(0, 0);
            this.pnlNotifications.Name = "pnlNotifications";
            this.pnlNotifications.Size = new System.Drawing.Size(720, 38);
            this.pnlNotifications.TabIndex = 6;
            this.pnlNotifications.Visible = false;
            // 
            // lblNotifications
            // 
            this.lblNotifications.Appearance.BackColor = Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(225)))));
            this.lblNotifications.Appearance.BorderColor = Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(180)))), ((int)(((byte)(209)))));
            this.lblNotifications.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
            this.lblNotifications.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.lblNotifications.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblNotifications.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblNotifications.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNotifications.Location = new System.Drawing.Point(0, 0);
            this.lblNotifications.Name = "lblNotifications";
            this.lblNotifications.Padding = new System.Windows.Forms.Padding(10);
            this.lblNotifications.Size = new System.Drawing.Size(720, 33);
            this.lblNotifications.TabIndex = 0;
            this.lblNotifications.Text = "Code issue options have been changed. Click here to restart code issue analysis.";
            this.lblNotifications.Click += new System.EventHandler(this.lblNotifications_Click);
            // 
            // tmrFilterIssueProviders
            // 
            this.tmrFilterIssueProviders.Interval = 200;
            this.tmrFilterIssueProviders.Tick += new System.EventHandler(this.tmrFilterIssueProviders_Tick);
            // 
            // tmrUpdateCodeView
            // 
            this.tmrUpdateCodeView.Interval = 300;
            this.tmrUpdateCodeView.Tick += new System.EventHandler(this.tmrUpdateCodeView_Tick);
            // 
            // CodeIssuesWindow
            // 
            this.Controls.Add(this.pnlCommon);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.ImageIndex = ((DevExpress.CodeRush.Core.IntSerializedObject)(resources.GetObject("$this.ImageIndex")));
            this.MinimumSize = new System.Drawing.Size(300, 0);
            this.Name = "CodeIssuesWindow";
            this.Size = new System.Drawing.Size(720, 435);
            this.WindowHide += new System.EventHandler(this.CodeIssuesWindow_WindowHide);
            this.WindowShow += new System.EventHandler(this.CodeIssuesWindow_WindowShow);
            this.SizeChanged += new System.EventHandler(this.CodeIssuesWindow_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterIssuesContainer)).EndInit();
            this.filterIssuesContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkCodeSmell.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDuplicateCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDeadCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkWarning.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkHint.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkError.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIssueProvidersList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).EndInit();
            this.panelControl3.ResumeLayout(false);
            this.panelControl3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edFind.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressCheckedIssues)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterByIssueNameContainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlCommon)).EndInit();
            this.pnlCommon.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trlIssues)).EndInit();
            this.contextMenuCodeIssuesTree.ResumeLayout(false);
            this.pnlRelatedIssues.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trlRelatedIssues)).EndInit();
            this.pnlRelatedIssuesInfo.ResumeLayout(false);
            this.pnlRelatedIssuesInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlCodePreview)).EndInit();
            this.pnlCodePreview.ResumeLayout(false);
            this.pnlPreviewContent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.codeView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl4)).EndInit();
            this.panelControl4.ResumeLayout(false);
            this.panelControl4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbElementIcon)).EndInit();
            this.pnlNotifications.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion
	}
}
