/*
 * Shows an options page of five startup check boxes and moves their values between the UI and
 * three stores. PreparePage fills the boxes when the page opens and CommitChanges writes them
 * back, each from and to the same place. The clipboard flag lives in this page's own storage, the
 * raw-assembly-load flag in a separate Loader/Options storage, and the other three in the
 * ZenmeRixPaths singleton. Changing the clipboard flag also switches clipboard monitoring on or
 * off at once. The static Storage and ToggleClipboardMonitoring members let the plug-in apply the
 * saved clipboard flag without creating a page.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DX_SystemSettings {
    [UserLevel(DevExpress.CodeRush.Core.UserLevel.Expert)]
    public class OptStartup : OptionsPage {

        /// <summary>
        /// Category and page name of a storage separate from this page's own Core/Startup storage;
        /// only the raw-assembly-load flag is kept there.
        /// </summary>
        private const string CATEGORY_Loader = "Loader";
        private const string PAGENAME_Options = "Options";

        private CheckEdit chkLoadManually;
        private FolderBrowserDialog fbDialog;
        private CheckEdit chkDisableClipboardMonitoring;
        private CheckEdit chkUseRawAssemblyLoad;
        private CheckEdit chkUseAsyncLoading;
        private CheckEdit chkRememberLoadStatus;
        private System.ComponentModel.Container components;


        public OptStartup() {
            InitializeComponent();
        }

        public static string GetCategory() {
            return "Core";
        }

        public static string GetPageName() {
            return "Startup";
        }

        /// <summary>
        /// Opens the Core/Startup storage this page itself uses; SystemSettingsPlugIn reads the
        /// clipboard flag through it inside a using block, so it is disposed after reading.
        /// </summary>
        public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }
        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }

        protected override void Initialize() {
            base.Initialize();
        }

        private void InitializeComponent() {
            this.chkLoadManually = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.fbDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.chkDisableClipboardMonitoring = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkUseRawAssemblyLoad = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkUseAsyncLoading = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkRememberLoadStatus = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLoadManually.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDisableClipboardMonitoring.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseRawAssemblyLoad.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseAsyncLoading.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRememberLoadStatus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkLoadManually
            // 
            this.chkLoadManually.Location = new System.Drawing.Point(8, 8);
            this.chkLoadManually.Name = "chkLoadManually";
            this.chkLoadManually.Properties.Caption = "Load manually";
            this.chkLoadManually.Size = new System.Drawing.Size(140, 18);
            this.chkLoadManually.TabIndex = 2;
            // 
            // chkDisableClipboardMonitoring
            // 
            this.chkDisableClipboardMonitoring.Location = new System.Drawing.Point(8, 55);
            this.chkDisableClipboardMonitoring.Name = "chkDisableClipboardMonitoring";
            this.chkDisableClipboardMonitoring.Properties.Caption = "Disable clipboard monitoring";
            this.chkDisableClipboardMonitoring.Size = new System.Drawing.Size(360, 18);
            this.chkDisableClipboardMonitoring.TabIndex = 3;
            // 
            // chkUseRawAssemblyLoad
            // 
            this.chkUseRawAssemblyLoad.Location = new System.Drawing.Point(8, 79);
            this.chkUseRawAssemblyLoad.Name = "chkUseRawAssemblyLoad";
            this.chkUseRawAssemblyLoad.Properties.Caption = "Use raw assembly load (prevents locking of plug-in assemblies)";
            this.chkUseRawAssemblyLoad.Size = new System.Drawing.Size(431, 18);
            this.chkUseRawAssemblyLoad.TabIndex = 4;
            // 
            // chkUseAsyncLoading
            // 
            this.chkUseAsyncLoading.Location = new System.Drawing.Point(8, 103);
            this.chkUseAsyncLoading.Name = "chkUseAsyncLoading";
            this.chkUseAsyncLoading.Properties.Caption = "Load plugins asynchronously";
            this.chkUseAsyncLoading.Size = new System.Drawing.Size(244, 18);
            this.chkUseAsyncLoading.TabIndex = 5;
            // 
            // chkRememberLoadStatus
            // 
            this.chkRememberLoadStatus.Location = new System.Drawing.Point(8, 32);
            this.chkRememberLoadStatus.Name = "chkRememberLoadStatus";
            this.chkRememberLoadStatus.Properties.Caption = "Remember the last load status";
            this.chkRememberLoadStatus.Size = new System.Drawing.Size(234, 18);
            this.chkRememberLoadStatus.TabIndex = 6;
            // 
            // OptStartup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkRememberLoadStatus);
            this.Controls.Add(this.chkUseAsyncLoading);
            this.Controls.Add(this.chkUseRawAssemblyLoad);
            this.Controls.Add(this.chkDisableClipboardMonitoring);
            this.Controls.Add(this.chkLoadManually);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "OptStartup";
            this.Title = "CodeRush Startup";
            this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptStartup_CommitChanges);
            this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptStartup_PreparePage);
            this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptStartup_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLoadManually.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDisableClipboardMonitoring.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseRawAssemblyLoad.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseAsyncLoading.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRememberLoadStatus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The check box means "disable", so its value is inverted: checked gives MonitoringEnabled
        /// = false, unchecked gives true.
        /// </summary>
        private void ToggleClipboardMonitoring() {
            ToggleClipboardMonitoring(!chkDisableClipboardMonitoring.Checked);
        }

        public static void ToggleClipboardMonitoring(bool value) {
            CodeRush.Clipboard.MonitoringEnabled = value;
        }

        /// <summary>
        /// Saves the clipboard flag and applies it to the running clipboard monitor at once; the
        /// other flags only update their stores.
        /// </summary>
        private void OptStartup_CommitChanges(object sender, OptionsPageStorageEventArgs e) {
            e.Storage.WriteBoolean("Settings", "DisableClipboardMonitoring", chkDisableClipboardMonitoring.Checked);
            ToggleClipboardMonitoring();

            // Loader Options
            ZenmeRixPaths.GetInstance().SetLoadManuallyValue(chkLoadManually.Checked);
            ZenmeRixPaths.GetInstance().SetRememberLoadStatus(chkRememberLoadStatus.Checked);

            // "Loader" is passed as both the storage category and the section, matching the read
            // in PreparePage.
            using (DecoupledStorage storage = new DecoupledStorage(CATEGORY_Loader, PAGENAME_Options)) {
                storage.WriteBoolean(CATEGORY_Loader, "UseRawAssemblyLoad", chkUseRawAssemblyLoad.Checked);
            }

            ZenmeRixPaths.GetInstance().SetUseAsyncLoading(chkUseAsyncLoading.Checked);
        }

        /// <summary>
        /// Reads each box from the same source CommitChanges writes to; if a stored value is
        /// missing, the clipboard and raw-load boxes default to false.
        /// </summary>
        private void OptStartup_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs e) {
            chkDisableClipboardMonitoring.Checked = e.Storage.ReadBoolean("Settings", "DisableClipboardMonitoring", false);
            // Loader Options
            chkLoadManually.Checked = ZenmeRixPaths.GetInstance().LoadManually;
            chkRememberLoadStatus.Checked = ZenmeRixPaths.GetInstance().RememberLoadStatus;

            using (DecoupledStorage storage = new DecoupledStorage(CATEGORY_Loader, PAGENAME_Options)) {
                chkUseRawAssemblyLoad.Checked = storage.ReadBoolean(CATEGORY_Loader, "UseRawAssemblyLoad", false);
            }

            chkUseAsyncLoading.Checked = ZenmeRixPaths.GetInstance().UseAsyncLoading;
        }

        /// <summary>
        /// Resets only the check boxes, which are saved on the next commit; asynchronous loading is
        /// the one option that defaults to on.
        /// </summary>
        private void OptStartup_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs e) {
            // Loader Options
            chkLoadManually.Checked = false;
            chkDisableClipboardMonitoring.Checked = false;
            chkRememberLoadStatus.Checked = false;
            // Runs after the disable box is cleared, so monitoring is switched on right away,
            // before any commit.
            ToggleClipboardMonitoring();
            chkUseRawAssemblyLoad.Checked = false;
            chkUseAsyncLoading.Checked = true;
        }
    }
}
