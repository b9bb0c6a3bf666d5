namespace CR_ImportNamespace.UI
{
    partial class OptImportNamespace
    {
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbxEnabled;
        DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit edCacheLocation;
        DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lbCacheLocation;
        System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnClearCache;
        DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lbCurrentCacheSize;
        System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbxUseAliasForNestedType;
        DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl1;
        DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lbSymbolLocations;
        DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnDeleteCustom;
        DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnAddCustom;
        DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnEditCustom;
        protected DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlSymbolsLocationList;
        DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colName;
        DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colDescription;
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbxEnableNotificationsInTheStatusBar;

        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            cbxEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            edCacheLocation = new DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit();
            lbCacheLocation = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            btnClearCache = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            lbCurrentCacheSize = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            cbxUseAliasForNestedType = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            panelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            tlSymbolsLocationList = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            colName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            colDescription = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            btnEditCustom = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            btnDeleteCustom = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            btnAddCustom = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            lbSymbolLocations = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            cbxEnableNotificationsInTheStatusBar = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)Images16x16).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cbxEnabled.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)edCacheLocation.Properties).BeginInit();
            flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)cbxUseAliasForNestedType.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)tlSymbolsLocationList).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cbxEnableNotificationsInTheStatusBar.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this).BeginInit();
            SuspendLayout();
            // 
            // cbxEnabled
            // 
            cbxEnabled.Location = new System.Drawing.Point(20, 16);
            cbxEnabled.Name = "cbxEnabled";
            cbxEnabled.Properties.Caption = "Enabled";
            cbxEnabled.Size = new System.Drawing.Size(75, 18);
            cbxEnabled.TabIndex = 0;
            cbxEnabled.CheckedChanged += cbxEnabled_CheckedChanged;
            // 
            // edCacheLocation
            // 
            edCacheLocation.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            edCacheLocation.EditValue = "<Null>";
            edCacheLocation.Location = new System.Drawing.Point(120, 82);
            edCacheLocation.Name = "edCacheLocation";
            edCacheLocation.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] { new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton() });
            edCacheLocation.Size = new System.Drawing.Size(496, 20);
            edCacheLocation.TabIndex = 1;
            edCacheLocation.ButtonClick += edCacheLocation_ButtonClick;
            // 
            // lbCacheLocation
            // 
            lbCacheLocation.Location = new System.Drawing.Point(41, 85);
            lbCacheLocation.Name = "lbCacheLocation";
            lbCacheLocation.Size = new System.Drawing.Size(74, 13);
            lbCacheLocation.TabIndex = 2;
            lbCacheLocation.Text = "Cache location:";
            // 
            // btnClearCache
            // 
            btnClearCache.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnClearCache.Location = new System.Drawing.Point(138, 3);
            btnClearCache.Name = "btnClearCache";
            btnClearCache.Size = new System.Drawing.Size(75, 23);
            btnClearCache.TabIndex = 3;
            btnClearCache.Text = "Clear cache";
            btnClearCache.Click += btnClearCache_Click;
            // 
            // lbCurrentCacheSize
            // 
            lbCurrentCacheSize.Location = new System.Drawing.Point(3, 3);
            lbCurrentCacheSize.Name = "lbCurrentCacheSize";
            lbCurrentCacheSize.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            lbCurrentCacheSize.Size = new System.Drawing.Size(129, 18);
            lbCurrentCacheSize.TabIndex = 4;
            lbCurrentCacheSize.Text = STR_CurrentCacheSize;
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            flowLayoutPanel1.Controls.Add(lbCurrentCacheSize);
            flowLayoutPanel1.Controls.Add(btnClearCache);
            flowLayoutPanel1.Location = new System.Drawing.Point(38, 43);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.Size = new System.Drawing.Size(580, 32);
            flowLayoutPanel1.TabIndex = 5;
            // 
            // cbxUseAliasForNestedType
            // 
            cbxUseAliasForNestedType.Location = new System.Drawing.Point(36, 139);
            cbxUseAliasForNestedType.Name = "cbxUseAliasForNestedType";
            cbxUseAliasForNestedType.Properties.Caption = "When qualifying nested types (e.g., “A.B.C”), use a single namespace alias to simplify code";
            cbxUseAliasForNestedType.Size = new System.Drawing.Size(461, 18);
            cbxUseAliasForNestedType.TabIndex = 6;
            cbxUseAliasForNestedType.CheckedChanged += cbxUseAliasForNestedType_CheckedChanged;
            // 
            // panelControl1
            // 
            panelControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            panelControl1.Controls.Add(tlSymbolsLocationList);
            panelControl1.Controls.Add(btnEditCustom);
            panelControl1.Controls.Add(btnDeleteCustom);
            panelControl1.Controls.Add(btnAddCustom);
            panelControl1.Controls.Add(lbSymbolLocations);
            panelControl1.Location = new System.Drawing.Point(28, 172);
            panelControl1.Name = "panelControl1";
            panelControl1.Size = new System.Drawing.Size(595, 274);
            panelControl1.TabIndex = 7;
            // 
            // tlSymbolsLocationList
            // 
            tlSymbolsLocationList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tlSymbolsLocationList.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] { colName, colDescription });
            tlSymbolsLocationList.Location = new System.Drawing.Point(10, 36);
            tlSymbolsLocationList.Name = "tlSymbolsLocationList";
            tlSymbolsLocationList.OptionsBehavior.Editable = false;
            tlSymbolsLocationList.OptionsBehavior.ImmediateEditor = false;
            tlSymbolsLocationList.OptionsBehavior.KeepSelectedOnClick = false;
            tlSymbolsLocationList.OptionsBehavior.MoveOnEdit = false;
            tlSymbolsLocationList.OptionsMenu.EnableColumnMenu = false;
            tlSymbolsLocationList.OptionsMenu.EnableFooterMenu = false;
            tlSymbolsLocationList.OptionsSelection.EnableAppearanceFocusedCell = false;
            tlSymbolsLocationList.OptionsView.ShowButtons = false;
            tlSymbolsLocationList.OptionsView.ShowFocusedFrame = false;
            tlSymbolsLocationList.OptionsView.ShowHorzLines = false;
            tlSymbolsLocationList.OptionsView.ShowIndicator = false;
            tlSymbolsLocationList.OptionsView.ShowVertLines = false;
            tlSymbolsLocationList.Size = new System.Drawing.Size(576, 230);
            tlSymbolsLocationList.StateImageList = Images16x16;
            tlSymbolsLocationList.TabIndex = 5;
            tlSymbolsLocationList.StateImageClick += tlSymbolsLocationList_StateImageClick;
            tlSymbolsLocationList.FocusedNodeChanged += tlSymbolsLocationList_FocusedNodeChanged;
            tlSymbolsLocationList.DoubleClick += tlSymbolsLocationList_DoubleClick;
            tlSymbolsLocationList.KeyPress += tlSymbolsLocationList_KeyPress;
            // 
            // colName
            // 
            colName.Caption = "Name";
            colName.FieldName = "Name";
            colName.MinWidth = 33;
            colName.Name = "colName";
            colName.OptionsColumn.AllowEdit = false;
            colName.UnboundType = DevExpress.ZenmeRix.Controls.XtraTreeList.Data.UnboundColumnType.String;
            colName.Visible = true;
            colName.VisibleIndex = 0;
            // 
            // colDescription
            // 
            colDescription.Caption = "Description";
            colDescription.FieldName = "Description";
            colDescription.Name = "colDescription";
            colDescription.UnboundType = DevExpress.ZenmeRix.Controls.XtraTreeList.Data.UnboundColumnType.String;
            colDescription.Visible = true;
            colDescription.VisibleIndex = 1;
            // 
            // btnEditCustom
            // 
            btnEditCustom.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnEditCustom.Location = new System.Drawing.Point(349, 7);
            btnEditCustom.Name = "btnEditCustom";
            btnEditCustom.Size = new System.Drawing.Size(75, 23);
            btnEditCustom.TabIndex = 4;
            btnEditCustom.Text = "Edit...";
            btnEditCustom.Click += btnEdit_Click;
            // 
            // btnDeleteCustom
            // 
            btnDeleteCustom.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnDeleteCustom.Location = new System.Drawing.Point(511, 7);
            btnDeleteCustom.Name = "btnDeleteCustom";
            btnDeleteCustom.Size = new System.Drawing.Size(75, 23);
            btnDeleteCustom.TabIndex = 2;
            btnDeleteCustom.Text = "Delete";
            btnDeleteCustom.Click += btnDeleteCustom_Click;
            // 
            // btnAddCustom
            // 
            btnAddCustom.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnAddCustom.Location = new System.Drawing.Point(430, 7);
            btnAddCustom.Name = "btnAddCustom";
            btnAddCustom.Size = new System.Drawing.Size(75, 23);
            btnAddCustom.TabIndex = 1;
            btnAddCustom.Text = "Add...";
            btnAddCustom.Click += btnAddCustom_Click;
            // 
            // lbSymbolLocations
            // 
            lbSymbolLocations.Location = new System.Drawing.Point(10, 12);
            lbSymbolLocations.Name = "lbSymbolLocations";
            lbSymbolLocations.Size = new System.Drawing.Size(170, 13);
            lbSymbolLocations.TabIndex = 3;
            lbSymbolLocations.Text = "Look for symbols in these locations:";
            // 
            // cbxEnableNotificationsInTheStatusBar
            // 
            cbxEnableNotificationsInTheStatusBar.Location = new System.Drawing.Point(36, 111);
            cbxEnableNotificationsInTheStatusBar.Name = "cbxEnableNotificationsInTheStatusBar";
            cbxEnableNotificationsInTheStatusBar.Properties.Caption = "Notify about scanning progress in the status bar";
            cbxEnableNotificationsInTheStatusBar.Size = new System.Drawing.Size(461, 18);
            cbxEnableNotificationsInTheStatusBar.TabIndex = 8;
            cbxEnableNotificationsInTheStatusBar.CheckedChanged += cbxEnableNotificationsInTheStatusBar_CheckedChanged;
            // 
            // OptImportNamespace
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            Controls.Add(cbxEnableNotificationsInTheStatusBar);
            Controls.Add(panelControl1);
            Controls.Add(cbxUseAliasForNestedType);
            Controls.Add(flowLayoutPanel1);
            Controls.Add(lbCacheLocation);
            Controls.Add(edCacheLocation);
            Controls.Add(cbxEnabled);
            Name = "OptImportNamespace";
            Size = new System.Drawing.Size(637, 457);
            CommitChanges += OptImportNamespace_CommitChanges;
            PreparePage += OptImportNamespace_PreparePage;
            RestoreDefaults += OptImportNamespace_RestoreDefaults;
            ((System.ComponentModel.ISupportInitialize)Images16x16).EndInit();
            ((System.ComponentModel.ISupportInitialize)cbxEnabled.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)edCacheLocation.Properties).EndInit();
            flowLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)cbxUseAliasForNestedType.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)tlSymbolsLocationList).EndInit();
            ((System.ComponentModel.ISupportInitialize)cbxEnableNotificationsInTheStatusBar.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)this).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion
    }
}
