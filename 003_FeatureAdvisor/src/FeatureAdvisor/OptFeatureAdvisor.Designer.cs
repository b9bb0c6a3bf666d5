namespace FeatureAdvisor {
    partial class OptFeatureAdvisor {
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.panelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.cbxEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.splitContainerControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitContainerControl();
            this.tlDontShowItems = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.tlcAssemblies = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.treeListMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.lbSupressedTips = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lbNotificationStyle = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.rbtnStatusBar = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbtnSmallIcon = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbtnMargin = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.cbxFilterBasedOnFeatureStatistics = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.cbxAlwaysShowNotificationBar = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lbxItemsInTheHistory = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.edAdvisorHistorySize = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.lbxAdvisorHistorySize = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbxEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tlDontShowItems)).BeginInit();
            this.treeListMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnStatusBar.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnSmallIcon.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnMargin.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxFilterBasedOnFeatureStatistics.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxAlwaysShowNotificationBar.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edAdvisorHistorySize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.cbxEnabled);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(435, 40);
            this.panelControl1.TabIndex = 12;
            // 
            // cbxEnabled
            // 
            this.cbxEnabled.EditValue = true;
            this.cbxEnabled.Location = new System.Drawing.Point(16, 14);
            this.cbxEnabled.Name = "cbxEnabled";
            this.cbxEnabled.Properties.Caption = "Enable";
            this.cbxEnabled.Size = new System.Drawing.Size(58, 18);
            this.cbxEnabled.TabIndex = 1;
            this.cbxEnabled.CheckedChanged += new System.EventHandler(this.cbxEnabled_CheckedChanged);
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 40);
            this.splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            this.splitContainerControl1.Panel1.Controls.Add(this.tlDontShowItems);
            this.splitContainerControl1.Panel1.Controls.Add(this.lbSupressedTips);
            this.splitContainerControl1.Panel1.Padding = new System.Windows.Forms.Padding(8, 3, 3, 8);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            // 
            // splitContainerControl1.Panel2
            // 
            this.splitContainerControl1.Panel2.Controls.Add(this.lbNotificationStyle);
            this.splitContainerControl1.Panel2.Controls.Add(this.rbtnStatusBar);
            this.splitContainerControl1.Panel2.Controls.Add(this.rbtnSmallIcon);
            this.splitContainerControl1.Panel2.Controls.Add(this.rbtnMargin);
            this.splitContainerControl1.Panel2.Controls.Add(this.cbxFilterBasedOnFeatureStatistics);
            this.splitContainerControl1.Panel2.Controls.Add(this.cbxAlwaysShowNotificationBar);
            this.splitContainerControl1.Panel2.Controls.Add(this.lbxItemsInTheHistory);
            this.splitContainerControl1.Panel2.Controls.Add(this.edAdvisorHistorySize);
            this.splitContainerControl1.Panel2.Controls.Add(this.lbxAdvisorHistorySize);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(435, 310);
            this.splitContainerControl1.SplitterPosition = 112;
            this.splitContainerControl1.TabIndex = 13;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // tlDontShowItems
            // 
            this.tlDontShowItems.AllowDrop = true;
            this.tlDontShowItems.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.tlDontShowItems.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcAssemblies});
            this.tlDontShowItems.ContextMenuStrip = this.treeListMenuStrip;
            this.tlDontShowItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlDontShowItems.Location = new System.Drawing.Point(8, 19);
            this.tlDontShowItems.Margin = new System.Windows.Forms.Padding(0);
            this.tlDontShowItems.Name = "tlDontShowItems";
            this.tlDontShowItems.OptionsBehavior.AllowExpandOnDblClick = false;
            this.tlDontShowItems.OptionsBehavior.AllowIncrementalSearch = true;
            this.tlDontShowItems.OptionsBehavior.Editable = false;
            this.tlDontShowItems.OptionsView.ShowColumns = false;
            this.tlDontShowItems.OptionsView.ShowHorzLines = false;
            this.tlDontShowItems.OptionsView.ShowIndicator = false;
            this.tlDontShowItems.OptionsView.ShowVertLines = false;
            this.tlDontShowItems.Size = new System.Drawing.Size(97, 275);
            this.tlDontShowItems.TabIndex = 14;
            // 
            // tlcAssemblies
            // 
            this.tlcAssemblies.Caption = "Assemblies";
            this.tlcAssemblies.FieldName = "tlcAssemblies";
            this.tlcAssemblies.Name = "tlcAssemblies";
            this.tlcAssemblies.OptionsColumn.AllowEdit = false;
            this.tlcAssemblies.OptionsColumn.AllowMove = false;
            this.tlcAssemblies.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcAssemblies.OptionsColumn.ReadOnly = true;
            this.tlcAssemblies.Visible = true;
            this.tlcAssemblies.VisibleIndex = 0;
            // 
            // treeListMenuStrip
            // 
            this.treeListMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiDelete});
            this.treeListMenuStrip.Name = "treeListMenuStrip";
            this.treeListMenuStrip.Size = new System.Drawing.Size(153, 48);
            // 
            // tsmiDelete
            // 
            this.tsmiDelete.Name = "tsmiDelete";
            this.tsmiDelete.Size = new System.Drawing.Size(152, 22);
            this.tsmiDelete.Text = "Delete";
            this.tsmiDelete.Click += new System.EventHandler(this.tsmiDelete_Click);
            // 
            // lbSupressedTips
            // 
            this.lbSupressedTips.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.None;
            this.lbSupressedTips.Dock = System.Windows.Forms.DockStyle.Top;
            this.lbSupressedTips.Location = new System.Drawing.Point(8, 3);
            this.lbSupressedTips.Name = "lbSupressedTips";
            this.lbSupressedTips.Size = new System.Drawing.Size(97, 16);
            this.lbSupressedTips.TabIndex = 13;
            this.lbSupressedTips.Text = "Supressed tips";
            // 
            // lbNotificationStyle
            // 
            this.lbNotificationStyle.Location = new System.Drawing.Point(7, 102);
            this.lbNotificationStyle.Name = "lbNotificationStyle";
            this.lbNotificationStyle.Size = new System.Drawing.Size(84, 13);
            this.lbNotificationStyle.TabIndex = 20;
            this.lbNotificationStyle.Text = "Notification style:";
            // 
            // rbtnStatusBar
            // 
            this.rbtnStatusBar.Location = new System.Drawing.Point(12, 144);
            this.rbtnStatusBar.Name = "rbtnStatusBar";
            this.rbtnStatusBar.Properties.Caption = "Small icon in the status bar of the editor window";
            this.rbtnStatusBar.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.rbtnStatusBar.Properties.RadioGroupIndex = 1;
            this.rbtnStatusBar.Size = new System.Drawing.Size(281, 18);
            this.rbtnStatusBar.TabIndex = 19;
            this.rbtnStatusBar.TabStop = false;
            this.rbtnStatusBar.CheckedChanged += new System.EventHandler(this.rbtnStatusBar_CheckedChanged);
            // 
            // rbtnSmallIcon
            // 
            this.rbtnSmallIcon.Location = new System.Drawing.Point(12, 168);
            this.rbtnSmallIcon.Name = "rbtnSmallIcon";
            this.rbtnSmallIcon.Properties.Caption = "Small icon in the top right corner of the editor window";
            this.rbtnSmallIcon.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.rbtnSmallIcon.Properties.RadioGroupIndex = 1;
            this.rbtnSmallIcon.Size = new System.Drawing.Size(281, 18);
            this.rbtnSmallIcon.TabIndex = 18;
            this.rbtnSmallIcon.TabStop = false;
            this.rbtnSmallIcon.Visible = false;
            this.rbtnSmallIcon.CheckedChanged += new System.EventHandler(this.rbtnSmallIcon_CheckedChanged);
            // 
            // rbtnMargin
            // 
            this.rbtnMargin.EditValue = true;
            this.rbtnMargin.Location = new System.Drawing.Point(12, 118);
            this.rbtnMargin.Name = "rbtnMargin";
            this.rbtnMargin.Properties.Caption = "Message strip in the top margin of the editor window";
            this.rbtnMargin.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.rbtnMargin.Properties.RadioGroupIndex = 1;
            this.rbtnMargin.Size = new System.Drawing.Size(277, 18);
            this.rbtnMargin.TabIndex = 17;
            this.rbtnMargin.CheckedChanged += new System.EventHandler(this.rbtnMargin_CheckedChanged);
            // 
            // cbxFilterBasedOnFeatureStatistics
            // 
            this.cbxFilterBasedOnFeatureStatistics.Location = new System.Drawing.Point(12, 61);
            this.cbxFilterBasedOnFeatureStatistics.Name = "cbxFilterBasedOnFeatureStatistics";
            this.cbxFilterBasedOnFeatureStatistics.Properties.Caption = "Filter tips based on Feature Statistics";
            this.cbxFilterBasedOnFeatureStatistics.Size = new System.Drawing.Size(320, 18);
            this.cbxFilterBasedOnFeatureStatistics.TabIndex = 16;
            this.cbxFilterBasedOnFeatureStatistics.CheckedChanged += new System.EventHandler(this.cbxFilterBasedOnFeatureStatistics_CheckedChanged);
            // 
            // cbxAlwaysShowNotificationBar
            // 
            this.cbxAlwaysShowNotificationBar.Location = new System.Drawing.Point(12, 37);
            this.cbxAlwaysShowNotificationBar.Name = "cbxAlwaysShowNotificationBar";
            this.cbxAlwaysShowNotificationBar.Properties.Caption = "Show notification even if Advisor History window is visible";
            this.cbxAlwaysShowNotificationBar.Size = new System.Drawing.Size(320, 18);
            this.cbxAlwaysShowNotificationBar.TabIndex = 15;
            this.cbxAlwaysShowNotificationBar.CheckedChanged += new System.EventHandler(this.cbxAlwaysShowNotificationBar_CheckedChanged);
            // 
            // lbxItemsInTheHistory
            // 
            this.lbxItemsInTheHistory.Location = new System.Drawing.Point(131, 6);
            this.lbxItemsInTheHistory.Name = "lbxItemsInTheHistory";
            this.lbxItemsInTheHistory.Size = new System.Drawing.Size(91, 13);
            this.lbxItemsInTheHistory.TabIndex = 14;
            this.lbxItemsInTheHistory.Text = "items in the history";
            // 
            // edAdvisorHistorySize
            // 
            this.edAdvisorHistorySize.EditValue = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.edAdvisorHistorySize.Location = new System.Drawing.Point(76, 3);
            this.edAdvisorHistorySize.Name = "edAdvisorHistorySize";
            this.edAdvisorHistorySize.Properties.AllowNullInput = DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.False;
            this.edAdvisorHistorySize.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.edAdvisorHistorySize.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.edAdvisorHistorySize.Properties.MinValue = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.edAdvisorHistorySize.Size = new System.Drawing.Size(49, 20);
            this.edAdvisorHistorySize.TabIndex = 13;
            this.edAdvisorHistorySize.EditValueChanged += new System.EventHandler(this.edAdvisorHistorySize_EditValueChanged);
            // 
            // lbxAdvisorHistorySize
            // 
            this.lbxAdvisorHistorySize.Location = new System.Drawing.Point(9, 6);
            this.lbxAdvisorHistorySize.Name = "lbxAdvisorHistorySize";
            this.lbxAdvisorHistorySize.Size = new System.Drawing.Size(54, 13);
            this.lbxAdvisorHistorySize.TabIndex = 12;
            this.lbxAdvisorHistorySize.Text = "Store up to";
            // 
            // OptFeatureAdvisor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.panelControl1);
            this.Name = "OptFeatureAdvisor";
            this.Size = new System.Drawing.Size(435, 350);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptFeatureAdvisor_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptFeatureAdvisor_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptFeatureAdvisor_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbxEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tlDontShowItems)).EndInit();
            this.treeListMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rbtnStatusBar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnSmallIcon.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnMargin.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxFilterBasedOnFeatureStatistics.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxAlwaysShowNotificationBar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edAdvisorHistorySize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl1;
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbxEnabled;
        DevExpress.ZenmeRix.Controls.XtraEditors.SplitContainerControl splitContainerControl1;
        DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lbNotificationStyle;
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbtnStatusBar;
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbtnSmallIcon;
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbtnMargin;
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbxFilterBasedOnFeatureStatistics;
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbxAlwaysShowNotificationBar;
        DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lbxItemsInTheHistory;
        DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edAdvisorHistorySize;
        DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lbxAdvisorHistorySize;
        DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lbSupressedTips;
        DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlDontShowItems;
        DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn tlcAssemblies;
        System.Windows.Forms.ContextMenuStrip treeListMenuStrip;
        System.Windows.Forms.ToolStripMenuItem tsmiDelete;
    }
}
