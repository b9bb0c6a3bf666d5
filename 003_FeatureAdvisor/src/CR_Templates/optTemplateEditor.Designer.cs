using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using System.ComponentModel;


namespace CR_Templates{
	public partial class optTemplateEditor : OptionsPage
	{
		/// <summary>
		/// Builds the page's controls. The three trigger checks share RadioGroupIndex 2, so they
		/// act as one radio group, and most editors report edits through BindingChanged.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(optTemplateEditor));
			this.tlTemplates = new DevExpress.CodeRush.UserControls.TreeListWithInsideMargins();
			this.tlcName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.cmTreeview = new System.Windows.Forms.ContextMenu();
			this.miNewTemplate = new System.Windows.Forms.MenuItem();
			this.miNewRootCategory = new System.Windows.Forms.MenuItem();
			this.miNewCategory = new System.Windows.Forms.MenuItem();
			this.miEnabled = new System.Windows.Forms.MenuItem();
			this.miCreateAlias = new System.Windows.Forms.MenuItem();
			this.miDuplicate = new System.Windows.Forms.MenuItem();
			this.miMoveToRoot = new System.Windows.Forms.MenuItem();
			this.miMoveTo = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.miRename = new System.Windows.Forms.MenuItem();
			this.miInsertAlias0 = new System.Windows.Forms.MenuItem();
			this.miExport = new System.Windows.Forms.MenuItem();
			this.miImport = new System.Windows.Forms.MenuItem();
			this.miEISeparator = new System.Windows.Forms.MenuItem();
			this.miDelete = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.miCopyContext = new System.Windows.Forms.MenuItem();
			this.miPasteContext = new System.Windows.Forms.MenuItem();
			this.miCNSeparator = new System.Windows.Forms.MenuItem();
			this.miCollapseNodes = new System.Windows.Forms.MenuItem();
			this.SelectImages = new System.Windows.Forms.ImageList(this.components);
			this.lblTemplateComment = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.ContextPicker1 = new DevExpress.CodeRush.UserControls.ContextPicker();
			this.lblUseIn1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.grpTrigger = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
			this.rbnSecondaryTrigger = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbnEitherTrigger = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbnPrimaryTrigger = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.btnNewCategory = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.defaultToolTipController1 = new DevExpress.ZenmeRix.Controls.Utils.DefaultToolTipController(this.components);
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.btnSearchDeep = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnBrowseBack = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnBrowseForward = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.edSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.btnDeleteNode = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnNewTemplate = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.lblSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.edExpansion = new DevExpress.ZenmeRix.Controls.Rallador.Windows.Forms.SyntaxBoxControl();
			this.cmEditor = new System.Windows.Forms.ContextMenu();
			this.miInsertAlias = new System.Windows.Forms.MenuItem();
			this.miExtractTemplate = new System.Windows.Forms.MenuItem();
			this.miExpansionUndo = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miInsertCommand = new System.Windows.Forms.MenuItem();
			this.miInsertStringProvider = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.miExpansionCut = new System.Windows.Forms.MenuItem();
			this.miExpansionCopy = new System.Windows.Forms.MenuItem();
			this.miExpansionPaste = new System.Windows.Forms.MenuItem();
			this.miExpansionDelete = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.miExpansionSelectAll = new System.Windows.Forms.MenuItem();
			this.sdExpansion = new DevExpress.ZenmeRix.Controls.Rallador.SourceCode.SyntaxDocument(this.components);
			this.pnlTemplate = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.edDependentNamespaces = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
			this.lblUseIn = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.label6 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.splitter2 = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnLinkedField = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnFinalTarget = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnField = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnLink = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.chkSuppressFormatting = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkIsMultiFile = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.btnBlockAnchor = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnPrevExpansion = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnNextExpansion = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnDeleteExpansion = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnRaisePriority = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnLowerPriority = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.chkCaseSensitiveTemplateName = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.btnNewExpansion = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.edTemplateComment = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.pnlExpansionBorder = new System.Windows.Forms.Panel();
			this.chkSuppressLast = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.btnCmdPaste = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnCmdCursor = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnCmdMarker = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.cmbCommand = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			this.chkAutoSemiColon = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkAutomaticDoubleEquals = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblExpansion = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblCommand = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblTemplate = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.splitter1 = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl();
			this.pnlCategory = new System.Windows.Forms.Panel();
			this.btnTestActionHint = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.cbActionHintColor = new DevExpress.ZenmeRix.Controls.XtraEditors.ColorEdit();
			this.edActionHint = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.memoCategoryComment = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
			this.label1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblCategory = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.tlCatTemplates = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.cmnName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.label2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.label4 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.label8 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.label3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.repositoryItemTextEdit2 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemTextEdit();
			this.actHntTest = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			this.actionHint1 = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			this.SearchTimer = new System.Windows.Forms.Timer(this.components);
			this.dlgSave = new System.Windows.Forms.SaveFileDialog();
			this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tlTemplates)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpTrigger)).BeginInit();
			this.grpTrigger.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.rbnSecondaryTrigger.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnEitherTrigger.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnPrimaryTrigger.Properties)).BeginInit();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edSearch.Properties)).BeginInit();
			this.pnlTemplate.SuspendLayout();
			this.panel4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edDependentNamespaces.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lblUseIn.Properties)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkSuppressFormatting.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIsMultiFile.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkCaseSensitiveTemplateName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edTemplateComment.Properties)).BeginInit();
			this.pnlExpansionBorder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkSuppressLast.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbCommand.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAutoSemiColon.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAutomaticDoubleEquals.Properties)).BeginInit();
			this.pnlCategory.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbActionHintColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edActionHint.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.memoCategoryComment.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tlCatTemplates)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntTest)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actionHint1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// tlTemplates
			// 
			this.tlTemplates.AllowDrop = true;
			this.tlTemplates.Appearance.Row.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.tlTemplates.Appearance.Row.Options.UseFont = true;
			this.tlTemplates.Appearance.SelectedRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.tlTemplates.Appearance.SelectedRow.Options.UseFont = true;
			this.tlTemplates.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
																									   this.tlcName});
			this.tlTemplates.ContextMenu = this.cmTreeview;
			this.tlTemplates.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlTemplates.LeftMargin = 2;
			this.tlTemplates.Location = new System.Drawing.Point(0, 52);
			this.tlTemplates.Name = "tlTemplates";
			this.tlTemplates.OptionsBehavior.AutoNodeHeight = false;
			this.tlTemplates.OptionsBehavior.DragNodes = true;
			this.tlTemplates.OptionsBehavior.EnterMovesNextColumn = true;
			this.tlTemplates.OptionsBehavior.ExpandNodeOnDrag = false;
			this.tlTemplates.OptionsBehavior.KeepSelectedOnClick = false;
			this.tlTemplates.OptionsBehavior.ShowToolTips = false;
			this.tlTemplates.OptionsBehavior.SmartMouseHover = false;
			this.tlTemplates.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.tlTemplates.OptionsView.ShowButtons = false;
			this.tlTemplates.OptionsView.ShowColumns = false;
			this.tlTemplates.OptionsView.ShowHorzLines = false;
			this.tlTemplates.OptionsView.ShowIndicator = false;
			this.tlTemplates.OptionsView.ShowRoot = false;
			this.tlTemplates.OptionsView.ShowVertLines = false;
			this.tlTemplates.SelectImageList = this.SelectImages;
			this.tlTemplates.Size = new System.Drawing.Size(160, 428);
			this.tlTemplates.StateImageList = this.Images16x16;
			this.tlTemplates.TabIndex = 0;
			this.tlTemplates.TopMargin = 0;
			this.tlTemplates.GetSelectImage += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetSelectImageEventHandler(this.tlTemplates_GetSelectImage);
			this.tlTemplates.BeforeExpand += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeExpandEventHandler(this.tlTemplates_BeforeExpand);
			this.tlTemplates.BeforeCollapse += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeCollapseEventHandler(this.tlTemplates_BeforeCollapse);
			this.tlTemplates.BeforeDragNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeDragNodeEventHandler(this.tlTemplates_BeforeDragNode);
			this.tlTemplates.AfterFocusNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlTemplates_AfterFocusNode);
			this.tlTemplates.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlTemplates_FocusedNodeChanged);
			this.tlTemplates.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.tlTemplates_CompareNodeValues);
			this.tlTemplates.CalcNodeDragImageIndex += new DevExpress.ZenmeRix.Controls.XtraTreeList.CalcNodeDragImageIndexEventHandler(this.tlTemplates_CalcNodeDragImageIndex);
			this.tlTemplates.ShownEditor += new System.EventHandler(this.tlTemplates_ShownEditor);
			this.tlTemplates.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlTemplates_CustomDrawNodeCell);
			this.tlTemplates.CustomDrawNodeImages += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeImagesEventHandler(this.tlTemplates_CustomDrawNodeImages);
			this.tlTemplates.CellValueChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.CellValueChangedEventHandler(this.tlTemplates_CellValueChanged);
			this.tlTemplates.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.tlTemplates_ShowingEditor);
			this.tlTemplates.DragDrop += new System.Windows.Forms.DragEventHandler(this.tlTemplates_DragDrop);
			this.tlTemplates.DragOver += new System.Windows.Forms.DragEventHandler(this.tlTemplates_DragOver);
			this.tlTemplates.DoubleClick += new System.EventHandler(this.tlTemplates_DoubleClick);
			this.tlTemplates.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tlTemplates_KeyUp);
			this.tlTemplates.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tlTemplates_MouseDown);
			this.tlTemplates.MouseLeave += new System.EventHandler(this.tlTemplates_MouseLeave);
			this.tlTemplates.MouseHover += new System.EventHandler(this.tlTemplates_MouseHover);
			this.tlTemplates.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tlTemplates_MouseMove);
			// 
			// tlcName
			// 
			this.tlcName.Caption = "Name";
			this.tlcName.FieldName = "Name";
			this.tlcName.MinWidth = 49;
			this.tlcName.Name = "tlcName";
			this.tlcName.OptionsColumn.AllowMove = false;
			this.tlcName.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.tlcName.OptionsColumn.AllowSize = false;
			this.tlcName.OptionsColumn.ShowInCustomizationForm = false;
			this.tlcName.Visible = true;
			this.tlcName.VisibleIndex = 0;
			this.tlcName.Width = 161;
			// 
			// cmTreeview
			// 
			this.cmTreeview.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.miNewTemplate,
																					   this.miNewRootCategory,
																					   this.miNewCategory,
																					   this.miEnabled,
																					   this.miCreateAlias,
																					   this.miDuplicate,
																					   this.miMoveToRoot,
																					   this.miMoveTo,
																					   this.miRename,
																					   this.miInsertAlias0,
																					   this.miExport,
																					   this.miImport,
																					   this.miEISeparator,
																					   this.miDelete,
																					   this.menuItem5,
																					   this.miCopyContext,
																					   this.miPasteContext,
																					   this.miCNSeparator,
																					   this.miCollapseNodes});
			this.cmTreeview.Popup += new System.EventHandler(this.cmTreeview_Popup);
			// 
			// miNewTemplate
			// 
			this.miNewTemplate.Index = 0;
			this.miNewTemplate.Text = "New Template...";
			this.miNewTemplate.Click += new System.EventHandler(this.btnNewTemplate_Click);
			// 
			// miNewRootCategory
			// 
			this.miNewRootCategory.Index = 1;
			this.miNewRootCategory.Text = "New Root Category...";
			this.miNewRootCategory.Click += new System.EventHandler(this.miNewRootCategory_Click);
			// 
			// miNewCategory
			// 
			this.miNewCategory.Index = 2;
			this.miNewCategory.Text = "New Category...";
			this.miNewCategory.Click += new System.EventHandler(this.btnNewCategory_Click);
			// 
			// miEnabled
			// 
			this.miEnabled.Index = 3;
			this.miEnabled.Text = "Enabled";
			this.miEnabled.Click += new System.EventHandler(this.miEnabled_Click);
			// 
			// miCreateAlias
			// 
			this.miCreateAlias.Index = 4;
			this.miCreateAlias.Text = "Create alias...";
			this.miCreateAlias.Click += new System.EventHandler(this.miCreateAlias_Click);
			// 
			// miDuplicate
			// 
			this.miDuplicate.Index = 5;
			this.miDuplicate.Text = "Create duplicate...";
			this.miDuplicate.Click += new System.EventHandler(this.miDuplicate_Click);
			// 
			// miMoveToRoot
			// 
			this.miMoveToRoot.Index = 6;
			this.miMoveToRoot.Text = "Move to Root";
			this.miMoveToRoot.Click += new System.EventHandler(this.miMoveToRoot_Click);
			// 
			// miMoveTo
			// 
			this.miMoveTo.Index = 7;
			this.miMoveTo.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItem2});
			this.miMoveTo.Text = "Move To";
			this.miMoveTo.Popup += new System.EventHandler(this.miMoveTo_Popup);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "asfd";
			// 
			// miRename
			// 
			this.miRename.Index = 8;
			this.miRename.Text = "Rename...";
			this.miRename.Visible = false;
			this.miRename.Click += new System.EventHandler(this.miRename_Click);
			// 
			// miInsertAlias0
			// 
			this.miInsertAlias0.Index = 9;
			this.miInsertAlias0.Text = "-";
			// 
			// miExport
			// 
			this.miExport.Index = 10;
			this.miExport.Text = "Export Folder...";
			this.miExport.Click += new System.EventHandler(this.miExport_Click);
			// 
			// miImport
			// 
			this.miImport.Index = 11;
			this.miImport.Text = "Import Templates...";
			this.miImport.Click += new System.EventHandler(this.miImport_Click);
			// 
			// miEISeparator
			// 
			this.miEISeparator.Index = 12;
			this.miEISeparator.Text = "-";
			// 
			// miDelete
			// 
			this.miDelete.Index = 13;
			this.miDelete.Text = "Delete";
			this.miDelete.Click += new System.EventHandler(this.btnDeleteNode_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 14;
			this.menuItem5.Text = "-";
			// 
			// miCopyContext
			// 
			this.miCopyContext.Index = 15;
			this.miCopyContext.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftC;
			this.miCopyContext.Text = "Copy Context";
			this.miCopyContext.Click += new System.EventHandler(this.miCopyContext_Click);
			// 
			// miPasteContext
			// 
			this.miPasteContext.Index = 16;
			this.miPasteContext.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftV;
			this.miPasteContext.Text = "Paste Context";
			this.miPasteContext.Click += new System.EventHandler(this.miPasteContext_Click);
			// 
			// miCNSeparator
			// 
			this.miCNSeparator.Index = 17;
			this.miCNSeparator.Text = "-";
			// 
			// miCollapseNodes
			// 
			this.miCollapseNodes.Index = 18;
			this.miCollapseNodes.Text = "Collapse all nodes";
			this.miCollapseNodes.Click += new System.EventHandler(this.miCollapseNodes_Click);
			// 
			// SelectImages
			// 
			this.SelectImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SelectImages.ImageStream")));
			this.SelectImages.TransparentColor = System.Drawing.Color.Lime;
			this.SelectImages.Images.SetKeyName(0, "");
			this.SelectImages.Images.SetKeyName(1, "");
			this.SelectImages.Images.SetKeyName(2, "");
			this.SelectImages.Images.SetKeyName(3, "");
			this.SelectImages.Images.SetKeyName(4, "");
			this.SelectImages.Images.SetKeyName(5, "");
			this.SelectImages.Images.SetKeyName(6, "");
			this.SelectImages.Images.SetKeyName(7, "");
			// 
			// lblTemplateComment
			// 
			this.lblTemplateComment.Location = new System.Drawing.Point(0, 32);
			this.lblTemplateComment.Name = "lblTemplateComment";
			this.lblTemplateComment.Size = new System.Drawing.Size(49, 13);
			this.lblTemplateComment.TabIndex = 2;
			this.lblTemplateComment.Text = "&Comment:";
			// 
			// ContextPicker1
			// 
			this.defaultToolTipController1.SetAllowHtmlText(this.ContextPicker1, DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default);
			this.ContextPicker1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.ContextPicker1.HintDisplayTime = 6000;
			this.ContextPicker1.HintWindowWidth = 200;
			this.ContextPicker1.LegendBackground = System.Drawing.SystemColors.Window;
			this.ContextPicker1.LegendFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.ContextPicker1.Location = new System.Drawing.Point(0, 24);
			this.ContextPicker1.Name = "ContextPicker1";
			this.ContextPicker1.RootContext = "";
			this.ContextPicker1.ShowHint = true;
			this.ContextPicker1.ShowLegend = true;
			this.ContextPicker1.Size = new System.Drawing.Size(361, 115);
			this.ContextPicker1.TabIndex = 2;
			this.ContextPicker1.CheckStateChanged += new System.EventHandler(this.BindingChanged);
			// 
			// lblUseIn1
			// 
			this.lblUseIn1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblUseIn1.Location = new System.Drawing.Point(0, 6);
			this.lblUseIn1.Name = "lblUseIn1";
			this.lblUseIn1.Size = new System.Drawing.Size(22, 13);
			this.lblUseIn1.TabIndex = 0;
			this.lblUseIn1.Text = "Use:";
			// 
			// grpTrigger
			// 
			this.defaultToolTipController1.SetAllowHtmlText(this.grpTrigger, DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default);
			this.grpTrigger.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.grpTrigger.Controls.Add(this.rbnSecondaryTrigger);
			this.grpTrigger.Controls.Add(this.rbnEitherTrigger);
			this.grpTrigger.Controls.Add(this.rbnPrimaryTrigger);
			this.grpTrigger.Location = new System.Drawing.Point(0, 144);
			this.grpTrigger.Name = "grpTrigger";
			this.grpTrigger.Size = new System.Drawing.Size(216, 80);
			this.grpTrigger.TabIndex = 3;
			this.grpTrigger.Text = "&Trigger this template with";
			this.defaultToolTipController1.SetToolTip(this.grpTrigger, "The key or keys that will trigger this template.");
			// 
			// rbnSecondaryTrigger
			// 
			this.rbnSecondaryTrigger.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.rbnSecondaryTrigger.Location = new System.Drawing.Point(8, 34);
			this.rbnSecondaryTrigger.Name = "rbnSecondaryTrigger";
			this.rbnSecondaryTrigger.Properties.Caption = "Secondary key (shift+space)";
			this.rbnSecondaryTrigger.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbnSecondaryTrigger.Properties.RadioGroupIndex = 2;
			this.rbnSecondaryTrigger.Size = new System.Drawing.Size(201, 19);
			this.rbnSecondaryTrigger.TabIndex = 1;
			this.rbnSecondaryTrigger.TabStop = false;
			this.rbnSecondaryTrigger.CheckedChanged += new System.EventHandler(this.BindingChanged);
			// 
			// rbnEitherTrigger
			// 
			this.rbnEitherTrigger.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.rbnEitherTrigger.Location = new System.Drawing.Point(8, 55);
			this.rbnEitherTrigger.Name = "rbnEitherTrigger";
			this.rbnEitherTrigger.Properties.Caption = "Either key";
			this.rbnEitherTrigger.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbnEitherTrigger.Properties.RadioGroupIndex = 2;
			this.rbnEitherTrigger.Size = new System.Drawing.Size(135, 19);
			this.rbnEitherTrigger.TabIndex = 2;
			this.rbnEitherTrigger.TabStop = false;
			this.rbnEitherTrigger.CheckedChanged += new System.EventHandler(this.BindingChanged);
			// 
			// rbnPrimaryTrigger
			// 
			this.rbnPrimaryTrigger.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.rbnPrimaryTrigger.Location = new System.Drawing.Point(8, 15);
			this.rbnPrimaryTrigger.Name = "rbnPrimaryTrigger";
			this.rbnPrimaryTrigger.Properties.Caption = "Primary key (space)";
			this.rbnPrimaryTrigger.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbnPrimaryTrigger.Properties.RadioGroupIndex = 2;
			this.rbnPrimaryTrigger.Size = new System.Drawing.Size(199, 19);
			this.rbnPrimaryTrigger.TabIndex = 0;
			this.rbnPrimaryTrigger.TabStop = false;
			this.rbnPrimaryTrigger.CheckedChanged += new System.EventHandler(this.BindingChanged);
			// 
			// btnNewCategory
			// 
			this.btnNewCategory.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnNewCategory.Appearance.Options.UseBackColor = true;
			this.btnNewCategory.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnNewCategory.ImageIndex = 393;
			this.btnNewCategory.ImageList = this.Images16x16;
			this.btnNewCategory.Location = new System.Drawing.Point(3, 28);
			this.btnNewCategory.Name = "btnNewCategory";
			this.btnNewCategory.Size = new System.Drawing.Size(22, 22);
			this.btnNewCategory.TabIndex = 4;
			this.btnNewCategory.ToolTip = "New Category";
			this.btnNewCategory.ToolTipController = this.defaultToolTipController1.DefaultController;
			this.btnNewCategory.Click += new System.EventHandler(this.btnNewCategory_Click);
			// 
			// defaultToolTipController1
			// 
			this.defaultToolTipController1.DefaultController.ToolTipType = DevExpress.ZenmeRix.Controls.Utils.ToolTipType.Standard;
			// 
			// panel2
			// 
			this.defaultToolTipController1.SetAllowHtmlText(this.panel2, DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default);
			this.panel2.Controls.Add(this.tlTemplates);
			this.panel2.Controls.Add(this.panel3);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(160, 480);
			this.panel2.TabIndex = 0;
			// 
			// panel3
			// 
			this.defaultToolTipController1.SetAllowHtmlText(this.panel3, DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default);
			this.panel3.Controls.Add(this.btnSearchDeep);
			this.panel3.Controls.Add(this.btnBrowseBack);
			this.panel3.Controls.Add(this.btnBrowseForward);
			this.panel3.Controls.Add(this.edSearch);
			this.panel3.Controls.Add(this.btnDeleteNode);
			this.panel3.Controls.Add(this.btnNewCategory);
			this.panel3.Controls.Add(this.btnSearch);
			this.panel3.Controls.Add(this.btnNewTemplate);
			this.panel3.Controls.Add(this.lblSearch);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(160, 52);
			this.panel3.TabIndex = 1;
			// 
			// btnSearchDeep
			// 
			this.btnSearchDeep.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSearchDeep.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnSearchDeep.Appearance.Options.UseBackColor = true;
			this.btnSearchDeep.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnSearchDeep.ImageIndex = 455;
			this.btnSearchDeep.ImageList = this.Images16x16;
			this.btnSearchDeep.Location = new System.Drawing.Point(136, 4);
			this.btnSearchDeep.Name = "btnSearchDeep";
			this.btnSearchDeep.Size = new System.Drawing.Size(22, 22);
			this.btnSearchDeep.TabIndex = 3;
			this.btnSearchDeep.ToolTip = "Find text inside templates.";
			this.btnSearchDeep.Click += new System.EventHandler(this.btnSearchDeep_Click);
			// 
			// btnBrowseBack
			// 
			this.btnBrowseBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowseBack.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnBrowseBack.Appearance.Options.UseBackColor = true;
			this.btnBrowseBack.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnBrowseBack.ImageIndex = 25;
			this.btnBrowseBack.ImageList = this.Images16x16;
			this.btnBrowseBack.Location = new System.Drawing.Point(114, 30);
			this.btnBrowseBack.Name = "btnBrowseBack";
			this.btnBrowseBack.Size = new System.Drawing.Size(20, 20);
			this.btnBrowseBack.TabIndex = 7;
			this.btnBrowseBack.ToolTip = "Browse back";
			this.btnBrowseBack.Click += new System.EventHandler(this.btnBrowseBack_Click);
			// 
			// btnBrowseForward
			// 
			this.btnBrowseForward.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowseForward.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnBrowseForward.Appearance.Options.UseBackColor = true;
			this.btnBrowseForward.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnBrowseForward.ImageIndex = 23;
			this.btnBrowseForward.ImageList = this.Images16x16;
			this.btnBrowseForward.Location = new System.Drawing.Point(136, 30);
			this.btnBrowseForward.Name = "btnBrowseForward";
			this.btnBrowseForward.Size = new System.Drawing.Size(20, 20);
			this.btnBrowseForward.TabIndex = 9;
			this.btnBrowseForward.ToolTip = "Browse forward";
			this.btnBrowseForward.Click += new System.EventHandler(this.btnBrowseForward_Click);
			// 
			// edSearch
			// 
			this.edSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edSearch.EditValue = "";
			this.edSearch.Location = new System.Drawing.Point(58, 5);
			this.edSearch.Name = "edSearch";
			this.edSearch.Size = new System.Drawing.Size(54, 20);
			this.edSearch.TabIndex = 1;
			this.edSearch.TextChanged += new System.EventHandler(this.edSearch_TextChanged);
			// 
			// btnDeleteNode
			// 
			this.btnDeleteNode.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnDeleteNode.Appearance.Options.UseBackColor = true;
			this.btnDeleteNode.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnDeleteNode.ImageIndex = 244;
			this.btnDeleteNode.ImageList = this.Images16x16;
			this.btnDeleteNode.Location = new System.Drawing.Point(51, 28);
			this.btnDeleteNode.Name = "btnDeleteNode";
			this.btnDeleteNode.Size = new System.Drawing.Size(22, 22);
			this.btnDeleteNode.TabIndex = 5;
			this.btnDeleteNode.ToolTip = "Delete";
			this.btnDeleteNode.Click += new System.EventHandler(this.btnDeleteNode_Click);
			// 
			// btnSearch
			// 
			this.btnSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSearch.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnSearch.Appearance.Options.UseBackColor = true;
			this.btnSearch.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnSearch.ImageIndex = 388;
			this.btnSearch.ImageList = this.Images16x16;
			this.btnSearch.Location = new System.Drawing.Point(112, 4);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Size = new System.Drawing.Size(22, 22);
			this.btnSearch.TabIndex = 2;
			this.btnSearch.ToolTip = "Find next template starting with the specified text.";
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// 
			// btnNewTemplate
			// 
			this.btnNewTemplate.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnNewTemplate.Appearance.Options.UseBackColor = true;
			this.btnNewTemplate.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnNewTemplate.ImageIndex = 456;
			this.btnNewTemplate.ImageList = this.Images16x16;
			this.btnNewTemplate.Location = new System.Drawing.Point(26, 28);
			this.btnNewTemplate.Name = "btnNewTemplate";
			this.btnNewTemplate.Size = new System.Drawing.Size(24, 22);
			this.btnNewTemplate.TabIndex = 4;
			this.btnNewTemplate.ToolTip = "New Template";
			this.btnNewTemplate.Click += new System.EventHandler(this.btnNewTemplate_Click);
			// 
			// lblSearch
			// 
			this.lblSearch.Location = new System.Drawing.Point(8, 8);
			this.lblSearch.Name = "lblSearch";
			this.lblSearch.Size = new System.Drawing.Size(37, 13);
			this.lblSearch.TabIndex = 0;
			this.lblSearch.Text = "&Search:";
			// 
			// edExpansion
			// 
			this.edExpansion.ActiveView = DevExpress.ZenmeRix.Controls.Rallador.Windows.Forms.SyntaxBox.ActiveView.BottomRight;
			this.defaultToolTipController1.SetAllowHtmlText(this.edExpansion, DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default);
			this.edExpansion.AutoListPosition = null;
			this.edExpansion.AutoListSelectedText = "a123";
			this.edExpansion.AutoListVisible = false;
			this.edExpansion.BackColor = System.Drawing.Color.White;
			this.edExpansion.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.edExpansion.BracketMatching = false;
			this.edExpansion.ChildBorderStyle = DevExpress.ZenmeRix.Controls.Rallador.Windows.Forms.BorderStyle.None;
			this.edExpansion.ContextMenu = this.cmEditor;
			this.edExpansion.CopyAsRTF = false;
			this.edExpansion.Dock = System.Windows.Forms.DockStyle.Fill;
			this.edExpansion.Document = this.sdExpansion;
			this.edExpansion.FontName = "Courier new";
			this.edExpansion.InfoTipCount = 1;
			this.edExpansion.InfoTipPosition = null;
			this.edExpansion.InfoTipSelectedIndex = 1;
			this.edExpansion.InfoTipVisible = false;
			this.edExpansion.Location = new System.Drawing.Point(1, 1);
			this.edExpansion.LockCursorUpdate = false;
			this.edExpansion.Name = "edExpansion";
			this.edExpansion.ShowGutterMargin = false;
			this.edExpansion.ShowLineNumbers = false;
			this.edExpansion.Size = new System.Drawing.Size(358, 98);
			this.edExpansion.SmoothScroll = false;
			this.edExpansion.SplitviewH = -4;
			this.edExpansion.SplitviewV = -4;
			this.edExpansion.TabGuideColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(243)), ((System.Byte)(234)));
			this.edExpansion.TabIndex = 0;
			this.edExpansion.TabSize = 2;
			this.edExpansion.WhitespaceColor = System.Drawing.SystemColors.ControlDark;
			this.edExpansion.TextChanged += new System.EventHandler(this.BindingChanged);
			this.edExpansion.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edExpansion_KeyDown);
			// 
			// cmEditor
			// 
			this.cmEditor.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.miInsertAlias,
																					 this.miExtractTemplate,
																					 this.miExpansionUndo,
																					 this.menuItem1,
																					 this.miInsertCommand,
																					 this.miInsertStringProvider,
																					 this.menuItem4,
																					 this.miExpansionCut,
																					 this.miExpansionCopy,
																					 this.miExpansionPaste,
																					 this.miExpansionDelete,
																					 this.menuItem3,
																					 this.miExpansionSelectAll});
			this.cmEditor.Popup += new System.EventHandler(this.cmExpansion_Popup);
			// 
			// miInsertAlias
			// 
			this.miInsertAlias.Index = 0;
			this.miInsertAlias.Text = "Insert Alias...";
			this.miInsertAlias.Click += new System.EventHandler(this.miInsertAlias_Click);
			// 
			// miExtractTemplate
			// 
			this.miExtractTemplate.Index = 1;
			this.miExtractTemplate.Text = "Extract Template...";
			this.miExtractTemplate.Click += new System.EventHandler(this.miExtractTemplate_Click);
			// 
			// miExpansionUndo
			// 
			this.miExpansionUndo.Index = 2;
			this.miExpansionUndo.Text = "Undo";
			this.miExpansionUndo.Click += new System.EventHandler(this.miExpansionUndo_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 3;
			this.menuItem1.Text = "-";
			// 
			// miInsertCommand
			// 
			this.miInsertCommand.Index = 4;
			this.miInsertCommand.Text = "Insert Comand";
			// 
			// miInsertStringProvider
			// 
			this.miInsertStringProvider.Index = 5;
			this.miInsertStringProvider.Text = "Insert StringProvider";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 6;
			this.menuItem4.Text = "-";
			// 
			// miExpansionCut
			// 
			this.miExpansionCut.Index = 7;
			this.miExpansionCut.Text = "Cut";
			this.miExpansionCut.Click += new System.EventHandler(this.miExpansionCut_Click);
			// 
			// miExpansionCopy
			// 
			this.miExpansionCopy.Index = 8;
			this.miExpansionCopy.Text = "Copy";
			this.miExpansionCopy.Click += new System.EventHandler(this.miExpansionCopy_Click);
			// 
			// miExpansionPaste
			// 
			this.miExpansionPaste.Index = 9;
			this.miExpansionPaste.Text = "Paste";
			this.miExpansionPaste.Click += new System.EventHandler(this.miExpansionPaste_Click);
			// 
			// miExpansionDelete
			// 
			this.miExpansionDelete.Index = 10;
			this.miExpansionDelete.Text = "Delete";
			this.miExpansionDelete.Click += new System.EventHandler(this.miExpansionDelete_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 11;
			this.menuItem3.Text = "-";
			// 
			// miExpansionSelectAll
			// 
			this.miExpansionSelectAll.Index = 12;
			this.miExpansionSelectAll.Text = "Select All";
			this.miExpansionSelectAll.Click += new System.EventHandler(this.miExpansionSelectAll_Click);
			// 
			// sdExpansion
			// 
			this.sdExpansion.Folding = false;
			this.sdExpansion.Lines = new string[] {""};
			this.sdExpansion.MaxUndoBufferSize = 1000;
			this.sdExpansion.Modified = false;
			this.sdExpansion.UndoStep = 0;
			// 
			// pnlTemplate
			// 
			this.defaultToolTipController1.SetAllowHtmlText(this.pnlTemplate, DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default);
			this.pnlTemplate.Controls.Add(this.panel4);
			this.pnlTemplate.Controls.Add(this.splitter2);
			this.pnlTemplate.Controls.Add(this.panel1);
			this.pnlTemplate.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnlTemplate.Location = new System.Drawing.Point(172, 0);
			this.pnlTemplate.Name = "pnlTemplate";
			this.pnlTemplate.Size = new System.Drawing.Size(361, 480);
			this.pnlTemplate.TabIndex = 2;
			// 
			// panel4
			// 
			this.defaultToolTipController1.SetAllowHtmlText(this.panel4, DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default);
			this.panel4.Controls.Add(this.ContextPicker1);
			this.panel4.Controls.Add(this.grpTrigger);
			this.panel4.Controls.Add(this.edDependentNamespaces);
			this.panel4.Controls.Add(this.lblUseIn);
			this.panel4.Controls.Add(this.lblUseIn1);
			this.panel4.Controls.Add(this.label6);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.Location = new System.Drawing.Point(0, 256);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(361, 224);
			this.panel4.TabIndex = 1;
			// 
			// edDependentNamespaces
			// 
			this.edDependentNamespaces.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edDependentNamespaces.Location = new System.Drawing.Point(220, 158);
			this.edDependentNamespaces.Name = "edDependentNamespaces";
			this.edDependentNamespaces.Properties.WordWrap = false;
			this.edDependentNamespaces.Size = new System.Drawing.Size(140, 66);
			this.edDependentNamespaces.TabIndex = 5;
			this.edDependentNamespaces.ToolTip = "List any namespaces that are required for this template expansion.";
			this.edDependentNamespaces.TextChanged += new System.EventHandler(this.BindingChanged);
			// 
			// lblUseIn
			// 
			this.lblUseIn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblUseIn.EditValue = "textEdit1";
			this.lblUseIn.Location = new System.Drawing.Point(32, 4);
			this.lblUseIn.Name = "lblUseIn";
			this.lblUseIn.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.lblUseIn.Properties.ReadOnly = true;
			this.lblUseIn.Size = new System.Drawing.Size(328, 18);
			this.lblUseIn.TabIndex = 1;
			this.lblUseIn.TabStop = false;
			// 
			// label6
			// 
			this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label6.Location = new System.Drawing.Point(220, 142);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(120, 13);
			this.label6.TabIndex = 4;
			this.label6.Text = "Dependent &Namespaces:";
			// 
			// splitter2
			// 
			this.defaultToolTipController1.SetAllowHtmlText(this.splitter2, DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default);
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter2.Location = new System.Drawing.Point(0, 244);
			this.splitter2.MinExtra = 190;
			this.splitter2.MinSize = 200;
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(361, 12);
			this.splitter2.TabIndex = 0;
			this.splitter2.TabStop = false;
			this.splitter2.Paint += new System.Windows.Forms.PaintEventHandler(this.splitter2_Paint);
			// 
			// panel1
			// 
			this.defaultToolTipController1.SetAllowHtmlText(this.panel1, DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default);
			this.panel1.Controls.Add(this.btnLinkedField);
			this.panel1.Controls.Add(this.btnFinalTarget);
			this.panel1.Controls.Add(this.btnField);
			this.panel1.Controls.Add(this.btnLink);
			this.panel1.Controls.Add(this.chkSuppressFormatting);
			this.panel1.Controls.Add(this.chkIsMultiFile);
			this.panel1.Controls.Add(this.btnBlockAnchor);
			this.panel1.Controls.Add(this.btnPrevExpansion);
			this.panel1.Controls.Add(this.btnNextExpansion);
			this.panel1.Controls.Add(this.lblTemplateComment);
			this.panel1.Controls.Add(this.btnDeleteExpansion);
			this.panel1.Controls.Add(this.btnRaisePriority);
			this.panel1.Controls.Add(this.btnLowerPriority);
			this.panel1.Controls.Add(this.chkCaseSensitiveTemplateName);
			this.panel1.Controls.Add(this.btnNewExpansion);
			this.panel1.Controls.Add(this.edTemplateComment);
			this.panel1.Controls.Add(this.pnlExpansionBorder);
			this.panel1.Controls.Add(this.chkSuppressLast);
			this.panel1.Controls.Add(this.btnCmdPaste);
			this.panel1.Controls.Add(this.btnCmdCursor);
			this.panel1.Controls.Add(this.btnCmdMarker);
			this.panel1.Controls.Add(this.cmbCommand);
			this.panel1.Controls.Add(this.chkAutoSemiColon);
			this.panel1.Controls.Add(this.chkAutomaticDoubleEquals);
			this.panel1.Controls.Add(this.lblExpansion);
			this.panel1.Controls.Add(this.lblCommand);
			this.panel1.Controls.Add(this.lblTemplate);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(361, 244);
			this.panel1.TabIndex = 0;
			// 
			// btnLinkedField
			// 
			this.btnLinkedField.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnLinkedField.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnLinkedField.Appearance.Options.UseBackColor = true;
			this.btnLinkedField.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnLinkedField.ImageIndex = 120;
			this.btnLinkedField.ImageList = this.Images16x16;
			this.btnLinkedField.Location = new System.Drawing.Point(150, 176);
			this.btnLinkedField.Name = "btnLinkedField";
			this.btnLinkedField.Size = new System.Drawing.Size(22, 22);
			this.btnLinkedField.TabIndex = 16;
			this.btnLinkedField.ToolTip = "Insert a Link command surrounded by FieldStart and FieldEnd commands, for when y" +
				"ou need a field with contents that are also linked.";
			this.btnLinkedField.Click += new System.EventHandler(this.btnLinkedField_Click);
			// 
			// btnFinalTarget
			// 
			this.btnFinalTarget.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnFinalTarget.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnFinalTarget.Appearance.Options.UseBackColor = true;
			this.btnFinalTarget.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnFinalTarget.ImageIndex = 122;
			this.btnFinalTarget.ImageList = this.Images16x16;
			this.btnFinalTarget.Location = new System.Drawing.Point(178, 176);
			this.btnFinalTarget.Name = "btnFinalTarget";
			this.btnFinalTarget.Size = new System.Drawing.Size(22, 22);
			this.btnFinalTarget.TabIndex = 17;
			this.btnFinalTarget.ToolTip = "Insert a FinalTarget command, which marks the last place for the caret for templ" +
				"ates with Fields. ";
			this.btnFinalTarget.Click += new System.EventHandler(this.btnFinalTarget_Click);
			// 
			// btnField
			// 
			this.btnField.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnField.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnField.Appearance.Options.UseBackColor = true;
			this.btnField.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnField.ImageIndex = 121;
			this.btnField.ImageList = this.Images16x16;
			this.btnField.Location = new System.Drawing.Point(124, 176);
			this.btnField.Name = "btnField";
			this.btnField.Size = new System.Drawing.Size(22, 22);
			this.btnField.TabIndex = 15;
			this.btnField.ToolTip = @"Insert a Field command. Fields specify parts of the template that are likely to change. When a field is active (being edited), and the developer presses Enter, the next field is activated. ";
			this.btnField.Click += new System.EventHandler(this.btnField_Click);
			// 
			// btnLink
			// 
			this.btnLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnLink.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnLink.Appearance.Options.UseBackColor = true;
			this.btnLink.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnLink.ImageIndex = 119;
			this.btnLink.ImageList = this.Images16x16;
			this.btnLink.Location = new System.Drawing.Point(96, 176);
			this.btnLink.Name = "btnLink";
			this.btnLink.Size = new System.Drawing.Size(22, 22);
			this.btnLink.TabIndex = 14;
			this.btnLink.ToolTip = "Insert a Link command to link text passed as a parameter to other Links with the" +
				" same parameter.";
			this.btnLink.Click += new System.EventHandler(this.btnLink_Click);
			// 
			// chkSuppressFormatting
			// 
			this.chkSuppressFormatting.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkSuppressFormatting.Location = new System.Drawing.Point(340, 204);
			this.chkSuppressFormatting.Name = "chkSuppressFormatting";
			this.chkSuppressFormatting.Properties.Caption = "Suppress formatting";
			this.chkSuppressFormatting.Size = new System.Drawing.Size(184, 19);
			this.chkSuppressFormatting.TabIndex = 22;
			this.chkSuppressFormatting.CheckStateChanged += new System.EventHandler(this.BindingChanged);
			// 
			// chkIsMultiFile
			// 
			this.chkIsMultiFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkIsMultiFile.Location = new System.Drawing.Point(218, 224);
			this.chkIsMultiFile.Name = "chkIsMultiFile";
			this.chkIsMultiFile.Properties.Caption = "Multi-file template";
			this.chkIsMultiFile.Size = new System.Drawing.Size(184, 19);
			this.chkIsMultiFile.TabIndex = 24;
			this.chkIsMultiFile.CheckStateChanged += new System.EventHandler(this.BindingChanged);
			// 
			// btnBlockAnchor
			// 
			this.btnBlockAnchor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnBlockAnchor.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnBlockAnchor.Appearance.Options.UseBackColor = true;
			this.btnBlockAnchor.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnBlockAnchor.ImageIndex = 123;
			this.btnBlockAnchor.ImageList = this.Images16x16;
			this.btnBlockAnchor.Location = new System.Drawing.Point(44, 176);
			this.btnBlockAnchor.Name = "btnBlockAnchor";
			this.btnBlockAnchor.Size = new System.Drawing.Size(22, 22);
			this.btnBlockAnchor.TabIndex = 12;
			this.btnBlockAnchor.ToolTip = "Insert a BlockAnchor command (code is selected from this marker to the caret). On" +
				"ly one BlockAnchor command is valid per template expansion.";
			this.btnBlockAnchor.Click += new System.EventHandler(this.btnBlockAnchor_Click);
			// 
			// btnPrevExpansion
			// 
			this.btnPrevExpansion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPrevExpansion.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnPrevExpansion.Appearance.Options.UseBackColor = true;
			this.btnPrevExpansion.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnPrevExpansion.ImageIndex = 7;
			this.btnPrevExpansion.ImageList = this.Images16x16;
			this.btnPrevExpansion.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleLeft;
			this.btnPrevExpansion.Location = new System.Drawing.Point(236, 52);
			this.btnPrevExpansion.Name = "btnPrevExpansion";
			this.btnPrevExpansion.Size = new System.Drawing.Size(20, 20);
			this.btnPrevExpansion.TabIndex = 5;
			this.btnPrevExpansion.ToolTip = "Show previous alternate expansion for this template.";
			this.btnPrevExpansion.Click += new System.EventHandler(this.btnPrevExpansion_Click);
			// 
			// btnNextExpansion
			// 
			this.btnNextExpansion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNextExpansion.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnNextExpansion.Appearance.Options.UseBackColor = true;
			this.btnNextExpansion.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnNextExpansion.ImageIndex = 8;
			this.btnNextExpansion.ImageList = this.Images16x16;
			this.btnNextExpansion.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleLeft;
			this.btnNextExpansion.Location = new System.Drawing.Point(256, 52);
			this.btnNextExpansion.Name = "btnNextExpansion";
			this.btnNextExpansion.Size = new System.Drawing.Size(20, 20);
			this.btnNextExpansion.TabIndex = 6;
			this.btnNextExpansion.ToolTip = "Show next alternate expansion for this template.";
			this.btnNextExpansion.Click += new System.EventHandler(this.btnNextExpansion_Click);
			// 
			// btnDeleteExpansion
			// 
			this.btnDeleteExpansion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDeleteExpansion.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnDeleteExpansion.Appearance.Options.UseBackColor = true;
			this.btnDeleteExpansion.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnDeleteExpansion.ImageIndex = 147;
			this.btnDeleteExpansion.ImageList = this.Images16x16;
			this.btnDeleteExpansion.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleLeft;
			this.btnDeleteExpansion.Location = new System.Drawing.Point(296, 52);
			this.btnDeleteExpansion.Name = "btnDeleteExpansion";
			this.btnDeleteExpansion.Size = new System.Drawing.Size(20, 20);
			this.btnDeleteExpansion.TabIndex = 8;
			this.btnDeleteExpansion.ToolTip = "Remove this alternate expansion.";
			this.btnDeleteExpansion.Click += new System.EventHandler(this.btnDeleteExpansion_Click);
			// 
			// btnRaisePriority
			// 
			this.btnRaisePriority.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRaisePriority.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnRaisePriority.Appearance.Options.UseBackColor = true;
			this.btnRaisePriority.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnRaisePriority.ImageIndex = 13;
			this.btnRaisePriority.ImageList = this.Images16x16;
			this.btnRaisePriority.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleLeft;
			this.btnRaisePriority.Location = new System.Drawing.Point(316, 52);
			this.btnRaisePriority.Name = "btnRaisePriority";
			this.btnRaisePriority.Size = new System.Drawing.Size(20, 20);
			this.btnRaisePriority.TabIndex = 9;
			this.btnRaisePriority.ToolTip = "Increase the priority of this alternate expansion.";
			this.btnRaisePriority.Click += new System.EventHandler(this.btnRaisePriority_Click);
			// 
			// btnLowerPriority
			// 
			this.btnLowerPriority.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnLowerPriority.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnLowerPriority.Appearance.Options.UseBackColor = true;
			this.btnLowerPriority.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnLowerPriority.ImageIndex = 14;
			this.btnLowerPriority.ImageList = this.Images16x16;
			this.btnLowerPriority.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleLeft;
			this.btnLowerPriority.Location = new System.Drawing.Point(336, 52);
			this.btnLowerPriority.Name = "btnLowerPriority";
			this.btnLowerPriority.Size = new System.Drawing.Size(20, 20);
			this.btnLowerPriority.TabIndex = 10;
			this.btnLowerPriority.ToolTip = "Decrease the priority of this alternate expansion.";
			this.btnLowerPriority.Click += new System.EventHandler(this.btnLowerPriority_Click);
			// 
			// chkCaseSensitiveTemplateName
			// 
			this.chkCaseSensitiveTemplateName.Location = new System.Drawing.Point(236, 4);
			this.chkCaseSensitiveTemplateName.Name = "chkCaseSensitiveTemplateName";
			this.chkCaseSensitiveTemplateName.Properties.Caption = "Case-sensitive";
			this.chkCaseSensitiveTemplateName.Size = new System.Drawing.Size(124, 19);
			this.chkCaseSensitiveTemplateName.TabIndex = 1;
			this.chkCaseSensitiveTemplateName.CheckedChanged += new System.EventHandler(this.BindingChanged);
			// 
			// btnNewExpansion
			// 
			this.btnNewExpansion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNewExpansion.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnNewExpansion.Appearance.Options.UseBackColor = true;
			this.btnNewExpansion.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnNewExpansion.ImageIndex = 146;
			this.btnNewExpansion.ImageList = this.Images16x16;
			this.btnNewExpansion.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleLeft;
			this.btnNewExpansion.Location = new System.Drawing.Point(276, 52);
			this.btnNewExpansion.Name = "btnNewExpansion";
			this.btnNewExpansion.Size = new System.Drawing.Size(20, 20);
			this.btnNewExpansion.TabIndex = 7;
			this.btnNewExpansion.ToolTip = "Create a new alternate expansion for this template.";
			this.btnNewExpansion.Click += new System.EventHandler(this.btnNewExpansion_Click);
			// 
			// edTemplateComment
			// 
			this.edTemplateComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edTemplateComment.Location = new System.Drawing.Point(72, 28);
			this.edTemplateComment.Name = "edTemplateComment";
			this.edTemplateComment.Size = new System.Drawing.Size(288, 20);
			this.edTemplateComment.TabIndex = 3;
			this.edTemplateComment.TextChanged += new System.EventHandler(this.BindingChanged);
			// 
			// pnlExpansionBorder
			// 
			this.defaultToolTipController1.SetAllowHtmlText(this.pnlExpansionBorder, DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default);
			this.pnlExpansionBorder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlExpansionBorder.Controls.Add(this.edExpansion);
			this.pnlExpansionBorder.Location = new System.Drawing.Point(0, 72);
			this.pnlExpansionBorder.Name = "pnlExpansionBorder";
			this.pnlExpansionBorder.Padding = new System.Windows.Forms.Padding(1);
			this.pnlExpansionBorder.Size = new System.Drawing.Size(360, 100);
			this.pnlExpansionBorder.TabIndex = 5;
			this.pnlExpansionBorder.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlExpansionBorder_Paint);
			// 
			// chkSuppressLast
			// 
			this.chkSuppressLast.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkSuppressLast.Location = new System.Drawing.Point(0, 224);
			this.chkSuppressLast.Name = "chkSuppressLast";
			this.chkSuppressLast.Properties.Caption = "Suppress last character if present in code";
			this.chkSuppressLast.Size = new System.Drawing.Size(288, 19);
			this.chkSuppressLast.TabIndex = 23;
			this.chkSuppressLast.CheckStateChanged += new System.EventHandler(this.BindingChanged);
			// 
			// btnCmdPaste
			// 
			this.btnCmdPaste.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnCmdPaste.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnCmdPaste.Appearance.Options.UseBackColor = true;
			this.btnCmdPaste.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnCmdPaste.ImageIndex = 188;
			this.btnCmdPaste.ImageList = this.Images16x16;
			this.btnCmdPaste.Location = new System.Drawing.Point(0, 176);
			this.btnCmdPaste.LookAndFeel.Style = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelStyle.UltraFlat;
			this.btnCmdPaste.Name = "btnCmdPaste";
			this.btnCmdPaste.Size = new System.Drawing.Size(22, 22);
			this.btnCmdPaste.TabIndex = 11;
			this.btnCmdPaste.ToolTip = "Insert clipboard paste command.";
			this.btnCmdPaste.Click += new System.EventHandler(this.btnCmdPaste_Click);
			// 
			// btnCmdCursor
			// 
			this.btnCmdCursor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnCmdCursor.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnCmdCursor.Appearance.Options.UseBackColor = true;
			this.btnCmdCursor.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnCmdCursor.ImageIndex = 257;
			this.btnCmdCursor.ImageList = this.Images16x16;
			this.btnCmdCursor.Location = new System.Drawing.Point(22, 176);
			this.btnCmdCursor.Name = "btnCmdCursor";
			this.btnCmdCursor.Size = new System.Drawing.Size(22, 22);
			this.btnCmdCursor.TabIndex = 13;
			this.btnCmdCursor.ToolTip = "Positions the caret (the flashing cursor in the editor) at the specified position" +
				". Only one Caret command is valid per template expansion.";
			this.btnCmdCursor.Click += new System.EventHandler(this.btnCmdCursor_Click);
			// 
			// btnCmdMarker
			// 
			this.btnCmdMarker.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnCmdMarker.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnCmdMarker.Appearance.Options.UseBackColor = true;
			this.btnCmdMarker.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnCmdMarker.ImageIndex = 252;
			this.btnCmdMarker.ImageList = this.Images16x16;
			this.btnCmdMarker.Location = new System.Drawing.Point(68, 176);
			this.btnCmdMarker.Name = "btnCmdMarker";
			this.btnCmdMarker.Size = new System.Drawing.Size(22, 22);
			this.btnCmdMarker.TabIndex = 13;
			this.btnCmdMarker.ToolTip = "Insert drop marker command.";
			this.btnCmdMarker.Click += new System.EventHandler(this.btnCmdMarker_Click);
			// 
			// cmbCommand
			// 
			this.cmbCommand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmbCommand.EditValue = "(Select to insert)";
			this.cmbCommand.Location = new System.Drawing.Point(312, 178);
			this.cmbCommand.Name = "cmbCommand";
			this.cmbCommand.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																												new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbCommand.Properties.DropDownRows = 20;
			this.cmbCommand.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cmbCommand.Size = new System.Drawing.Size(148, 20);
			this.cmbCommand.TabIndex = 19;
			this.cmbCommand.ToolTip = "Insert custom command or string provider.";
			this.cmbCommand.SelectedIndexChanged += new System.EventHandler(this.cmbCommand_SelectedIndexChanged);
			// 
			// chkAutoSemiColon
			// 
			this.chkAutoSemiColon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkAutoSemiColon.Location = new System.Drawing.Point(218, 204);
			this.chkAutoSemiColon.Name = "chkAutoSemiColon";
			this.chkAutoSemiColon.Properties.Caption = "Auto line terminator";
			this.chkAutoSemiColon.Size = new System.Drawing.Size(124, 19);
			this.chkAutoSemiColon.TabIndex = 21;
			this.chkAutoSemiColon.CheckStateChanged += new System.EventHandler(this.BindingChanged);
			// 
			// chkAutomaticDoubleEquals
			// 
			this.chkAutomaticDoubleEquals.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkAutomaticDoubleEquals.Location = new System.Drawing.Point(0, 204);
			this.chkAutomaticDoubleEquals.Name = "chkAutomaticDoubleEquals";
			this.chkAutomaticDoubleEquals.Properties.Caption = "Auto double equals (\"==\")";
			this.chkAutomaticDoubleEquals.Size = new System.Drawing.Size(204, 19);
			this.chkAutomaticDoubleEquals.TabIndex = 20;
			this.chkAutomaticDoubleEquals.CheckStateChanged += new System.EventHandler(this.BindingChanged);
			// 
			// lblExpansion
			// 
			this.lblExpansion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblExpansion.Location = new System.Drawing.Point(0, 56);
			this.lblExpansion.Name = "lblExpansion";
			this.lblExpansion.Size = new System.Drawing.Size(53, 13);
			this.lblExpansion.TabIndex = 4;
			this.lblExpansion.Text = "&Expansion:";
			// 
			// lblCommand
			// 
			this.lblCommand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblCommand.Location = new System.Drawing.Point(248, 181);
			this.lblCommand.Name = "lblCommand";
			this.lblCommand.Size = new System.Drawing.Size(51, 13);
			this.lblCommand.TabIndex = 18;
			this.lblCommand.Text = "&Command:";
			// 
			// lblTemplate
			// 
			this.lblTemplate.Appearance.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.lblTemplate.Appearance.Font = new System.Drawing.Font("Arial Black", 12F);
			this.lblTemplate.Appearance.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.lblTemplate.Location = new System.Drawing.Point(0, 0);
			this.lblTemplate.Name = "lblTemplate";
			this.lblTemplate.Size = new System.Drawing.Size(63, 23);
			this.lblTemplate.TabIndex = 0;
			this.lblTemplate.Text = "tmpNm";
			this.lblTemplate.ToolTip = "The name of the selected template.";
			this.lblTemplate.UseMnemonic = false;
			// 
			// splitter1
			// 
			this.defaultToolTipController1.SetAllowHtmlText(this.splitter1, DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default);
			this.splitter1.Location = new System.Drawing.Point(160, 0);
			this.splitter1.MinExtra = 100;
			this.splitter1.MinSize = 140;
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(12, 480);
			this.splitter1.TabIndex = 51;
			this.splitter1.TabStop = false;
			// 
			// pnlCategory
			// 
			this.defaultToolTipController1.SetAllowHtmlText(this.pnlCategory, DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default);
			this.pnlCategory.Controls.Add(this.btnTestActionHint);
			this.pnlCategory.Controls.Add(this.cbActionHintColor);
			this.pnlCategory.Controls.Add(this.edActionHint);
			this.pnlCategory.Controls.Add(this.memoCategoryComment);
			this.pnlCategory.Controls.Add(this.label1);
			this.pnlCategory.Controls.Add(this.lblCategory);
			this.pnlCategory.Controls.Add(this.tlCatTemplates);
			this.pnlCategory.Controls.Add(this.label2);
			this.pnlCategory.Controls.Add(this.label4);
			this.pnlCategory.Controls.Add(this.label8);
			this.pnlCategory.Controls.Add(this.label3);
			this.pnlCategory.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlCategory.Location = new System.Drawing.Point(533, 0);
			this.pnlCategory.Name = "pnlCategory";
			this.pnlCategory.Size = new System.Drawing.Size(323, 480);
			this.pnlCategory.TabIndex = 0;
			// 
			// btnTestActionHint
			// 
			this.btnTestActionHint.Location = new System.Drawing.Point(194, 183);
			this.btnTestActionHint.Name = "btnTestActionHint";
			this.btnTestActionHint.Size = new System.Drawing.Size(75, 23);
			this.btnTestActionHint.TabIndex = 11;
			this.btnTestActionHint.Text = "Test";
			this.btnTestActionHint.ToolTip = "Click here to test your action hint.";
			this.btnTestActionHint.Click += new System.EventHandler(this.btnTestActionHint_Click);
			// 
			// cbActionHintColor
			// 
			this.cbActionHintColor.EditValue = System.Drawing.Color.Black;
			this.cbActionHintColor.Location = new System.Drawing.Point(0, 184);
			this.cbActionHintColor.Name = "cbActionHintColor";
			this.cbActionHintColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																													   new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbActionHintColor.Size = new System.Drawing.Size(184, 20);
			this.cbActionHintColor.TabIndex = 7;
			this.cbActionHintColor.ToolTip = "The color of the action hint associated with this category.";
			this.cbActionHintColor.EditValueChanged += new System.EventHandler(this.BindingChanged);
			// 
			// edActionHint
			// 
			this.edActionHint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edActionHint.Location = new System.Drawing.Point(0, 140);
			this.edActionHint.Name = "edActionHint";
			this.edActionHint.Size = new System.Drawing.Size(323, 20);
			this.edActionHint.TabIndex = 5;
			this.edActionHint.ToolTip = "If specified, this action hint will be displayed when any of the templates in th" +
				"is category expand.";
			this.edActionHint.TextChanged += new System.EventHandler(this.BindingChanged);
			// 
			// memoCategoryComment
			// 
			this.memoCategoryComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.memoCategoryComment.Location = new System.Drawing.Point(0, 40);
			this.memoCategoryComment.Name = "memoCategoryComment";
			this.memoCategoryComment.Size = new System.Drawing.Size(323, 80);
			this.memoCategoryComment.TabIndex = 3;
			this.memoCategoryComment.TextChanged += new System.EventHandler(this.BindingChanged);
			// 
			// label1
			// 
			this.label1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label1.Location = new System.Drawing.Point(0, 4);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(42, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Category";
			// 
			// lblCategory
			// 
			this.lblCategory.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblCategory.Location = new System.Drawing.Point(66, 4);
			this.lblCategory.Name = "lblCategory";
			this.lblCategory.Size = new System.Drawing.Size(24, 13);
			this.lblCategory.TabIndex = 1;
			this.lblCategory.Text = "asdf";
			this.lblCategory.UseMnemonic = false;
			// 
			// tlCatTemplates
			// 
			this.tlCatTemplates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tlCatTemplates.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
																										  this.cmnName});
			this.tlCatTemplates.Location = new System.Drawing.Point(0, 236);
			this.tlCatTemplates.Name = "tlCatTemplates";
			this.tlCatTemplates.OptionsBehavior.AutoNodeHeight = false;
			this.tlCatTemplates.OptionsBehavior.DragNodes = true;
			this.tlCatTemplates.OptionsBehavior.Editable = false;
			this.tlCatTemplates.OptionsBehavior.KeepSelectedOnClick = false;
			this.tlCatTemplates.OptionsBehavior.MoveOnEdit = false;
			this.tlCatTemplates.OptionsBehavior.ResizeNodes = false;
			this.tlCatTemplates.OptionsBehavior.ShowToolTips = false;
			this.tlCatTemplates.OptionsBehavior.SmartMouseHover = false;
			this.tlCatTemplates.OptionsSelection.MultiSelect = true;
			this.tlCatTemplates.OptionsView.ShowColumns = false;
			this.tlCatTemplates.OptionsView.ShowHorzLines = false;
			this.tlCatTemplates.OptionsView.ShowIndicator = false;
			this.tlCatTemplates.OptionsView.ShowRoot = false;
			this.tlCatTemplates.OptionsView.ShowVertLines = false;
			this.tlCatTemplates.Size = new System.Drawing.Size(323, 244);
			this.tlCatTemplates.TabIndex = 10;
			this.tlCatTemplates.DragOver += new System.Windows.Forms.DragEventHandler(this.tlCatTemplates_DragOver);
			this.tlCatTemplates.DoubleClick += new System.EventHandler(this.tlCatTemplates_DoubleClick);
			// 
			// cmnName
			// 
			this.cmnName.Caption = "Name";
			this.cmnName.FieldName = "Name";
			this.cmnName.Name = "cmnName";
			this.cmnName.Visible = true;
			this.cmnName.VisibleIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(49, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "&Comment:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(0, 168);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(84, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "Action &Hint Color:";
			// 
			// label8
			// 
			this.label8.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label8.Location = new System.Drawing.Point(0, 220);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(49, 13);
			this.label8.TabIndex = 9;
			this.label8.Text = "&Templates";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(0, 124);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "&Action Hint:";
			// 
			// repositoryItemTextEdit2
			// 
			this.repositoryItemTextEdit2.AllowFocused = false;
			this.repositoryItemTextEdit2.AutoHeight = false;
			this.repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
			// 
			// actHntTest
			// 
			this.actHntTest.Color = System.Drawing.Color.DarkGray;
			this.actHntTest.Feature = null;
			this.actHntTest.OptionsPath = "Editor\\Templates";
			this.actHntTest.ResetDisplayCountOnStartup = false;
			this.actHntTest.Text = null;
			// 
			// actionHint1
			// 
			this.actionHint1.Color = System.Drawing.Color.ForestGreen;
			this.actionHint1.Feature = null;
			this.actionHint1.OptionsPath = "Editor\\Templates";
			this.actionHint1.ResetDisplayCountOnStartup = false;
			this.actionHint1.Text = "Duplicate template created";
			// 
			// SearchTimer
			// 
			this.SearchTimer.Interval = 250;
			this.SearchTimer.Tick += new System.EventHandler(this.SearchTimer_Tick);
			// 
			// dlgSave
			// 
			this.dlgSave.AddExtension = false;
			this.dlgSave.DefaultExt = "xml";
			this.dlgSave.Filter = "Template Files (*.xml)|*.xml";
			this.dlgSave.Title = "Export Template Folder";
			// 
			// dlgOpen
			// 
			this.dlgOpen.DefaultExt = "xml";
			this.dlgOpen.Filter = "Template Files (*.xml)|*.xml";
			this.dlgOpen.Title = "Import Template Folder";
			// 
			// optTemplateEditor
			// 
			this.defaultToolTipController1.SetAllowHtmlText(this, DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default);
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.pnlCategory);
			this.Controls.Add(this.pnlTemplate);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel2);
			this.Name = "optTemplateEditor";
			this.Size = new System.Drawing.Size(856, 480);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.optTemplateEditor_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.optTemplateEditor_PreparePage);
			this.CancelChanges += new DevExpress.CodeRush.Core.OptionsPage.CancelChangesEventHandler(this.optTemplateEditor_CancelChanges);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.optTemplateEditor_RestoreDefaults);
			this.LanguageChange += new DevExpress.CodeRush.Core.OptionsPage.LanguageChangeEventHandler(this.optTemplateEditor_LanguageChange);
			this.SizeChanged += new System.EventHandler(this.optTemplateEditor_SizeChanged);
			this.Resize += new System.EventHandler(this.optTemplateEditor_Resize);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tlTemplates)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpTrigger)).EndInit();
			this.grpTrigger.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.rbnSecondaryTrigger.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnEitherTrigger.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnPrimaryTrigger.Properties)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.edSearch.Properties)).EndInit();
			this.pnlTemplate.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.edDependentNamespaces.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lblUseIn.Properties)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkSuppressFormatting.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIsMultiFile.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkCaseSensitiveTemplateName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edTemplateComment.Properties)).EndInit();
			this.pnlExpansionBorder.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chkSuppressLast.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbCommand.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAutoSemiColon.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAutomaticDoubleEquals.Properties)).EndInit();
			this.pnlCategory.ResumeLayout(false);
			this.pnlCategory.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbActionHintColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edActionHint.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.memoCategoryComment.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tlCatTemplates)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntTest)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actionHint1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
