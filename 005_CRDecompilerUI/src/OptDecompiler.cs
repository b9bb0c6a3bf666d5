using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Menus;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_DecompilerUI {
    [UserLevel(UserLevel.NewUser)]
    public class OptDecompiler : OptionsPage {
        DecompilerOptions _Settings;
        private System.ComponentModel.IContainer components;
        private CheckEdit ceUsePdbSymbols;
        private CheckEdit ceResolveReferenceAssembly;
        private CheckEdit ceUseInNavigation;
        private GroupControl gcInstructionProcessing;
        private CheckEdit ceDecompileAnonymousMethods;
        private CheckEdit ceRestoreLastLoaded;

        protected override void Initialize() {
            base.Initialize();
        }

        #region Options Page <> Options Engine connection    
        public static string GetCategory() {
            return "Editor";
        }

        public static string GetPageName() {
            return "Decompiler";
        }

        /// <summary>
        /// Loading must come before UpdateControls, which copies the loaded values into the check
        /// boxes.
        /// </summary>
        void Reload(DecoupledStorage storage) {
            Settings.Load(storage);
            UpdateControls();
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
            Reload(ea.Storage);
        }

        void UpdateControls() {
            ceUseInNavigation.Checked = Settings.UseInNavigation;
            ceResolveReferenceAssembly.Checked = Settings.AutomaticResolveReferenceAssembly;
            ceUsePdbSymbols.Checked = Settings.UsePdbSymbols;
            ceDecompileAnonymousMethods.Checked = Settings.DecompileAnonymousMethods;
            ceRestoreLastLoaded.Checked = Settings.RestoreLastLoadedAssemblies;
        }

        /// <summary>
        /// Inverse of UpdateControls, with the same five settings mapped one-to-one to the check
        /// boxes.
        /// </summary>
        void UpdateSettings() {
            Settings.UseInNavigation = ceUseInNavigation.Checked;
            Settings.AutomaticResolveReferenceAssembly = ceResolveReferenceAssembly.Checked;
            Settings.UsePdbSymbols = ceUsePdbSymbols.Checked;
            Settings.DecompileAnonymousMethods = ceDecompileAnonymousMethods.Checked;
            Settings.RestoreLastLoadedAssemblies = ceRestoreLastLoaded.Checked;
        }

        public static DecompilerOptions LoadOptions() {
            // Uses a new DecoupledStorage for this page's category and name, independent of any
            // open page instance.
            return DecompilerOptions.LoadFrom(new DecoupledStorage(GetCategory(), GetPageName()));
        }

        DecompilerOptions Settings {
            get {
                // Created on first access, so the handlers can run in any order without a null
                // check.
                if(_Settings == null)
                    _Settings = new DecompilerOptions();
                return _Settings;
            }
        }

        private void DecompilerOptions_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            Reload(ea.Storage);
        }

        private void DecompilerOptions_CommitChanges(object sender, CommitChangesEventArgs ea) {
            UpdateSettings();
            Settings.Store(ea.Storage);
        }

        private void DecompilerOptions_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            // Only the in-memory settings and the controls change here. Nothing is written to
            // storage until CommitChanges runs.
            Settings.ResetToDefaults();
            UpdateControls();
        }
        #endregion

        public OptDecompiler() {
            InitializeComponent();
        }

        #region Disposable Pattern (https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/unmanaged?redirectedfrom=MSDN)
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.ceUsePdbSymbols = new CheckEdit();
            this.ceResolveReferenceAssembly = new CheckEdit();
            this.ceUseInNavigation = new CheckEdit();
            this.gcInstructionProcessing = new GroupControl();
            this.ceDecompileAnonymousMethods = new CheckEdit();
            this.ceRestoreLastLoaded = new CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceUsePdbSymbols.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceResolveReferenceAssembly.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceUseInNavigation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcInstructionProcessing)).BeginInit();
            this.gcInstructionProcessing.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ceDecompileAnonymousMethods.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceRestoreLastLoaded.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // ceUsePdbSymbols
            // 
            this.ceUsePdbSymbols.Location = new System.Drawing.Point(12, 39);
            this.ceUsePdbSymbols.Margin = new System.Windows.Forms.Padding(5);
            this.ceUsePdbSymbols.Name = "ceUsePdbSymbols";
            this.ceUsePdbSymbols.Properties.Caption = "Use PDB symbols for variable naming";
            this.ceUsePdbSymbols.Size = new System.Drawing.Size(785, 28);
            this.ceUsePdbSymbols.TabIndex = 0;
            // 
            // ceResolveReferenceAssembly
            // 
            this.ceResolveReferenceAssembly.Location = new System.Drawing.Point(22, 65);
            this.ceResolveReferenceAssembly.Margin = new System.Windows.Forms.Padding(5);
            this.ceResolveReferenceAssembly.Name = "ceResolveReferenceAssembly";
            this.ceResolveReferenceAssembly.Properties.Caption = "Automatically replace referenced assemblies with their runtime versions";
            this.ceResolveReferenceAssembly.Size = new System.Drawing.Size(707, 28);
            this.ceResolveReferenceAssembly.TabIndex = 1;
            // 
            // ceUseInNavigation
            // 
            this.ceUseInNavigation.Location = new System.Drawing.Point(22, 25);
            this.ceUseInNavigation.Margin = new System.Windows.Forms.Padding(5);
            this.ceUseInNavigation.Name = "ceUseInNavigation";
            this.ceUseInNavigation.Properties.Caption = "Use the Decompiler tool window to navigate to elements of referenced assemblies " +
    "";
            this.ceUseInNavigation.Size = new System.Drawing.Size(707, 28);
            this.ceUseInNavigation.TabIndex = 3;
            // 
            // gcInstructionProcessing
            // 
            this.gcInstructionProcessing.Controls.Add(this.ceDecompileAnonymousMethods);
            this.gcInstructionProcessing.Controls.Add(this.ceUsePdbSymbols);
            this.gcInstructionProcessing.Location = new System.Drawing.Point(25, 161);
            this.gcInstructionProcessing.Margin = new System.Windows.Forms.Padding(5);
            this.gcInstructionProcessing.Name = "gcInstructionProcessing";
            this.gcInstructionProcessing.Size = new System.Drawing.Size(808, 145);
            this.gcInstructionProcessing.TabIndex = 4;
            this.gcInstructionProcessing.Text = "Instructions processing";
            // 
            // ceDecompileAnonymousMethods
            // 
            this.ceDecompileAnonymousMethods.Location = new System.Drawing.Point(12, 76);
            this.ceDecompileAnonymousMethods.Margin = new System.Windows.Forms.Padding(5);
            this.ceDecompileAnonymousMethods.Name = "ceDecompileAnonymousMethods";
            this.ceDecompileAnonymousMethods.Properties.Caption = "Decompile anonymous methods";
            this.ceDecompileAnonymousMethods.Size = new System.Drawing.Size(785, 28);
            this.ceDecompileAnonymousMethods.TabIndex = 1;
            // 
            // ceRestoreLastLoaded
            // 
            this.ceRestoreLastLoaded.Location = new System.Drawing.Point(23, 106);
            this.ceRestoreLastLoaded.Margin = new System.Windows.Forms.Padding(5);
            this.ceRestoreLastLoaded.Name = "ceRestoreLastLoaded";
            this.ceRestoreLastLoaded.Properties.Caption = "Restore last loaded assemblies";
            this.ceRestoreLastLoaded.Size = new System.Drawing.Size(707, 28);
            this.ceRestoreLastLoaded.TabIndex = 1;
            // 
            // OptDecompiler
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.Controls.Add(this.gcInstructionProcessing);
            this.Controls.Add(this.ceUseInNavigation);
            this.Controls.Add(this.ceRestoreLastLoaded);
            this.Controls.Add(this.ceResolveReferenceAssembly);
            this.Margin = new System.Windows.Forms.Padding(8, 9, 8, 9);
            this.Name = "OptDecompiler";
            this.Size = new System.Drawing.Size(883, 653);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.DecompilerOptions_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.DecompilerOptions_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.DecompilerOptions_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceUsePdbSymbols.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceResolveReferenceAssembly.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceUseInNavigation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcInstructionProcessing)).EndInit();
            this.gcInstructionProcessing.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ceDecompileAnonymousMethods.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceRestoreLastLoaded.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        public static DecoupledStorage Storage {
            // Fetches the page's storage from the CodeRush options service on each access.
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }
        public override string Category {
            get { return GetCategory(); }
        }
        public override string PageName {
            get { return GetPageName(); }
        }
        public static string FullPath {
            get { return GetCategory() + @"\" + GetPageName(); }
        }
        public static void Show() {
            DevExpress.CodeRush.Core.CodeRush.Command.Execute("Options", OptDecompiler.FullPath);
        }
    }
}
