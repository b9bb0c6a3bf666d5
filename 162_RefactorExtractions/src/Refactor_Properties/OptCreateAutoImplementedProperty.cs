/*
 * Options page, under the Editor\Refactoring category, holding one checkbox setting for converting
 * to auto-implemented properties. Opening the page and outside option changes both load the
 * settings from storage into the checkbox. Committing saves the checkbox state, and restoring
 * defaults only resets the checkbox. The static members let other code reach the page's storage or
 * open the page without an instance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.Refactor.Core;
namespace Refactor_Properties {
  [UserLevel(UserLevel.NewUser)]
    public class OptCreateAutoImplementedProperty : OptionsPage {

        private IContainer components;
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkConvertNotImplementedProperties;

        public OptCreateAutoImplementedProperty() {
            InitializeComponent();
        }

        #region Initialization
        protected override void Initialize() {
            base.Initialize();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Storage is looked up by this page's category and page name, the same pair the page
        /// reports through Category and PageName.
        /// </summary>
        public static DecoupledStorage Storage {
            get {
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
        }
        public override string Category {
            get { return GetCategory(); }
        }
        public override string PageName {
            get { return GetPageName(); }
        }
        /// <summary>
        /// Gives "Editor\Refactoring\Convert to Auto-implemented property", the path Show passes to
        /// the Options command.
        /// </summary>
        public static string FullPath {
            get {
                return GetCategory() + @"\" + GetPageName();
            }
        }

        #endregion

        public static string GetCategory()
        {
            return "Editor\\Refactoring";
        }
        public static string GetPageName()
        {
            return "Convert to Auto-implemented property";
        }
        /// <summary>
        /// Shared by PreparePage and HandleOptionsChanged, so both paths fill the checkbox the same
        /// way.
        /// </summary>
        void Reload(DecoupledStorage storage) {
            CreateAutoImplementedPropertySettings settings = CreateAutoImplementedPropertySettings.LoadFrom(storage);
            UpdateUI(settings);
        }
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
            Reload(ea.Storage);
        }

        void UpdateUI(CreateAutoImplementedPropertySettings settings) {
            chkConvertNotImplementedProperties.Checked = settings.ConvertNotImplementedProperties;
        }
        public static void Show() {
            CodeRush.Command.Execute("Options", FullPath);
        }
        #region Events
        void OptCreateCaseBlocks_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea) {
            Reload(ea.Storage);
        }
        void OptCreateCaseBlocks_CommitChanges(object sender, DevExpress.CodeRush.Core.CommitChangesEventArgs ea) {
            // Commit opens storage by the page's type rather than through the Storage property.
            // The using block disposes that storage once Save returns.
            using (DecoupledStorage storage = new DecoupledStorage(typeof(OptCreateAutoImplementedProperty))) {
                CreateAutoImplementedPropertySettings settings = new CreateAutoImplementedPropertySettings();
                settings.ConvertNotImplementedProperties = chkConvertNotImplementedProperties.Checked;
                settings.Save(storage);
            }
        }
        /// <summary>
        /// Only the checkbox changes here; the defaults reach storage only when the page is
        /// committed.
        /// </summary>
        void OptCreateCaseBlocks_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea) {
            CreateAutoImplementedPropertySettings settings = CreateAutoImplementedPropertySettings.GetDefault();
            UpdateUI(settings);
        }
        #endregion
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent() {
            this.chkConvertNotImplementedProperties = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.chkConvertNotImplementedProperties.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkConvertNotImplementedProperties
            // 
            this.chkConvertNotImplementedProperties.Location = new System.Drawing.Point(21, 22);
            this.chkConvertNotImplementedProperties.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkConvertNotImplementedProperties.Name = "chkConvertNotImplementedProperties";
            this.chkConvertNotImplementedProperties.Properties.Caption = "Convert not implemented properties";
            this.chkConvertNotImplementedProperties.Size = new System.Drawing.Size(453, 24);
            this.chkConvertNotImplementedProperties.TabIndex = 0;
            // 
            // OptCreateAutoImplementedProperty
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.Controls.Add(this.chkConvertNotImplementedProperties);
            this.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            this.Name = "OptCreateAutoImplementedProperty";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCreateCaseBlocks_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCreateCaseBlocks_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCreateCaseBlocks_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.chkConvertNotImplementedProperties.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Releases the designer component container when it exists, then the base page.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
