/*
 * Presents and saves how much the Remove Type Qualifier refactoring removes, as four mutually
 * exclusive options on a CodeRush options page. PreparePage and HandleOptionsChanged load a
 * RemoveRedundantTypeOptions from the event's storage and check the matching radio through
 * TransferOptionsToUI. CommitChanges reads the checked radio back through GetOptionsFromUI and
 * saves it, and RestoreDefaults shows RemoveRedundantTypeOptions.Default. The public parameterless
 * LoadOptions lets other code read the saved options without opening the page.
 */
namespace Refactor_OptimizeUsings
{
    using System;

    using DevExpress.CodeRush.Core;
    using System.Windows.Forms;

    public class OptRemoveRedundantType : OptionsPage
    {
        private System.ComponentModel.Container components;
        private System.Windows.Forms.Label lblReplace;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbManual;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbAutomatic;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbScope;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbCurrent;

        /// <summary>
        /// Vital method: recommended for every option page (not automatic)
        /// </summary>
        public OptRemoveRedundantType()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Optional method: Will be called once after the option page is created.
        /// Add initialization & event handling code here.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Used to return the name of the option page.  
        /// Return the full category path if the option page is not in the root.
        /// e.g.: return "Editor\\General";
        /// </summary>
        /// <returns></returns>
        public static string GetCategory()
        {
            return @"Editor\Refactoring";
        }

        /// <summary>
        /// Returns the name of the option page
        /// </summary>
        /// <returns></returns>
        public static string GetPageName()
        {
            return "Remove Type Qualifier";
        }

        /// <summary>
        /// Returns a <see cref="DecoupledStorage">DecoupledStorage</see> object for loading/saving values on this page
        /// such as a reference inside <see cref="OptionsPage.HandleOptionsChanged(OptionsPageStorageEventArgs)">HandleOptionsChanged</see>.  This
        /// reference is to be used in a using block:
        /// <code>
        /// using (DecoupledStorage storage = Storage)
        /// {
        ///    // Your code here...
        /// }
        /// </code>
        /// </summary>
        public static DecoupledStorage Storage
        {
            // Fetches the storage for this page's category and name from CodeRush.Options; the
            // caller disposes the result, as LoadOptions() does.
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        /// <summary>
        /// Standard Override:  Do not modify
        /// </summary>
        public override string Category
        {
            get { return GetCategory(); }
        }

        /// <summary>
        /// Standard Override:  Do not modify
        /// </summary>
        public override string PageName
        {
            get { return GetPageName(); }
        }

        /// <summary>
        /// All four options share RadioGroupIndex 2, so checking one unchecks the rest, and rbScope
        /// starts checked. On screen they appear in Location order from the top, Current, Scope,
        /// Automatic, Manual, which differs from the Controls.Add order.
        /// </summary>
        private void InitializeComponent()
        {
            this.rbCurrent = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbManual = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbAutomatic = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblReplace = new System.Windows.Forms.Label();
            this.rbScope = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.rbCurrent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbManual.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAutomatic.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbScope.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // rbCurrent
            // 
            this.rbCurrent.Location = new System.Drawing.Point(24, 32);
            this.rbCurrent.Name = "rbCurrent";
            this.rbCurrent.Properties.Caption = "Only the current type qualifier";
            this.rbCurrent.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles) (((((((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style6) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style7) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style8) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style9) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style10) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbCurrent.Properties.RadioGroupIndex = 2;
            this.rbCurrent.Size = new System.Drawing.Size(392, 19);
            this.rbCurrent.TabIndex = 1;
            this.rbCurrent.TabStop = false;
            // 
            // rbManual
            // 
            this.rbManual.Location = new System.Drawing.Point(24, 128);
            this.rbManual.Name = "rbManual";
            this.rbManual.Properties.Caption = "Just the type qualifiers I choose";
            this.rbManual.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles) (((((((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style6) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style7) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style8) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style9) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style10) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbManual.Properties.RadioGroupIndex = 2;
            this.rbManual.Size = new System.Drawing.Size(392, 19);
            this.rbManual.TabIndex = 4;
            this.rbManual.TabStop = false;
            // 
            // rbAutomatic
            // 
            this.rbAutomatic.Location = new System.Drawing.Point(24, 96);
            this.rbAutomatic.Name = "rbAutomatic";
            this.rbAutomatic.Properties.Caption = "All type qualifiers in the current type";
            this.rbAutomatic.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles) (((((((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style6) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style7) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style8) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style9) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style10) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbAutomatic.Properties.RadioGroupIndex = 2;
            this.rbAutomatic.Size = new System.Drawing.Size(392, 19);
            this.rbAutomatic.TabIndex = 3;
            this.rbAutomatic.TabStop = false;
            // 
            // lblReplace
            // 
            this.lblReplace.AutoSize = true;
            this.lblReplace.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblReplace.Location = new System.Drawing.Point(8, 8);
            this.lblReplace.Name = "lblReplace";
            this.lblReplace.Size = new System.Drawing.Size(125, 16);
            this.lblReplace.TabIndex = 15;
            this.lblReplace.Text = "When applied, remove:";
            // 
            // rbScope
            // 
            this.rbScope.EditValue = true;
            this.rbScope.Location = new System.Drawing.Point(24, 64);
            this.rbScope.Name = "rbScope";
            this.rbScope.Properties.Caption = "All type qualifiers in the current scope";
            this.rbScope.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles) (((((((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style6) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style7) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style8) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style9) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style10) 
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbScope.Properties.RadioGroupIndex = 2;
            this.rbScope.Size = new System.Drawing.Size(392, 19);
            this.rbScope.TabIndex = 2;
            // 
            // OptRemoveRedundantType
            // 
            this.Controls.Add(this.rbScope);
            this.Controls.Add(this.rbCurrent);
            this.Controls.Add(this.rbManual);
            this.Controls.Add(this.rbAutomatic);
            this.Controls.Add(this.lblReplace);
            this.Name = "OptRemoveRedundantType";
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptRemoveRedundantType_RestoreDefaults);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptRemoveRedundantType_PreparePage);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptRemoveRedundantType_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.rbCurrent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbManual.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAutomatic.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbScope.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            TransferOptionsToUI(OptRemoveRedundantType.LoadOptions(ea.Storage));
        }

        private void TransferOptionsToUI(RemoveRedundantTypeOptions options)
        {
            // A null options object is rejected before the switch reads it.
            if (options == null)
                throw new ArgumentNullException("options");
            // Only the radio for the stored method is set; because all four share one radio group,
            // that also clears the others. A value that matches no case leaves the current
            // selection unchanged.
            switch (options.RemoveTypeMethod)
            {
                case RemoveTypeMethod.OnlyCurrent:
                    rbCurrent.Checked = true;
                    break;
                case RemoveTypeMethod.Automatic:
                    rbAutomatic.Checked = true;
                    break;
                case RemoveTypeMethod.Manual:
                    rbManual.Checked = true;
                    break;
                case RemoveTypeMethod.Scope:
                    rbScope.Checked = true;
                    break;
            }
        }

        private RemoveRedundantTypeOptions GetOptionsFromUI()
        {
            RemoveRedundantTypeOptions options = new RemoveRedundantTypeOptions();
            // Tests run in the order Current, Automatic, Manual, Scope, and the first checked
            // radio wins. If none is checked, RemoveTypeMethod keeps whatever a new
            // RemoveRedundantTypeOptions holds.
            if (rbCurrent.Checked)
                options.RemoveTypeMethod = RemoveTypeMethod.OnlyCurrent;
            else
            if (rbAutomatic.Checked)
                options.RemoveTypeMethod = RemoveTypeMethod.Automatic;
            else
            if (rbManual.Checked)
                options.RemoveTypeMethod = RemoveTypeMethod.Manual;
            else
            if (rbScope.Checked)
                options.RemoveTypeMethod = RemoveTypeMethod.Scope;

            return options;
        }

        private static RemoveRedundantTypeOptions LoadOptions(DecoupledStorage storage)
        {
            // A null storage throws ArgumentNullException instead of reaching LoadFrom.
            if (storage == null)
                throw new ArgumentNullException("storage");

            return RemoveRedundantTypeOptions.LoadFrom(storage);
        }

        public static RemoveRedundantTypeOptions LoadOptions()
        {
            // The using block disposes the storage when the method returns, even though the return
            // happens inside it.
            using (DecoupledStorage storage = Storage)
            {
                return LoadOptions(storage);
            }
        }

        private void OptRemoveRedundantType_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            GetOptionsFromUI().Save(ea.Storage);
        }

        private void OptRemoveRedundantType_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            TransferOptionsToUI(LoadOptions(ea.Storage));
        }

        private void OptRemoveRedundantType_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // This handler writes nothing to storage; only CommitChanges saves the selection.
            TransferOptionsToUI(RemoveRedundantTypeOptions.Default);
        }
    }
}
