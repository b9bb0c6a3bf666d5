/*
 * Provides the Smart Enter on/off setting in two forms: a full options page with an "Enabled"
 * checkbox, and a quick-setting checkbox that edits the same flag. Both forms load a
 * SmartEnterOptions from DecoupledStorage, change Enabled, and save it back. The page keeps one
 * cached instance in _Options, which PreparePage, HandleOptionsChanged and the Options getter
 * fill. The quick-setting handlers instead load a fresh copy from
 * CodeRush.Options.GetStorage(this) each time they run.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_SmartEnter
{
    [QuickSettingsSupported()]
    public class OptSmartEnter : DevExpress.CodeRush.Core.OptionsPage
    {
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
        private System.ComponentModel.Container components = null;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkQuickEnable;

        public OptSmartEnter()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
            InitializeQuickSettingProvider();
        }

        public static string GetCategory()
        {
            return "Editor\\Auto Complete";
        }

        public static string GetPageName()
        {
            return "Smart Enter";
        }

        /// <summary>
        /// Each read asks CodeRush.Options for storage by category and page name, and nothing is
        /// cached here.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get
            {
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
        }

        public override string Category
        {
            get
            {
                return GetCategory();
            }
        }

        public override string PageName
        {
            get
            {
                return GetPageName();
            }
        }

        private void InitializeComponent()
        {
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkQuickEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(9, 10);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(75, 18);
            this.chkEnabled.TabIndex = 0;
            // 
            // chkQuickEnable
            // 
            this.chkQuickEnable.AutoSize = true;
            this.chkQuickEnable.Location = new System.Drawing.Point(130, 127);
            this.chkQuickEnable.Name = "chkQuickEnable";
            this.chkQuickEnable.Size = new System.Drawing.Size(83, 17);
            this.chkQuickEnable.TabIndex = 1;
            this.chkQuickEnable.Text = "Smart Enter";
            this.chkQuickEnable.Visible = false;
            // 
            // OptSmartEnter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkQuickEnable);
            this.Controls.Add(this.chkEnabled);
            this.Name = "OptSmartEnter";
            this.Title = "Smart Enter";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptSmartEnter_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptSmartEnter_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSmartEnter_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Null until Reload runs or the Options getter is first read; Reload replaces it outright.
        /// </summary>
        private SmartEnterOptions _Options;

        /// <summary>
        /// Overwrites the cache and the checkbox from storage, so any unsaved click on chkEnabled
        /// is lost.
        /// </summary>
        private void Reload(DecoupledStorage storage)
        {
            _Options = SmartEnterOptions.Load(storage);
            chkEnabled.Checked = this.Options.Enabled;
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void InitializeQuickSettingProvider()
        {
            // Gives chkQuickEnable to the provider as its visualizer, so the handlers below
            // receive that control as args.Visualizer.
            QuickSettingProvider = new OptionsPageQuickSettingProvider();
            this.QuickSettingProvider.SettingVisualizer = chkQuickEnable;
            this.QuickSettingProvider.PrepareControls += new System.EventHandler(this.ehPrepareQuickSettingControls);
            this.QuickSettingProvider.CommitChanges += new OptionsPageQuickSettingProvider.CommitChangesEventHandler(this.ehQuickSettingProviderCommitChanges);
            this.QuickSettingProvider.RestoreDefaults += new OptionsPageQuickSettingProvider.RestoreDefaultsEventHandler(this.ehQuickSettingProviderRestoreDefaults);
            this.QuickSettingProvider.Category = "Auto complete";
            this.QuickSettingProvider.Index = 1;
        }

        /// <summary>
        /// Loads the stored options only to reset them and show the default state on the checkbox;
        /// nothing is saved, so storage keeps its old value until a commit.
        /// </summary>
        private void ehQuickSettingProviderRestoreDefaults(object sender, QuickSettingProviderRestoreDefaultsEventArgs args)
        {
            CheckEdit checkBox = GetQuickSettingEnabledCheckBox(args.Visualizer);
            // A visualizer that is not a CheckEdit makes this handler do nothing.
            if (checkBox == null)
            {
                return;
            }
            using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
            {
                SmartEnterOptions dialog = SmartEnterOptions.Load(storage);
                dialog.ResetToDefaults();
                checkBox.Checked = dialog.Enabled;
            }
        }

        private CheckEdit GetQuickSettingEnabledCheckBox(Control rootControl)
        {
            return (rootControl as CheckEdit);
        }

        private void ehQuickSettingProviderCommitChanges(object sender, QuickSettingProviderCommitChangesEventArgs args)
        {
            CheckEdit checkBox = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (checkBox == null)
            {
                return;
            }
            bool raw = checkBox.Checked;
            using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
            {
                // Loads the existing options first, so only Enabled is overwritten and the other
                // stored values are written back unchanged.
                SmartEnterOptions dialog = SmartEnterOptions.Load(storage);
                dialog.Enabled = raw;
                dialog.SaveTo(storage);
            }
            // Asks CodeRush.Options to reload this page's options, by FullName, after the save.
            CodeRush.Options.Reload(this.FullName);
        }

        private void ehPrepareQuickSettingControls(object sender, System.EventArgs e)
        {
            using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
            {
                SmartEnterOptions check = SmartEnterOptions.Load(storage);
                chkQuickEnable.Checked = check.Enabled;
            }
        }

        private void OptSmartEnter_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            // Writes through the cached instance; if PreparePage has not filled it, the getter
            // loads it from the static Storage rather than from ea.Storage.
            this.Options.Enabled = chkEnabled.Checked;
            this.Options.SaveTo(ea.Storage);
        }

        private void OptSmartEnter_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void OptSmartEnter_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // Resets only the cached instance; the defaults reach storage only when CommitChanges
            // saves them.
            this.Options.ResetToDefaults();
            chkEnabled.Checked = this.Options.Enabled;
        }

        public SmartEnterOptions Options
        {
            get
            {
                // Loaded lazily on first access from the static Storage property.
                if (_Options == null)
                {
                    _Options = SmartEnterOptions.Load(Storage);
                }
                return _Options;
            }
        }
    }
}
