/*
 * Shows the IDE's open documents in a tool-window tree list that can be flat, grouped by folder
 * path or grouped by project, and lets the user activate, save, close, filter and step through
 * them. IDE events mostly set _NeedToUpdateFileList, and the 200 ms tmrUpdateModified tick then
 * does the deferred rebuild through LoadFileList, which picks LoadByFile, LoadByPath or
 * LoadByProject from the checked arrange item. Every cell is owner-drawn in
 * tlOpenFiles_CustomDrawNodeCell: document nodes carry a Document in Tag, and group nodes carry a
 * bool saying whether they take part in the common-prefix "noise" dimming. Per-document edit times
 * and counts are kept in document storage under "OpenFiles" and drive the hot-bar and change
 * images. _ClosingDocumentsInternally and _InnerChange stop the window's own closes and
 * activations from re-triggering its event handlers.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.ToolWindows;
using DevExpress.CodeRush.StructuralParser;

using Document = DevExpress.CodeRush.Core.Document;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using TextPoint = EnvDTE.TextPoint;

namespace CR_OpenFilePicker {
	/// <summary>
	/// Registers the tool window with a fixed COM GUID and the "Open Files" title.
	/// </summary>
	[
	System.Runtime.InteropServices.Guid("C5FFADD0-7518-47bf-94F7-834005FE40DE"),
	DevExpress.CodeRush.Core.Title("Open Files")
	]
	public class OpenFilePickerWindow : ToolWindowPlugIn {
		#region Private Constants
		/// <summary>
		/// Indices into imgsFileStates. IMG_FileActive and IMG_FileActiveButNotFocused mark the
		/// active document in the file cell, and GetSelectedImageIndex chooses between them.
		/// </summary>
		private const int IMG_FileActive = 0;
		private const int IMG_FileModified = 1;
		private const int IMG_CheckedOut = 2;
		private const int IMG_ReadOnly = 3;
		private const int IMG_FileActiveButNotFocused = 4;
		/// <summary>
		/// Full size of the Images16x16 pictures drawn by the hot-bar and change cells.
		/// GetBitmapOffset centres them vertically using INT_BitmapHeight.
		/// </summary>
		private const int INT_BitmapWidth = 16;
		/// <summary>
		/// Width of each inline marker taken from imgsFileStates. The file cell always reserves
		/// this width plus 2 pixels before the name, so names line up whether or not the marker is
		/// drawn.
		/// </summary>
		private const int INT_InlineBitmapWidth = 7;
		private const int INT_BitmapHeight = 16;
		/// <summary>
		/// Gap placed after the name before the read-only marker.
		/// </summary>
		private const int INT_ReadOnlyMargin = 5;
		/// <summary>
		/// The hot bar uses 14 consecutive Images16x16 entries starting at this index. The same
		/// count splits the configured hot-bar span into per-image steps in LoadPersistentSettings.
		/// </summary>
		private const int INT_BarsImagesCount = 14;
		private const int INT_BarsImagesStartIndex = 414;
		/// <summary>
		/// The change indicator uses 7 consecutive Images16x16 entries from this index, and every
		/// count beyond the scale shares the last one.
		/// </summary>
		private const int INT_StarsImagesCount = 7;
		private const int INT_StarsImagesStartIndex = 437;
		/// <summary>
		/// Placeholder value for cells that are drawn by hand rather than from the node value.
		/// </summary>
		private const string STR_Space = " ";
		#endregion

		#region Components
		private System.Windows.Forms.MenuItem itmArrangeBy;
		private System.Windows.Forms.MenuItem itmArrangeByProject;
		private System.Windows.Forms.MenuItem itmArrangeByPath;
		private System.Windows.Forms.MenuItem itmArrangeByFile;
		private System.Windows.Forms.MenuItem itmSep1;
		private System.Windows.Forms.MenuItem itmSaveAll;
		private System.Windows.Forms.MenuItem itmSep0;
		private System.Windows.Forms.MenuItem itmCloseFileOrGroup;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem itmShowStatus;
		private System.Windows.Forms.MenuItem itmSaveFileOrGroup;
		/// <summary>
		/// Holds both group nodes and document nodes. DocumentFromNode tells them apart by whether
		/// Tag is a Document.
		/// </summary>
		private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlOpenFiles;
		/// <summary>
		/// Source of the IDE document, solution, options and key events that are wired up in
		/// InitializeComponent.
		/// </summary>
		private DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents CodeRushEvents;
		private System.Windows.Forms.ImageList imgsFileStates;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colFileName;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colPath;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colProject;
		private System.Windows.Forms.ContextMenu popOpenFiles;
		private System.Windows.Forms.MenuItem itmRefresh;
		private System.Windows.Forms.MenuItem itmShowToolbar;
		private System.Windows.Forms.MenuItem itmCloseAllSavedFiles;
		private System.Windows.Forms.MenuItem itmCloseAllFiles;
		private System.Windows.Forms.MenuItem itmOptions;
		/// <summary>
		/// Commands bound to the select-next and select-previous handlers, which move focus through
		/// the list and activate the file they reach.
		/// </summary>
		private DevExpress.CodeRush.Core.Action cmdOpenFilesSelectNext;
		private DevExpress.CodeRush.Core.Action cmdOpenFilesSelectPrevious;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colFileLastModified;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colChanges;
		/// <summary>
		/// Polls every 200 ms to run deferred list rebuilds and to track the active document's
		/// saved state.
		/// </summary>
		private System.Windows.Forms.Timer tmrUpdateModified;
		/// <summary>
		/// Repaints the list so the time-based hot-bar images advance. Its interval is set from
		/// _MillisecondsPerBarImage.
		/// </summary>
		private System.Windows.Forms.Timer tmrAnimateStatusImages;
		private System.ComponentModel.IContainer components;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.ZenmeRix.Controls.XtraBars.Bar barStatus;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem lblOpen;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem lblModified;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnLeft;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnRight;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarManager barManager;
		private DevExpress.ZenmeRix.Controls.XtraBars.Bar barStandard;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowStartPage;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowObjectBrowser;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowWebBrowser;
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem chkFilter;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem txtFilter;
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit2;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowLastHelpPage;
		#endregion

		/// <summary>
		/// Builds the controls, applies stored settings, then fills the list and focuses the active
		/// document's node. _Loading stays true until the end, so column events raised while
		/// settings are applied do not write the settings straight back.
		/// </summary>
		public OpenFilePickerWindow() {
			_Loading = true;
			try {
				InitializeComponent();
				LoadPersistentSettings();
				// Row height is the measured height of "Yy" in the list font, rounded up, so
				// owner-drawn text fits. For example, 14.3 pixels gives rows of 15.
				using(Graphics graphics = Graphics.FromHwnd(tlOpenFiles.Handle)) {
					SizeF sizef = graphics.MeasureString("Yy", tlOpenFiles.Font);
					tlOpenFiles.RowHeight = (int)Math.Ceiling(sizef.Height);
				}
				LoadFileList();
				tlOpenFiles.FocusedNode = TreeNodeFromDocument(CodeRush.Documents.Active);
				// These handlers restore the caret selection in the filter box when the bar item
				// takes focus again; see Edit_EditValueChanged.
				txtFilter.Edit.EditValueChanged += new EventHandler(Edit_EditValueChanged);
				txtFilter.Edit.Enter += new EventHandler(Edit_Enter);

			}
			finally {
				// Cleared in finally, so a failed settings load cannot leave column changes
				// unsaved for good.
				_Loading = false;
			}
		}

		/// <summary>
		/// Disposing the designer container also disposes the events component, image list,
		/// actions, timers and bar manager that were created with it.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Designer Generated Code
		#region InitializeComponent
		/// <summary>
		/// Columns are added to tlOpenFiles in the order File, Path, Project, Modified, Changes,
		/// and every AppendNode call passes its five values in that same order.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenFilePickerWindow));
			this.tlOpenFiles = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.colFileName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.colPath = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.colProject = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.colFileLastModified = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.colChanges = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.popOpenFiles = new System.Windows.Forms.ContextMenu();
			this.itmSaveFileOrGroup = new System.Windows.Forms.MenuItem();
			this.itmSaveAll = new System.Windows.Forms.MenuItem();
			this.itmSep0 = new System.Windows.Forms.MenuItem();
			this.itmCloseFileOrGroup = new System.Windows.Forms.MenuItem();
			this.itmCloseAllSavedFiles = new System.Windows.Forms.MenuItem();
			this.itmCloseAllFiles = new System.Windows.Forms.MenuItem();
			this.itmCloseAllButThis = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.itmShowToolbar = new System.Windows.Forms.MenuItem();
			this.itmShowStatus = new System.Windows.Forms.MenuItem();
			this.itmArrangeBy = new System.Windows.Forms.MenuItem();
			this.itmArrangeByProject = new System.Windows.Forms.MenuItem();
			this.itmArrangeByPath = new System.Windows.Forms.MenuItem();
			this.itmArrangeByFile = new System.Windows.Forms.MenuItem();
			this.itmSep1 = new System.Windows.Forms.MenuItem();
			this.itmOptions = new System.Windows.Forms.MenuItem();
			this.itmRefresh = new System.Windows.Forms.MenuItem();
			this.CodeRushEvents = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
			this.imgsFileStates = new System.Windows.Forms.ImageList(this.components);
			this.cmdOpenFilesSelectNext = new DevExpress.CodeRush.Core.Action(this.components);
			this.cmdOpenFilesSelectPrevious = new DevExpress.CodeRush.Core.Action(this.components);
			this.tmrUpdateModified = new System.Windows.Forms.Timer(this.components);
			this.tmrAnimateStatusImages = new System.Windows.Forms.Timer(this.components);
			this.barManager = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
			this.barStatus = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
			this.lblOpen = new DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem();
			this.lblModified = new DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem();
			this.btnLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.btnRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.barStandard = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
			this.chkFilter = new DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem();
			this.txtFilter = new DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem();
			this.repositoryItemTextEdit2 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemTextEdit();
			this.btnShowStartPage = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.btnShowLastHelpPage = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.btnShowWebBrowser = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.btnShowObjectBrowser = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.repositoryItemTextEdit1 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemTextEdit();
			this.repositoryItemComboBox1 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox();
			this.repositoryItemCheckEdit1 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit();
			((System.ComponentModel.ISupportInitialize)(Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tlOpenFiles)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CodeRushEvents)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdOpenFilesSelectNext)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdOpenFilesSelectPrevious)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)this).BeginInit();
			this.SuspendLayout();
			// 
			// tlOpenFiles
			// 
			this.tlOpenFiles.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.colFileName,
            this.colPath,
            this.colProject,
            this.colFileLastModified,
            this.colChanges});
			this.tlOpenFiles.ContextMenu = this.popOpenFiles;
			this.tlOpenFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlOpenFiles.Location = new System.Drawing.Point(0, 24);
			this.tlOpenFiles.Name = "tlOpenFiles";
			this.tlOpenFiles.OptionsBehavior.Editable = false;
			this.tlOpenFiles.OptionsBehavior.ShowToolTips = false;
			this.tlOpenFiles.OptionsMenu.EnableColumnMenu = false;
			this.tlOpenFiles.OptionsMenu.EnableFooterMenu = false;
			this.tlOpenFiles.OptionsView.ShowButtons = false;
			this.tlOpenFiles.OptionsView.ShowHorzLines = false;
			this.tlOpenFiles.OptionsView.ShowIndicator = false;
			this.tlOpenFiles.OptionsView.ShowRoot = false;
			this.tlOpenFiles.OptionsView.ShowVertLines = false;
			this.tlOpenFiles.Size = new System.Drawing.Size(256, 352);
			this.tlOpenFiles.TabIndex = 1;
			this.tlOpenFiles.ColumnChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.ColumnChangedEventHandler(this.tlOpenFiles_ColumnChanged);
			this.tlOpenFiles.ColumnButtonClick += new System.EventHandler(this.tlOpenFiles_ColumnButtonClick);
			this.tlOpenFiles.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlOpenFiles_CustomDrawNodeCell);
			this.tlOpenFiles.Click += new System.EventHandler(this.tlOpenFiles_Click);
			this.tlOpenFiles.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tlOpenFiles_MouseDown);
			// 
			// colFileName
			// 
			this.colFileName.Caption = "File";
			this.colFileName.FieldName = "File";
			this.colFileName.Name = "colFileName";
			this.colFileName.OptionsColumn.ReadOnly = true;
			this.colFileName.Visible = true;
			this.colFileName.VisibleIndex = 0;
			this.colFileName.Width = 200;
			// 
			// colPath
			// 
			this.colPath.Caption = "Path";
			this.colPath.FieldName = "Path";
			this.colPath.Name = "colPath";
			this.colPath.OptionsColumn.ReadOnly = true;
			// 
			// colProject
			// 
			this.colProject.Caption = "Project";
			this.colProject.FieldName = "Project";
			this.colProject.Name = "colProject";
			this.colProject.OptionsColumn.ReadOnly = true;
			this.colProject.Visible = true;
			this.colProject.VisibleIndex = 1;
			// 
			// colFileLastModified
			// 
			this.colFileLastModified.Caption = "Modified";
			this.colFileLastModified.FieldName = "Modified";
			this.colFileLastModified.Name = "colFileLastModified";
			this.colFileLastModified.OptionsColumn.ReadOnly = true;
			// 
			// colChanges
			// 
			this.colChanges.Caption = "Changes";
			this.colChanges.FieldName = "colChanges";
			this.colChanges.Name = "colChanges";
			this.colChanges.OptionsColumn.ReadOnly = true;
			// 
			// popOpenFiles
			// 
			this.popOpenFiles.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.itmSaveFileOrGroup,
            this.itmSaveAll,
            this.itmSep0,
            this.itmCloseFileOrGroup,
            this.itmCloseAllSavedFiles,
            this.itmCloseAllFiles,
            this.itmCloseAllButThis,
            this.menuItem2,
            this.itmShowToolbar,
            this.itmShowStatus,
            this.itmArrangeBy,
            this.itmSep1,
            this.itmOptions,
            this.itmRefresh});
			this.popOpenFiles.Popup += new System.EventHandler(this.popOpenFiles_Popup);
			// 
			// itmSaveFileOrGroup
			// 
			this.itmSaveFileOrGroup.Index = 0;
			this.itmSaveFileOrGroup.Text = "Save XXX";
			this.itmSaveFileOrGroup.Click += new System.EventHandler(this.itmSaveFileOrGroup_Click);
			// 
			// itmSaveAll
			// 
			this.itmSaveAll.Index = 1;
			this.itmSaveAll.Text = "Save All";
			this.itmSaveAll.Click += new System.EventHandler(this.itmSaveAll_Click);
			// 
			// itmSep0
			// 
			this.itmSep0.Index = 2;
			this.itmSep0.Text = "-";
			// 
			// itmCloseFileOrGroup
			// 
			this.itmCloseFileOrGroup.Index = 3;
			this.itmCloseFileOrGroup.Text = "Close XXX";
			this.itmCloseFileOrGroup.Click += new System.EventHandler(this.itmCloseFileOrGroup_Click);
			// 
			// itmCloseAllSavedFiles
			// 
			this.itmCloseAllSavedFiles.Index = 4;
			this.itmCloseAllSavedFiles.Text = "Close All Saved Files";
			this.itmCloseAllSavedFiles.Click += new System.EventHandler(this.itmCloseAllSavedFiles_Click);
			// 
			// itmCloseAllFiles
			// 
			this.itmCloseAllFiles.Index = 5;
			this.itmCloseAllFiles.Text = "Close All Files";
			this.itmCloseAllFiles.Click += new System.EventHandler(this.itmCloseAllFiles_Click);
			// 
			// itmCloseAllButThis
			// 
			this.itmCloseAllButThis.Index = 6;
			this.itmCloseAllButThis.Text = "Close All But This";
			this.itmCloseAllButThis.Click += new System.EventHandler(this.itmCloseAllButThis_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 7;
			this.menuItem2.Text = "-";
			// 
			// itmShowToolbar
			// 
			this.itmShowToolbar.Index = 8;
			this.itmShowToolbar.Text = "Show Toolbar";
			this.itmShowToolbar.Click += new System.EventHandler(this.itmShowToolbar_Click);
			// 
			// itmShowStatus
			// 
			this.itmShowStatus.Index = 9;
			this.itmShowStatus.Text = "Show Status bar";
			this.itmShowStatus.Click += new System.EventHandler(this.itmShowStatus_Click);
			// 
			// itmArrangeBy
			// 
			this.itmArrangeBy.Index = 10;
			this.itmArrangeBy.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.itmArrangeByProject,
            this.itmArrangeByPath,
            this.itmArrangeByFile});
			this.itmArrangeBy.Text = "Arrange Files By";
			// 
			// itmArrangeByProject
			// 
			this.itmArrangeByProject.Index = 0;
			this.itmArrangeByProject.Text = "Project";
			this.itmArrangeByProject.Click += new System.EventHandler(this.itmArrangeByProject_Click);
			// 
			// itmArrangeByPath
			// 
			this.itmArrangeByPath.Index = 1;
			this.itmArrangeByPath.Text = "Path";
			this.itmArrangeByPath.Click += new System.EventHandler(this.itmArrangeByPath_Click);
			// 
			// itmArrangeByFile
			// 
			this.itmArrangeByFile.Index = 2;
			this.itmArrangeByFile.Text = "File";
			this.itmArrangeByFile.Click += new System.EventHandler(this.itmArrangeByFile_Click);
			// 
			// itmSep1
			// 
			this.itmSep1.Index = 11;
			this.itmSep1.Text = "-";
			// 
			// itmOptions
			// 
			this.itmOptions.Index = 12;
			this.itmOptions.Text = "Options...";
			this.itmOptions.Click += new System.EventHandler(this.itmOptions_Click);
			// 
			// itmRefresh
			// 
			this.itmRefresh.Index = 13;
			this.itmRefresh.Text = "Refresh";
			this.itmRefresh.Click += new System.EventHandler(this.itmRefresh_Click);
			// 
			// CodeRushEvents
			// 
			this.CodeRushEvents.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.CodeRushEvents_DocumentClosing);
			this.CodeRushEvents.DocumentOpened += new DevExpress.CodeRush.Core.DocumentEventHandler(this.CodeRushEvents_DocumentOpened);
			this.CodeRushEvents.DocumentSaved += new DevExpress.CodeRush.Core.DocumentEventHandler(this.CodeRushEvents_DocumentSaved);
			this.CodeRushEvents.DocumentActivated += new DevExpress.CodeRush.Core.DocumentEventHandler(this.CodeRushEvents_DocumentActivated);
			this.CodeRushEvents.BeforeClosingSolution += new DevExpress.CodeRush.Core.DefaultHandler(this.CodeRushEvents_BeforeClosingSolution);
			this.CodeRushEvents.SolutionOpened += new DevExpress.CodeRush.Core.DefaultHandler(this.CodeRushEvents_SolutionOpened);
			this.CodeRushEvents.BeginShutdown += new DevExpress.CodeRush.Core.DefaultHandler(this.CodeRushEvents_BeginShutdown);
			this.CodeRushEvents.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.CodeRushEvents_OptionsChanged);
			this.CodeRushEvents.LineChangesCommitted += new DevExpress.CodeRush.Core.LineChangedHandler(this.CodeRushEvents_LineChangesCommitted);
			this.CodeRushEvents.KeyPressed += new DevExpress.CodeRush.Core.KeyPressedEventHandler(this.CodeRushEvents_KeyPressed);
			// 
			// imgsFileStates
			// 
			this.imgsFileStates.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgsFileStates.ImageStream")));
			this.imgsFileStates.TransparentColor = System.Drawing.Color.White;
			this.imgsFileStates.Images.SetKeyName(0, "");
			this.imgsFileStates.Images.SetKeyName(1, "star.png");
			this.imgsFileStates.Images.SetKeyName(2, "");
			this.imgsFileStates.Images.SetKeyName(3, "");
			this.imgsFileStates.Images.SetKeyName(4, "");
			// 
			// cmdOpenFilesSelectNext
			// 
			this.cmdOpenFilesSelectNext.ActionName = "OpenFilesSelectNext";
			this.cmdOpenFilesSelectNext.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.File;
			this.cmdOpenFilesSelectNext.ImageBackColor = System.Drawing.Color.Empty;
			this.cmdOpenFilesSelectNext.ToolbarItem.ButtonIsPressed = false;
			this.cmdOpenFilesSelectNext.ToolbarItem.Caption = null;
			this.cmdOpenFilesSelectNext.ToolbarItem.Image = null;
			this.cmdOpenFilesSelectNext.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdOpenFilesSelectNext_Execute);
			// 
			// cmdOpenFilesSelectPrevious
			// 
			this.cmdOpenFilesSelectPrevious.ActionName = "OpenFilesSelectPrevious";
			this.cmdOpenFilesSelectPrevious.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.File;
			this.cmdOpenFilesSelectPrevious.ImageBackColor = System.Drawing.Color.Empty;
			this.cmdOpenFilesSelectPrevious.ToolbarItem.ButtonIsPressed = false;
			this.cmdOpenFilesSelectPrevious.ToolbarItem.Caption = null;
			this.cmdOpenFilesSelectPrevious.ToolbarItem.Image = null;
			this.cmdOpenFilesSelectPrevious.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdOpenFilesSelectPrevious_Execute);
			// 
			// tmrUpdateModified
			// 
			this.tmrUpdateModified.Enabled = true;
			this.tmrUpdateModified.Interval = 200;
			this.tmrUpdateModified.Tick += new System.EventHandler(this.tmrUpdateModified_Tick);
			// 
			// tmrAnimateStatusImages
			// 
			this.tmrAnimateStatusImages.Enabled = true;
			this.tmrAnimateStatusImages.Tick += new System.EventHandler(this.tmrAnimateStatusImages_Tick);
			// 
			// barManager
			// 
			this.barManager.AllowCustomization = false;
			this.barManager.AllowQuickCustomization = false;
			this.barManager.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
            this.barStatus,
            this.barStandard});
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.barManager.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            this.lblOpen,
            this.btnLeft,
            this.btnRight,
            this.lblModified,
            this.btnShowStartPage,
            this.btnShowObjectBrowser,
            this.btnShowWebBrowser,
            this.btnShowLastHelpPage,
            this.chkFilter,
            this.txtFilter});
			this.barManager.MaxItemId = 19;
			((DevExpress.ZenmeRix.Controls.XtraEditors.Container.ComponentEditorContainer)(this.barManager)).RepositoryItems.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1,
            this.repositoryItemComboBox1,
            this.repositoryItemCheckEdit1,
            this.repositoryItemTextEdit2});
			this.barManager.StatusBar = this.barStatus;
			// 
			// barStatus
			// 
			this.barStatus.BarName = "Status";
			this.barStatus.CanDockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Bottom;
			this.barStatus.DockCol = 0;
			this.barStatus.DockRow = 0;
			this.barStatus.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Bottom;
			this.barStatus.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.lblOpen),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.lblModified),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnLeft),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnRight)});
			this.barStatus.OptionsBar.AllowQuickCustomization = false;
			this.barStatus.OptionsBar.DrawDragBorder = false;
			this.barStatus.OptionsBar.UseWholeRow = true;
			this.barStatus.Text = "Status";
			// 
			// lblOpen
			// 
			this.lblOpen.AutoSize = DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItemSize.Spring;
			this.lblOpen.Border = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.lblOpen.Caption = "Open:";
			this.lblOpen.Id = 0;
			this.lblOpen.Name = "lblOpen";
			this.lblOpen.TextAlignment = System.Drawing.StringAlignment.Near;
			this.lblOpen.Width = 32;
			// 
			// lblModified
			// 
			this.lblModified.AutoSize = DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItemSize.Spring;
			this.lblModified.Border = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.lblModified.Caption = "&Modified";
			this.lblModified.Id = 4;
			this.lblModified.Name = "lblModified";
			this.lblModified.TextAlignment = System.Drawing.StringAlignment.Near;
			this.lblModified.Width = 32;
			// 
			// btnLeft
			// 
			this.btnLeft.Alignment = DevExpress.ZenmeRix.Controls.XtraBars.BarItemLinkAlignment.Right;
			this.btnLeft.Caption = "&Previous";
			this.btnLeft.Id = 2;
			this.btnLeft.ImageIndex = 9;
			this.btnLeft.ImageIndexDisabled = 10;
			this.btnLeft.Name = "btnLeft";
			this.btnLeft.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnLeft_ItemClick);
			// 
			// btnRight
			// 
			this.btnRight.Alignment = DevExpress.ZenmeRix.Controls.XtraBars.BarItemLinkAlignment.Right;
			this.btnRight.Caption = "&Next";
			this.btnRight.Id = 3;
			this.btnRight.ImageIndex = 11;
			this.btnRight.ImageIndexDisabled = 12;
			this.btnRight.Name = "btnRight";
			this.btnRight.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnRight_ItemClick);
			// 
			// barStandard
			// 
			this.barStandard.BarName = "Standard";
			this.barStandard.CanDockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Top;
			this.barStandard.DockCol = 0;
			this.barStandard.DockRow = 0;
			this.barStandard.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
			this.barStandard.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.chkFilter),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.txtFilter),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowStartPage, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowLastHelpPage),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowWebBrowser),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowObjectBrowser)});
			this.barStandard.OptionsBar.AllowQuickCustomization = false;
			this.barStandard.OptionsBar.DisableClose = true;
			this.barStandard.OptionsBar.DrawDragBorder = false;
			this.barStandard.OptionsBar.UseWholeRow = true;
			this.barStandard.Text = "Standard";
			// 
			// chkFilter
			// 
			this.chkFilter.Caption = "Filter";
			this.chkFilter.Id = 17;
			this.chkFilter.Name = "chkFilter";
			this.chkFilter.CheckedChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.chkFilter_CheckedChanged);
			// 
			// txtFilter
			// 
			this.txtFilter.AutoFillWidth = true;
			this.txtFilter.Caption = "txtFilter";
			this.txtFilter.Edit = this.repositoryItemComboBox1;
			this.txtFilter.EditValue = "";
			this.txtFilter.Id = 18;
			this.txtFilter.IEBehavior = true;
			this.txtFilter.Name = "txtFilter";
			this.txtFilter.EditValueChanged += new System.EventHandler(this.txtFilter_EditValueChanged);
			// 
			// repositoryItemTextEdit2
			// 
			this.repositoryItemTextEdit2.AllowNullInput = DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.False;
			this.repositoryItemTextEdit2.AutoHeight = false;
			this.repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
			this.repositoryItemTextEdit2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.repositoryItemTextEdit2_KeyDown);
			// 
			// btnShowStartPage
			// 
			this.btnShowStartPage.Caption = "Show &Start Page";
			this.btnShowStartPage.Hint = "Show Start Page";
			this.btnShowStartPage.Id = 5;
			this.btnShowStartPage.ImageIndex = 322;
			this.btnShowStartPage.Name = "btnShowStartPage";
			this.btnShowStartPage.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowStartPage_ItemClick);
			// 
			// btnShowLastHelpPage
			// 
			this.btnShowLastHelpPage.Caption = "Show Last &Help Page";
			this.btnShowLastHelpPage.Hint = "View Help";
			this.btnShowLastHelpPage.Id = 8;
			this.btnShowLastHelpPage.ImageIndex = 88;
			this.btnShowLastHelpPage.Name = "btnShowLastHelpPage";
			this.btnShowLastHelpPage.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowLastHelpPage_ItemClick);
			// 
			// btnShowWebBrowser
			// 
			this.btnShowWebBrowser.Caption = "Show &Web Browser";
			this.btnShowWebBrowser.Hint = "Show Web Browser";
			this.btnShowWebBrowser.Id = 7;
			this.btnShowWebBrowser.ImageIndex = 116;
			this.btnShowWebBrowser.Name = "btnShowWebBrowser";
			this.btnShowWebBrowser.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowWebBrowser_ItemClick);
			// 
			// btnShowObjectBrowser
			// 
			this.btnShowObjectBrowser.Caption = "Show &Object Browser";
			this.btnShowObjectBrowser.Hint = "Show Object Browser";
			this.btnShowObjectBrowser.Id = 6;
			this.btnShowObjectBrowser.ImageIndex = 429;
			this.btnShowObjectBrowser.Name = "btnShowObjectBrowser";
			this.btnShowObjectBrowser.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowObjectBrowser_ItemClick);
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Size = new System.Drawing.Size(256, 24);
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 376);
			this.barDockControlBottom.Size = new System.Drawing.Size(256, 24);
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 24);
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 352);
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(256, 24);
			this.barDockControlRight.Size = new System.Drawing.Size(0, 352);
			// 
			// repositoryItemTextEdit1
			// 
			this.repositoryItemTextEdit1.AutoHeight = false;
			this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
			// 
			// repositoryItemComboBox1
			// 
			this.repositoryItemComboBox1.AutoHeight = false;
			this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
			// 
			// repositoryItemCheckEdit1
			// 
			this.repositoryItemCheckEdit1.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.repositoryItemCheckEdit1.Appearance.Options.UseBackColor = true;
			this.repositoryItemCheckEdit1.AutoHeight = false;
			this.repositoryItemCheckEdit1.Caption = "";
			this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
			this.repositoryItemCheckEdit1.NullStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.StyleIndeterminate.Unchecked;
			this.repositoryItemCheckEdit1.ValueGrayed = false;
			// 
			// OpenFilePickerWindow
			// 
			this.Appearance.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Appearance.Options.UseForeColor = true;
			this.Controls.Add(this.tlOpenFiles);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.ImageIndex = ((DevExpress.CodeRush.Core.IntSerializedObject)(resources.GetObject("$this.ImageIndex")));
			this.Name = "OpenFilePickerWindow";
			this.Size = new System.Drawing.Size(256, 400);
			this.WindowHide += new System.EventHandler(this.OpenFilePickerWindow_WindowHide);
			this.WindowShow += new System.EventHandler(this.OpenFilePickerWindow_WindowShow);
			((System.ComponentModel.ISupportInitialize)(Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tlOpenFiles)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CodeRushEvents)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdOpenFilesSelectNext)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdOpenFilesSelectPrevious)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		} 
		#endregion
		#endregion

		#region Operational Methods
		/// <summary>
		/// Lists open documents, optionally only the saved ones and optionally leaving out the
		/// document of the focused file node. The exclusion compares FullName. When a group node is
		/// focused, nothing is excluded, so "all but this" then covers every document.
		/// </summary>
		private Document[] GetDocuments(bool saved, bool leaveCurrent) {
			Document currentDocument = null;
			if(leaveCurrent) {
				TreeListNode focusedNode = tlOpenFiles.FocusedNode;
				if(focusedNode != null && !focusedNode.HasChildren) {
					currentDocument = DocumentFromNode(focusedNode);
				}
			}
			ArrayList result = new ArrayList();
			foreach(Document document in GetDocuments()) {
				// For example, saved=true keeps only documents with no pending changes.
				if(!saved || document.Saved) {
					if(!leaveCurrent || currentDocument == null || currentDocument.FullName != document.FullName) {
						result.Add(document);
					}
				}
			}
			return (Document[])result.ToArray(typeof(Document));
		}
		/// <summary>
		/// Each close may prompt the user to save changes. CloseAllFiles, the caller, has already
		/// removed the nodes.
		/// </summary>
		private void CloseDocuments(Document[] docs) {
			if(docs == null) return;
			foreach(Document document in docs) {
				if(document != null)
					document.Close(vsSaveChanges.vsSaveChangesPrompt);
			}
		}
		private void RemoveDocumentTreeNodes(Document[] docs) {
			if(docs == null) return;
			foreach(Document document in docs) {
				RemoveNodeByDocument(document);
			}
		}
		private void CloseAllFiles() {
			CloseAllFiles(false, false);
		}
		/// <summary>
		/// Removes the nodes first, inside one update batch, then closes the documents while
		/// _ClosingDocumentsInternally makes the closing, saving, activation and timer handlers
		/// stand aside. The finally block clears the active-document state whether a close fails,
		/// succeeds or is cancelled.
		/// </summary>
		private void CloseAllFiles(bool saved, bool leaveCurrent) {
			_ClosingDocumentsInternally = true;
			try {
				Document[] docs = GetDocuments(saved, leaveCurrent);
				tlOpenFiles.BeginUpdate();
				try {
					RemoveDocumentTreeNodes(docs);
				}
				finally {
					tlOpenFiles.EndUpdate();
				}
				CloseDocuments(docs);
			}
			finally {
				_LastActiveDocument = null;
				_LastActiveDocumentStillHasFocus = false;
				_ClosingDocumentsInternally = false;
			}
		}

		/// <summary>
		/// Rebuilds right after closing, so any document kept open by a cancelled save prompt gets
		/// its node back. LoadFileList clears the flag it has just set.
		/// </summary>
		private void itmCloseAllFiles_Click(object sender, System.EventArgs e) {
			try {
				CloseAllFiles();
				_NeedToUpdateFileList = true;
				LoadFileList();
			}
			catch(System.Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Same as closing everything, but only saved documents are closed, so unsaved ones keep
		/// their nodes.
		/// </summary>
		private void itmCloseAllSavedFiles_Click(object sender, System.EventArgs e) {
			try {
				CloseAllFiles(true, false);
				_NeedToUpdateFileList = true;
				LoadFileList();
			}
			catch(System.Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Top-level nodes live in the tree's own collection, and child nodes live in their
		/// parent's collection.
		/// </summary>
		private void RemoveNode(TreeListNode node) {
			if(node == null) return;
			TreeListNode parentNode = node.ParentNode;
			if(parentNode != null)
				parentNode.Nodes.Remove(node);
			else
				tlOpenFiles.Nodes.Remove(node);
		}
		/// <summary>
		/// Deletes a group header once its last document node is gone, so closes leave no empty
		/// group behind.
		/// </summary>
		private void RemoveNodeWithParentIfEmpty(TreeListNode node) {
			if(node == null) return;
			TreeListNode parentNode = node.ParentNode;
			RemoveNode(node);
			if(parentNode != null && !parentNode.HasChildren)
				RemoveNode(parentNode);
		}
		private void RemoveNodeByDocument(Document document) {
			RemoveNodeWithParentIfEmpty(TreeNodeFromDocument(document));
		}
		/// <summary>
		/// Builds a flat list with no group nodes, sorted by file name. A document is listed only
		/// if it has a project name, has at least one window, is not a shadow file and passes the
		/// name filter. The grouped loaders apply the same checks.
		/// </summary>
		private void LoadByFile() {
			try {
				colFileName.VisibleIndex = 0;
				foreach(Document document in GetDocuments()) {
					string projectName = document.ProjectName;
					if(projectName == null || projectName.Length == 0) continue;
					if(!DocumentHasWindows(document)) continue;
					if(SourceModelUtils.IsDXViewShadowFile(document.FullName)) continue;
					if(!PassesThroughFilter(document.Name)) continue;
					// Trailing separators are trimmed so the Path value matches PaintPathCell and
					// the group names that LoadByPath builds.
					string path = document.Path.TrimEnd(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
					TreeListNode parentNode = null;
					// Values follow the column order. The Modified and Changes cells get a space
					// because they are painted from document storage.
					TreeListNode newNode = tlOpenFiles.AppendNode(new object[] { document.Name, path, projectName, STR_Space, STR_Space }, parentNode);
					newNode.Tag = document;
				}
				tlOpenFiles.BeginSort();
				colFileName.SortOrder = SortOrder.Ascending;
				tlOpenFiles.EndSort();
				// In flat mode every column may be offered in the customization form.
				colPath.OptionsColumn.ShowInCustomizationForm = true;
				colFileName.OptionsColumn.ShowInCustomizationForm = true;
				colProject.OptionsColumn.ShowInCustomizationForm = true;
				colChanges.OptionsColumn.ShowInCustomizationForm = true;
				colFileLastModified.OptionsColumn.ShowInCustomizationForm = true;
			}
			catch(System.Exception ex) { Log.SendException("Exception raised in OpenFiles.LoadByFile", ex); }
		}
		/// <summary>
		/// Groups documents under one node per folder. The Path column is hidden because the group
		/// header carries the path. If File and Project are both hidden, File is shown so that a
		/// left column exists to hold the group names.
		/// </summary>
		private void LoadByPath() {
			try {
				colPath.VisibleIndex = -1;
				if(colFileName.VisibleIndex == -1 && colProject.VisibleIndex == -1) {
					colFileName.VisibleIndex = 0;
				}
				// Group names are written into whichever column sits at visible index 0.
				// GetLeftColumn returns null if no column is there.
				TreeListColumn leftColumn = GetLeftColumn();

				foreach(Document document in GetDocuments()) {
					string projectName = document.ProjectName;
					if(projectName == null || projectName.Length == 0) continue;
					if(!DocumentHasWindows(document)) continue;
					if(SourceModelUtils.IsDXViewShadowFile(document.FullName)) continue;
					if(!PassesThroughFilter(document.Name)) continue;

					string path = document.Path.TrimEnd(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
					// Folder groups always take part in the common-prefix noise computation.
					TreeListNode parentNode = GetParentNode(path, leftColumn, true);
					TreeListNode newNode = tlOpenFiles.AppendNode(new object[] { document.Name, path, projectName, STR_Space, STR_Space }, parentNode);
					newNode.Tag = document;
				}

				tlOpenFiles.BeginSort();
				colPath.SortOrder = SortOrder.Ascending;
				tlOpenFiles.EndSort();
				// The grouping column is kept out of the customization form, so it cannot be
				// brought back while the list is grouped by it.
				colPath.OptionsColumn.ShowInCustomizationForm = false;
				colFileName.OptionsColumn.ShowInCustomizationForm = true;
				colProject.OptionsColumn.ShowInCustomizationForm = true;
				colChanges.OptionsColumn.ShowInCustomizationForm = true;
				colFileLastModified.OptionsColumn.ShowInCustomizationForm = true;
				tlOpenFiles.ExpandAll();
			}
			catch(System.Exception ex) { Log.SendException("Exception raised in OpenFiles.LoadByPath", ex); }
		}
		/// <summary>
		/// Every enumeration of documents in this window goes through this call, so the list, the
		/// stats and the close commands all see the same set.
		/// </summary>
		IEnumerable<Document> GetDocuments() {
			return CodeRush.Documents.GetAllOpenedDocuments();
		}
		/// <summary>
		/// Works like LoadByPath but groups by project name and hides the Project column.
		/// </summary>
		private void LoadByProject() {
			try {
				colProject.VisibleIndex = -1;
				if(colFileName.VisibleIndex == -1 && colPath.VisibleIndex == -1) {
					colFileName.VisibleIndex = 0;
				}
				TreeListColumn leftColumn = GetLeftColumn();
				foreach(Document document in GetDocuments()) {
					string projectName = document.ProjectName;
					if(projectName == null || projectName.Length == 0) continue;
					if(!DocumentHasWindows(document)) continue;
					if(SourceModelUtils.IsDXViewShadowFile(document.FullName)) continue;
					if(!PassesThroughFilter(document.Name)) continue;
					// Only groups for documents of a valid project join the noise prefix. The flag
					// of whichever document first creates a group decides it for that group.
					bool validProject = CodeRush.Documents.BelongsToValidProject(document);
					string path = document.Path.TrimEnd(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
					TreeListNode parentNode = GetParentNode(projectName, leftColumn, validProject);
					TreeListNode newNode = tlOpenFiles.AppendNode(new object[] { document.Name, path, projectName, STR_Space, STR_Space }, parentNode);
					newNode.Tag = document;
				}
				tlOpenFiles.BeginSort();
				colProject.SortOrder = SortOrder.Ascending;
				tlOpenFiles.EndSort();
				colPath.OptionsColumn.ShowInCustomizationForm = true;
				colFileName.OptionsColumn.ShowInCustomizationForm = true;
				colProject.OptionsColumn.ShowInCustomizationForm = false;
				colChanges.OptionsColumn.ShowInCustomizationForm = true;
				colFileLastModified.OptionsColumn.ShowInCustomizationForm = true;
				tlOpenFiles.ExpandAll();
			}
			catch(System.Exception ex) { Log.SendException("Exception raised in OpenFiles.LoadByProject", ex); }
		}
		/// <summary>
		/// Cuts the common prefix back to just after its last '\\', '_' or '.', so dimming stops at
		/// a folder or word boundary. For example, "C:\SRC\APP" becomes "C:\SRC\". With no such
		/// character the prefix becomes empty and no dimming is done.
		/// </summary>
		private void ReduceNoiseFilter() {
			int i = _ParentNodeNoiseFilter.Length - 1;
			for(; i >= 0; i--) {
				char c = _ParentNodeNoiseFilter[i];
				if(c == '\\' || c == '_' || c == '.')
					break;
			}
			_ParentNodeNoiseFilter = _ParentNodeNoiseFilter.Substring(0, i + 1);
		}
		/// <summary>
		/// Rebuilds the whole tree inside one unbound load. The noise prefix is reset before the
		/// loaders recompute it from each new group name, and trimmed afterwards. The active
		/// document is then read back from the IDE. Any exception is logged and not rethrown.
		/// </summary>
		private void LoadFileList() {
			try {
				tlOpenFiles.BeginUnboundLoad();
				try {
					_NeedToUpdateFileList = false;
					_LastActiveDocumentStillHasFocus = false;
					_LastActiveDocument = null;
					tlOpenFiles.ClearNodes();
					_ParentNodeNoiseFilterInitialized = false;
					_ParentNodeNoiseFilter = "";
					// Flat file mode is the fallback whenever neither grouped mode is checked.
					if(itmArrangeByPath.Checked) {
						LoadByPath();
						ReduceNoiseFilter();
					} else if(itmArrangeByProject.Checked) {
						LoadByProject();
						ReduceNoiseFilter();
					} else
						LoadByFile();
					CalculateStats();
					_LastActiveDocument = CodeRush.Documents.Active;
					_LastActiveDocumentStillHasFocus = _LastActiveDocument != null && !_LastActiveDocument.IsDisposed;
				}
				finally {
					tlOpenFiles.EndUnboundLoad();
				}
			}
			catch(System.Exception ex) { Log.SendException("Exception raised in OpenFiles.LoadFileList", ex); }
		}
		/// <summary>
		/// Empty names and .resx files are always rejected. Otherwise, while a filter is applied,
		/// the upper-cased name must contain the upper-cased filter text; for example,
		/// "MainForm.cs" passes "FORM".
		/// </summary>
		private bool PassesThroughFilter(string name) {
			if(name == null || name == string.Empty || Path.GetExtension(name) == ".resx") return false;
			if(!_ApplyingFilter) return true;
			return name.ToUpper().IndexOf(_Filter) >= 0;
		}
		/// <summary>
		/// Returns the top-level node whose text in aColumn equals the group name, and creates it
		/// when there is none. Each new group made with aReduceNoise narrows _ParentNodeNoiseFilter
		/// to the case-insensitive common prefix of all such group names so far. The first such
		/// group seeds it.
		/// </summary>
		private TreeListNode GetParentNode(string aParentNodeName, TreeListColumn aColumn, bool aReduceNoise) {
			foreach(TreeListNode node in tlOpenFiles.Nodes) {
				if(node.GetDisplayText(aColumn) == aParentNodeName)
					return node;
			}
			// A new group row shows spaces in every column except the one that carries the group
			// name.
			TreeListNode newNode = tlOpenFiles.AppendNode(new object[] { STR_Space, STR_Space, STR_Space, STR_Space, STR_Space }, null);
			newNode.SetValue(aColumn, aParentNodeName);
			if(aReduceNoise) {
				if(!_ParentNodeNoiseFilterInitialized) {
					_ParentNodeNoiseFilter = aParentNodeName.ToUpper();
					_ParentNodeNoiseFilterInitialized = true;
				} else
					if(_ParentNodeNoiseFilter != "") {
						string result = "";
						string biggerStr;
						string slicedBiggerStr;
						// Both strings are cut to the shorter length and upper-cased before
						// comparing. For example, the prefix "C:\SRC\APP" and the group
						// "C:\Src\Lib" give "C:\SRC\", which ReduceNoiseFilter later trims at a
						// boundary.
						if(_ParentNodeNoiseFilter.Length < aParentNodeName.Length) {
							biggerStr = _ParentNodeNoiseFilter;
							slicedBiggerStr = aParentNodeName.Substring(0, _ParentNodeNoiseFilter.Length).ToUpper();
						} else {
							biggerStr = aParentNodeName.ToUpper();
							slicedBiggerStr = _ParentNodeNoiseFilter.Substring(0, aParentNodeName.Length);
						}
						for(int i = 0; i < biggerStr.Length; i++) {
							if(biggerStr[i] != slicedBiggerStr[i]) break;
							result += slicedBiggerStr[i];
						}
						_ParentNodeNoiseFilter = result;
					}
				// Tag true tells PaintParentCell that this header may be split into a dimmed
				// prefix and an emphasised rest.
				newNode.Tag = true;
			} else {
				newNode.Tag = false;
			}
			return newNode;
		}
		/// <summary>
		/// Finds the column shown first, which receives the group names. The columns are checked in
		/// a fixed order.
		/// </summary>
		private TreeListColumn GetLeftColumn() {
			if(colProject.VisibleIndex == 0)
				return colProject;
			if(colPath.VisibleIndex == 0)
				return colPath;
			if(colFileName.VisibleIndex == 0)
				return colFileName;
			if(colChanges.VisibleIndex == 0)
				return colChanges;
			if(colFileLastModified.VisibleIndex == 0)
				return colFileLastModified;
			return null;
		}
		private Document DocumentFromNode(TreeListNode node) {
			if(node != null)
				return node.Tag as Document;
			return null;
		}
		/// <summary>
		/// Looks up the node by FullName using a depth-first search over all nodes. A null document
		/// gives null.
		/// </summary>
		private TreeListNode TreeNodeFromDocument(Document doc) {
			if(doc == null)
				return null;
			return TreeNodeFromDocumentFullName(doc.FullName);
		}
		private TreeListNode TreeNodeFromDocumentFullName(string fullName) {
			return TreeNodeFromDocumentFullName(tlOpenFiles.Nodes, fullName);
		}
		/// <summary>
		/// Group headers never match because their Tag is a bool, but their children are still
		/// searched.
		/// </summary>
		private TreeListNode TreeNodeFromDocumentFullName(TreeListNodes nodes, string fullName) {
			if(String.IsNullOrEmpty(fullName))
				return null;
			foreach(TreeListNode node in nodes) {
				Document document = node.Tag as Document;
				if(document != null && document.FullName == fullName)
					return node;
				if(node.HasChildren) {
					TreeListNode result = TreeNodeFromDocumentFullName(node.Nodes, fullName);
					if(result != null)
						return result;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns null when no active document is being tracked.
		/// </summary>
		private TreeListNode GetNodeForActiveDocument() {
			return TreeNodeFromDocument(_LastActiveDocument);
		}
		/// <summary>
		/// Group nodes carry no document and are ignored. Activation failures are logged and passed
		/// on to the caller.
		/// </summary>
		private void ActivateDocumentFromNode(TreeListNode aTreeListNode) {
			Document document = DocumentFromNode(aTreeListNode);
			if(document != null) {
				try {
					CodeRush.Documents.Activate(document);
				}
				catch(System.Exception ex) {
					Log.SendException(ex);
					throw;
				}
			}
		}
		/// <summary>
		/// Repaints every cell and recounts the status-bar figures.
		/// </summary>
		private void RefreshFileStatus() {
			tlOpenFiles.Refresh();
			CalculateStats();
		}
		/// <summary>
		/// A document that throws while its windows are read counts as having none, so it is left
		/// out of both the list and the counts.
		/// </summary>
		private bool DocumentHasWindows(Document document) {
			EnvDTE.Windows windows = GetDocumentWindows(document);
			return windows != null && windows.Count > 0;
		}
		private EnvDTE.Windows GetDocumentWindows(Document document) {
			if(document == null) return null;
			try {
				return document.Windows;
			}
			catch(System.Exception ex) {
				Log.SendException(ex);
				return null;
			}
		}
		/// <summary>
		/// Counts documents that have windows and, among those, the unsaved ones. For example,
		/// three open files with one unsaved show "Open: 3" and "Modified: 1". Counting is skipped
		/// while the status bar is hidden, and SetStatusVisibility recounts when it is shown again.
		/// </summary>
		private void CalculateStats() {
			if(!barStatus.Visible) return;
			int open = 0;
			int modified = 0;
			foreach(Document document in GetDocuments()) {
				if(DocumentHasWindows(document)) {
					open++;
					if(!document.Saved)
						modified++;
				}
			}
			lblOpen.Caption = String.Format("Open: {0}", open);
			lblModified.Caption = String.Format("Modified: {0}", modified);
		}
		/// <summary>
		/// The animation timer runs only when something time-based is drawn: the Modified column,
		/// the Changes column, or the hot bar in the file cell. Its interval equals one hot-bar
		/// step, so each repaint can show the next image.
		/// </summary>
		private void ConfigureViewsBasedOnSettings() {
			tmrAnimateStatusImages.Enabled = colFileLastModified.VisibleIndex >= 0 || colChanges.VisibleIndex >= 0 || _ShowHotBar;
			if(tmrAnimateStatusImages.Enabled)
				tmrAnimateStatusImages.Interval = _MillisecondsPerBarImage;
			SetToolbarVisibility(itmShowToolbar.Checked);
			SetStatusVisibility(itmShowStatus.Checked);
		}
		/// <summary>
		/// Filter text is shown greyed while it is not being applied, that is, when the box is
		/// unchecked or the text is empty.
		/// </summary>
		private void SetFilterFontColor() {
			if(_ApplyingFilter) {
				txtFilter.Edit.Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
				return;
			}
			txtFilter.Edit.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
		}
		private void SetStatusVisibility(bool value) {
			barStatus.Visible = value;
			if(value)
				CalculateStats();
		}
		private void SetToolbarVisibility(bool value) {
			barStandard.Visible = value;
		}
		/// <summary>
		/// Maps a stored bool to Always or Never visibility. A null button is ignored.
		/// </summary>
		private void SetVisibility(BarButtonItem button, bool value) {
			if(button == null) return;
			button.Visibility = (value ? BarItemVisibility.Always : BarItemVisibility.Never);
		}
		/// <summary>
		/// Returns null when the edit value is not a string.
		/// </summary>
		private string GetText(BarEditItem editor) {
			if(editor == null) return string.Empty;
			return editor.EditValue as string;
		}
		/// <summary>
		/// Upper-cases the text once, so PassesThroughFilter and PaintFileNameCell can compare
		/// against it directly. The filter is active only when the box is checked and the text is
		/// not empty, and the list is rebuilt either way.
		/// </summary>
		private void ApplyFilter() {
			_Filter = GetText(txtFilter).ToUpper();
			_ApplyingFilter = chkFilter.Checked && !CodeRush.StrUtil.IsNullOrEmpty(_Filter);
			SetFilterFontColor();
			LoadFileList();
		}
		/// <summary>
		/// These helpers return new GDI+ objects, and every caller disposes them with using.
		/// </summary>
		private Brush GetBackBrush(bool focused) {
			if(focused) {
				return new SolidBrush(_CurrentColorSet.BackgroundFocusedNodeColor);
			}
			else {
				return new SolidBrush(_CurrentColorSet.BackgroundNodeColor);
			}
		}
		private Pen GetFocusedOutlinePen() {
			return new Pen(_CurrentColorSet.BackgroundFocusedNodeOutlineColor);
		}
		private Brush GetFilteredBrush() {
			return new SolidBrush(_CurrentColorSet.FilteredTextColor);
		}
		private Brush GetNoiseBrush() {
			return new SolidBrush(_CurrentColorSet.NoiseTextColor);
		}
		private Brush GetEmphasisBrush() {
			return new SolidBrush(_CurrentColorSet.EmphasisParentGroupColor);
		}
		/// <summary>
		/// Read-only documents get their own text colour, with a separate pair of colours for the
		/// focused row.
		/// </summary>
		private Brush GetForeBrush(Document document, bool focused) {
			if(focused) {
				if(document.ReadOnly) {
					return new SolidBrush(_CurrentColorSet.FocusedReadOnlyTextColor);
				}
				else {
					return new SolidBrush(_CurrentColorSet.FocusedNormalTextColor);
				}
			}
			if(document.ReadOnly) {
				return new SolidBrush(_CurrentColorSet.ReadOnlyTextColor);
			}
			else {
				return new SolidBrush(_CurrentColorSet.NormalTextColor);
			}
		}
		/// <summary>
		/// Centres a 16-pixel image in a row. A 20-pixel row gives an offset of 2, and a 15-pixel
		/// row gives 0 because integer division truncates toward zero.
		/// </summary>
		private int GetBitmapOffset(int height) {
			return (height - INT_BitmapHeight) / 2;
		}
		/// <summary>
		/// The alternate marker is used while _LastActiveDocumentStillHasFocus is false.
		/// </summary>
		private int GetSelectedImageIndex() {
			if(!_LastActiveDocumentStillHasFocus)
				return IMG_FileActiveButNotFocused;
			return IMG_FileActive;
		}
		/// <summary>
		/// Draws, from left to right: the active-document marker in a fixed 9-pixel slot, the name,
		/// a read-only marker and an unsaved-changes marker. Each part moves boundsRect to the
		/// right so the next part starts after it.
		/// </summary>
		private void PaintFileNameCell(Document document, Graphics graphics, Brush foreBrush, Font font, StringFormat stringFormat, Rectangle bounds) {
			Rectangle boundsRect = bounds;
			string name = document.Name;
			// This is a reference comparison with the tracked active document.
			if(document == _LastActiveDocument) {
				imgsFileStates.Draw(graphics, boundsRect.X + 1, boundsRect.Y + GetBitmapOffset(boundsRect.Height), INT_InlineBitmapWidth, INT_BitmapHeight, GetSelectedImageIndex());
			}
			boundsRect.X += INT_InlineBitmapWidth + 2;
			boundsRect.Width -= INT_InlineBitmapWidth + 2;
			int textWidth = 0;
			if(_ApplyingFilter) {
				// Splits the name around the first case-insensitive match so only the matched part
				// uses the filter colour. For example, "MainForm.cs" with "FORM" gives "Main",
				// "Form" and ".cs". The original casing is kept because the pieces are cut from
				// the unmodified name.
				int pos0 = name.ToUpper().IndexOf(_Filter);
				int pos1 = pos0 + _Filter.Length;
				string text0 = name.Substring(0, pos0);
				string text1 = name.Substring(pos0, _Filter.Length);
				string text2 = name.Substring(pos1, name.Length - pos1);
				using(Brush redBrush = GetFilteredBrush()) {
					DrawText(text0, graphics, stringFormat, font, foreBrush, ref textWidth, ref boundsRect);
					DrawText(text1, graphics, stringFormat, font, redBrush, ref textWidth, ref boundsRect);
					DrawText(text2, graphics, stringFormat, font, foreBrush, ref textWidth, ref boundsRect);
				}
			} else
				DrawText(name, graphics, stringFormat, font, foreBrush, ref textWidth, ref boundsRect);
			// The read-only marker follows the name after a 5-pixel margin and then takes up 8
			// more pixels.
			if(document.ReadOnly && !CodeRush.StrUtil.IsNullOrEmpty(name)) {
				boundsRect.X += INT_ReadOnlyMargin;
				boundsRect.Width -= INT_ReadOnlyMargin;
				imgsFileStates.Draw(graphics, boundsRect.X, boundsRect.Y + GetBitmapOffset(boundsRect.Height), INT_InlineBitmapWidth, INT_BitmapHeight, IMG_ReadOnly);
				boundsRect.X += INT_InlineBitmapWidth + 1;
				boundsRect.Width -= INT_InlineBitmapWidth + 1;
			}
			// The unsaved-changes marker is drawn 3 pixels past the current position. boundsRect
			// is not moved after it because it is the last item drawn.
			if(!document.Saved)
				imgsFileStates.Draw(graphics, boundsRect.X + 3, boundsRect.Y + GetBitmapOffset(boundsRect.Height), INT_InlineBitmapWidth, INT_BitmapHeight, IMG_FileModified);
		}
		/// <summary>
		/// Picks the hot-bar image from the time since the document's last committed edit. It
		/// returns the bounds shifted past the image, or unchanged if nothing was drawn. With the
		/// default 300-second span each step is 300000/14 = 21428 ms, so 30 seconds gives
		/// ceil(30000/21428) = 2, which is image 416. After 14 steps no image is drawn.
		/// </summary>
		private Rectangle PaintFileLastModifiedCell(Document document, Graphics graphics, Rectangle bounds) {
			DocumentData data = (DocumentData)document.Storage["OpenFiles"];
			if(data == null) return bounds;
			TimeSpan diff = (DateTime.Now - data.LastModify);
			int idx = (int)Math.Ceiling(diff.TotalMilliseconds / _MillisecondsPerBarImage);
			if(idx >= 0 && idx < INT_BarsImagesCount) {
				idx += INT_BarsImagesStartIndex;
				graphics.DrawImage(Images16x16.Images[idx], bounds.X, bounds.Y + GetBitmapOffset(bounds.Height), INT_BitmapWidth, INT_BitmapHeight);
				bounds.Width = bounds.Width - INT_BitmapWidth;
				bounds.X = bounds.X + INT_BitmapWidth;
			}
			return bounds;
		}
		/// <summary>
		/// Picks a change image from the number of edits committed since the last save, capped at
		/// the last image. With 10 edits per image, 25 edits give 25/10 = 2, which is image 439. 5
		/// edits give 0 and still draw the first image, while 0 edits draw nothing.
		/// </summary>
		private void PaintChangesCell(Document document, Graphics graphics, Rectangle bounds) {
			DocumentData data = (DocumentData)document.Storage["OpenFiles"];
			if(data == null || data.NumModifiedLines <= 0) return;
			int idx = data.NumModifiedLines / _ModifiedLinesPerStarImage;
			if(idx >= INT_StarsImagesCount) idx = (INT_StarsImagesCount - 1);
			if(idx >= 0) {
				idx += INT_StarsImagesStartIndex;
				graphics.DrawImage(Images16x16.Images[idx], bounds.X, bounds.Y + GetBitmapOffset(bounds.Height), INT_BitmapWidth, INT_BitmapHeight);
			}
		}
		/// <summary>
		/// Draws the document's own trimmed path rather than the node text.
		/// </summary>
		private static void PaintPathCell(Document document, Graphics graphics, Brush foreBrush, Font font, StringFormat stringFormat, Rectangle boundsRect) {
			string path = document.Path.TrimEnd(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
			graphics.DrawString(path, font, foreBrush, boundsRect, stringFormat);
		}
		/// <summary>
		/// Draws the document's own project name rather than the node text.
		/// </summary>
		private static void PaintProjectCell(Document document, Graphics graphics, Brush foreBrush, Font font, StringFormat stringFormat, Rectangle boundsRect) {
			string projectName = document.ProjectName;
			graphics.DrawString(projectName, font, foreBrush, boundsRect, stringFormat);
		}
		/// <summary>
		/// On the focused row every cell gets top and bottom outline lines, and only cells after
		/// the first visible column get a left line, so the outline reads as one strip across the
		/// row.
		/// </summary>
		private void PaintCellBackground(Graphics graphics, TreeListColumn column, Rectangle bounds, bool focused) {
			using(Brush backBrush = GetBackBrush(focused)) {
				graphics.FillRectangle(backBrush, bounds);
			}
			if(focused) {
				using(Pen penFocused = GetFocusedOutlinePen()) {
					int top = bounds.Y;
					int bottom = top + bounds.Height - 1;
					int left = bounds.X;
					int right = left + bounds.Width;
					graphics.DrawLine(penFocused, left, top, right, top);
					if(column.VisibleIndex > 0)
						graphics.DrawLine(penFocused, left, top, left, bottom + 1);
					graphics.DrawLine(penFocused, left, bottom, right, bottom);
				}
			}
		}
		/// <summary>
		/// Chooses what to draw by column. Cells of a disposed document keep only their background.
		/// In the File column the optional hot bar is drawn first, and the name is painted in the
		/// space left over.
		/// </summary>
		private void PaintDocumentCell(TreeListNode node, TreeListColumn column, Graphics graphics, Font font, StringFormat stringFormat, Rectangle bounds, bool focused) {
			Document document = DocumentFromNode(node);
			if(document == null || document.IsDisposed) return;
			using(Brush foreBrush = GetForeBrush(document, focused)) {
				if(column == colFileName) {
					if(_ShowHotBar)
						bounds = PaintFileLastModifiedCell(document, graphics, bounds);
					PaintFileNameCell(document, graphics, foreBrush, font, stringFormat, bounds);
					return;
				}
				if(column == colFileLastModified) {
					PaintFileLastModifiedCell(document, graphics, bounds);
					return;
				}
				if(column == colChanges) {
					PaintChangesCell(document, graphics, bounds);
					return;
				}
				if(column == colPath) {
					PaintPathCell(document, graphics, foreBrush, font, stringFormat, bounds);
					return;
				}
				if(column == colProject) {
					PaintProjectCell(document, graphics, foreBrush, font, stringFormat, bounds);
					return;
				}
			}
		}
		/// <summary>
		/// Draws a group header in the emphasis colour and appends " [+]" when the group is
		/// collapsed. For groups tagged true with a non-empty noise prefix, the first prefix-length
		/// characters use the noise colour and the rest use the emphasis colour. For example, the
		/// prefix "C:\SRC\" on "C:\Src\Lib" dims "C:\Src\" and emphasises "Lib".
		/// </summary>
		private void PaintParentCell(TreeListNode node, TreeListColumn column, Graphics graphics, Font font, StringFormat stringFormat, Rectangle bounds) {
			using(Brush noiseBrush = GetNoiseBrush()) {
				using(Brush emphasisBrush = GetEmphasisBrush()) {
					string text = GetNodeText(node, column);
					if(!node.Expanded && !CodeRush.StrUtil.IsNullOrEmpty(text)) {
						text += " [+]";
					}
					if(!CodeRush.StrUtil.IsNullOrEmpty(_ParentNodeNoiseFilter) && _ApplyingParentNoiseFilter && node.Tag is Boolean && (bool)node.Tag) {
						string noise, emphasis;
						// When the text is no longer than the prefix there is nothing after it, so
						// the whole text is emphasised.
						if(text != null && text.Length > _ParentNodeNoiseFilter.Length) {
							noise = text.Substring(0, _ParentNodeNoiseFilter.Length);
							emphasis = text.Substring(_ParentNodeNoiseFilter.Length);
						} else {
							noise = string.Empty;
							emphasis = text;
						}
						if(CodeRush.StrUtil.IsNullOrEmpty(emphasis)) {
							emphasis = noise;
							noise = string.Empty;
						}
						int textWidth = 0;
						Rectangle boundsRect = bounds;
						DrawText(noise, graphics, stringFormat, font, noiseBrush, ref textWidth, ref boundsRect);
						DrawText(emphasis, graphics, stringFormat, font, emphasisBrush, ref textWidth, ref boundsRect);
						return;
					}
					graphics.DrawString(text, font, emphasisBrush, bounds, stringFormat);
					return;
				}
			}
		}
		/// <summary>
		/// A null column, which GetLeftColumn can return, gives empty text.
		/// </summary>
		private static string GetNodeText(TreeListNode node, TreeListColumn column) {
			if(column == null)
				return string.Empty;
			return node.GetDisplayText(column);
		}
		/// <summary>
		/// Measures the width that GDI+ actually uses for the text inside rect with the given
		/// format, using one character range over the whole string. Empty text measures as zero
		/// size. The temporary format copy and the regions are disposed.
		/// </summary>
		private RectangleF StringRectF(string text,
			Graphics graphics,
			Font font,
			Rectangle rect,
			StringFormat stringFormat) {
			RectangleF rc = rect;
			if(CodeRush.StrUtil.IsNullOrEmpty(text)) {
				rc.Width = 0;
				rc.Height = 0;
				return rc;
			}
			using(StringFormat sf = new StringFormat(stringFormat)) {
				CharacterRange[] characterRanges = { new CharacterRange(0, text.Length) };
				sf.SetMeasurableCharacterRanges(characterRanges);
				Region[] stringRegions = graphics.MeasureCharacterRanges(text,
					font, rc, sf);
				rc = stringRegions[0].GetBounds(graphics);
				foreach(Region region in stringRegions)
					region.Dispose();
			}
			return rc;
		}
		/// <summary>
		/// Draws one text segment, then moves rect past its measured width and adds that width to
		/// textWidth, so successive calls lay segments side by side. For example, segments of 30
		/// and 28 pixels put the third one at X+58. Empty segments draw nothing and do not move
		/// rect.
		/// </summary>
		private void DrawText(string text, Graphics graphics, StringFormat stringFormat, Font font,
			Brush brush, ref int textWidth, ref Rectangle rect) {
			if(CodeRush.StrUtil.IsNullOrEmpty(text)) return;
			graphics.DrawString(text, font, brush, rect, stringFormat);
			RectangleF rectf = StringRectF(text, graphics, font, rect, stringFormat);
			int width = (int)Math.Ceiling(rectf.Width);
			textWidth = textWidth + width;
			rect.X += width;
			rect.Width -= width;
		}
		/// <summary>
		/// Picks the dark or light palette from the IDE theme, built from the current back colour.
		/// LoadPersistentSettings calls this first, so a palette exists before the constructor
		/// loads the list.
		/// </summary>
		internal void UpdateColorSet() {
			if(CodeRush.VSSettings.IsDarkThemeEnabled()) {
				_CurrentColorSet = new DarkColorSet(this.BackColor);
			} else {
				_CurrentColorSet = new LightColorSet(this.BackColor);
			}
		}
		/// <summary>
		/// Reads every stored option, clamps the two rate values and applies the result through
		/// ConfigureViewsBasedOnSettings. Sort orders are set between BeginSort and EndSort so the
		/// tree sorts only once. Failures are logged and rethrown.
		/// </summary>
		private void LoadPersistentSettings() {
			try {
				UpdateColorSet();
				using(DecoupledStorage storage = OptOpenFiles.Storage) {
					// At least 1 line per change image, which keeps the division in
					// PaintChangesCell valid.
					_ModifiedLinesPerStarImage = storage.ReadInt32("Stats", "ModLinesAdvance", 10);
					if(_ModifiedLinesPerStarImage < 1) _ModifiedLinesPerStarImage = 1;
					// The stored hot-bar span in seconds is split into 14 steps: 300 gives
					// 300*1000/14 = 21428 ms per image. Values under 50 ms are raised to 50, which
					// also sets a floor for the animation timer interval.
					_MillisecondsPerBarImage = storage.ReadInt32("Stats", "HotBarAdvance", 300) * 1000 / INT_BarsImagesCount;
					if(_MillisecondsPerBarImage < 50) _MillisecondsPerBarImage = 50;
					itmShowToolbar.Checked = storage.ReadBoolean("Show", "Toolbar", true);
					itmShowStatus.Checked = storage.ReadBoolean("Show", "StatusBar", true);
					// The arrange flags are read independently. LoadFileList gives Path priority
					// over Project, and uses File when neither is checked.
					itmArrangeByPath.Checked = storage.ReadBoolean("ArrangeBy", "Path", false);
					itmArrangeByProject.Checked = storage.ReadBoolean("ArrangeBy", "Project", false);
					itmArrangeByFile.Checked = storage.ReadBoolean("ArrangeBy", "File", true);
					// -1 hides a column. File is the only column shown by default.
					colFileName.VisibleIndex = storage.ReadInt32("ColumnVisibility", "File", 0);
					colProject.VisibleIndex = storage.ReadInt32("ColumnVisibility", "Project", -1);
					colPath.VisibleIndex = storage.ReadInt32("ColumnVisibility", "Path", -1);
					colChanges.VisibleIndex = storage.ReadInt32("ColumnVisibility", "Changes", -1);
					colFileLastModified.VisibleIndex = storage.ReadInt32("ColumnVisibility", "Modified", -1);
					colFileName.Width = storage.ReadInt32("ColumnWidth", "File", colFileName.Width);
					colProject.Width = storage.ReadInt32("ColumnWidth", "Project", colProject.Width);
					colPath.Width = storage.ReadInt32("ColumnWidth", "Path", colPath.Width);
					colChanges.Width = storage.ReadInt32("ColumnWidth", "Changes", colChanges.Width);
					colFileLastModified.Width = storage.ReadInt32("ColumnWidth", "Modified", colFileLastModified.Width);
					SetVisibility(btnShowStartPage, storage.ReadBoolean("VisibleToolbarButtons", "StartPage", true));
					SetVisibility(btnShowLastHelpPage, storage.ReadBoolean("VisibleToolbarButtons", "LastHelpPage", true));
					SetVisibility(btnShowWebBrowser, storage.ReadBoolean("VisibleToolbarButtons", "WebBrowser", false));
					SetVisibility(btnShowObjectBrowser, storage.ReadBoolean("VisibleToolbarButtons", "ObjectBrowser", false));
					_ShowHotBar = storage.ReadBoolean("Stats", "HotBarVisible", false);
					tlOpenFiles.BeginSort();
					try {
						colFileName.SortOrder = (SortOrder)storage.ReadInt32("SortOrder", "File", (int)SortOrder.Ascending);
						colProject.SortOrder = (SortOrder)storage.ReadInt32("SortOrder", "Project", (int)SortOrder.None);
						colPath.SortOrder = (SortOrder)storage.ReadInt32("SortOrder", "Path", (int)SortOrder.None);
						colFileLastModified.SortOrder = (SortOrder)storage.ReadInt32("SortOrder", "Modified", (int)SortOrder.None);
						colChanges.SortOrder = (SortOrder)storage.ReadInt32("SortOrder", "Changes", (int)SortOrder.None);
					}
					finally {
						tlOpenFiles.EndSort();
					}
				}
				ConfigureViewsBasedOnSettings();
			}
			catch(Exception ex) {
				Log.SendException(ex);
				throw;
			}
		}
		/// <summary>
		/// Writes the layout state that this window changes. Toolbar button visibility and the two
		/// rate settings are read in LoadPersistentSettings but are not written here.
		/// </summary>
		private void SavePersistentSettings() {
			using(DecoupledStorage storage = OptOpenFiles.Storage) {
				storage.WriteBoolean("Show", "Toolbar", itmShowToolbar.Checked);
				storage.WriteBoolean("Show", "StatusBar", itmShowStatus.Checked);
				storage.WriteBoolean("ArrangeBy", "Path", itmArrangeByPath.Checked);
				storage.WriteBoolean("ArrangeBy", "Project", itmArrangeByProject.Checked);
				storage.WriteBoolean("ArrangeBy", "File", itmArrangeByFile.Checked);
				storage.WriteInt32("ColumnVisibility", "File", colFileName.VisibleIndex);
				storage.WriteInt32("ColumnVisibility", "Path", colPath.VisibleIndex);
				storage.WriteInt32("ColumnVisibility", "Project", colProject.VisibleIndex);
				storage.WriteInt32("ColumnVisibility", "Changes", colChanges.VisibleIndex);
				storage.WriteInt32("ColumnVisibility", "Modified", colFileLastModified.VisibleIndex);
				storage.WriteInt32("SortOrder", "File", (int)colFileName.SortOrder);
				storage.WriteInt32("SortOrder", "Project", (int)colProject.SortOrder);
				storage.WriteInt32("SortOrder", "Path", (int)colPath.SortOrder);
				storage.WriteInt32("SortOrder", "Changes", (int)colChanges.SortOrder);
				storage.WriteInt32("SortOrder", "Modified", (int)colFileLastModified.SortOrder);
				storage.WriteInt32("ColumnWidth", "File", colFileName.Width);
				storage.WriteInt32("ColumnWidth", "Project", colProject.Width);
				storage.WriteInt32("ColumnWidth", "Path", colPath.Width);
				storage.WriteInt32("ColumnWidth", "Changes", colChanges.Width);
				storage.WriteInt32("ColumnWidth", "Modified", colFileLastModified.Width);
				storage.WriteBoolean("Stats", "HotBarVisible", _ShowHotBar);

			}
		}
		/// <summary>
		/// A document closed by the IDE removes its node and schedules a reload for the next
		/// tmrUpdateModified tick, after the document has gone. Closes
		/// started by this window, shutdown, and shadow files are ignored. The exception is logged
		/// and then rethrown to the caller.
		/// </summary>
		private void HandleDocumentClosing(string fullName) {
			if(_ClosingDocumentsInternally || CodeRush.IDE == null || CodeRush.IDE.ShuttingDown) return;
			if(SourceModelUtils.IsDXViewShadowFile(fullName)) return;
			try {
				TreeListNode documentTreeNode = TreeNodeFromDocumentFullName(fullName);
				// Only the document node is removed here. An emptied group header stays until the
				// scheduled rebuild.
				if(documentTreeNode != null) {
					if(documentTreeNode.ParentNode != null)
						documentTreeNode.ParentNode.Nodes.Remove(documentTreeNode);
					else
						tlOpenFiles.Nodes.Remove(documentTreeNode);
					// The tracked state is cleared because the closing document may be the tracked
					// one. The rebuild sets it again from the IDE.
					_LastActiveDocumentStillHasFocus = false;
					_LastActiveDocument = null;
					_NeedToUpdateFileList = true;
				}
			}
			catch(System.Exception ex) {
				Log.SendException("Exception raised in OpenFiles.DocumentClosing", ex);
				throw;
			}
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Opening a document schedules a rebuild on the next timer tick. Opens raised while this
		/// window is activating a document (_InnerChange) are ignored.
		/// </summary>
		private void CodeRushEvents_DocumentOpened(DevExpress.CodeRush.Core.DocumentEventArgs e) {
			if(_InnerChange) return;
			_NeedToUpdateFileList = true;
		}
		private void CodeRushEvents_DocumentClosing(DevExpress.CodeRush.Core.DocumentEventArgs e) {
			if(e.Document == null) return;
			HandleDocumentClosing(e.Document.FullName);
		}
		/// <summary>
		/// A save resets the change count, which clears the Changes cell, and clears
		/// _LastDocumentModified so the timer can spot the next edit. Saves during the window's own
		/// closes are ignored.
		/// </summary>
		private void CodeRushEvents_DocumentSaved(DevExpress.CodeRush.Core.DocumentEventArgs e) {
			if(_ClosingDocumentsInternally) return;
			_LastDocumentModified = null;
			DocumentData data = (DocumentData)e.Document.Storage["OpenFiles"];
			if(data != null) {
				data.NumModifiedLines = 0;
			}
			RefreshFileStatus();
		}
		/// <summary>
		/// Records the new active document. If an applied filter hides it, the filter is turned off
		/// and the list rebuilt so the active file shows. Shadow files skip the repaint.
		/// </summary>
		private void CodeRushEvents_DocumentActivated(DevExpress.CodeRush.Core.DocumentEventArgs e) {
			if(_ClosingDocumentsInternally) return;
			_LastActiveDocument = e.Document;
			_LastActiveDocumentStillHasFocus = true;
			if(_ApplyingFilter && TreeNodeFromDocument(_LastActiveDocument) == null) {
				chkFilter.Checked = false;
				ApplyFilter();
			}
			if(e.Document != null && SourceModelUtils.IsDXViewShadowFile(e.Document.Name)) return;
			RefreshFileStatus();
		}
		/// <summary>
		/// Runs for each committed line change. The first change after the active document differs
		/// from the last modified one triggers a repaint. The active document's DocumentData is
		/// then created on first use and gets a new timestamp and a count increment.
		/// </summary>
		private void CodeRushEvents_LineChangesCommitted(TextPoint StartPoint, TextPoint EndPoint, LineChangedHints Hint) {
			if(_LastDocumentModified != _LastActiveDocument) {
				_LastDocumentModified = _LastActiveDocument;
				RefreshFileStatus();
			}
			Document document = CodeRush.Documents.Active;
			if(document == null) return;
			DocumentData data = (DocumentData)document.Storage["OpenFiles"];
			if(data == null) {
				data = new DocumentData();
				// If storing the new data throws, the data is discarded and nothing is recorded
				// for this change.
				try { CodeRush.Documents.Active.Storage["OpenFiles"] = data; }
				catch { data = null; }
			}
			if(data != null) {
				data.LastModify = DateTime.Now;
				data.NumModifiedLines++;
			}
		}
		/// <summary>
		/// Reacts only when this window's options page is among the changed pages: it reloads the
		/// settings, then rebuilds through ApplyFilter.
		/// </summary>
		private void CodeRushEvents_OptionsChanged(DevExpress.CodeRush.Core.OptionsChangedEventArgs ea) {
			if(ea.OptionsPages.Contains(typeof(CR_OpenFilePicker.OptOpenFiles))) {
				LoadPersistentSettings();
				ApplyFilter();
			}
		}
		/// <summary>
		/// Moves focus to the next node, wrapping to the first node when MoveNext stays on the
		/// active node at the end. If it lands on a group, focus goes to the group's first file, so
		/// a file is activated rather than a header. With no tracked active document it starts at
		/// the first node.
		/// </summary>
		private void cmdOpenFilesSelectNext_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea) {
			TreeListNode activeNode = GetNodeForActiveDocument();
			TreeListNode nextNode;
			if(activeNode != null) {
				nextNode = tlOpenFiles.MoveNext();
				if(nextNode == activeNode)
					nextNode = tlOpenFiles.MoveFirst();
			} else
				nextNode = tlOpenFiles.MoveFirst();
			if(nextNode != null && nextNode.HasChildren)
				tlOpenFiles.FocusedNode = nextNode.Nodes.FirstNode;
			ActivateDocumentFromNode(tlOpenFiles.FocusedNode);
		}
		/// <summary>
		/// Mirrors select-next, going backwards. When the step lands on the last file of the active
		/// document's group, focus moves to that group's header and steps again, wrapping to the
		/// last node if it is still the same group. A group reached this way is entered at its last
		/// file.
		/// </summary>
		private void cmdOpenFilesSelectPrevious_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea) {
			TreeListNode activeNode = GetNodeForActiveDocument();
			TreeListNode prevNode;
			if(activeNode != null) {
				prevNode = tlOpenFiles.MovePrev();
				if(prevNode == null) {
					prevNode = tlOpenFiles.FocusedNode;
					if(prevNode == null) return;
				}
				if(prevNode.ParentNode != null && activeNode.ParentNode.Nodes.LastNode == prevNode) {
					tlOpenFiles.FocusedNode = prevNode.ParentNode;
					prevNode = tlOpenFiles.MovePrev();
					if(activeNode.ParentNode == prevNode)
						prevNode = tlOpenFiles.MoveLast();
				}
				if(prevNode == activeNode)
					prevNode = tlOpenFiles.MoveLast();
			} else
				prevNode = tlOpenFiles.MoveLast();
			if(prevNode != null && prevNode.HasChildren)
				tlOpenFiles.FocusedNode = prevNode.Nodes.LastNode;
			ActivateDocumentFromNode(tlOpenFiles.FocusedNode);
		}
		/// <summary>
		/// Paints every cell by hand and sets Handled so the default drawing is skipped. Painting
		/// errors are logged and swallowed, so one bad cell does not break the paint cycle.
		/// </summary>
		private void tlOpenFiles_CustomDrawNodeCell(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventArgs e) {
			try {
				bool focused = (e.Node == tlOpenFiles.FocusedNode);
				PaintCellBackground(e.Graphics, e.Column, e.Bounds, focused);
				if(DocumentFromNode(e.Node) != null)
					PaintDocumentCell(e.Node, e.Column, e.Graphics, e.Appearance.GetFont(), e.Appearance.GetStringFormat(), e.Bounds, focused);
				else
					PaintParentCell(e.Node, e.Column, e.Graphics, e.Appearance.GetFont(), e.Appearance.GetStringFormat(), e.Bounds);
				e.Handled = true;
			}
			catch(System.Exception ex) {
				Log.SendException("Exception raised while painting OpenFiles", ex);
			}
		}
		private void tlOpenFiles_Click(object sender, System.EventArgs e) {
		}
		/// <summary>
		/// Toggling the box rebuilds the list with the filter applied or removed.
		/// </summary>
		private void chkFilter_CheckedChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
			try {
				ApplyFilter();
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Typing text checks the filter box and clearing the text unchecks it. The list is then
		/// rebuilt with the new text.
		/// </summary>
		private void txtFilter_EditValueChanged(object sender, EventArgs e) {
			try {
				chkFilter.Checked = !CodeRush.StrUtil.IsNullOrEmpty(GetText(txtFilter));
				ApplyFilter();
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Puts the arrange submenu back after the status item if it is missing. It then retitles
		/// and enables the save and close items for the focused file or group. On a group, or with
		/// nothing focused, "Close All But This" is hidden.
		/// </summary>
		private void popOpenFiles_Popup(object sender, System.EventArgs e) {
			if(!popOpenFiles.MenuItems.Contains(itmArrangeBy)) {
				int index = popOpenFiles.MenuItems.IndexOf(itmShowStatus) + 1;
				popOpenFiles.MenuItems.Add(index, itmArrangeBy);
			}
			Document document = null;
			TreeListNode focusedNode = tlOpenFiles.FocusedNode;
			if(focusedNode == null || focusedNode.HasChildren) {
				itmCloseFileOrGroup.Text = "Close Group";
				itmSaveFileOrGroup.Text = "Save Group";
				itmCloseFileOrGroup.Enabled = focusedNode != null;
				itmSaveFileOrGroup.Enabled = focusedNode != null;
				itmCloseAllButThis.Visible = false;
			} else {
				document = DocumentFromNode(focusedNode);
				if(document.IsDisposed) return;
				itmSaveFileOrGroup.Enabled = (document != null) && !document.Saved;
				itmCloseFileOrGroup.Enabled = (document != null);
				itmCloseAllButThis.Visible = (document != null);
				if(document != null) {
					itmCloseFileOrGroup.Text = String.Format("Close {0}", document.Name);
					itmSaveFileOrGroup.Text = String.Format("Save {0}", document.Name);
				} else {
					itmCloseFileOrGroup.Text = "Close Active Document";
					itmSaveFileOrGroup.Text = "Save Active Document";
				}
			}
		}
		private void itmRefresh_Click(object sender, System.EventArgs e) {
			LoadFileList();
		}
		/// <summary>
		/// The arrange items act as a radio group: one item is checked, the list is rebuilt, then
		/// the choice is stored.
		/// </summary>
		private void itmArrangeByProject_Click(object sender, System.EventArgs e) {
			itmArrangeByProject.Checked = true;
			itmArrangeByPath.Checked = false;
			itmArrangeByFile.Checked = false;
			LoadFileList();
			SavePersistentSettings();
		}
		private void itmArrangeByPath_Click(object sender, System.EventArgs e) {
			itmArrangeByProject.Checked = false;
			itmArrangeByPath.Checked = true;
			itmArrangeByFile.Checked = false;
			LoadFileList();
			SavePersistentSettings();
		}
		private void itmArrangeByFile_Click(object sender, System.EventArgs e) {
			itmArrangeByProject.Checked = false;
			itmArrangeByPath.Checked = false;
			itmArrangeByFile.Checked = true;
			LoadFileList();
			SavePersistentSettings();
		}
		private void itmSaveAll_Click(object sender, System.EventArgs e) {
			CodeRush.Command.Execute("File.SaveAll");
		}
		/// <summary>
		/// For a group, closes its documents together with _ClosingDocumentsInternally set, and
		/// rebuilds in finally. For a single file, it closes only that document and does not touch
		/// the tree here.
		/// </summary>
		private void itmCloseFileOrGroup_Click(object sender, System.EventArgs ea) {
			TreeListNode focusedNode = tlOpenFiles.FocusedNode;
			if(focusedNode == null) return;
			if(focusedNode.HasChildren) {
				_ClosingDocumentsInternally = true;
				try {
					DocumentCollection docObjs = new DocumentCollection();
					foreach(TreeListNode childNode in focusedNode.Nodes) {
						Document docObj = DocumentFromNode(childNode);
						if(docObj != null)
							docObjs.Add(docObj);
					}
					docObjs.CloseAll();
				}
				finally {
					_ClosingDocumentsInternally = false;
					LoadFileList();
				}
			} else {
				Document docObj = DocumentFromNode(focusedNode);
				if(docObj != null)
					docObj.Close();
			}
		}
		/// <summary>
		/// Saves each document in the focused group, or only the focused file.
		/// </summary>
		private void itmSaveFileOrGroup_Click(object sender, System.EventArgs e) {
			TreeListNode focusedNode = tlOpenFiles.FocusedNode;
			if(focusedNode == null) return;
			if(focusedNode.HasChildren) {
				foreach(TreeListNode childNode in focusedNode.Nodes) {
					Document docObj = DocumentFromNode(childNode);
					if(docObj != null)
						docObj.Save("");
				}
			} else {
				Document docObj = DocumentFromNode(focusedNode);
				if(docObj != null)
					docObj.Save("");
			}
		}
		/// <summary>
		/// Each toggle flips the check, applies it and stores it straight away.
		/// </summary>
		private void itmShowToolbar_Click(object sender, System.EventArgs e) {
			itmShowToolbar.Checked = !itmShowToolbar.Checked;
			SetToolbarVisibility(itmShowToolbar.Checked);
			SavePersistentSettings();
		}
		private void itmShowStatus_Click(object sender, System.EventArgs e) {
			itmShowStatus.Checked = !itmShowStatus.Checked;
			SetStatusVisibility(itmShowStatus.Checked);
			SavePersistentSettings();
		}
		/// <summary>
		/// Column clicks and column changes store the layout, except while the constructor is still
		/// loading settings.
		/// </summary>
		private void tlOpenFiles_ColumnButtonClick(object sender, System.EventArgs e) {
			if(!_Loading)
				SavePersistentSettings();
		}
		private void tlOpenFiles_ColumnChanged(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.ColumnChangedEventArgs e) {
			if(!_Loading)
				SavePersistentSettings();
		}
		/// <summary>
		/// Older IDE versions use a different help command name.
		/// </summary>
		private void btnShowLastHelpPage_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
			if(CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2012))
				CodeRush.Command.Execute("Help.Index");
			else
				CodeRush.Command.Execute("Help.ViewHelp");
		}
		private void btnShowObjectBrowser_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
			CodeRush.Command.Execute("View.ObjectBrowser");
		}
		private void btnShowStartPage_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
			CodeRush.Windows.ShowStartPage();
		}
		private void btnShowWebBrowser_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
			CodeRush.ShowURL("http://www.devexpress.com");
		}
		/// <summary>
		/// Does nothing when no documents are open. Otherwise it activates the active text
		/// document, then runs the IDE's previous-window command. Failures are only logged.
		/// </summary>
		private void btnLeft_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
			try {
				if(CodeRush.Documents.Count == 0) return;
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				if(document != null)
					document.Activate();
				CodeRush.Command.Execute("Window.PreviousDocumentWindow");
			}
			catch(Exception ex) {
				Log.SendException(String.Format("File picker failed to activate document window."), ex);
			}
		}
		private void btnRight_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
			try {
				if(CodeRush.Documents.Count == 0) return;
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				if(document != null)
					document.Activate();
				CodeRush.Command.Execute("Window.NextDocumentWindow");
			}
			catch(Exception ex) {
				Log.SendException(String.Format("File picker failed to activate document window."), ex);
			}
		}
		/// <summary>
		/// Opens the options dialog at this window's page, addressed as the category and the page
		/// name joined with a path separator.
		/// </summary>
		private void itmOptions_Click(object sender, System.EventArgs e) {
			CodeRush.Command.Execute("Options", System.IO.Path.Combine(OptOpenFiles.GetCategory(), OptOpenFiles.GetPageName()));
		}
		/// <summary>
		/// Activates the clicked file. Group headers and disposed documents are ignored. Whether
		/// Shift is held is recorded and passed to Activate. _InnerChange is set during activation,
		/// so any document-opened event it raises does not schedule a rebuild.
		/// </summary>
		private void ClickOnNodeInTreeList(TreeListNode aFocusedNode) {
			if(aFocusedNode == null) return;
			if(aFocusedNode.HasChildren) return;
			Document document = DocumentFromNode(aFocusedNode);
			if(document == null) return;
			if(document.IsDisposed) return;

			bool shiftKeyDown = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
			// Repaints at once when the active file changes, so the active marker moves without
			// waiting for a timer.
			if(_LastActiveDocument != document)
				tlOpenFiles.Refresh();
			_LastActiveDocument = document;
			_LastShiftKeyDown = shiftKeyDown;
			try {
				_InnerChange = true;
				CodeRush.Documents.Activate(_LastActiveDocument, _LastShiftKeyDown);
			}
			finally {
				_InnerChange = false;
			}
		}
		/// <summary>
		/// Any mouse button focuses the node under the pointer, so the context menu acts on that
		/// node. Only the left button activates the file.
		/// </summary>
		private void tlOpenFiles_MouseDown(object sender, MouseEventArgs e) {
			TreeList tree = (TreeList)sender;
			TreeListHitInfo hit = tree.CalcHitInfo(new Point(e.X, e.Y));
			if(hit != null && hit.Node != null) {
				tree.FocusedNode = hit.Node;
				if(e.Button == MouseButtons.Left)
					ClickOnNodeInTreeList(hit.Node);
			}

		}
		/// <summary>
		/// Stopping the timer prevents deferred rebuilds while the IDE shuts down.
		/// </summary>
		private void CodeRushEvents_BeginShutdown() {
			tmrUpdateModified.Enabled = false;
		}
		/// <summary>
		/// Runs the rebuild that event handlers scheduled, then watches the tracked document's
		/// saved state. It repaints once when the document becomes unsaved and once when it is
		/// saved again. It is skipped during the window's own closes, and errors are logged.
		/// </summary>
		private void tmrUpdateModified_Tick(object sender, System.EventArgs e) {
			if(_ClosingDocumentsInternally) return;
			try {
				if(_NeedToUpdateFileList) {
					_NeedToUpdateFileList = false;
					LoadFileList();
				}
				if(_LastActiveDocument != null && !_LastActiveDocument.IsDisposed) {
					if(_LastDocumentModified != _LastActiveDocument && !_LastActiveDocument.Saved) {
						_LastDocumentModified = _LastActiveDocument;
						RefreshFileStatus();
					} else if(_LastDocumentModified == _LastActiveDocument && _LastActiveDocument.Saved) {
						_LastDocumentModified = null;
						RefreshFileStatus();
					}
				}
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Disabling and re-enabling restarts the interval, so the next tick comes a full interval
		/// after this repaint.
		/// </summary>
		private void tmrAnimateStatusImages_Tick(object sender, System.EventArgs e) {
			tmrAnimateStatusImages.Enabled = false;
			tlOpenFiles.Refresh();
			tmrAnimateStatusImages.Enabled = true;
		}
		/// <summary>
		/// Enter pressed while the list has focus activates the focused file and keeps focus in the
		/// list. The key is eaten even if activation throws, so it does not reach the editor.
		/// </summary>
		private void CodeRushEvents_KeyPressed(DevExpress.CodeRush.Core.KeyPressedEventArgs ea) {
			if(!this.Visible || !tlOpenFiles.HasFocus || CodeRush.Editor.HasFocus) return;
			if(tlOpenFiles.FocusedNode == null) return;
			if(ea.KeyCode == (int)Keys.Return) {
				try {
					ClickOnNodeInTreeList(tlOpenFiles.FocusedNode);
					tlOpenFiles.Focus();
				}
				finally {
					ea.EatKey();
				}
			}
		}
		/// <summary>
		/// Caret selection saved before the filter bar item is refocused. Edit_Enter restores it.
		/// </summary>
		int _FilterSelectionStart;
		int _FilterSelectionLength;
		bool _FocusingFilter;
		/// <summary>
		/// Copies the in-place editor's text to the bar item and refocuses the item's first link.
		/// _FocusingFilter tells Edit_Enter that this focus came from here, so it restores the
		/// saved selection.
		/// </summary>
		private void Edit_EditValueChanged(object sender, EventArgs e) {
			TextEdit edit = sender as TextEdit;
			if(edit == null) return;
			_FilterSelectionStart = edit.SelectionStart;
			_FilterSelectionLength = edit.SelectionLength;
			txtFilter.EditValue = edit.EditValue;
			BarItemLink link = ((BarItemLinkReadOnlyCollection)txtFilter.Links)[0];
			if(link != null) {
				_FocusingFilter = true;
				try {
					link.Focus();
				}
				finally {
					_FocusingFilter = false;
				}
			}
		}
		private void Edit_Enter(object sender, EventArgs e) {
			TextEdit edit = sender as TextEdit;
			if(edit == null) return;
			if(_FocusingFilter) {
				edit.SelectionStart = _FilterSelectionStart;
				edit.SelectionLength = _FilterSelectionLength;
			}
		}
		/// <summary>
		/// In the filter editor, Enter activates the focused file and returns focus to the editor.
		/// Up and Down move list focus to the previous or next sibling and give focus to the list.
		/// Arrow keys do nothing when the list has no selection.
		/// </summary>
		private void repositoryItemTextEdit2_KeyDown(object sender, KeyEventArgs e) {
			if(e.KeyCode == Keys.Return) {
				TreeListNode focusedNode = tlOpenFiles.FocusedNode;
				if(focusedNode == null) return;
				ClickOnNodeInTreeList(focusedNode);
				Control control = sender as Control;
				if(control != null)
					control.Focus();
			} else if(e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) {
				if(tlOpenFiles == null || tlOpenFiles.Selection == null || tlOpenFiles.Selection.Count == 0) return;
				TreeListNode focusedNode = tlOpenFiles.FocusedNode;
				if(focusedNode == null) return;
				TreeListNode node = (e.KeyCode == Keys.Up) ? focusedNode.PrevNode : focusedNode.NextNode;
				if(node != null)
					tlOpenFiles.FocusedNode = node;
				tlOpenFiles.Focus();
			}
		}
		/// <summary>
		/// Closes every document except the one on the focused file node, then rebuilds the list.
		/// </summary>
		private void itmCloseAllButThis_Click(object sender, EventArgs e) {
			CloseAllFiles(false, true);
			_NeedToUpdateFileList = true;
			LoadFileList();
		}
		/// <summary>
		/// Schedules the rebuild through the current synchronization context, so the flag is set
		/// after the current message has been handled. Without a context the flag is set at once.
		/// The timer does the actual load.
		/// </summary>
		private void CodeRushEvents_SolutionOpened() {
			System.Threading.SendOrPostCallback documentLoaderCallback = new System.Threading.SendOrPostCallback((object state) =>
			{
				_NeedToUpdateFileList = true;
			});
			System.Threading.SynchronizationContext synchronizationContext = System.Threading.SynchronizationContext.Current;
			if(synchronizationContext != null)
			{
				synchronizationContext.Post(documentLoaderCallback, null);
				return;
			}
			documentLoaderCallback(null);
		}
		/// <summary>
		/// Empties the list at once and schedules a rebuild. Nothing is done while the IDE is
		/// shutting down.
		/// </summary>
		private void CodeRushEvents_BeforeClosingSolution() {
			if(CodeRush.IDE == null || CodeRush.IDE.ShuttingDown) return;
			tlOpenFiles.ClearNodes();
			_LastActiveDocumentStillHasFocus = false;
			_LastActiveDocument = null;
			_NeedToUpdateFileList = true;
		}
		/// <summary>
		/// IsShown follows the window's show and hide events.
		/// </summary>
		private void OpenFilePickerWindow_WindowShow(object sender, EventArgs e) {
			_IsShown = true;
		}
		private void OpenFilePickerWindow_WindowHide(object sender, EventArgs e) {
			_IsShown = false;
		}
		#endregion
		#region Private Fields
		/// <summary>
		/// Defaults used until LoadPersistentSettings replaces them with stored values.
		/// </summary>
		private int _MillisecondsPerBarImage = 1000;
		private int _ModifiedLinesPerStarImage = 4;
		private bool _Loading;

		private string _Filter = string.Empty;
		/// <summary>
		/// No code in this class changes it, so noise dimming applies whenever a prefix exists.
		/// </summary>
		private bool _ApplyingParentNoiseFilter = true;
		/// <summary>
		/// Set by the first group of each load that takes part in noise dimming. Later groups then
		/// narrow the prefix.
		/// </summary>
		private bool _ParentNodeNoiseFilterInitialized = false;
		private string _ParentNodeNoiseFilter = string.Empty;
		/// <summary>
		/// True only while the filter box is checked and holds text. ApplyFilter sets it.
		/// </summary>
		private bool _ApplyingFilter;

		/// <summary>
		/// Document whose node shows the active marker. LoadFileList and the activation handlers
		/// set it, and closes clear it.
		/// </summary>
		private Document _LastActiveDocument;
		private bool _LastShiftKeyDown;
		private bool _LastActiveDocumentStillHasFocus;

		/// <summary>
		/// True while the window itself is closing documents. The IDE event handlers and the timer
		/// check it and back off.
		/// </summary>
		private bool _ClosingDocumentsInternally;
		#endregion

		/// <summary>
		/// Set by event handlers, and cleared and acted on by LoadFileList or the timer.
		/// </summary>
		private bool _NeedToUpdateFileList;
		/// <summary>
		/// Document whose unsaved state was last repainted. The timer and LineChangesCommitted
		/// compare it with the active one.
		/// </summary>
		private Document _LastDocumentModified;

		private MenuItem itmCloseAllButThis;
		private IColorSet _CurrentColorSet;
		/// <summary>
		/// True only while ClickOnNodeInTreeList is activating a document.
		/// </summary>
		private bool _InnerChange;
		private bool _IsShown;
		/// <summary>
		/// When set, the file cell draws the hot-bar image before the name.
		/// </summary>
		bool _ShowHotBar;

		#region IsShown
		public bool IsShown {
			get { return _IsShown; }
		}
		#endregion
		#region OnInternalDocumentClosing
		/// <summary>
		/// Entry point for callers that hold an EnvDTE document. It runs the same removal as the
		/// CodeRush closing event, and a null document is ignored.
		/// </summary>
		public void OnInternalDocumentClosing(EnvDTE.Document document) {
			if(document == null) return;
			HandleDocumentClosing(document.FullName);
		}
		#endregion
	}
}
