/*
 * Shows a filterable list of recently used files in a tool window and opens, removes or copies the
 * paths of the ones the user picks. Text and date filters are passed to FileContainer, and
 * RefreshFileList then rebuilds the tree from the items that IsValidForDisplay accepts. Custom
 * drawing highlights the filter matches in file names. While the form is active, IDE key events
 * are routed through CREvents_KeyPressed into the filter box and the list. The _InnerChanging flag
 * is shared by the handlers so that changes made by code do not set off another filter pass, and
 * window size, position and filter state are saved to CodeRush option storage when the form
 * closes.
 */
namespace CR_RecentFiles
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Windows.Forms;
	using System.Text.RegularExpressions;
	using DevExpress.ZenmeRix.Controls.XtraEditors;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
	using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
	using DevExpress.ZenmeRix.Controls.XtraTreeList;
	using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
	using DevExpress.ZenmeRix.Controls.XtraBars;

	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.Diagnostics.General;
	using DevExpress.CodeRush.Diagnostics;
	using DevExpress.CodeRush.Win32;
	using KeyPressedEventArgs = DevExpress.CodeRush.Core.KeyPressedEventArgs;
	using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

	/// <summary>
	/// FileContainer must be set before any filter or refresh runs, because RefreshFileList reads
	/// FileContainer.Count directly and the filter methods skip their work when it is null.
	/// </summary>
	public class FrmFileList : DevExpress.ZenmeRix.Controls.XtraEditors.XtraForm
	{
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbFilter;
		private System.Windows.Forms.Panel panelFilterTools;
		private System.Windows.Forms.Panel panelDateTools;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbOlder;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbDateFrom;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edOldVal;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbOldPar;
		private DevExpress.ZenmeRix.Controls.XtraEditors.DateEdit edDateTo;
		private DevExpress.ZenmeRix.Controls.XtraEditors.DateEdit edDateFrom;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// Debounce timer: every edit of the filter text restarts it, so the filter runs only once,
		/// 400 ms after the last keystroke.
		/// </summary>
		private System.Windows.Forms.Timer timeFilterExecute;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edFilter;
		private System.Windows.Forms.Panel panel2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOK;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colFileName;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colLastAccess;
		/// <summary>
		/// Multi-select tree of file nodes; each node's Tag holds its FileItem, which drawing,
		/// sorting, selection and removal all read back.
		/// </summary>
		private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList trFiles;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Source of IDE key events, handled in CREvents_KeyPressed while this form is active and
		/// visible.
		/// </summary>
		private DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents CREvents;
		private DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu pMenu;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarManager barManager1;
		private DevExpress.ZenmeRix.Controls.XtraBars.Bar bar1;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem barCheckItem1;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowFilter;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowDateFilter;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowOptions;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnRemoveSelectedEntriesfromList;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnActivateFiles;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnCopyfilefullpaths;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colPath;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowPath;
		private ToolTip ttpList;

		/// <summary>
		/// Set by the Activated and Deactivate handlers; key events are ignored while it is false.
		/// </summary>
		private bool _Active;

		private FileItemCollection _FileContainer;

		/// <summary>
		/// The collection behind the list; filters are applied to it, and removed entries are
		/// deleted from it by full name.
		/// </summary>
		public FileItemCollection FileContainer
		{
			get { return _FileContainer; }
			set { _FileContainer = value; }
		}

		/// <summary>
		/// Drawing colors set in InitVariables: highlight red for matched filter text, blue for
		/// upper-case characters that did not match, gray for missing files and green for network
		/// files.
		/// </summary>
		private Color _FocucedNodeColor;
		private Color _NodeColor;
		private Color _FilterTextColor;
		private Color _NotMatchedUpperCharColor;
		private Color _NodeTextColor;
		private Color _NotExistsNodeTextColor;
		private Color _NetworkFileNodeTextColor;

		/// <summary>
		/// NoWrap and NoClip format used by DrawText both to draw and to measure each text piece.
		/// </summary>
		private StringFormat _StringFormat;

		/// <summary>
		/// Read from storage in LoadOptions; when false, IsValidForDisplay hides files that no
		/// longer exist.
		/// </summary>
		private bool _DisplayTmpFiles;
		private bool _UseNetworkFiles;
		private bool _ShowFullPath;
		/// <summary>
		/// Mirrors the filter check box; the cell drawing highlights matches only while it is true.
		/// </summary>
		private bool _UseFilter;
		
		/// <summary>
		/// Raised while SetOptimizeHeight changes Height, so that FrmFileList_Resize does not
		/// record that height as the user's chosen size.
		/// </summary>
		private bool _InternalResize;

		private System.ComponentModel.IContainer components = null;

		// tree height settings
		private int _DefaultListHeight;
		/// <summary>
		/// Client height as last set by the user; SaveOptions stores it as the window height.
		/// </summary>
		private int _LastQuickNavHeight;

		// tree options
		private bool _InnerChanging;
		/// <summary>
		/// True when the current filter text qualifies for upper-case matching; it turns on the
		/// custom comparison in trFiles_CompareNodeValues and the sorting by colFileName.
		/// </summary>
		private bool _MakeSorting;

		// file node item options
		private TreeListNode _CurrentNode;
		/// <summary>
		/// Tree-relative mouse position where the path hint was last armed; (-1, -1) means no
		/// position has been recorded yet.
		/// </summary>
		private System.Drawing.Point _CursorPos;
		private TRACKMOUSEEVENT _TrackMouseEventRequestArgs;
		/// <summary>
		/// Stays true from the moment a hint is shown until the mouse moves more than 5 pixels, so
		/// hovering does not re-show the hint again and again.
		/// </summary>
		private bool _HintIsShown;
		private FullPathHint _FullPathHint;

		public FrmFileList()
		{
			InitializeComponent();
			// Must run after InitializeComponent because it sets properties on the controls
			// created there.
			InitVariables();
		}

		/// <summary>
		/// Builds the controls and wires their events. The spin edit, the unit combo and both date
		/// edits share edDateFrom_EditValueChanged. The spin edit is limited to 1000, the timer
		/// ticks after 400 ms, the tree is read-only and multi-select with Last Access sorted
		/// descending, and KeyPreview is on.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.panelFilterTools = new System.Windows.Forms.Panel();
            this.edFilter = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.chbFilter = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.panelDateTools = new System.Windows.Forms.Panel();
            this.edOldVal = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.cmbOldPar = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.edDateTo = new DevExpress.ZenmeRix.Controls.XtraEditors.DateEdit();
            this.edDateFrom = new DevExpress.ZenmeRix.Controls.XtraEditors.DateEdit();
            this.label3 = new System.Windows.Forms.Label();
            this.chbOlder = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chbDateFrom = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.trFiles = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.colFileName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.colLastAccess = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.colPath = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.timeFilterExecute = new System.Windows.Forms.Timer(this.components);
            this.ttpList = new System.Windows.Forms.ToolTip(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.CREvents = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
            this.pMenu = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(this.components);
            this.btnShowFilter = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowDateFilter = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowPath = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowOptions = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnRemoveSelectedEntriesfromList = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnActivateFiles = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnCopyfilefullpaths = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barManager1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barCheckItem1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem();
            this.panelFilterTools.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edFilter.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chbFilter.Properties)).BeginInit();
            this.panelDateTools.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edOldVal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbOldPar.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDateTo.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDateTo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDateFrom.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDateFrom.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chbOlder.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chbDateFrom.Properties)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trFiles)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CREvents)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelFilterTools
            // 
            this.panelFilterTools.Controls.Add(this.edFilter);
            this.panelFilterTools.Controls.Add(this.chbFilter);
            this.panelFilterTools.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelFilterTools.Location = new System.Drawing.Point(0, 22);
            this.panelFilterTools.Name = "panelFilterTools";
            this.panelFilterTools.Padding = new System.Windows.Forms.Padding(4);
            this.panelFilterTools.Size = new System.Drawing.Size(399, 34);
            this.panelFilterTools.TabIndex = 8;
            this.panelFilterTools.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnl_MouseUp);
            // 
            // edFilter
            // 
            this.edFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edFilter.EditValue = "";
            this.edFilter.Location = new System.Drawing.Point(64, 6);
            this.edFilter.Name = "edFilter";
            this.edFilter.Size = new System.Drawing.Size(329, 20);
            this.edFilter.TabIndex = 1;
            this.edFilter.TextChanged += new System.EventHandler(this.edFilter_EditValueChanged);
            // 
            // chbFilter
            // 
            this.chbFilter.Location = new System.Drawing.Point(6, 6);
            this.chbFilter.Name = "chbFilter";
            this.chbFilter.Properties.Caption = "Filter:";
            this.chbFilter.Size = new System.Drawing.Size(62, 18);
            this.chbFilter.TabIndex = 0;
            this.chbFilter.EditValueChanged += new System.EventHandler(this.chbFilter_CheckedChanged);
            // 
            // panelDateTools
            // 
            this.panelDateTools.Controls.Add(this.edOldVal);
            this.panelDateTools.Controls.Add(this.cmbOldPar);
            this.panelDateTools.Controls.Add(this.edDateTo);
            this.panelDateTools.Controls.Add(this.edDateFrom);
            this.panelDateTools.Controls.Add(this.label3);
            this.panelDateTools.Controls.Add(this.chbOlder);
            this.panelDateTools.Controls.Add(this.chbDateFrom);
            this.panelDateTools.Controls.Add(this.label1);
            this.panelDateTools.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelDateTools.Location = new System.Drawing.Point(0, 56);
            this.panelDateTools.Name = "panelDateTools";
            this.panelDateTools.Padding = new System.Windows.Forms.Padding(4);
            this.panelDateTools.Size = new System.Drawing.Size(399, 86);
            this.panelDateTools.TabIndex = 12;
            this.panelDateTools.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnl_MouseUp);
            // 
            // edOldVal
            // 
            this.edOldVal.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.edOldVal.Location = new System.Drawing.Point(127, 23);
            this.edOldVal.Name = "edOldVal";
            this.edOldVal.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.edOldVal.Properties.DisplayFormat.FormatString = "n0";
            this.edOldVal.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.edOldVal.Properties.Mask.EditMask = "n0";
            this.edOldVal.Properties.MaxValue = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.edOldVal.Size = new System.Drawing.Size(95, 20);
            this.edOldVal.TabIndex = 3;
            this.edOldVal.EditValueChanged += new System.EventHandler(this.edDateFrom_EditValueChanged);
            // 
            // cmbOldPar
            // 
            this.cmbOldPar.EditValue = "Days";
            this.cmbOldPar.Location = new System.Drawing.Point(260, 23);
            this.cmbOldPar.Name = "cmbOldPar";
            this.cmbOldPar.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbOldPar.Properties.Items.AddRange(new object[] {
            "Days",
            "Months",
            "Years"});
            this.cmbOldPar.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbOldPar.Size = new System.Drawing.Size(104, 20);
            this.cmbOldPar.TabIndex = 4;
            this.cmbOldPar.EditValueChanged += new System.EventHandler(this.edDateFrom_EditValueChanged);
            // 
            // edDateTo
            // 
            this.edDateTo.EditValue = new System.DateTime(2004, 1, 8, 0, 0, 0, 0);
            this.edDateTo.Location = new System.Drawing.Point(260, 53);
            this.edDateTo.Name = "edDateTo";
            this.edDateTo.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.edDateTo.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.edDateTo.Size = new System.Drawing.Size(104, 20);
            this.edDateTo.TabIndex = 7;
            this.edDateTo.EditValueChanged += new System.EventHandler(this.edDateFrom_EditValueChanged);
            // 
            // edDateFrom
            // 
            this.edDateFrom.EditValue = new System.DateTime(2004, 1, 8, 0, 0, 0, 0);
            this.edDateFrom.Location = new System.Drawing.Point(127, 53);
            this.edDateFrom.Name = "edDateFrom";
            this.edDateFrom.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.edDateFrom.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.edDateFrom.Size = new System.Drawing.Size(95, 20);
            this.edDateFrom.TabIndex = 6;
            this.edDateFrom.EditValueChanged += new System.EventHandler(this.edDateFrom_EditValueChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(227, 52);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(33, 24);
            this.label3.TabIndex = 32;
            this.label3.Text = "and";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // chbOlder
            // 
            this.chbOlder.Location = new System.Drawing.Point(6, 24);
            this.chbOlder.Name = "chbOlder";
            this.chbOlder.Properties.Caption = "Modified in the last:";
            this.chbOlder.Size = new System.Drawing.Size(142, 18);
            this.chbOlder.TabIndex = 2;
            this.chbOlder.CheckedChanged += new System.EventHandler(this.chbOlder_CheckedChanged);
            // 
            // chbDateFrom
            // 
            this.chbDateFrom.Location = new System.Drawing.Point(6, 53);
            this.chbDateFrom.Name = "chbDateFrom";
            this.chbDateFrom.Properties.Caption = "Modified between:";
            this.chbDateFrom.Size = new System.Drawing.Size(156, 18);
            this.chbDateFrom.TabIndex = 5;
            this.chbDateFrom.CheckedChanged += new System.EventHandler(this.chbDateFrom_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(84, 22);
            this.label1.TabIndex = 36;
            this.label1.Text = "Show Files";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.trFiles);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 142);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(399, 147);
            this.panel1.TabIndex = 14;
            // 
            // trFiles
            // 
            this.trFiles.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.colFileName,
            this.colLastAccess,
            this.colPath});
            this.trFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trFiles.Location = new System.Drawing.Point(0, 0);
            this.trFiles.Name = "trFiles";
            this.trFiles.OptionsBehavior.CloseEditorOnLostFocus = false;
            this.trFiles.OptionsBehavior.Editable = false;
            this.trFiles.OptionsBehavior.ExpandNodeOnDrag = false;
            this.trFiles.OptionsBehavior.MoveOnEdit = false;
            this.trFiles.OptionsBehavior.ShowToolTips = false;
            this.trFiles.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.trFiles.OptionsSelection.MultiSelect = true;
            this.trFiles.OptionsSelection.UseIndicatorForSelection = true;
            this.trFiles.OptionsView.ShowButtons = false;
            this.trFiles.OptionsView.ShowHorzLines = false;
            this.trFiles.OptionsView.ShowIndicator = false;
            this.trFiles.OptionsView.ShowRoot = false;
            this.trFiles.RowHeight = 21;
            this.trFiles.Size = new System.Drawing.Size(399, 147);
            this.trFiles.TabIndex = 8;
            this.trFiles.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.trFiles_CompareNodeValues);
            this.trFiles.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.trFiles_CustomDrawNodeCell);
            this.trFiles.DoubleClick += new System.EventHandler(this.trFiles_DoubleClick);
            this.trFiles.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trFiles_MouseUp);
            this.trFiles.MouseLeave += new System.EventHandler(this.trFiles_MouseLeave);
            this.trFiles.MouseHover += new System.EventHandler(this.trFiles_MouseHover);
            this.trFiles.MouseMove += new System.Windows.Forms.MouseEventHandler(this.trFiles_MouseMove);
            // 
            // colFileName
            // 
            this.colFileName.Caption = "File Name";
            this.colFileName.FieldName = "Name";
            this.colFileName.Name = "colFileName";
            this.colFileName.Visible = true;
            this.colFileName.VisibleIndex = 0;
            this.colFileName.Width = 140;
            // 
            // colLastAccess
            // 
            this.colLastAccess.Caption = "Last Access";
            this.colLastAccess.FieldName = "LastAccess";
            this.colLastAccess.Name = "colLastAccess";
            this.colLastAccess.SortOrder = System.Windows.Forms.SortOrder.Descending;
            this.colLastAccess.Visible = true;
            this.colLastAccess.VisibleIndex = 1;
            this.colLastAccess.Width = 20;
            // 
            // colPath
            // 
            this.colPath.Caption = "Path";
            this.colPath.FieldName = "Path";
            this.colPath.Name = "colPath";
            this.colPath.Visible = true;
            this.colPath.VisibleIndex = 2;
            // 
            // timeFilterExecute
            // 
            this.timeFilterExecute.Interval = 400;
            this.timeFilterExecute.Tick += new System.EventHandler(this.timeFilterExecute_Tick);
            // 
            // ttpList
            // 
            this.ttpList.AutomaticDelay = 50;
            this.ttpList.AutoPopDelay = 1000;
            this.ttpList.InitialDelay = 50;
            this.ttpList.ReshowDelay = 10;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnCancel);
            this.panel2.Controls.Add(this.btnOK);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 289);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(399, 35);
            this.panel2.TabIndex = 15;
            this.panel2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnl_MouseUp);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(319, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(239, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // CREvents
            // 
            this.CREvents.KeyPressed += new DevExpress.CodeRush.Core.KeyPressedEventHandler(this.CREvents_KeyPressed);
            // 
            // pMenu
            // 
            this.pMenu.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowFilter),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowDateFilter),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowPath),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowOptions),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnRemoveSelectedEntriesfromList, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnActivateFiles, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnCopyfilefullpaths)});
            this.pMenu.Manager = this.barManager1;
            this.pMenu.Name = "pMenu";
            this.pMenu.Popup += new System.EventHandler(this.pMenu_Popup);
            // 
            // btnShowFilter
            // 
            this.btnShowFilter.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowFilter.Caption = "Show Filter";
            this.btnShowFilter.CategoryGuid = new System.Guid("f6251131-d677-4551-9e48-f25adaf96ae6");
            this.btnShowFilter.Down = true;
            this.btnShowFilter.Id = 1;
            this.btnShowFilter.Name = "btnShowFilter";
            this.btnShowFilter.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowFilter_DownChanged);
            // 
            // btnShowDateFilter
            // 
            this.btnShowDateFilter.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowDateFilter.Caption = "Show Date Filter";
            this.btnShowDateFilter.CategoryGuid = new System.Guid("f6251131-d677-4551-9e48-f25adaf96ae6");
            this.btnShowDateFilter.Id = 2;
            this.btnShowDateFilter.Name = "btnShowDateFilter";
            this.btnShowDateFilter.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowDateFilter_DownChanged);
            // 
            // btnShowPath
            // 
            this.btnShowPath.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowPath.Caption = "Show Path";
            this.btnShowPath.Id = 7;
            this.btnShowPath.Name = "btnShowPath";
            this.btnShowPath.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowPath_DownChanged);
            // 
            // btnShowOptions
            // 
            this.btnShowOptions.Caption = "Show Options";
            this.btnShowOptions.CategoryGuid = new System.Guid("f6251131-d677-4551-9e48-f25adaf96ae6");
            this.btnShowOptions.Id = 3;
            this.btnShowOptions.Name = "btnShowOptions";
            this.btnShowOptions.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowOptions_ItemClick);
            // 
            // btnRemoveSelectedEntriesfromList
            // 
            this.btnRemoveSelectedEntriesfromList.Caption = "Remove Selected Entries from List";
            this.btnRemoveSelectedEntriesfromList.CategoryGuid = new System.Guid("f6251131-d677-4551-9e48-f25adaf96ae6");
            this.btnRemoveSelectedEntriesfromList.Id = 4;
            this.btnRemoveSelectedEntriesfromList.Name = "btnRemoveSelectedEntriesfromList";
            this.btnRemoveSelectedEntriesfromList.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnRemoveSelectedEntriesfromList_ItemClick);
            // 
            // btnActivateFiles
            // 
            this.btnActivateFiles.Caption = "Activate Files";
            this.btnActivateFiles.CategoryGuid = new System.Guid("f6251131-d677-4551-9e48-f25adaf96ae6");
            this.btnActivateFiles.Id = 5;
            this.btnActivateFiles.Name = "btnActivateFiles";
            this.btnActivateFiles.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnActivateFiles_ItemClick);
            // 
            // btnCopyfilefullpaths
            // 
            this.btnCopyfilefullpaths.Caption = "Copy file full path(s)";
            this.btnCopyfilefullpaths.CategoryGuid = new System.Guid("f6251131-d677-4551-9e48-f25adaf96ae6");
            this.btnCopyfilefullpaths.Id = 6;
            this.btnCopyfilefullpaths.Name = "btnCopyfilefullpaths";
            this.btnCopyfilefullpaths.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnCopyfilefullpaths_ItemClick);
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
            this.bar1});
            this.barManager1.Categories.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarManagerCategory[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.BarManagerCategory("pMenu", new System.Guid("f6251131-d677-4551-9e48-f25adaf96ae6"))});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            this.barCheckItem1,
            this.btnShowFilter,
            this.btnShowDateFilter,
            this.btnShowOptions,
            this.btnRemoveSelectedEntriesfromList,
            this.btnActivateFiles,
            this.btnCopyfilefullpaths,
            this.btnShowPath});
            this.barManager1.MaxItemId = 8;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
            this.bar1.Text = "Tools";
            this.bar1.Visible = false;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(399, 22);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 324);
            this.barDockControlBottom.Size = new System.Drawing.Size(399, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 22);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 302);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(399, 22);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 302);
            // 
            // barCheckItem1
            // 
            this.barCheckItem1.Caption = "Show Filter";
            this.barCheckItem1.Checked = true;
            this.barCheckItem1.Id = 0;
            this.barCheckItem1.Name = "barCheckItem1";
            // 
            // FrmFileList
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(399, 324);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panelDateTools);
            this.Controls.Add(this.panelFilterTools);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "FrmFileList";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Recent Files";
            this.Activated += new System.EventHandler(this.FrmFileList_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FrmFileList_Closing);
            this.Deactivate += new System.EventHandler(this.FrmFileList_Deactivate);
            this.Load += new System.EventHandler(this.FrmFileList_Load);
            this.Resize += new System.EventHandler(this.FrmFileList_Resize);
            this.panelFilterTools.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.edFilter.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chbFilter.Properties)).EndInit();
            this.panelDateTools.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.edOldVal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbOldPar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDateTo.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDateTo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDateFrom.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDateFrom.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chbOlder.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chbDateFrom.Properties)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trFiles)).EndInit();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.CREvents)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            this.ResumeLayout(false);

		}

		private void InitVariables()
		{
			_Active = false;

			// Held true so that setting the check boxes below does not run their handlers, which
			// would filter a list that is not loaded yet.
			_InnerChanging = true;
			_FocucedNodeColor = Color.Lavender;
			_NotMatchedUpperCharColor = Color.FromArgb(0, 100, 242);
			_NodeColor = Color.White;
			_FilterTextColor = Color.Red;
			_NodeTextColor = Color.Black;
			_NotExistsNodeTextColor = Color.Gray;
			_NetworkFileNodeTextColor = Color.ForestGreen;

			_StringFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
			_StringFormat.Alignment = StringAlignment.Near;
			_StringFormat.LineAlignment = StringAlignment.Center;

			_UseFilter = false;
			_InternalResize = false;
			_DisplayTmpFiles = false;
			_ShowFullPath = false;

			_CurrentNode = null;
			// (-1, -1) tells trFiles_MouseMove that no hint position has been recorded yet.
			_CursorPos = new System.Drawing.Point(-1, -1);
			_TrackMouseEventRequestArgs = new DevExpress.CodeRush.Win32.TRACKMOUSEEVENT();
			_TrackMouseEventRequestArgs.Initialize();
			_HintIsShown = false;
			_FullPathHint = new FullPathHint();

			chbDateFrom.Checked = false;
			chbOlder.Checked = false;
			edOldVal.Enabled = false;
			cmbOldPar.Enabled = false;
			edDateFrom.Enabled = false;
			edDateTo.Enabled = false;

			_InnerChanging = false;
		}

		/// <summary>
		/// Scales a pixel value by 96 / DpiX; at 120 DPI a stored width of 300 becomes 300 / 120 *
		/// 96 = 240.
		/// </summary>
		private int ConvertWidthDpi(int value)
		{
			using (Graphics g = CreateGraphics())
			{
				return (int)((float)value / g.DpiX * 96.0f);
			}
		}

		private int ConvertHeightDpi(int value)
		{
			using (Graphics g = CreateGraphics())
			{
				return (int)((float)value / g.DpiY * 96.0f);
			}
		}

		#region LOCATION
		/// <summary>
		/// Checks only the form's top-left corner against each screen's bounds, so a window whose
		/// corner lies outside all screens counts as off-screen.
		/// </summary>
		private bool IsOnAnyScreen()
		{
			int screenCount = Screen.AllScreens.Length;
			if (screenCount == 0) return false;

			for (int i = 0; i < screenCount; i++)
				if (Screen.AllScreens[i].Bounds.Contains(Location)) return true;

			return false;
		}

		/// <summary>
		/// Moves the form 10 pixels in from the top-left of the screen that holds most of its
		/// current bounds.
		/// </summary>
		private void SetDefaultLocation()
		{
			Rectangle sb = Screen.GetBounds(Bounds);
			Location = new Point(sb.Left + 10, sb.Top + 10);
		}
		#endregion


		#region HEIGHT
		/// <summary>
		/// Fits the form to the rows plus one extra row and 5 pixels, capped at the user's list
		/// height. With RowHeight 21 and 4 nodes the preferred height is 21 * 5 + 5 = 110; if the
		/// tree's client area is 147 and the cap is 147, diff is 37 and the form shrinks by 37.
		/// </summary>
		private void SetOptimizeHeight()
		{
			int PreferredHeight = (trFiles.RowHeight * (trFiles.Nodes.Count + 1)) + 5;
			int diff = trFiles.ClientRectangle.Height - Math.Min(PreferredHeight, _DefaultListHeight);
			// Stops FrmFileList_Resize from treating this shrink as a user resize and overwriting
			// _DefaultListHeight.
			_InternalResize = true;
			Height -= diff;
			_InternalResize = false;
		}
		#endregion

		/// <summary>
		/// Stores window geometry, panel visibility and date filter state. The start and end dates
		/// come from CountDates, so with only "Modified in the last" checked they are now minus the
		/// offset and now.
		/// </summary>
		public void SaveOptions()
		{
			DateTime startDate, endDate;
			CountDates(out startDate, out endDate);
			if (chbDateFrom.Checked && chbOlder.Checked)
			{
				// The stored range is the user's own range, not the last-N dates.
				startDate = edDateFrom.Text != "" ? edDateFrom.DateTime : DateTime.MinValue;
				endDate = edDateTo.Text != "" ? edDateTo.DateTime : DateTime.MaxValue;
			}

			// Every key is written under the "Options" section of the same storage that
			// LoadOptions reads.
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(@"IDE", @"Recent Files Options"))
			{
				storage.WriteInt32(@"Options", @"Width", this.ClientSize.Width);
				storage.WriteInt32(@"Options", @"Height", _LastQuickNavHeight);
				storage.WriteInt32(@"Options", @"Left", Location.X);
				storage.WriteInt32(@"Options", @"Top", Location.Y);

				storage.WriteBoolean(@"Options", @"StringFilterVizibility",   btnShowFilter.Down);
				storage.WriteBoolean(@"Options", @"DateFilterVizibility",     btnShowDateFilter.Down);
				storage.WriteBoolean(@"Options", @"ShowPathColumn",           btnShowPath.Down);

				storage.WriteBoolean(@"Options", @"DateFromChecked", chbDateFrom.Checked);
				storage.WriteBoolean(@"Options", @"OlderThanChecked", chbOlder.Checked);

				storage.WriteInt32(@"Options", @"OlderVal", (int)edOldVal.Value);
				storage.WriteInt32(@"Options", @"OlderPar", cmbOldPar.SelectedIndex);

				storage.WriteDateTime(@"Options", @"StartDate", startDate);
				storage.WriteDateTime(@"Options", @"EndDate", endDate);
			}

		}


		/// <summary>
		/// Restores the saved state with _InnerChanging held true, so the check box and button
		/// handlers return early. For that reason the enabled states of the date editors are
		/// updated here explicitly and the panels are shown or hidden directly. No filter is
		/// applied here.
		/// </summary>
		public void LoadOptions()
		{
			_InnerChanging = true;

			try
			{
				using (DecoupledStorage storage = CodeRush.Options.GetStorage(@"IDE", @"Recent Files Options"))
				{
					int left = storage.ReadInt32(@"Options", @"Left", 10);
					int top = storage.ReadInt32(@"Options", @"Top", 10);
					Location = new System.Drawing.Point(left, top);

					int width = storage.ReadInt32(@"Options", @"Width", 300);
					int height = storage.ReadInt32(@"Options", @"Height", 400);
					// The saved width and height are scaled through ConvertWidthDpi and
					// ConvertHeightDpi before they are assigned.
					ClientSize = new Size(
						ConvertWidthDpi(width),
						ConvertHeightDpi(height));

					_DisplayTmpFiles = storage.ReadBoolean(@"Options", @"DisplayTmpFiles", false);
					_UseNetworkFiles = storage.ReadBoolean(@"Options", @"UseNetworkFiles", true);
					_ShowFullPath = storage.ReadBoolean(@"Options", @"ShowPathColumn", false);
					colPath.Visible = _ShowFullPath;
					btnShowPath.Down = _ShowFullPath;

					btnShowFilter.Down = storage.ReadBoolean(@"Options", @"StringFilterVizibility", true);
					panelFilterTools.Visible = btnShowFilter.Down;
					btnShowDateFilter.Down = storage.ReadBoolean(@"Options", @"DateFilterVizibility", false);
					panelDateTools.Visible = btnShowDateFilter.Down;

					chbDateFrom.Checked = storage.ReadBoolean(@"Options", @"DateFromChecked", false);
					UpdateDateFromControls();
					chbOlder.Checked = storage.ReadBoolean(@"Options", @"OlderThanChecked", false);
					UpdateOlderControls();

					// Saved dates are used only if the between-dates filter was saved as checked;
					// otherwise the range defaults to the last day.
					if (chbDateFrom.Checked)
					{
						edDateFrom.DateTime = storage.ReadDateTime(@"Options", @"StartDate", DateTime.Now.AddDays(-1.0));
						edDateTo.DateTime = storage.ReadDateTime(@"Options", @"EndDate", DateTime.Now);
					}
					else
					{
						edDateFrom.DateTime = DateTime.Now.AddDays(-1.0);
						edDateTo.DateTime = DateTime.Now;
					}

					// The saved amount and unit are used only if that filter was saved as checked;
					// otherwise they reset to 0 Days.
					if (chbOlder.Checked)
					{
						edOldVal.Value = storage.ReadInt32(@"Options", @"OlderVal", 0);
						cmbOldPar.SelectedIndex = storage.ReadInt32(@"Options", @"OlderPar", 0);
					}
					else
					{
						edOldVal.Value = 0;
						cmbOldPar.SelectedIndex = 0;
					}
				}
			}
			finally
			{
				_InnerChanging = false;
			}
		}


		/// <summary>
		/// Meant to be called after LoadOptions, so that a saved position left on a screen that is
		/// no longer attached falls back to the default corner.
		/// </summary>
		public void CorrectLocation()
		{
			if (!IsOnAnyScreen()) SetDefaultLocation();
		}

		/// <summary>
		/// The string filter is applied before the date filter, and the tree is rebuilt only after
		/// both have run on FileContainer.
		/// </summary>
		public void ApplyFilters()
		{
			ApplyStringFilter();
			ApplyDateFilter();
			RefreshFileList();
		}


		#region FILE ACTIVATION
		/// <summary>
		/// Any exception from CodeRush.File.Activate is swallowed and reported only as false.
		/// </summary>
		private bool ActivateFile(string path)
		{
			bool result = true;
			try
			{
				CodeRush.File.Activate(path);
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Get list of selected files
		/// </summary>
		/// <returns>File list</returns>
		private StringCollection GetSelectedFileNames(bool checkExistence)
		{
			// Convenience overload for callers that do not need to know whether any node was
			// skipped.
			bool dummyVarable;
			return GetSelectedFileNames(checkExistence, out dummyVarable);
		}


		/// <summary>
		/// Get list of selected files
		/// </summary>
		/// <returns>File list</returns>
		private StringCollection GetSelectedFileNames(bool checkExistence,
			out bool allFilesConsidered)
		{
			// Uses the multi-selection when it is non-empty and otherwise falls back to the
			// focused node. allFilesConsidered becomes false when a node has no FileItem or, with
			// checkExistence, when its file is missing.
			allFilesConsidered = true;

			StringCollection fileNames = new StringCollection();
			
			if (trFiles.Selection != null && trFiles.Selection.Count > 0)
			{
				IEnumerator enumerator = trFiles.Selection.GetEnumerator();
				while (enumerator.MoveNext())
				{
					TreeListNode node = (enumerator.Current as TreeListNode);
					if (node == null)
						continue;

					FileItem fileItem = node.Tag as FileItem;
					if (fileItem == null || (checkExistence && !fileItem.Exists))
					{
						allFilesConsidered = false;
						continue;
					}
					
					string fileName = (node.Tag as FileItem).FullName;
					fileNames.Add(fileName);
				}
			}
			else if (trFiles.FocusedNode != null)
			{
				FileItem fileItem = trFiles.FocusedNode.Tag as FileItem;
				if (!checkExistence || fileItem.Exists)
				{
					fileNames.Add(fileItem.FullName);
				}
				else
					allFilesConsidered = false;
			}

			return fileNames;
		}

		/// <summary>
		/// Opens the existing selected files and closes the form. If nothing is selected, or none
		/// of the selected files exist, it returns without closing or showing a message.
		/// </summary>
		private void ActivateSelection()
		{
			if (trFiles.FocusedNode == null && (trFiles.Selection == null || trFiles.Selection.Count == 0))
				return;

			bool allFilesConsidered;

			StringCollection fileNames = GetSelectedFileNames(true, out allFilesConsidered);

			if (fileNames == null || fileNames.Count == 0)
				return;

			try
			{
				for (int i = 0; i < fileNames.Count; ++i)
				{
					if (!ActivateFile(fileNames[i]))
						allFilesConsidered = false;
				}
			}
			finally
			{
				// The form closes even if the loop throws. The error box opens after Close, with
				// the IDE as its owner.
				Close();
				if (!allFilesConsidered)
					MessageBox.Show(CodeRush.IDE, "There were files that failed to open!", "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion

		/// <summary>
		/// Removes the entries from FileContainer and from the tree. Any failure is logged rather
		/// than thrown.
		/// </summary>
		private void RemoveSelectedEntries()
		{
			if (trFiles.FocusedNode == null && (trFiles.Selection == null || trFiles.Selection.Count == 0))
				return;

			try
			{
				if (trFiles.Selection != null && trFiles.Selection.Count > 0)
				{
					// Nodes are collected first and removed after enumeration, because removing
					// them from the tree while enumerating Selection could change the collection
					// being walked.
					ArrayList nodes2Delete = new ArrayList();
					IEnumerator enumerator = trFiles.Selection.GetEnumerator();
					while (enumerator.MoveNext())
					{
						TreeListNode node = (enumerator.Current as TreeListNode);
						if (node == null)
							continue;

						nodes2Delete.Add(node);
						FileContainer.Remove((node.Tag as FileItem).FullName);
					}

					for (int i = 0; i < nodes2Delete.Count; ++i)
						trFiles.Nodes.Remove(nodes2Delete[i] as TreeListNode);
				}
				else if (trFiles.FocusedNode != null)
				{
					FileContainer.Remove((trFiles.FocusedNode.Tag as FileItem).FullName);
					trFiles.Nodes.Remove(trFiles.FocusedNode);
				}
			}
			catch
			{
				LogBase<Log>.SendError("Recent Files: can not delete selected files");
			}
		}

		#region FILTRATION
		/// <summary>
		/// Rejects null items, network files when they are turned off, and missing files unless
		/// _DisplayTmpFiles is set. When the text filter or either date filter is on, items whose
		/// Visible flag is false are rejected too.
		/// </summary>
		private bool IsValidForDisplay(FileItem fileItem)
		{
			if (fileItem == null)
				return false;

			if (!_UseNetworkFiles && fileItem.IsNetworkFile)
				return false;

			// Existence is re-checked on every refresh, so files deleted while the list is open
			// turn gray or drop out.
			fileItem.CheckExistence();
			if (!fileItem.Exists && !_DisplayTmpFiles)
				return false;

			if (_UseFilter)
			{
				if (!fileItem.Visible)
					return false;
			}

			if (chbOlder.Checked || chbDateFrom.Checked)
			{
				if (!fileItem.Visible)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Returns an open range (MinValue to MaxValue) unless a date filter is checked; an empty
		/// date editor leaves its end open. The "last N" filter is computed second and overrides
		/// the between-dates range. Example: 3 with Months gives 3 * 30 = 90, so the start is now
		/// minus 90 days and the end is now.
		/// </summary>
		private void CountDates(out DateTime startDate, out DateTime endDate)
		{
			startDate = DateTime.MinValue;
			endDate = DateTime.MaxValue;

			if (chbDateFrom.Checked)
			{
				if (edDateFrom.Text != "") startDate = edDateFrom.DateTime;
				else startDate = DateTime.MinValue;
				if (edDateTo.Text != "") endDate = edDateTo.DateTime;
				else endDate = DateTime.MaxValue;
			}

			if (chbOlder.Checked)
			{
				int dayCount = 1;
				switch (cmbOldPar.SelectedIndex)
				{
					case 0: dayCount = 1; break;
					case 1: dayCount = 30; break;
					case 2: dayCount = 365; break;
				}
				int offset = ((int)edOldVal.Value) * dayCount;

				endDate = DateTime.Now;

				startDate = endDate.AddDays(-offset);
			}
		}

		private void ApplyDateFilter()
		{
			if (FileContainer != null)
			{
				DateTime startDate, endDate;
				CountDates(out startDate, out endDate);
				FileContainer.FilterExecute(startDate, endDate);
			}
		}

		private void ApplyStringFilter()
		{
			if (FileContainer == null)
				return;

			// An unchecked filter box sends an empty pattern even if text remains in the editor.
			string pattern = edFilter.Text;
			if (!chbFilter.Checked)
				pattern = String.Empty;

			FileContainer.FilterExecute(pattern);
		}
		#endregion

		/// <summary>
		/// The cell values follow the column order Name, LastAccess, Path. The Path column gets the
		/// full name, not only the directory.
		/// </summary>
		private void AddToFileList(FileItem fileItem)
		{
			if (fileItem == null || !IsValidForDisplay(fileItem))
				return;

			string fileName = System.IO.Path.GetFileName(fileItem.FullName);

			string filePath = fileItem.FullName;

			TreeListNode node = trFiles.AppendNode(
				new object[] { fileName, fileItem.AccessTime, filePath },
				null);

			node.Tag = fileItem;
		}

		/// <summary>
		/// Rebuilds every node from FileContainer inside an unbound load. Upper-case sorting is
		/// switched on only for a non-empty filter that FileItemFilter.CanUseUpperCaseFilter
		/// accepts. An exception during the rebuild is logged, and the finally block still ends the
		/// load, resizes the form and refocuses the filter box.
		/// </summary>
		private void RefreshFileList()
		{
			string filter = edFilter.Text;
			_MakeSorting = (!CodeRush.StrUtil.IsNullOrEmpty(filter)) && (FileItemFilter.CanUseUpperCaseFilter(filter));

			trFiles.BeginUnboundLoad();
			try
			{
				int fileCount = FileContainer.Count;
				trFiles.Nodes.Clear();
				for (int fileIndex = 0; fileIndex < fileCount; ++fileIndex)
				{
					AddToFileList(FileContainer[fileIndex]);
				}
			}
			catch (Exception ex)
			{
				LogBase<Log>.SendException(ex);
			}
			finally
			{
				trFiles.EndUnboundLoad();

				// In sorting mode the top node gets focus and the selection is cleared, so Enter
				// opens the best match.
				if (_MakeSorting)
				{
					colFileName.SortOrder = SortOrder.Descending;

					TreeListNode firstNode = trFiles.Nodes.FirstNode;
					if (firstNode != null)
					{
						_CurrentNode = firstNode;
						trFiles.Selection.Clear();
						trFiles.FocusedNode = firstNode;
					}
				}
				else
					colFileName.SortOrder = SortOrder.None;
				SetOptimizeHeight();
				colLastAccess.BestFit();
				ActivateEditor();
				// Reset after ActivateEditor, so the node kept for sorting mode does not outlive
				// this refresh.
				_CurrentNode = null;
			}
		}

		/// <summary>
		/// Measures the exact bounds of the whole string with MeasureCharacterRanges, using a copy
		/// of the format so the shared format's ranges are not changed. An empty string returns a
		/// zero-size rectangle at the origin of the cell.
		/// </summary>
		private RectangleF StringRectF(Graphics aGraphics, string aStr, Font aFont, Rectangle aRectangle, StringFormat aStringFormat)
		{
			RectangleF textRect = new RectangleF(aRectangle.X, aRectangle.Y, aRectangle.Width, aRectangle.Height);

			if (aStr == "")
			{
				textRect.Width = 0;
				textRect.Height = 0;
				return textRect;
			}

			CharacterRange[] CharRanges = { new CharacterRange(0, aStr.Length) };
			using (StringFormat strFormat = new StringFormat(aStringFormat))
			{
				strFormat.SetMeasurableCharacterRanges(CharRanges);
				using (Region region = aGraphics.MeasureCharacterRanges(aStr, aFont, textRect, strFormat)[0])
					return region.GetBounds(aGraphics);
			}
		}

		#region DRAWING
		/// <summary>
		/// Draws one piece of text and then moves the rectangle's left edge past it, so consecutive
		/// calls lay the pieces out left to right within the cell.
		/// </summary>
		private void DrawText(CustomDrawNodeCellEventArgs e,
			string aStr, Font aFont, Brush aBrush,
			ref Rectangle aRectangle)
		{
			if (aStr == "")
				return;

			e.Graphics.DrawString(aStr, aFont, aBrush, aRectangle, _StringFormat);

			RectangleF drawBounds = StringRectF(e.Graphics, aStr, aFont, aRectangle, _StringFormat);
			int textWidth = (int)drawBounds.Width;

			aRectangle.X += textWidth;
			aRectangle.Width -= textWidth;
		}

		/// <summary>
		/// Alternates the plain gaps and the matched text in order. For "FileList" with matches
		/// "Fi" at 0 and "List" at 4, it draws "Fi" in red, "le" plain and "List" in red, and the
		/// empty tail is skipped by DrawText.
		/// </summary>
		private void DrawHighlightedText(CustomDrawNodeCellEventArgs e,
			string text, Font font, Color textColor,
			MatchCollection matchCol,
			ref Rectangle rectangle)
		{
			int lastIndex = 0;
			string substr = "";

			using (Brush textBrush = new SolidBrush(textColor))
			using (Brush textBrushHL = new SolidBrush(_FilterTextColor))
			{
				for (int i = 0; i < matchCol.Count; ++i)
				{
					Match match = matchCol[i];
					string value = match.Value;
					int index = match.Index;

					// If a match starts before the end of the previous one, lastIndex is moved
					// back so the gap length passed to Substring is never negative.
					if (index < lastIndex)
						lastIndex = index;

					substr = text.Substring(lastIndex, index - lastIndex);
					if (!CodeRush.StrUtil.IsNullOrEmpty(substr))
						DrawText(e, substr, font, textBrush, ref rectangle);
					if (!CodeRush.StrUtil.IsNullOrEmpty(value))
						DrawText(e, value, font, textBrushHL, ref rectangle);

					lastIndex = index + value.Length;
				}

				substr = text.Substring(lastIndex, text.Length - lastIndex);
				DrawText(e, substr, font, textBrush, ref rectangle);
			}
		}

		/// <summary>
		/// Collects the positions of digits and upper-case letters; for "MyForm2" the result is 0,
		/// 2, 6. An empty or null string gives null.
		/// </summary>
		private int[] GetUpperCaseCharIndexes(string aStr)
		{
			if (CodeRush.StrUtil.IsNullOrEmpty(aStr))
				return null;

			ArrayList indexList = new ArrayList();

			for (int i = 0; i < aStr.Length; ++i)
			{
				char c = aStr[i];

				if (char.IsDigit(c) || (char.IsLetter(c) && char.IsUpper(c)))
					indexList.Add(i);
			}

			return (int[])indexList.ToArray(typeof(int));
		}

		/// <summary>
		/// Treats each upper-case letter or digit as the start of a word. When the next unused mask
		/// character equals that character (case-sensitive), it is drawn in red and removed from
		/// the mask; otherwise it is drawn blue. For "FrmFileList" with mask "FL", F is red, the
		/// second F is blue and L is red, with "rm", "ile" and "ist" drawn plain.
		/// </summary>
		private void DrawHighlightedText(CustomDrawNodeCellEventArgs e,
			string text, string mask, Font font, Color textColor,
			ref Rectangle rectangle)
		{

			int[] upperIndexes = GetUpperCaseCharIndexes(text);

			String filterStr = mask;

			using (Brush textBrush = new SolidBrush(textColor))
			using (Brush textBrushHL = new SolidBrush(_FilterTextColor))
			using (Brush textBrushNotMatchedUpper = new SolidBrush(_NotMatchedUpperCharColor))
			{
				if (upperIndexes == null || upperIndexes.Length == 0)
				{
					DrawText(e, text, font, textBrush, ref rectangle);
					return;
				}

				int lastIndex = upperIndexes.Length;
				for (int i = 0; i < lastIndex; ++i)
				{
					int c = upperIndexes[i];

					if (i == 0 && c > 0)
					{
						String startStr = text.Substring(0, c);
						DrawText(e, startStr, font, textBrush, ref rectangle);
					}

					char curChar = text[c];
					int endIndex = text.Length - 1;
					if (i < lastIndex - 1)
						endIndex = upperIndexes[i + 1] - 1;

					// Takes the text between this capital and the next one, or up to the end of
					// the string for the last capital.
					string endStr = (endIndex > c) ? text.Substring(c + 1, endIndex - c) : string.Empty;

					if (!CodeRush.StrUtil.IsNullOrEmpty(filterStr) && filterStr[0] == curChar)
					{
						DrawText(e, char.ToString(curChar), font, textBrushHL, ref rectangle);
						filterStr = filterStr.Remove(0, 1);
					}
					else
						DrawText(e, char.ToString(curChar), font, textBrushNotMatchedUpper, ref rectangle);

					if (!CodeRush.StrUtil.IsNullOrEmpty(endStr))
					{
						DrawText(e, endStr, font, textBrush, ref rectangle);
					}
				}
			}
		}

		/// <summary>
		/// Project items use bold Arial 8. The network color is checked after the missing-file
		/// color and wins when both apply. The caller must dispose the returned font and format.
		/// </summary>
		private void SetCellParams(CustomDrawNodeCellEventArgs e,
			out Rectangle rect, out Font font, out StringFormat stringFormat, out Color textColor)
		{
			rect = new Rectangle(
				e.Bounds.Left,
				e.Bounds.Top,
				e.Bounds.Width,
				e.Bounds.Height);

			font = null;

			if (((FileItem)e.Node.Tag).Type == FileType.ntProject)
				font = new Font(@"Arial", 8, FontStyle.Bold);
			else
				font = new Font(@"Arial", 8);

			stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Near;
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.FormatFlags = StringFormatFlags.LineLimit;

			textColor = e.Appearance.ForeColor;
			FileItem curNodeFileItem = (FileItem)e.Node.Tag;
			if (!curNodeFileItem.Exists)
				textColor = _NotExistsNodeTextColor;
			if (curNodeFileItem.IsNetworkFile)
				textColor = _NetworkFileNodeTextColor;
		}

		private void DrawText(CustomDrawNodeCellEventArgs e)
		{
			Rectangle rect;
			StringFormat strFormat;
			Font font;
			Color textColor;

			SetCellParams(e, out rect, out font, out strFormat, out textColor);
			Brush textBrush = new SolidBrush(textColor);

			FileItem fileItem = (FileItem)e.Node.Tag;
			// Highlighting is drawn only for the file-name column while the filter is on and both
			// the filter text and the name are non-empty; every other cell draws its plain text.
			if (!_UseFilter ||
				CodeRush.StrUtil.IsNullOrEmpty(edFilter.Text) ||
				e.Column.Name != @"colFileName" ||
				CodeRush.StrUtil.IsNullOrEmpty(fileItem.Name))
			{
				DrawText(e, e.CellText, font, textBrush, ref rect);
			}
			else
			{
				// An upper-case match takes precedence over a regular match collection.
				if (fileItem.NameUpperCaseMatchColl != null)
					DrawHighlightedText(e, fileItem.Name, edFilter.Text, font, textColor, ref rect);
				else if (fileItem.NameMatchColl != null)
					DrawHighlightedText(e, fileItem.Name, font, textColor, fileItem.NameMatchColl, ref rect);
				else
					DrawText(e, fileItem.Name, font, textBrush, ref rect);

				// The name is drawn without its extension, so the dot and the extension are drawn
				// as separate pieces. The extension is highlighted only when the filter text
				// itself contains a dot.
				DrawText(e, ".", font, textBrush, ref rect);
				if (fileItem.ExtMatchColl != null && edFilter.Text.IndexOf(@".") >= 0)
					DrawHighlightedText(e, fileItem.Extension, font, textColor, fileItem.ExtMatchColl, ref rect);
				else
					DrawText(e, fileItem.Extension, font, textBrush, ref rect);
			}

			textBrush.Dispose();
			font.Dispose();
			strFormat.Dispose();
		}

		private bool FindInSelection(TreeListNode aNode)
		{
			IEnumerator enumerator = trFiles.Selection.GetEnumerator();

			while (enumerator.MoveNext())
			{
				if (aNode == (TreeListNode)enumerator.Current)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Drawing is done entirely here: background, focus rectangle, then text. Handled is set so
		/// the tree does not draw over it.
		/// </summary>
		private void trFiles_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
		{
			// fill background and append borders
			using (Brush backBrush = new SolidBrush(e.Appearance.BackColor))
				e.Graphics.FillRectangle(backBrush, e.Bounds);
			if (e.Focused)
			{
				DevExpress.ZenmeRix.Controls.Utils.Paint.XPaint.Graphics.DrawFocusRectangle(e.Graphics, e.Bounds, e.Appearance.GetForeColor(), e.Appearance.GetBackColor());
			}

			DrawText(e);

			e.Handled = true;
		}
		#endregion

		/// <summary>
		/// Moves focus back to the filter box while keeping the caret where it was and leaving no
		/// text selected, so typing continues in the same place.
		/// </summary>
		private void ActivateEditor()
		{
			if (!edFilter.IsEditorActive)
			{
				int ss = edFilter.SelectionStart;
				try { edFilter.Focus(); }
				finally
				{
					if (ss >= 0) edFilter.SelectionStart = ss;
					edFilter.SelectionLength = 0;
				}
			}
		}

		/// <summary>
		/// Moves the focused node by hand for keys that arrive while the tree does not have focus.
		/// n is the number of visible rows; with a client height of 147 and rows of 21 it is 7, so
		/// Page Up moves up 7 nodes, clamped to the first node.
		/// </summary>
		private void FileNodesKeyDown(KeyPressedEventArgs e)
		{
			trFiles.Focus();
			if (trFiles.Selection != null)
				trFiles.Selection.Clear();

			int n = trFiles.ClientRectangle.Height / trFiles.RowHeight;
			if (trFiles.Nodes.Count == 0)
				return;
			switch ((Keys)e.KeyCode)
			{
				case Keys.PageUp:
					trFiles.MakeNodeVisible(trFiles.FocusedNode);
					int ui = trFiles.GetNodeIndex(trFiles.FocusedNode) - n;
					if (ui < 0) ui = 0;
					trFiles.FocusedNode = trFiles.Nodes[ui];
					break;

				case Keys.PageDown:
					trFiles.MakeNodeVisible(trFiles.FocusedNode);
					int di = trFiles.GetNodeIndex(trFiles.FocusedNode) + n;
					if (di > trFiles.Nodes.Count - 1) di = trFiles.Nodes.Count - 1;
					trFiles.FocusedNode = trFiles.Nodes[di];
					break;

				case Keys.Up:
					trFiles.MovePrev();
					trFiles.MakeNodeVisible(trFiles.FocusedNode);
					break;

				case Keys.Down:
					trFiles.MoveNext();
					trFiles.MakeNodeVisible(trFiles.FocusedNode);
					break;

				default:
					break;
			}
		}

		private void UpdateDateFromControls()
		{
			edDateFrom.Enabled = chbDateFrom.Checked;
			edDateTo.Enabled = chbDateFrom.Checked;
		}

		private void UpdateOlderControls()
		{
			edOldVal.Enabled = chbOlder.Checked;
			cmbOldPar.Enabled = chbOlder.Checked;
		}

		/// <summary>
		/// Shared handler for the amount, the unit and both date editors; any change re-applies
		/// only the date filter and refreshes the list.
		/// </summary>
		private void edDateFrom_EditValueChanged(object sender, EventArgs e)
		{
			if (_InnerChanging)
				return;

			_InnerChanging = true;
			try
			{
				ApplyDateFilter();
				RefreshFileList();
			}
			finally
			{
				_InnerChanging = false;
			}
		}

		private void chbDateFrom_CheckedChanged(object sender, EventArgs e)
		{
			if (_InnerChanging)
				return;

			_InnerChanging = true;
			try
			{
				UpdateDateFromControls();
				ApplyDateFilter();
				RefreshFileList();
			}
			finally
			{
				_InnerChanging = false;
			}
		}

		private void chbOlder_CheckedChanged(object sender, EventArgs e)
		{
			if (_InnerChanging)
				return;

			_InnerChanging = true;
			try
			{
				UpdateOlderControls();
				ApplyDateFilter();
				RefreshFileList();
			}
			finally
			{
				_InnerChanging = false;
			}
		}

		/// <summary>
		/// Ticks the filter box to match whether the text is empty, with _InnerChanging set so
		/// chbFilter_CheckedChanged only updates its flag and skips the refresh. The refresh comes
		/// later from the restarted timer.
		/// </summary>
		private void edFilter_EditValueChanged(object sender, EventArgs e)
		{
			if (_InnerChanging)
				return;

			_InnerChanging = true;
			try
			{
				chbFilter.Checked = edFilter.Text.Length > 0;
			}
			finally
			{
				_InnerChanging = false;
			}

			timeFilterExecute.Stop();
			timeFilterExecute.Start();
		}

		private void chbFilter_CheckedChanged(object sender, EventArgs e)
		{
			// Unlike the other handlers, this runs even during internal changes, so _UseFilter and
			// the editor's enabled state always follow the box; only the refresh is skipped.
			_UseFilter = ((CheckEdit)sender).Checked;
			if (_UseFilter)
			{
				edFilter.Enabled = true;
			}
			else
			{
				edFilter.Enabled = false;
			}

			if (!_InnerChanging)
			{
				ApplyStringFilter();
				RefreshFileList();
			}
		}

		private void timeFilterExecute_Tick(object sender, EventArgs e)
		{
			// Turned off so the debounce fires only once per burst of edits.
			timeFilterExecute.Enabled = false;

			ApplyStringFilter();
			RefreshFileList();
		}

		/// <summary>
		/// Records the user's sizes only for resizes that SetOptimizeHeight did not cause; the
		/// width of the Last Access column is fitted on every resize.
		/// </summary>
		private void FrmFileList_Resize(object sender, EventArgs e)
		{
			if (!_InternalResize)
			{
				_LastQuickNavHeight = ClientSize.Height;
				_DefaultListHeight = trFiles.ClientSize.Height;
			}
			colLastAccess.BestFit();
		}

		/// <summary>
		/// Every way of closing passes through here, so the options are saved whether the form
		/// closes from Escape, OK, Cancel or after activation.
		/// </summary>
		private void FrmFileList_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_FullPathHint != null)
				_FullPathHint.Hide();

			ttpList.RemoveAll();
			SaveOptions();
		}

		private void FrmFileList_Activated(object sender, EventArgs e)
		{
			_Active = true;
		}

		private void FrmFileList_Deactivate(object sender, EventArgs e)
		{
			_Active = false;
		}

		private void FrmFileList_Load(object sender, EventArgs e)
		{
			edFilter.Text = String.Empty;
		}

		private bool ControlEditorIsActive()
		{
			return edFilter.IsEditorActive || edDateFrom.IsEditorActive || edDateTo.IsEditorActive || edOldVal.IsEditorActive;
		}

		/// <summary>
		/// Lets typing reach the filter without first clicking into it. Escape and Enter are
		/// consumed. Arrow and page keys are passed to the list when it does not have focus. Other
		/// keys are mapped to a character and appended to the filter, unless one of the editors is
		/// already editing.
		/// </summary>
		private void CREvents_KeyPressed(KeyPressedEventArgs e)
		{
			if (!_Active || !Visible)
				return;

			string txt = edFilter.Text != null ? edFilter.Text : String.Empty;

			switch ((Keys)e.KeyCode)
			{
				case Keys.Back:
					{
						if (ControlEditorIsActive())
							return;

						edFilter.Focus();

						// Backspace removes the last character of the filter and puts the caret at
						// its end; an empty filter is left unchanged.
						if (txt.Length > 0)
						{
							edFilter.Text = txt.Substring(0, txt.Length - 1);
							edFilter.SelectionStart = edFilter.Text.Length;
							edFilter.SelectionLength = 0;
						}
					}
					break;

				case Keys.Escape:
					{
						Close();
						e.EatKey();
					}
					break;

				case Keys.Enter:
					{
						ActivateSelection();
						e.EatKey();
					}
					break;

				case Keys.Tab:
				case Keys.ControlKey:
				case Keys.ShiftKey:
					break;

				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Up:
				case Keys.Down:
					{
						// When the tree already has focus the key is left alone.
						if (trFiles.Focused)
							break;
						trFiles.Focus();
						FileNodesKeyDown(e);
					}
					break;

				case Keys.Left:
				case Keys.Right:
					{
						if (ControlEditorIsActive())
							return;

						edFilter.Focus();
					}
					break;

				case Keys.Delete:
					{
						if (ControlEditorIsActive())
							break;

						edFilter.Focus();
						edFilter.SelectionStart = edFilter.Text.Length;
						edFilter.SelectionLength = 0;
					}
					break;

				default:
					{
						if (!ControlEditorIsActive())
						{
							// Map type 2 asks MapVirtualKey to turn the virtual key into its
							// unshifted character, and 0 means the key has no character.
							int vk = (int)NativeMethods.MapVirtualKey((uint)e.KeyCode, 2u);

							if (vk != 0)
							{
								char result = (char)vk;
								// The mapped character is lower-cased unless the Caps Lock check
								// or Shift reports true.
								if (!(NativeMethods.GetKeyPressed(Keys.CapsLock) || e.ShiftKeyDown))
									result = char.ToLower(result);

								edFilter.Text = txt + result.ToString();
								edFilter.SelectionStart = edFilter.Text.Length;
								edFilter.SelectionLength = 0;
							}
							// The key is consumed even when it has no character, so it does not
							// also reach the IDE.
							e.EatKey();
						}
					}
					break;
			}
		}

		/// <summary>
		/// Shows the full path 10 pixels below and right of the cursor and sets _HintIsShown, so
		/// the hint is not shown again until trFiles_MouseMove sees the mouse move away.
		/// </summary>
		private void trFiles_MouseHover(object sender, EventArgs e)
		{
			if (trFiles != null && trFiles.Nodes.Count > 0 && !_HintIsShown)
			{
				TreeList targetFiles = (sender as TreeList);
				System.Drawing.Point ClientPos = targetFiles.PointToClient(Cursor.Position);
				TreeListHitInfo info = targetFiles.CalcHitInfo(ClientPos);
				if (info.Node != null && info.Node.Tag != null)
				{
					FileItem fileItem = (FileItem)info.Node.Tag;

					_HintIsShown = true;

					if (_FullPathHint != null)
						_FullPathHint.Hide();

					_FullPathHint.Location = new Point(Cursor.Position.X + 10, Cursor.Position.Y + 10);
					_FullPathHint.Hint = fileItem.FullName;
					_FullPathHint.Show();

					_CurrentNode = info.Node;
				}
			}
		}

		private void trFiles_MouseLeave(object sender, EventArgs e)
		{
			if (_FullPathHint.Visible)
				_FullPathHint.Hide();
		}

		private void trFiles_MouseMove(object sender, MouseEventArgs e)
		{
			// Re-arms Win32 mouse tracking on the tree's handle on every move, because a hover
			// notification is sent only once per TrackMouseEvent call.
			_TrackMouseEventRequestArgs.Window = (HWND)this.trFiles.Handle;
			NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);
			// Hides the hint once the mouse moves more than 5 pixels on either axis from the
			// recorded position. From (100, 50) to (103, 57) the Y change of 7 hides it and
			// records the new position.
			if (_HintIsShown && (_CursorPos.X != -1 || _CursorPos.Y != -1))
			{
				if (Math.Abs(e.X - _CursorPos.X) > 5 ||
					Math.Abs(e.Y - _CursorPos.Y) > 5)
				{
					if (_FullPathHint != null)
						_FullPathHint.Hide();

					_HintIsShown = false;
					_CursorPos = new Point(e.X, e.Y);
				}
			}
			else
				_CursorPos = new Point(e.X, e.Y);
		}

		private void trFiles_DoubleClick(object sender, EventArgs e)
		{
			ActivateSelection();
		}

		/// <summary>
		/// Used only in upper-case filter mode and ranks the nodes in tiers. Items with an
		/// upper-case match rank above those without. Next, items whose UpperCaseLetters equal the
		/// filter text exactly rank higher. Then come items whose name starts with the same
		/// character as the filter (case-sensitive). Ties fall back to retValue.
		/// </summary>
		private void trFiles_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
		{
			if (!_MakeSorting)
				return;

			string upperPattern = edFilter.Text;

			FileItem fileItem1 = e.Node1.Tag as FileItem;
			FileItem fileItem2 = e.Node2.Tag as FileItem;

			if ((fileItem1 == null) && (fileItem2 == null))
			{
				e.Result = 0;
				return;
			}

			if (fileItem1 == null)
			{
				e.Result = -1;
				return;
			}

			if (fileItem2 == null)
			{
				e.Result = 1;
				return;
			}

			// The arguments are in reverse order, Node2 against Node1, and the comparison is
			// case-sensitive.
			int retValue = String.Compare(fileItem2.Name, fileItem1.Name, false);

			if ((fileItem1.NameUpperCaseMatchColl != null) && (fileItem2.NameUpperCaseMatchColl == null))
			{
				e.Result = 1;
				return;
			}

			if ((fileItem1.NameUpperCaseMatchColl == null) && (fileItem2.NameUpperCaseMatchColl != null))
			{
				e.Result = -1;
				return;
			}

			if ((fileItem1.NameUpperCaseMatchColl != null) && (fileItem2.NameUpperCaseMatchColl != null))
			{
				bool item1Upper = (String.Compare(upperPattern, fileItem1.UpperCaseLetters, false) == 0);
				bool item2Upper = (String.Compare(upperPattern, fileItem2.UpperCaseLetters, false) == 0);

				if (item1Upper && item2Upper)
				{
					e.Result = retValue;
					return;
				}

				if (item1Upper && !item2Upper)
				{
					e.Result = 1;
					return;
				}

				if (!item1Upper && item2Upper)
				{
					e.Result = -1;
					return;
				}

				if (!CodeRush.StrUtil.IsNullOrEmpty(upperPattern))
				{
					bool item1SameCase = (!CodeRush.StrUtil.IsNullOrEmpty(fileItem1.Name)) && upperPattern[0] == fileItem1.Name[0];
					bool item2SameCase = (!CodeRush.StrUtil.IsNullOrEmpty(fileItem2.Name)) && upperPattern[0] == fileItem2.Name[0];

					if (item1SameCase == item2SameCase)
					{
						e.Result = retValue;
						return;
					}

					if (item1SameCase && !item2SameCase)
					{
						e.Result = 1;
						return;
					}

					e.Result = -1;
					return;
				}
				else
				{
					e.Result = retValue;
				}
			}
			else
				e.Result = retValue;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			ActivateSelection();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void pMenu_Popup(object sender, EventArgs e)
		{
			// Activation needs an explicit selection, while removal also accepts just the focused
			// node.
			btnActivateFiles.Enabled = (trFiles.Selection.Count > 0);
			btnRemoveSelectedEntriesfromList.Enabled = (trFiles.Selection != null && trFiles.Selection.Count > 0) || (trFiles.FocusedNode != null);

			if (trFiles.Selection != null && trFiles.Selection.Count > 1)
				btnRemoveSelectedEntriesfromList.Caption = @"Remove Selected Entries from List";
			else
				btnRemoveSelectedEntriesfromList.Caption = @"Remove Selected Entry from List";
		}

		/// <summary>
		/// Shows or hides the filter panel and changes the form's height by the panel's height, so
		/// the list keeps its size.
		/// </summary>
		private void btnShowFilter_DownChanged(object sender, ItemClickEventArgs e)
		{
			if (_InnerChanging)
				return;

			bool flag = true;
			bool isViualiable = btnShowFilter.Down;
			if (isViualiable == flag)
			{
				panelFilterTools.Show();
				Height += panelFilterTools.Height;
			}
			else
			{
				panelFilterTools.Hide();
				Height -= panelFilterTools.Height;
			}
		}

		/// <summary>
		/// Same height adjustment as for the filter panel, applied to the date panel.
		/// </summary>
		private void btnShowDateFilter_DownChanged(object sender, ItemClickEventArgs e)
		{
			if (_InnerChanging)
				return;

			bool flag = true;
			bool isViualiable = btnShowDateFilter.Down;
			if (isViualiable == flag)
			{
				panelDateTools.Show();
				Height += panelDateTools.Height;
			}
			else
			{
				panelDateTools.Hide();
				Height -= panelDateTools.Height;
			}
		}

		private void btnShowPath_DownChanged(object sender, ItemClickEventArgs e)
		{
			_ShowFullPath = btnShowPath.Down;
			this.colPath.Visible = _ShowFullPath;
		}

		private void btnShowOptions_ItemClick(object sender, ItemClickEventArgs e)
		{
			CodeRush.Command.Execute(@"Options", @"IDE\Recent Files");
		}

		private void btnRemoveSelectedEntriesfromList_ItemClick(object sender, ItemClickEventArgs e)
		{
			RemoveSelectedEntries();
		}

		private void btnActivateFiles_ItemClick(object sender, ItemClickEventArgs e)
		{
			ActivateSelection();
		}

		private void btnCopyfilefullpaths_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Existence is not checked, so paths of missing files are copied too.
			StringCollection selectedFiles = GetSelectedFileNames(false);
			if (selectedFiles == null || selectedFiles.Count == 0)
				return;

			// Passing true keeps the text on the clipboard after the process exits.
			Clipboard.SetDataObject(CodeRush.StrUtil.JoinLines(selectedFiles, true), true);
		}

		private void pnl_MouseUp(object sender, MouseEventArgs e)
		{
			Panel menuPanel = sender as Panel;
			if (menuPanel == null)
				return;

			// Only a plain right click opens the menu, at the screen position of the mouse.
			if (e.Button == MouseButtons.Right && Control.ModifierKeys == Keys.None)
			{
				pMenu.ShowPopup(Control.MousePosition);
			}
		}

		private void trFiles_MouseUp(object sender, MouseEventArgs e)
		{
			TreeList trList = sender as TreeList;
			if (trList == null)
				return;

			// Same plain right-click rule as for the panels, used for the tree.
			if (e.Button == MouseButtons.Right && Control.ModifierKeys == Keys.None)
			{
				pMenu.ShowPopup(Control.MousePosition);
			}
		}
	}
}
