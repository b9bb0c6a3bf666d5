namespace CR_CodeIssueUI {
	partial class OptCodeIssues {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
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
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label0 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.spinPixels = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.label1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.label2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.spinFiles = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.label3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.chkEnableBar = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkSolutionWide = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblWarning = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblWarning1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.pnlWideAnalysisOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			this.chkCheckDesignerFiles = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkShowCodeFixHint = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkQuickEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkShowSummaryHint = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkShowRightMargin = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.tbMasks = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spinPixels.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spinFiles.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnableBar.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSolutionWide.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlWideAnalysisOptions)).BeginInit();
			this.pnlWideAnalysisOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkCheckDesignerFiles.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowCodeFixHint.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkQuickEnable.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowSummaryHint.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowRightMargin.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new System.Drawing.Point(14, 18);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Properties.Caption = "Enabled";
			this.chkEnabled.Size = new System.Drawing.Size(262, 19);
			this.chkEnabled.TabIndex = 0;
			this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
			// 
			// label0
			// 
			this.label0.Location = new System.Drawing.Point(6, 40);
			this.label0.Name = "label0";
			this.label0.Size = new System.Drawing.Size(303, 13);
			this.label0.TabIndex = 1;
			this.label0.Text = "Show magnifying window when file indicator width drops below ";
			// 
			// spinPixels
			// 
			this.spinPixels.EditValue = new decimal(new int[] {
            4,
            0,
            0,
            0});
			this.spinPixels.Location = new System.Drawing.Point(350, 36);
			this.spinPixels.Name = "spinPixels";
			this.spinPixels.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.spinPixels.Properties.IsFloatValue = false;
			this.spinPixels.Properties.Mask.EditMask = "N00";
			this.spinPixels.Properties.MaxValue = new decimal(new int[] {
            999,
            0,
            0,
            0});
			this.spinPixels.Size = new System.Drawing.Size(58, 20);
			this.spinPixels.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(414, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(35, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "(pixels)";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(6, 70);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(26, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Show";
			// 
			// spinFiles
			// 
			this.spinFiles.EditValue = new decimal(new int[] {
            7,
            0,
            0,
            0});
			this.spinFiles.Location = new System.Drawing.Point(76, 67);
			this.spinFiles.Name = "spinFiles";
			this.spinFiles.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.spinFiles.Properties.IsFloatValue = false;
			this.spinFiles.Properties.Mask.EditMask = "N00";
			this.spinFiles.Properties.MaxValue = new decimal(new int[] {
            999,
            0,
            0,
            0});
			this.spinFiles.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.spinFiles.Size = new System.Drawing.Size(58, 20);
			this.spinFiles.TabIndex = 5;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(143, 70);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(124, 13);
			this.label3.TabIndex = 6;
			this.label3.Text = "files in magnifying window";
			// 
			// chkEnableBar
			// 
			this.chkEnableBar.EditValue = true;
			this.chkEnableBar.Location = new System.Drawing.Point(5, 15);
			this.chkEnableBar.Name = "chkEnableBar";
			this.chkEnableBar.Properties.Caption = "Enable Project/File Bar";
			this.chkEnableBar.Size = new System.Drawing.Size(262, 19);
			this.chkEnableBar.TabIndex = 7;
			// 
			// chkSolutionWide
			// 
			this.chkSolutionWide.Location = new System.Drawing.Point(14, 118);
			this.chkSolutionWide.Name = "chkSolutionWide";
			this.chkSolutionWide.Properties.Caption = "Enable solution wide analysis";
			this.chkSolutionWide.Size = new System.Drawing.Size(262, 19);
			this.chkSolutionWide.TabIndex = 8;
			this.chkSolutionWide.CheckedChanged += new System.EventHandler(this.chkSolutionWide_CheckedChanged);
			// 
			// lblWarning
			// 
			this.lblWarning.Location = new System.Drawing.Point(31, 143);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(314, 13);
			this.lblWarning.TabIndex = 9;
			this.lblWarning.Text = "Warning: Solution wide analysis is resource and memory intensive";
			// 
			// lblWarning1
			// 
			this.lblWarning1.Location = new System.Drawing.Point(79, 162);
			this.lblWarning1.Name = "lblWarning1";
			this.lblWarning1.Size = new System.Drawing.Size(160, 13);
			this.lblWarning1.TabIndex = 10;
			this.lblWarning1.Text = "and may slow down your system.";
			// 
			// pnlWideAnalysisOptions
			// 
			this.pnlWideAnalysisOptions.Controls.Add(this.chkEnableBar);
			this.pnlWideAnalysisOptions.Controls.Add(this.label0);
			this.pnlWideAnalysisOptions.Controls.Add(this.spinPixels);
			this.pnlWideAnalysisOptions.Controls.Add(this.label1);
			this.pnlWideAnalysisOptions.Controls.Add(this.label2);
			this.pnlWideAnalysisOptions.Controls.Add(this.label3);
			this.pnlWideAnalysisOptions.Controls.Add(this.spinFiles);
			this.pnlWideAnalysisOptions.Location = new System.Drawing.Point(16, 263);
			this.pnlWideAnalysisOptions.Name = "pnlWideAnalysisOptions";
			this.pnlWideAnalysisOptions.Size = new System.Drawing.Size(474, 104);
			this.pnlWideAnalysisOptions.TabIndex = 11;
			// 
			// chkCheckDesignerFiles
			// 
			this.chkCheckDesignerFiles.Location = new System.Drawing.Point(14, 181);
			this.chkCheckDesignerFiles.Name = "chkCheckDesignerFiles";
			this.chkCheckDesignerFiles.Properties.Caption = "Check designer generated files";
			this.chkCheckDesignerFiles.Size = new System.Drawing.Size(262, 19);
			this.chkCheckDesignerFiles.TabIndex = 12;
			// 
			// chkShowCodeFixHint
			// 
			this.chkShowCodeFixHint.EditValue = true;
			this.chkShowCodeFixHint.Location = new System.Drawing.Point(14, 43);
			this.chkShowCodeFixHint.Name = "chkShowCodeFixHint";
			this.chkShowCodeFixHint.Properties.Caption = "Show a Code Fix hint when hovering over issues in the code editor";
			this.chkShowCodeFixHint.Size = new System.Drawing.Size(497, 19);
			this.chkShowCodeFixHint.TabIndex = 13;
			// 
			// chkQuickEnable
			// 
			this.chkQuickEnable.Location = new System.Drawing.Point(129, 384);
			this.chkQuickEnable.Name = "chkQuickEnable";
			this.chkQuickEnable.Properties.Caption = "Code Issues";
			this.chkQuickEnable.Size = new System.Drawing.Size(85, 19);
			this.chkQuickEnable.TabIndex = 14;
			this.chkQuickEnable.Visible = false;
			// 
			// chkShowSummaryHint
			// 
			this.chkShowSummaryHint.EditValue = true;
			this.chkShowSummaryHint.Location = new System.Drawing.Point(14, 68);
			this.chkShowSummaryHint.Name = "chkShowSummaryHint";
			this.chkShowSummaryHint.Properties.Caption = "Show Summary hint";
			this.chkShowSummaryHint.Size = new System.Drawing.Size(497, 19);
			this.chkShowSummaryHint.TabIndex = 15;
			// 
			// chkShowRightMargin
			// 
			this.chkShowRightMargin.EditValue = true;
			this.chkShowRightMargin.Location = new System.Drawing.Point(14, 93);
			this.chkShowRightMargin.Name = "chkShowRightMargin";
			this.chkShowRightMargin.Properties.Caption = "Enable right margin bar";
			this.chkShowRightMargin.Size = new System.Drawing.Size(497, 19);
			this.chkShowRightMargin.TabIndex = 16;
			// 
			// labelControl1
			// 
			this.labelControl1.Location = new System.Drawing.Point(16, 206);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(503, 13);
			this.labelControl1.TabIndex = 17;
			this.labelControl1.Text = "Exclude these files from analysis (you can use wildcards and separate them with s" +
    "paces and semicolons):";
			// 
			// tbMasks
			// 
			this.tbMasks.Location = new System.Drawing.Point(16, 225);
			this.tbMasks.Name = "tbMasks";
			this.tbMasks.Size = new System.Drawing.Size(474, 21);
			this.tbMasks.TabIndex = 18;
			// 
			// OptCodeIssues
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tbMasks);
			this.Controls.Add(this.labelControl1);
			this.Controls.Add(this.chkShowRightMargin);
			this.Controls.Add(this.chkShowSummaryHint);
			this.Controls.Add(this.chkQuickEnable);
			this.Controls.Add(this.chkShowCodeFixHint);
			this.Controls.Add(this.chkCheckDesignerFiles);
			this.Controls.Add(this.pnlWideAnalysisOptions);
			this.Controls.Add(this.lblWarning1);
			this.Controls.Add(this.lblWarning);
			this.Controls.Add(this.chkSolutionWide);
			this.Controls.Add(this.chkEnabled);
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Name = "OptCodeIssues";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCodeIssues_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCodeIssues_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCodeIssues_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spinPixels.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spinFiles.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnableBar.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSolutionWide.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlWideAnalysisOptions)).EndInit();
			this.pnlWideAnalysisOptions.ResumeLayout(false);
			this.pnlWideAnalysisOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkCheckDesignerFiles.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowCodeFixHint.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkQuickEnable.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowSummaryHint.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowRightMargin.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label0;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spinPixels;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spinFiles;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label3;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnableBar;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSolutionWide;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblWarning;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblWarning1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlWideAnalysisOptions;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkCheckDesignerFiles;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowCodeFixHint;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkQuickEnable;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowSummaryHint;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowRightMargin;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit tbMasks;
	}
}
