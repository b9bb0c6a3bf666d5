namespace WelbeVik {
    partial class OptColorSchemes {
        private System.ComponentModel.IContainer components;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl previewContainer;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList trlColorGroups;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn cmnNodes;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit editSheme;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnAdd;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnDelete;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl3;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl2;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarManager barManager;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu trlGroupsPopupMenu;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem bbtnResetToDefaults;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem bbtnShowOptionsPage;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblDark;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbDark;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblDefault;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbDefault;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAdjustToVSTheme;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnLoadBonusSkins;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnableBonusSkinks;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAdjustToVSTheme1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lSkins;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cbSkinNames;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnableSkin;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl groupControl3;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl groupControl2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl6;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl5;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl splitterControl1;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem bbtnRestoreDefaults;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn cmnColor;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn cmnRedirection;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit riCheckEditRedirection;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel3;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.previewContainer = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.panelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.panelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.bbtnResetToDefaults = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.bbtnShowOptionsPage = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.bbtnRestoreDefaults = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.trlColorGroups = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.cmnNodes = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.cmnColor = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.cmnRedirection = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.riCheckEditRedirection = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.editSheme = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.btnDelete = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnAdd = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.trlGroupsPopupMenu = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(this.components);
			this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblDark = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.cmbDark = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.lblDefault = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.cmbDefault = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.chkAdjustToVSTheme = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.btnLoadBonusSkins = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.chkEnableBonusSkinks = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkAdjustToVSTheme1 = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lSkins = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.cbSkinNames = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.chkEnableSkin = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.groupControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel3 = new System.Windows.Forms.FlowLayoutPanel();
            this.groupControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.panelControl6 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.splitterControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl();
            this.panelControl5 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.previewContainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlColorGroups)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riCheckEditRedirection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.editSheme.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlGroupsPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDark.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDefault.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAdjustToVSTheme.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableBonusSkinks.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAdjustToVSTheme1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSkinNames.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableSkin.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).BeginInit();
            this.groupControl2.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl3)).BeginInit();
            this.groupControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl6)).BeginInit();
            this.panelControl6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl5)).BeginInit();
            this.panelControl5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.previewContainer);
            this.panelControl1.Controls.Add(this.panelControl2);
            this.panelControl1.Controls.Add(this.panelControl3);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(378, 2);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(179, 249);
            this.panelControl1.TabIndex = 2;
            // 
            // previewContainer
            // 
            this.previewContainer.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.previewContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.previewContainer.Location = new System.Drawing.Point(0, 0);
            this.previewContainer.Name = "previewContainer";
            this.previewContainer.Size = new System.Drawing.Size(179, 249);
            this.previewContainer.TabIndex = 3;
            // 
            // panelControl2
            // 
            this.panelControl2.AutoSize = true;
            this.panelControl2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelControl2.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl2.Location = new System.Drawing.Point(0, 0);
            this.panelControl2.Margin = new System.Windows.Forms.Padding(0);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(179, 0);
            this.panelControl2.TabIndex = 9;
            // 
            // panelControl3
            // 
            this.panelControl3.AutoSize = true;
            this.panelControl3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelControl3.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl3.Location = new System.Drawing.Point(0, 0);
            this.panelControl3.Margin = new System.Windows.Forms.Padding(0);
            this.panelControl3.Name = "panelControl3";
            this.panelControl3.Size = new System.Drawing.Size(179, 0);
            this.panelControl3.TabIndex = 8;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(561, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 480);
            this.barDockControlBottom.Size = new System.Drawing.Size(561, 0);

            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 480);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(561, 0);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 480);



            // 
            // bbtnResetToDefaults
            // 
            this.bbtnResetToDefaults.Caption = "Reset to Defaults";
            this.bbtnResetToDefaults.Id = 0;
            this.bbtnResetToDefaults.Name = "bbtnResetToDefaults";
            this.bbtnResetToDefaults.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.bbtnResetToDefaults_ItemClick);
            // 
            // bbtnShowOptionsPage
            // 
            this.bbtnShowOptionsPage.Caption = "Go to Options Page";
            this.bbtnShowOptionsPage.Id = 1;
            this.bbtnShowOptionsPage.Name = "bbtnShowOptionsPage";
            this.bbtnShowOptionsPage.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.bbtnShowOptionsPage_ItemClick);
            // 
            // bbtnRestoreDefaults
            // 
            this.bbtnRestoreDefaults.Caption = "Reset All to Defaults";
            this.bbtnRestoreDefaults.Id = 2;
            this.bbtnRestoreDefaults.Name = "bbtnRestoreDefaults";
            this.bbtnRestoreDefaults.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.bbtnRestoreDefaults_ItemClick);
            // 
            // trlColorGroups
            // 
            this.trlColorGroups.Appearance.GroupButton.ForeColor = System.Drawing.Color.DodgerBlue;
            this.trlColorGroups.Appearance.GroupButton.Options.UseForeColor = true;
            this.trlColorGroups.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.trlColorGroups.Appearance.SelectedRow.Options.UseBackColor = true;
            this.trlColorGroups.Appearance.TreeLine.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.trlColorGroups.Appearance.TreeLine.Options.UseForeColor = true;
            this.trlColorGroups.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.cmnNodes,
            this.cmnColor,
            this.cmnRedirection});
            this.trlColorGroups.Dock = System.Windows.Forms.DockStyle.Left;
            this.trlColorGroups.Location = new System.Drawing.Point(4, 2);
            this.trlColorGroups.Name = "trlColorGroups";
            this.trlColorGroups.OptionsPrint.UsePrintStyles = true;
            this.trlColorGroups.OptionsView.ShowHorzLines = false;
            this.trlColorGroups.OptionsView.ShowIndentAsRowStyle = true;
            this.trlColorGroups.OptionsView.ShowIndicator = false;
            this.trlColorGroups.OptionsView.ShowVertLines = false;
            this.trlColorGroups.ShowButtonMode = DevExpress.ZenmeRix.Controls.XtraTreeList.ShowButtonModeEnum.ShowAlways;
            this.trlColorGroups.Size = new System.Drawing.Size(362, 249);
            this.trlColorGroups.TabIndex = 0;
            this.trlColorGroups.CustomNodeCellEdit += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetCustomNodeCellEditEventHandler(this.trlColorGroups_CustomNodeCellEdit);
            this.trlColorGroups.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.trlColorGroups_FocusedNodeChanged);
            this.trlColorGroups.KeyDown += new System.Windows.Forms.KeyEventHandler(this.trlColorGroups_KeyDown);
            this.trlColorGroups.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trlColorGroups_MouseDown);
            this.trlColorGroups.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trlColorGroups_MouseUp);
            // 
            // cmnNodes
            // 
            this.cmnNodes.Caption = "Name";
            this.cmnNodes.FieldName = "Name";
            this.cmnNodes.Name = "cmnNodes";
            this.cmnNodes.OptionsColumn.AllowEdit = false;
            this.cmnNodes.OptionsColumn.AllowMove = false;
            this.cmnNodes.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.cmnNodes.UnboundType = DevExpress.ZenmeRix.Controls.XtraTreeList.Data.UnboundColumnType.String;
            this.cmnNodes.Visible = true;
            this.cmnNodes.VisibleIndex = 0;
            this.cmnNodes.Width = 112;
            // 
            // cmnColor
            // 
            this.cmnColor.Caption = "Color";
            this.cmnColor.FieldName = "Color";
            this.cmnColor.Name = "cmnColor";
            this.cmnColor.Visible = true;
            this.cmnColor.VisibleIndex = 1;
            this.cmnColor.Width = 132;
            // 
            // cmnRedirection
            // 
            this.cmnRedirection.Caption = "Redirection";
            this.cmnRedirection.FieldName = "Redirection";
            this.cmnRedirection.Name = "cmnRedirection";
            this.cmnRedirection.Visible = true;
            this.cmnRedirection.VisibleIndex = 2;
            this.cmnRedirection.Width = 116;
            // 
            // riCheckEditRedirection
            // 
            this.riCheckEditRedirection.AutoHeight = false;
            this.riCheckEditRedirection.Name = "riCheckEditRedirection";
            // 
            // editSheme
            // 
            this.editSheme.Location = new System.Drawing.Point(4, 21);
            this.editSheme.Name = "editSheme";
            this.editSheme.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.editSheme.Size = new System.Drawing.Size(253, 20);
            this.editSheme.TabIndex = 2;
            this.editSheme.SelectedValueChanged += new System.EventHandler(this.editSheme_SelectedValueChanged);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(159, 48);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(98, 24);
            this.btnDelete.TabIndex = 4;
            this.btnDelete.Text = "Delete scheme";
            this.btnDelete.ToolTip = "Delete Current Color Scheme";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(3, 48);
            this.btnAdd.Margin = new System.Windows.Forms.Padding(4);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(110, 24);
            this.btnAdd.TabIndex = 3;
            this.btnAdd.Text = "Add new scheme ...";
            this.btnAdd.ToolTip = "Add New Color Scheme";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // trlGroupsPopupMenu
            // 
            this.trlGroupsPopupMenu.Name = "trlGroupsPopupMenu";
			// 
            // labelControl2
            // 
            this.labelControl2.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelControl2.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelControl2.Location = new System.Drawing.Point(4, 4);
            this.labelControl2.Margin = new System.Windows.Forms.Padding(0);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(117, 13);
            this.labelControl2.TabIndex = 19;
            this.labelControl2.Text = "Active color scheme:";
            // 
            // lblDark
            // 
            this.lblDark.Location = new System.Drawing.Point(278, 55);
            this.lblDark.Margin = new System.Windows.Forms.Padding(0);
            this.lblDark.Name = "lblDark";
            this.lblDark.Size = new System.Drawing.Size(26, 13);
            this.lblDark.TabIndex = 15;
            this.lblDark.Text = "Dark:";
            this.lblDark.Visible = false;
            // 
            // cmbDark
            // 
            this.cmbDark.Location = new System.Drawing.Point(321, 52);
            this.cmbDark.Name = "cmbDark";
            this.cmbDark.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbDark.Size = new System.Drawing.Size(152, 20);
            this.cmbDark.TabIndex = 16;
            this.cmbDark.Visible = false;
            this.cmbDark.SelectedValueChanged += new System.EventHandler(this.cmbDark_SelectedValueChanged);
            // 
            // lblDefault
            // 
            this.lblDefault.Location = new System.Drawing.Point(278, 25);
            this.lblDefault.Margin = new System.Windows.Forms.Padding(0);
            this.lblDefault.Name = "lblDefault";
            this.lblDefault.Size = new System.Drawing.Size(27, 13);
            this.lblDefault.TabIndex = 13;
            this.lblDefault.Text = "Light:";
            this.lblDefault.Visible = false;
            // 
            // cmbDefault
            // 
            this.cmbDefault.Location = new System.Drawing.Point(321, 21);
            this.cmbDefault.Name = "cmbDefault";
            this.cmbDefault.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbDefault.Size = new System.Drawing.Size(152, 20);
            this.cmbDefault.TabIndex = 14;
            this.cmbDefault.Visible = false;
            this.cmbDefault.SelectedValueChanged += new System.EventHandler(this.cmbDefault_SelectedValueChanged);
            // 
            // chkAdjustToVSTheme
            // 
            this.chkAdjustToVSTheme.Location = new System.Drawing.Point(2, 76);
            this.chkAdjustToVSTheme.Name = "chkAdjustToVSTheme";
            this.chkAdjustToVSTheme.Properties.Appearance.Options.UseTextOptions = true;
            this.chkAdjustToVSTheme.Properties.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            this.chkAdjustToVSTheme.Properties.Caption = "Apply an appropriate scheme to match the Visual Studio color theme";
            this.chkAdjustToVSTheme.Size = new System.Drawing.Size(530, 18);
            this.chkAdjustToVSTheme.TabIndex = 12;
            this.chkAdjustToVSTheme.CheckedChanged += new System.EventHandler(this.chkAdjustToVSTheme_CheckedChanged);
            // 
            // btnLoadBonusSkins
            // 
            this.btnLoadBonusSkins.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnLoadBonusSkins.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btnLoadBonusSkins.Appearance.Options.UseBackColor = true;
            this.btnLoadBonusSkins.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnLoadBonusSkins.ImageIndex = 31;
            this.btnLoadBonusSkins.ImageList = this.Images16x16;
            this.btnLoadBonusSkins.Location = new System.Drawing.Point(261, 1);
            this.btnLoadBonusSkins.Margin = new System.Windows.Forms.Padding(0);
            this.btnLoadBonusSkins.Name = "btnLoadBonusSkins";
            this.btnLoadBonusSkins.Size = new System.Drawing.Size(24, 24);
            this.btnLoadBonusSkins.TabIndex = 12;
            this.btnLoadBonusSkins.Visible = false;
            this.btnLoadBonusSkins.Click += new System.EventHandler(this.btnLoadBonusSkins_Click);
            // 
            // chkEnableBonusSkinks
            // 
            this.chkEnableBonusSkinks.Dock = System.Windows.Forms.DockStyle.Left;
            this.chkEnableBonusSkinks.Location = new System.Drawing.Point(30, 66);
            this.chkEnableBonusSkinks.Margin = new System.Windows.Forms.Padding(30, 0, 0, 2);
            this.chkEnableBonusSkinks.Name = "chkEnableBonusSkinks";
            this.chkEnableBonusSkinks.Properties.AutoWidth = true;
            this.chkEnableBonusSkinks.Properties.Caption = "Enable bonus skins";
            this.chkEnableBonusSkinks.Size = new System.Drawing.Size(111, 18);
            this.chkEnableBonusSkinks.TabIndex = 11;
            this.chkEnableBonusSkinks.CheckedChanged += new System.EventHandler(this.chkEnableBonusSkinks_CheckedChanged);
            // 
            // chkAdjustToVSTheme1
            // 
            this.chkAdjustToVSTheme1.Location = new System.Drawing.Point(0, 3);
            this.chkAdjustToVSTheme1.Margin = new System.Windows.Forms.Padding(0, 3, 0, 1);
            this.chkAdjustToVSTheme1.Name = "chkAdjustToVSTheme1";
            this.chkAdjustToVSTheme1.Properties.AutoWidth = true;
            this.chkAdjustToVSTheme1.Properties.Caption = "Apply an appropriate skin and icons set to match the Visual Studio color theme";
            this.chkAdjustToVSTheme1.Size = new System.Drawing.Size(395, 18);
            this.chkAdjustToVSTheme1.TabIndex = 10;
            this.chkAdjustToVSTheme1.CheckedChanged += new System.EventHandler(this.chkAdjustToVSTheme1_CheckedChanged);
            // 
            // lSkins
            // 
            this.lSkins.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lSkins.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lSkins.Location = new System.Drawing.Point(0, 6);
            this.lSkins.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lSkins.Name = "lSkins";
            this.lSkins.Padding = new System.Windows.Forms.Padding(32, 0, 0, 0);
            this.lSkins.Size = new System.Drawing.Size(97, 13);
            this.lSkins.TabIndex = 9;
            this.lSkins.Text = "Active skin:";
            // 
            // cbSkinNames
            // 
            this.cbSkinNames.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.cbSkinNames.Location = new System.Drawing.Point(103, 3);
            this.cbSkinNames.Name = "cbSkinNames";
            this.cbSkinNames.Properties.DropDownRows = 10;
            this.cbSkinNames.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbSkinNames.Size = new System.Drawing.Size(155, 20);
            this.cbSkinNames.TabIndex = 8;
            // 
            // chkEnableSkin
            // 
            this.chkEnableSkin.Location = new System.Drawing.Point(14, 22);
            this.chkEnableSkin.Margin = new System.Windows.Forms.Padding(14, 0, 0, 0);
            this.chkEnableSkin.Name = "chkEnableSkin";
            this.chkEnableSkin.Properties.AutoWidth = true;
            this.chkEnableSkin.Properties.Caption = "Enable skins";
            this.chkEnableSkin.Size = new System.Drawing.Size(79, 18);
            this.chkEnableSkin.TabIndex = 7;
            this.chkEnableSkin.CheckedChanged += new System.EventHandler(this.chkEnableSkin_CheckedChanged);
			// 
            // groupControl2
            // 
            this.groupControl2.AppearanceCaption.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupControl2.AppearanceCaption.Options.UseFont = true;
            this.groupControl2.AutoSize = true;
            this.groupControl2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupControl2.Controls.Add(this.tableLayoutPanel2);
            this.groupControl2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupControl2.Location = new System.Drawing.Point(0, 0);
            this.groupControl2.Margin = new System.Windows.Forms.Padding(0);
            this.groupControl2.Name = "groupControl2";
            this.groupControl2.Size = new System.Drawing.Size(561, 109);
            this.groupControl2.TabIndex = 16;
            this.groupControl2.Text = "Skins and Icons";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.chkEnableBonusSkinks, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.chkAdjustToVSTheme1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.chkEnableSkin, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.flowLayoutPanel3, 0, 3);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(2, 21);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 5;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(557, 86);
            this.tableLayoutPanel2.TabIndex = 17;
            // 
            // flowLayoutPanel3
            // 
            this.flowLayoutPanel3.AutoSize = true;
            this.flowLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel3.Controls.Add(this.lSkins);
            this.flowLayoutPanel3.Controls.Add(this.cbSkinNames);
            this.flowLayoutPanel3.Controls.Add(this.btnLoadBonusSkins);
            this.flowLayoutPanel3.Location = new System.Drawing.Point(0, 40);
            this.flowLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel3.Name = "flowLayoutPanel3";
            this.flowLayoutPanel3.Size = new System.Drawing.Size(285, 26);
            this.flowLayoutPanel3.TabIndex = 23;
            // 
            // groupControl3
            // 
            this.groupControl3.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.groupControl3.Appearance.Options.UseBackColor = true;
            this.groupControl3.AppearanceCaption.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupControl3.AppearanceCaption.Options.UseFont = true;
            this.groupControl3.Controls.Add(this.panelControl6);
            this.groupControl3.Controls.Add(this.panelControl5);
            this.groupControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl3.Location = new System.Drawing.Point(0, 109);
            this.groupControl3.Name = "groupControl3";
            this.groupControl3.Size = new System.Drawing.Size(561, 371);
            this.groupControl3.TabIndex = 17;
            this.groupControl3.Text = "Color schemes";
            // 
            // panelControl6
            // 
            this.panelControl6.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl6.Controls.Add(this.panelControl1);
            this.panelControl6.Controls.Add(this.splitterControl1);
            this.panelControl6.Controls.Add(this.trlColorGroups);
            this.panelControl6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl6.Location = new System.Drawing.Point(2, 118);
            this.panelControl6.Name = "panelControl6";
            this.panelControl6.Padding = new System.Windows.Forms.Padding(4, 2, 0, 0);
            this.panelControl6.Size = new System.Drawing.Size(557, 251);
            this.panelControl6.TabIndex = 21;
            // 
            // splitterControl1
            // 
            this.splitterControl1.Location = new System.Drawing.Point(366, 2);
            this.splitterControl1.Name = "splitterControl1";
            this.splitterControl1.Size = new System.Drawing.Size(12, 249);
            this.splitterControl1.TabIndex = 3;
            this.splitterControl1.TabStop = false;
            // 
            // panelControl5
            // 
            this.panelControl5.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl5.Controls.Add(this.labelControl2);
            this.panelControl5.Controls.Add(this.cmbDark);
            this.panelControl5.Controls.Add(this.editSheme);
            this.panelControl5.Controls.Add(this.lblDark);
            this.panelControl5.Controls.Add(this.chkAdjustToVSTheme);
            this.panelControl5.Controls.Add(this.lblDefault);
            this.panelControl5.Controls.Add(this.btnDelete);
            this.panelControl5.Controls.Add(this.btnAdd);
            this.panelControl5.Controls.Add(this.cmbDefault);
            this.panelControl5.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl5.Location = new System.Drawing.Point(2, 21);
            this.panelControl5.Name = "panelControl5";
            this.panelControl5.Size = new System.Drawing.Size(557, 97);
            this.panelControl5.TabIndex = 20;
            // 
            // OptColorSchemes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.groupControl3);
            this.Controls.Add(this.groupControl2);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.Name = "OptColorSchemes";
            this.Size = new System.Drawing.Size(561, 480);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptColorsAndThemes_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptColorsAndThemes_PreparePage);
            this.CancelChanges += new DevExpress.CodeRush.Core.OptionsPage.CancelChangesEventHandler(this.OptColorsAndThemes_CancelChanges);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptColorsAndThemes_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.previewContainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlColorGroups)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riCheckEditRedirection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.editSheme.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlGroupsPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDark.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDefault.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAdjustToVSTheme.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableBonusSkinks.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAdjustToVSTheme1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSkinNames.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableSkin.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).EndInit();
            this.groupControl2.ResumeLayout(false);
            this.groupControl2.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.flowLayoutPanel3.ResumeLayout(false);
            this.flowLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl3)).EndInit();
            this.groupControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl6)).EndInit();
            this.panelControl6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl5)).EndInit();
            this.panelControl5.ResumeLayout(false);
            this.panelControl5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
