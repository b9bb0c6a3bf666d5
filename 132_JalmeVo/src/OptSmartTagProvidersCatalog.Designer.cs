namespace JalmeVo {
	partial class OptSmartTagProvidersCatalog {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.tlstProvidersList = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.colName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.colContextMenu = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.ShowInContextMenu = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.colPopUpMenu = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.ShowInPopUp = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.imgsProviderImages = new System.Windows.Forms.ImageList(this.components);
			((System.ComponentModel.ISupportInitialize)(this.tlstProvidersList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ShowInContextMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ShowInPopUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// tlstProvidersList
			// 
			this.tlstProvidersList.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.colName,
            this.colContextMenu,
            this.colPopUpMenu});
			this.tlstProvidersList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlstProvidersList.Location = new System.Drawing.Point(0, 0);
			this.tlstProvidersList.Name = "tlstProvidersList";
			this.tlstProvidersList.OptionsView.ShowIndicator = false;
			this.tlstProvidersList.RepositoryItems.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem[] {
            this.ShowInContextMenu,
            this.ShowInPopUp});
			this.tlstProvidersList.Size = new System.Drawing.Size(530, 480);
			this.tlstProvidersList.TabIndex = 0;
			this.tlstProvidersList.CellValueChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.CellValueChangedEventHandler(this.tlstProvidersList_CellValueChanged);
			// 
			// colName
			// 
			this.colName.Caption = "Name";
			this.colName.FieldName = "Name";
			this.colName.Name = "colName";
			this.colName.OptionsColumn.AllowEdit = false;
			this.colName.UnboundType = DevExpress.ZenmeRix.Controls.XtraTreeList.Data.UnboundColumnType.String;
			this.colName.Visible = true;
			this.colName.VisibleIndex = 0;
			this.colName.Width = 289;
			// 
			// colContextMenu
			// 
			this.colContextMenu.Caption = "Show in Context Menu";
			this.colContextMenu.ColumnEdit = this.ShowInContextMenu;
			this.colContextMenu.FieldName = "ShowInContextMenu";
			this.colContextMenu.Name = "colContextMenu";
			this.colContextMenu.UnboundType = DevExpress.ZenmeRix.Controls.XtraTreeList.Data.UnboundColumnType.Boolean;
			this.colContextMenu.Visible = true;
			this.colContextMenu.VisibleIndex = 1;
			this.colContextMenu.Width = 124;
			// 
			// ShowInContextMenu
			// 
			this.ShowInContextMenu.AutoHeight = false;
			this.ShowInContextMenu.Name = "ShowInContextMenu";
			// 
			// colPopUpMenu
			// 
			this.colPopUpMenu.Caption = "Show in Popup Menu";
			this.colPopUpMenu.ColumnEdit = this.ShowInPopUp;
			this.colPopUpMenu.FieldName = "ShowInPopUp";
			this.colPopUpMenu.Name = "colPopUpMenu";
			this.colPopUpMenu.UnboundType = DevExpress.ZenmeRix.Controls.XtraTreeList.Data.UnboundColumnType.Boolean;
			this.colPopUpMenu.Visible = true;
			this.colPopUpMenu.VisibleIndex = 2;
			this.colPopUpMenu.Width = 115;
			// 
			// ShowInPopUp
			// 
			this.ShowInPopUp.AutoHeight = false;
			this.ShowInPopUp.Name = "ShowInPopUp";
			// 
			// imgsProviderImages
			// 
			this.imgsProviderImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imgsProviderImages.ImageSize = new System.Drawing.Size(16, 16);
			this.imgsProviderImages.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			// 
			// OptSmartTagProvidersCatalog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.tlstProvidersList);
   this.Name = "OptSmartTagProvidersCatalog";
   this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptSmartTagProvidersCatalog_PreparePage);
   this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSmartTagProvidersCatalog_RestoreDefaults);
   this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptSmartTagProvidersCatalog_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.tlstProvidersList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ShowInContextMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ShowInPopUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlstProvidersList;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colName;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colContextMenu;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colPopUpMenu;
		private System.Windows.Forms.ImageList imgsProviderImages;
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit ShowInContextMenu;
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit ShowInPopUp;
	}
}
