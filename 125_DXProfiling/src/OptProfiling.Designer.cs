namespace DX_Profiling
{
  partial class OptProfiling
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public OptProfiling()
    {
      InitializeComponent();
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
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
      this.clbEvents = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckedListBoxControl();
      this.chbEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chbEnableContentsProfiling = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.pnlSettings = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
      this.chbProfileTrainingWindow = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.btnDeselectAll = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
      this.btnSelectAll = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
      this.chbProfileDocumentClosing = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chbLogToDisk = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chbProfileResolving = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chbProfileTemplates = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chbProfileParsing = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.edTime = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
      this.labelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.chbProfileDebugVisualizer = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.clbEvents)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbEnable.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbEnableContentsProfiling.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pnlSettings)).BeginInit();
      this.pnlSettings.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.chbProfileTrainingWindow.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbProfileDocumentClosing.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbLogToDisk.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbProfileResolving.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbProfileTemplates.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbProfileParsing.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edTime.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbProfileDebugVisualizer.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // clbEvents
      // 
      this.clbEvents.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.clbEvents.Location = new System.Drawing.Point(5, 250);
      this.clbEvents.Name = "clbEvents";
      this.clbEvents.Size = new System.Drawing.Size(495, 154);
      this.clbEvents.TabIndex = 8;
      // 
      // chbEnable
      // 
      this.chbEnable.Location = new System.Drawing.Point(18, 17);
      this.chbEnable.Name = "chbEnable";
      this.chbEnable.Properties.Caption = "Enable";
      this.chbEnable.Size = new System.Drawing.Size(75, 19);
      this.chbEnable.TabIndex = 0;
      this.chbEnable.CheckedChanged += new System.EventHandler(this.chbEnable_CheckedChanged);
      // 
      // chbEnableContentsProfiling
      // 
      this.chbEnableContentsProfiling.Location = new System.Drawing.Point(11, 39);
      this.chbEnableContentsProfiling.Name = "chbEnableContentsProfiling";
      this.chbEnableContentsProfiling.Properties.Caption = "Enable profiling of the Refactoring and Navigation providers";
      this.chbEnableContentsProfiling.Size = new System.Drawing.Size(449, 19);
      this.chbEnableContentsProfiling.TabIndex = 4;
      // 
      // labelControl1
      // 
      this.labelControl1.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
      this.labelControl1.Location = new System.Drawing.Point(15, 15);
      this.labelControl1.Name = "labelControl1";
      this.labelControl1.Size = new System.Drawing.Size(159, 13);
      this.labelControl1.TabIndex = 1;
      this.labelControl1.Text = "Log tasks which work longer then";
      // 
      // labelControl2
      // 
      this.labelControl2.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
      this.labelControl2.Location = new System.Drawing.Point(7, 234);
      this.labelControl2.Name = "labelControl2";
      this.labelControl2.Size = new System.Drawing.Size(106, 13);
      this.labelControl2.TabIndex = 7;
      this.labelControl2.Text = "Select profiling events";
      // 
      // pnlSettings
      // 
      this.pnlSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.pnlSettings.Controls.Add(this.chbProfileDebugVisualizer);
      this.pnlSettings.Controls.Add(this.chbProfileTrainingWindow);
      this.pnlSettings.Controls.Add(this.btnDeselectAll);
      this.pnlSettings.Controls.Add(this.btnSelectAll);
      this.pnlSettings.Controls.Add(this.chbProfileDocumentClosing);
      this.pnlSettings.Controls.Add(this.chbLogToDisk);
      this.pnlSettings.Controls.Add(this.chbProfileResolving);
      this.pnlSettings.Controls.Add(this.chbProfileTemplates);
      this.pnlSettings.Controls.Add(this.chbProfileParsing);
      this.pnlSettings.Controls.Add(this.edTime);
      this.pnlSettings.Controls.Add(this.labelControl3);
      this.pnlSettings.Controls.Add(this.chbEnableContentsProfiling);
      this.pnlSettings.Controls.Add(this.labelControl2);
      this.pnlSettings.Controls.Add(this.labelControl1);
      this.pnlSettings.Controls.Add(this.clbEvents);
      this.pnlSettings.Location = new System.Drawing.Point(3, 44);
      this.pnlSettings.Name = "pnlSettings";
      this.pnlSettings.Size = new System.Drawing.Size(505, 410);
      this.pnlSettings.TabIndex = 6;
      // 
      // chbProfileTrainingWindow
      // 
      this.chbProfileTrainingWindow.Location = new System.Drawing.Point(11, 162);
      this.chbProfileTrainingWindow.Name = "chbProfileTrainingWindow";
      this.chbProfileTrainingWindow.Properties.Caption = "Enable Training Window profiling";
      this.chbProfileTrainingWindow.Size = new System.Drawing.Size(196, 19);
      this.chbProfileTrainingWindow.TabIndex = 14;
      // 
      // btnDeselectAll
      // 
      this.btnDeselectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnDeselectAll.Location = new System.Drawing.Point(423, 224);
      this.btnDeselectAll.Name = "btnDeselectAll";
      this.btnDeselectAll.Size = new System.Drawing.Size(75, 23);
      this.btnDeselectAll.TabIndex = 13;
      this.btnDeselectAll.Text = "Deselect All";
      this.btnDeselectAll.Click += new System.EventHandler(this.btnDeselectAll_Click);
      // 
      // btnSelectAll
      // 
      this.btnSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnSelectAll.Location = new System.Drawing.Point(342, 224);
      this.btnSelectAll.Name = "btnSelectAll";
      this.btnSelectAll.Size = new System.Drawing.Size(75, 23);
      this.btnSelectAll.TabIndex = 12;
      this.btnSelectAll.Text = "Select All";
      this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
      // 
      // chbProfileDocumentClosing
      // 
      this.chbProfileDocumentClosing.Location = new System.Drawing.Point(11, 138);
      this.chbProfileDocumentClosing.Name = "chbProfileDocumentClosing";
      this.chbProfileDocumentClosing.Properties.Caption = "Enable documents closing profiling";
      this.chbProfileDocumentClosing.Size = new System.Drawing.Size(196, 19);
      this.chbProfileDocumentClosing.TabIndex = 11;
      // 
      // chbLogToDisk
      // 
      this.chbLogToDisk.Location = new System.Drawing.Point(11, 210);
      this.chbLogToDisk.Name = "chbLogToDisk";
      this.chbLogToDisk.Properties.Caption = "Log to disk";
      this.chbLogToDisk.Size = new System.Drawing.Size(180, 19);
      this.chbLogToDisk.TabIndex = 10;
      // 
      // chbProfileResolving
      // 
      this.chbProfileResolving.Location = new System.Drawing.Point(11, 114);
      this.chbProfileResolving.Name = "chbProfileResolving";
      this.chbProfileResolving.Properties.Caption = "Enable resolver profiling";
      this.chbProfileResolving.Size = new System.Drawing.Size(180, 19);
      this.chbProfileResolving.TabIndex = 9;
      // 
      // chbProfileTemplates
      // 
      this.chbProfileTemplates.Location = new System.Drawing.Point(11, 89);
      this.chbProfileTemplates.Name = "chbProfileTemplates";
      this.chbProfileTemplates.Properties.Caption = "Enable templates profiling";
      this.chbProfileTemplates.Size = new System.Drawing.Size(449, 19);
      this.chbProfileTemplates.TabIndex = 6;
      // 
      // chbProfileParsing
      // 
      this.chbProfileParsing.Location = new System.Drawing.Point(11, 64);
      this.chbProfileParsing.Name = "chbProfileParsing";
      this.chbProfileParsing.Properties.Caption = "Enable parser profiling";
      this.chbProfileParsing.Size = new System.Drawing.Size(449, 19);
      this.chbProfileParsing.TabIndex = 5;
      // 
      // edTime
      // 
      this.edTime.Location = new System.Drawing.Point(191, 11);
      this.edTime.Name = "edTime";
      this.edTime.Size = new System.Drawing.Size(56, 20);
      this.edTime.TabIndex = 2;
      // 
      // labelControl3
      // 
      this.labelControl3.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
      this.labelControl3.Location = new System.Drawing.Point(262, 15);
      this.labelControl3.Name = "labelControl3";
      this.labelControl3.Size = new System.Drawing.Size(39, 13);
      this.labelControl3.TabIndex = 3;
      this.labelControl3.Text = "seconds";
      // 
      // chbProfileDebugVisualizer
      // 
      this.chbProfileDebugVisualizer.Location = new System.Drawing.Point(11, 186);
      this.chbProfileDebugVisualizer.Name = "chbProfileDebugVisualizer";
      this.chbProfileDebugVisualizer.Properties.Caption = "Enable Debug Visualizer profiling";
      this.chbProfileDebugVisualizer.Size = new System.Drawing.Size(196, 19);
      this.chbProfileDebugVisualizer.TabIndex = 15;
      // 
      // OptProfiling
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.pnlSettings);
      this.Controls.Add(this.chbEnable);
      this.MinimumSize = new System.Drawing.Size(344, 342);
      this.Name = "OptProfiling";
      this.Size = new System.Drawing.Size(511, 457);
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptProfiling_CommitChanges);
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptProfiling_PreparePage);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptProfiling_RestoreDefaults);
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.clbEvents)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbEnable.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbEnableContentsProfiling.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pnlSettings)).EndInit();
      this.pnlSettings.ResumeLayout(false);
      this.pnlSettings.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.chbProfileTrainingWindow.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbProfileDocumentClosing.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbLogToDisk.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbProfileResolving.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbProfileTemplates.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbProfileParsing.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edTime.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbProfileDebugVisualizer.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    DevExpress.ZenmeRix.Controls.XtraEditors.CheckedListBoxControl clbEvents;
    DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbEnable;
    DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbEnableContentsProfiling;
    DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
    DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
    DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlSettings;
    DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl3;
    DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edTime;
    DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbProfileParsing;
    DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbProfileTemplates;
    DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbProfileResolving;
    DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbLogToDisk;
    DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbProfileDocumentClosing;
    private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnDeselectAll;
    private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnSelectAll;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbProfileTrainingWindow;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbProfileDebugVisualizer;
  }
}
