namespace CR_DecompilerUI
{
	partial class SymbolsSearchControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.chkShowMembers = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
			this.chkShowTypes = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
			this.ttpHints = new System.Windows.Forms.ToolTip(this.components);
			this.panelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			this.panelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			this.teSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.tlSearchList = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.tlcItem = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.tlcLocation = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.tlcAssembly = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.panelControl3 = new PanelControl();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
			this.panelControl2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.teSearch.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tlSearchList)).BeginInit();
			this.SuspendLayout();
			// 
			// chkShowMembers
			// 
			this.chkShowMembers.AllowFocus = false;
			this.chkShowMembers.Checked = true;
			this.chkShowMembers.Dock = System.Windows.Forms.DockStyle.Left;
			this.chkShowMembers.ImageIndex = 323;
			this.chkShowMembers.ImageList = this.Images16x16;
			this.chkShowMembers.Location = new System.Drawing.Point(22, 0);
			this.chkShowMembers.Name = "chkShowMembers";
			this.chkShowMembers.Size = new System.Drawing.Size(22, 20);
			this.chkShowMembers.TabIndex = 0;
			this.ttpHints.SetToolTip(this.chkShowMembers, "Show Members (Ctrl-M)");
			this.chkShowMembers.CheckedChanged += new System.EventHandler(this.CheckedChanged);
			// 
			// chkShowTypes
			// 
			this.chkShowTypes.AllowFocus = false;
			this.chkShowTypes.Checked = true;
			this.chkShowTypes.Dock = System.Windows.Forms.DockStyle.Left;
			this.chkShowTypes.ImageIndex = 57;
			this.chkShowTypes.ImageList = this.Images16x16;
			this.chkShowTypes.Location = new System.Drawing.Point(0, 0);
			this.chkShowTypes.Name = "chkShowTypes";
			this.chkShowTypes.Size = new System.Drawing.Size(22, 20);
			this.chkShowTypes.TabIndex = 1;
			this.chkShowTypes.TabStop = false;
			this.ttpHints.SetToolTip(this.chkShowTypes, "Show Types (Ctrl-T)");
			this.chkShowTypes.CheckedChanged += new System.EventHandler(this.CheckedChanged);
			// 
			// panelControl1
			// 
			this.panelControl1.AutoSize = true;
			this.panelControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panelControl1.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panelControl1.Controls.Add(this.chkShowMembers);
			this.panelControl1.Controls.Add(this.chkShowTypes);
			this.panelControl1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelControl1.Location = new System.Drawing.Point(0, 0);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(44, 20);
			this.panelControl1.TabIndex = 3;
			// 
			// panelControl2
			// 
			this.panelControl2.AutoSize = true;
			this.panelControl2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panelControl2.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panelControl2.Controls.Add(this.teSearch);
			this.panelControl2.Controls.Add(this.panelControl1);
			this.panelControl2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelControl2.Location = new System.Drawing.Point(0, 20);
			this.panelControl2.Name = "panelControl2";
			this.panelControl2.Size = new System.Drawing.Size(449, 20);
			this.panelControl2.TabIndex = 4;
			// 
			// teSearch
			// 
			this.teSearch.Dock = System.Windows.Forms.DockStyle.Top;
			this.teSearch.Location = new System.Drawing.Point(44, 0);
			this.teSearch.Name = "teSearch";
			this.teSearch.Size = new System.Drawing.Size(405, 20);
			this.teSearch.TabIndex = 4;
			this.teSearch.TextChanged += new System.EventHandler(this.teSearch_TextChanged);
			this.teSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.teSearch_KeyDown);
			// 
			// tlSearchList
			// 
			this.tlSearchList.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcItem,
            this.tlcLocation,
            this.tlcAssembly});
			this.tlSearchList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlSearchList.Location = new System.Drawing.Point(0, 40);
			this.tlSearchList.Name = "tlSearchList";
			this.tlSearchList.OptionsBehavior.Editable = false;
			this.tlSearchList.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.tlSearchList.OptionsView.ShowButtons = false;
			this.tlSearchList.OptionsView.ShowHorzLines = false;
			this.tlSearchList.OptionsView.ShowIndentAsRowStyle = true;
			this.tlSearchList.OptionsView.ShowIndicator = false;
			this.tlSearchList.OptionsView.ShowRoot = false;
			this.tlSearchList.OptionsView.ShowVertLines = false;
			this.tlSearchList.Size = new System.Drawing.Size(449, 199);
			this.tlSearchList.TabIndex = 5;
			this.tlSearchList.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlSearchList_CustomDrawNodeCell);
			this.tlSearchList.DoubleClick += new System.EventHandler(this.tlSearchList_DoubleClick);
			this.tlSearchList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tlSearchList_KeyDown);
			// 
			// tlcItem
			// 
			this.tlcItem.Caption = "Item";
			this.tlcItem.FieldName = "Item";
			this.tlcItem.Name = "tlcItem";
			this.tlcItem.Visible = true;
			this.tlcItem.VisibleIndex = 0;
			this.tlcItem.Width = 115;
			// 
			// tlcLocation
			// 
			this.tlcLocation.Caption = "Location";
			this.tlcLocation.FieldName = "Location";
			this.tlcLocation.Name = "tlcLocation";
			this.tlcLocation.Visible = true;
			this.tlcLocation.VisibleIndex = 1;
			this.tlcLocation.Width = 189;
			// 
			// tlcAssembly
			// 
			this.tlcAssembly.Caption = "Assembly";
			this.tlcAssembly.FieldName = "Assembly";
			this.tlcAssembly.Name = "tlcAssembly";
			this.tlcAssembly.Visible = true;
			this.tlcAssembly.VisibleIndex = 2;
			this.tlcAssembly.Width = 143;
			// 
			// panelControl3
			// 
			this.panelControl3.Caption = "Search";
			this.panelControl3.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelControl3.Location = new System.Drawing.Point(0, 0);
			this.panelControl3.MinimumSize = new System.Drawing.Size(0, 20);
			this.panelControl3.Name = "panelControl3";
			this.panelControl3.Size = new System.Drawing.Size(449, 20);
			this.panelControl3.TabIndex = 6;
			this.panelControl3.CloseButtonClicked += new System.EventHandler(this.panelControl3_CloseButtonClicked);
			// 
			// SymbolsSearchControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tlSearchList);
			this.Controls.Add(this.panelControl2);
			this.Controls.Add(this.panelControl3);
			this.Name = "SymbolsSearchControl";
			this.Size = new System.Drawing.Size(449, 239);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SymbolsSearchControl_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
			this.panelControl2.ResumeLayout(false);
			this.panelControl2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.teSearch.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tlSearchList)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton chkShowMembers;
		private System.Windows.Forms.ToolTip ttpHints;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton chkShowTypes;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit teSearch;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlSearchList;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn tlcItem;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn tlcLocation;
		private PanelControl panelControl3;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn tlcAssembly;
	}
}
