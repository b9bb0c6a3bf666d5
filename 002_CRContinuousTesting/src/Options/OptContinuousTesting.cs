/*
 * Binds the profiler and transparency editors on an options page to a lazily created
 * ContinuousTestingOptions object and persists it through DecoupledStorage keyed by category and
 * page name. Host events drive the flow: PreparePage loads stored values into the controls,
 * CommitChanges copies the controls into the object and saves it, and RestoreDefaults resets the
 * object and refreshes the controls. HandleOptionsChanged drops the cached object so the next read
 * reloads it from storage.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using System;
using System.Diagnostics.Contracts;
using System.Xml.Linq;

namespace CR_ContinuousTesting.Options
{
    [UserLevel(UserLevel.NewUser)]
    public class OptContinuousTesting : OptionsPage
    {

        #region Static Members

        public static String GetCategory()
        {
            return "Unit Testing";
        }

        public static String GetPageName()
        {
            return "Code Coverage";
        }

        #endregion

        #region Fields

        /// <summary>
        /// Cached settings; null means not yet created, and the Options property fills it on first
        /// read.
        /// </summary>
        private ContinuousTestingOptions options;

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing for null; the directory label, directory box and performance checkbox are
        /// enabled only while EnableProfilerLogs is true.
        /// </summary>
        private void SetControls(ContinuousTestingOptions options)
        {
            if (options == null)
                return;

            Boolean enableLogProfilerGroup = options.EnableProfilerLogs;

            lblProfilerLogsDirectory.Enabled = enableLogProfilerGroup;
            cbEnableLogPerformance.Enabled = enableLogProfilerGroup;
            tbProfilerLogsDirectory.Enabled = enableLogProfilerGroup;

            chkDisableTransparencyChecks.Checked = options.DisableTransparencyChecks;
            cbEnableLogPerformance.Checked = options.EnableLogPerformance;
            tbProfilerLogsDirectory.Text = options.ProfilerLogsDirectory;
            // Assigned last so that, if this raises CheckedChanged, the handler copies back
            // controls that already hold the stored values.
            cbEnableProfilerLogs.Checked = enableLogProfilerGroup;
        }

        private void SetOptions(ContinuousTestingOptions options)
        {
            if (options == null)
                return;

            options.DisableTransparencyChecks = chkDisableTransparencyChecks.Checked;
            options.EnableProfilerLogs = cbEnableProfilerLogs.Checked;
            options.ProfilerLogsDirectory = tbProfilerLogsDirectory.Text;
            options.EnableLogPerformance = cbEnableLogPerformance.Checked;
        }

        /// <summary>
        /// Returns early while the cache is null, so it only refreshes an existing object.
        /// </summary>
        private void LoadOptions()
        {
            if (options == null)
                return;

            // Each Storage read opens a new storage, and it is disposed after the load.
            using (DecoupledStorage storage = Storage)
                Options.Load(storage);
        }

        private void SaveOptions()
        {
            if (options == null)
                return;

            using (DecoupledStorage storage = Storage)
                Options.Save(storage);
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            // After clearing, LoadOptions returns at once, and the Options read in SetControls
            // creates and loads a fresh object.
            options = null;
            LoadOptions();
            SetControls(Options);
        }

        private ContinuousTestingOptions Options
        {
            get
            {
                if (options == null)
                {
                    options = new ContinuousTestingOptions();
                    // The field is set before loading so the null check in LoadOptions passes and
                    // its Options read returns this instance instead of recursing.
                    LoadOptions();
                }

                return options;
            }
        }

        private void OptUnitTestService_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            LoadOptions();
            SetControls(Options);
        }

        private void OptUnitTestService_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            // Controls are copied into the object before saving, or the stored values would miss
            // the user's edits.
            SetOptions(Options);
            SaveOptions();
        }

        private void OptUnitTestService_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // Resets only the in-memory object; nothing is written until CommitChanges.
            Options.Default();
            SetControls(Options);
        }

        /// <summary>
        /// Round-trips through the object so the dependent controls' enabled state follows the new
        /// checkbox value.
        /// </summary>
        private void cbEnableProfilerLogs_CheckedChanged(object sender, EventArgs e)
        {
            SetOptions(Options);
            SetControls(Options);
        }

        #endregion

        #region CTor

        public OptContinuousTesting()
            : base()
        {
            InitializeComponent();
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.cbEnableLogPerformance = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.cbEnableProfilerLogs = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.tbProfilerLogsDirectory = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.lblProfilerLogsDirectory = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.chkDisableTransparencyChecks = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableLogPerformance.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableProfilerLogs.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbProfilerLogsDirectory.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDisableTransparencyChecks.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // cbEnableLogPerformance
            // 
            this.cbEnableLogPerformance.Location = new System.Drawing.Point(21, 112);
            this.cbEnableLogPerformance.Name = "cbEnableLogPerformance";
            this.cbEnableLogPerformance.Properties.Caption = "Log performance information";
            this.cbEnableLogPerformance.Size = new System.Drawing.Size(168, 18);
            this.cbEnableLogPerformance.TabIndex = 7;
            // 
            // cbEnableProfilerLogs
            // 
            this.cbEnableProfilerLogs.Location = new System.Drawing.Point(12, 38);
            this.cbEnableProfilerLogs.Name = "cbEnableProfilerLogs";
            this.cbEnableProfilerLogs.Properties.Caption = "Enable C++ Profiler logs";
            this.cbEnableProfilerLogs.Size = new System.Drawing.Size(181, 18);
            this.cbEnableProfilerLogs.TabIndex = 4;
            this.cbEnableProfilerLogs.CheckedChanged += new System.EventHandler(this.cbEnableProfilerLogs_CheckedChanged);
            // 
            // tbProfilerLogsDirectory
            // 
            this.tbProfilerLogsDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbProfilerLogsDirectory.Location = new System.Drawing.Point(23, 85);
            this.tbProfilerLogsDirectory.Name = "tbProfilerLogsDirectory";
            this.tbProfilerLogsDirectory.Size = new System.Drawing.Size(477, 20);
            this.tbProfilerLogsDirectory.TabIndex = 6;
            // 
            // lblProfilerLogsDirectory
            // 
            this.lblProfilerLogsDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProfilerLogsDirectory.Location = new System.Drawing.Point(23, 66);
            this.lblProfilerLogsDirectory.Name = "lblProfilerLogsDirectory";
            this.lblProfilerLogsDirectory.Size = new System.Drawing.Size(253, 13);
            this.lblProfilerLogsDirectory.TabIndex = 5;
            this.lblProfilerLogsDirectory.Text = "Specify a storage directory for C++ Profiler log files:";
            // 
            // chkDisableTransparencyChecks
            // 
            this.chkDisableTransparencyChecks.Location = new System.Drawing.Point(12, 14);
            this.chkDisableTransparencyChecks.Name = "chkDisableTransparencyChecks";
            this.chkDisableTransparencyChecks.Properties.Caption = "Disable security transparency checks during JIT compilation";
            this.chkDisableTransparencyChecks.Size = new System.Drawing.Size(488, 18);
            this.chkDisableTransparencyChecks.TabIndex = 8;
            // 
            // OptContinuousTesting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkDisableTransparencyChecks);
            this.Controls.Add(this.lblProfilerLogsDirectory);
            this.Controls.Add(this.tbProfilerLogsDirectory);
            this.Controls.Add(this.cbEnableLogPerformance);
            this.Controls.Add(this.cbEnableProfilerLogs);
            this.Name = "OptContinuousTesting";
            this.Size = new System.Drawing.Size(522, 568);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptUnitTestService_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptUnitTestService_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptUnitTestService_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableLogPerformance.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableProfilerLogs.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbProfilerLogsDirectory.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDisableTransparencyChecks.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        private CheckEdit cbEnableLogPerformance;
        private CheckEdit cbEnableProfilerLogs;
        private TextEdit tbProfilerLogsDirectory;
        private LabelControl lblProfilerLogsDirectory;
        private CheckEdit chkDisableTransparencyChecks;  

        #endregion

        #region OptionsPage Members   
        
        /// <summary>
        /// Returns a new storage for each call, which the caller must dispose.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get
            {
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
        }

        public override String Category
        {
            get
            {
                return GetCategory();
            }
        }

        public override String PageName
        {
            get
            {
                return GetPageName();
            }
        }

        #endregion

        #region Static Members
        public static String FullPath
        {
            get
            {
                // For example, this yields "Unit Testing\Code Coverage".
                return GetCategory() + "\\" + GetPageName();
            }
        }

        public static void Show()
        {
            // Runs the host's Options command with this page's path.
            CodeRush.Command.Execute("Options", FullPath);
        }

        #endregion
    }
}
