namespace CR_CodeCleanup.Rules.OrganizeMembers {
	partial class frmGroupProperties {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.teName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.btnOk = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.popupSortingProperties = new DevExpress.ZenmeRix.Controls.XtraEditors.PopupContainerControl();
			this.sortingProperties = new CR_CodeCleanup.Rules.OrganizeMembers.SortingControl();
			this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.filterCriteries = new CR_CodeCleanup.Rules.OrganizeMembers.CustomFilterControl();
			this.labelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.tlSorting = new CR_CodeCleanup.Rules.OrganizeMembers.TreeListWithButtons();
			this.chkWrapInRegion = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.teWrapInRegion = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.teCommentBefore = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.chkCommentBefore = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblCountEmptyLines = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.teCountEmptyLines = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			((System.ComponentModel.ISupportInitialize)(this.teName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.popupSortingProperties)).BeginInit();
			this.popupSortingProperties.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tlSorting)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkWrapInRegion.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.teWrapInRegion.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.teCommentBefore.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkCommentBefore.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.teCountEmptyLines.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// teName
			// 
			this.teName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.teName.Location = new System.Drawing.Point(62, 9);
			this.teName.Name = "teName";
			this.teName.Size = new System.Drawing.Size(360, 20);
			this.teName.TabIndex = 0;
			// 
			// labelControl1
			// 
			this.labelControl1.Location = new System.Drawing.Point(12, 12);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(31, 13);
			this.labelControl1.TabIndex = 1;
			this.labelControl1.Text = "Name:";
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(266, 369);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "Ok";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(347, 369);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// popupSortingProperties
			// 
			this.popupSortingProperties.AutoSize = true;
			this.popupSortingProperties.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.popupSortingProperties.Controls.Add(this.sortingProperties);
			this.popupSortingProperties.Location = new System.Drawing.Point(10, 10);
			this.popupSortingProperties.Name = "popupSortingProperties";
			this.popupSortingProperties.Size = new System.Drawing.Size(266, 86);
			this.popupSortingProperties.TabIndex = 9;
			// 
			// sortingProperties
			// 
			this.sortingProperties.Asceding = false;
			this.sortingProperties.AutoSize = true;
			this.sortingProperties.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.sortingProperties.Location = new System.Drawing.Point(3, 3);
			this.sortingProperties.Name = "sortingProperties";
			this.sortingProperties.Size = new System.Drawing.Size(280, 80);
			this.sortingProperties.TabIndex = 0;
			this.sortingProperties.UnsortedToUp = false;
			// 
			// labelControl2
			// 
			this.labelControl2.Location = new System.Drawing.Point(12, 35);
			this.labelControl2.Name = "labelControl2";
			this.labelControl2.Size = new System.Drawing.Size(39, 13);
			this.labelControl2.TabIndex = 5;
			this.labelControl2.Text = "Criteria:";
			// 
			// filterCriteries
			// 
			this.filterCriteries.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.filterCriteries.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.filterCriteries.Location = new System.Drawing.Point(62, 35);
			this.filterCriteries.Name = "filterCriteries";
			this.filterCriteries.Size = new System.Drawing.Size(360, 98);
			this.filterCriteries.TabIndex = 4;
			this.filterCriteries.Text = "filterControl1";
			// 
			// labelControl3
			// 
			this.labelControl3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.labelControl3.Location = new System.Drawing.Point(12, 138);
			this.labelControl3.Name = "labelControl3";
			this.labelControl3.Size = new System.Drawing.Size(39, 13);
			this.labelControl3.TabIndex = 7;
			this.labelControl3.Text = "Sort by:";
			// 
			// tlSorting
			// 
			this.tlSorting.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tlSorting.Location = new System.Drawing.Point(62, 139);
			this.tlSorting.Name = "tlSorting";
			this.tlSorting.OptionsView.AutoCalcPreviewLineCount = true;
			this.tlSorting.OptionsView.ShowCheckBoxes = true;
			this.tlSorting.OptionsView.ShowColumns = false;
			this.tlSorting.OptionsView.ShowHorzLines = false;
			this.tlSorting.OptionsView.ShowIndicator = false;
			this.tlSorting.OptionsView.ShowPreview = true;
			this.tlSorting.OptionsView.ShowRoot = false;
			this.tlSorting.OptionsView.ShowVertLines = false;
			this.tlSorting.ShowButtonMode = DevExpress.ZenmeRix.Controls.XtraTreeList.ShowButtonModeEnum.Default;
			this.tlSorting.Size = new System.Drawing.Size(360, 142);
			this.tlSorting.TabIndex = 8;
			this.tlSorting.ButtonEditClick += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventHandler(this.tlSorting_ButtonEditClick);
			this.tlSorting.RepositoryItemDoubleClick += new System.EventHandler(this.tlSorting_RepositoryItemDoubleClick);
			this.tlSorting.GetPreviewText += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetPreviewTextEventHandler(this.tlSorting_GetPreviewText);
			this.tlSorting.DoubleClick += new System.EventHandler(this.tlSorting_DoubleClick);
			// 
			// chkWrapInRegion
			// 
			this.chkWrapInRegion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.chkWrapInRegion.Location = new System.Drawing.Point(10, 287);
			this.chkWrapInRegion.Name = "chkWrapInRegion";
			this.chkWrapInRegion.Properties.Caption = "Wrap in region";
			this.chkWrapInRegion.Size = new System.Drawing.Size(139, 19);
			this.chkWrapInRegion.TabIndex = 9;
			// 
			// teWrapInRegion
			// 
			this.teWrapInRegion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.teWrapInRegion.Location = new System.Drawing.Point(155, 287);
			this.teWrapInRegion.Name = "teWrapInRegion";
			this.teWrapInRegion.Size = new System.Drawing.Size(267, 20);
			this.teWrapInRegion.TabIndex = 10;
			// 
			// teCommentBefore
			// 
			this.teCommentBefore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.teCommentBefore.Location = new System.Drawing.Point(155, 311);
			this.teCommentBefore.Name = "teCommentBefore";
			this.teCommentBefore.Size = new System.Drawing.Size(267, 20);
			this.teCommentBefore.TabIndex = 12;
			// 
			// chkCommentBefore
			// 
			this.chkCommentBefore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.chkCommentBefore.Location = new System.Drawing.Point(10, 311);
			this.chkCommentBefore.Name = "chkCommentBefore";
			this.chkCommentBefore.Properties.Caption = "Comment before";
			this.chkCommentBefore.Size = new System.Drawing.Size(139, 19);
			this.chkCommentBefore.TabIndex = 11;
			// 
			// lblCountEmptyLines
			// 
			this.lblCountEmptyLines.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lblCountEmptyLines.Location = new System.Drawing.Point(12, 339);
			this.lblCountEmptyLines.Name = "lblCountEmptyLines";
			this.lblCountEmptyLines.Size = new System.Drawing.Size(232, 13);
			this.lblCountEmptyLines.TabIndex = 13;
			this.lblCountEmptyLines.Text = "Count of empty lines between members in group";
			// 
			// teCountEmptyLines
			// 
			this.teCountEmptyLines.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.teCountEmptyLines.EditValue = "0";
			this.teCountEmptyLines.Location = new System.Drawing.Point(322, 336);
			this.teCountEmptyLines.Name = "teCountEmptyLines";
			this.teCountEmptyLines.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.teCountEmptyLines.Size = new System.Drawing.Size(100, 20);
			this.teCountEmptyLines.TabIndex = 14;
			// 
			// frmGroupProperties
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(434, 404);
			this.Controls.Add(this.teCountEmptyLines);
			this.Controls.Add(this.lblCountEmptyLines);
			this.Controls.Add(this.teCommentBefore);
			this.Controls.Add(this.chkCommentBefore);
			this.Controls.Add(this.teWrapInRegion);
			this.Controls.Add(this.chkWrapInRegion);
			this.Controls.Add(this.tlSorting);
			this.Controls.Add(this.labelControl3);
			this.Controls.Add(this.labelControl2);
			this.Controls.Add(this.filterCriteries);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.labelControl1);
			this.Controls.Add(this.teName);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(450, 305);
			this.Name = "frmGroupProperties";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Group properties";
			((System.ComponentModel.ISupportInitialize)(this.teName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.popupSortingProperties)).EndInit();
			this.popupSortingProperties.ResumeLayout(false);
			this.popupSortingProperties.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.tlSorting)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkWrapInRegion.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teWrapInRegion.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teCommentBefore.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkCommentBefore.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teCountEmptyLines.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit teName;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOk;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
		private CustomFilterControl filterCriteries;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl3;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PopupContainerControl popupSortingProperties;
		private SortingControl sortingProperties;
		private TreeListWithButtons tlSorting;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkWrapInRegion;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit teWrapInRegion;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit teCommentBefore;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkCommentBefore;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblCountEmptyLines;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit teCountEmptyLines;
	}
}
