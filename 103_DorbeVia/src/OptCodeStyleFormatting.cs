/*
 * Shows an options page with eight check boxes, each deciding whether automatic code style
 * formatting applies to one editor feature. Its settings are stored as booleans under the
 * "Preferences" section, for the category "Editor\Code Style" and the page "Formatting".
 * PreparePage and HandleOptionsChanged load the boxes through Reload, and CommitChanges writes
 * them back under the same keys. RestoreDefaults checks every box, which matches the true default
 * Reload uses for a missing key. The key strings must stay identical in Reload and CommitChanges,
 * or saved values would never be read back.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DorbeVia
{
    public class OptCodeStyleFormatting : OptionsPage
    {
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFormatCodeTemplates;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSmartPastes;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkDuplicateLines;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFormatMultiLineEmbeddings;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFormatSingleLineEmbeddings;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFormatAutoDeclarations;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFormatRefactorings;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSelectionInversions;
        private System.ComponentModel.Container components = null;

        public OptCodeStyleFormatting()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        #region Path

        public static string GetCategory()
        {
            return @"Editor\Code Style";
        }

        public static string GetPageName()
        {
            return "Formatting";
        }

        /// <summary>
        /// Static, so it needs no page instance. It opens storage for the same category and page
        /// pair that Category and PageName report.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        public override string Category
        {
            get { return GetCategory(); }
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }
        #endregion

        #region Framework-generated Code
        /// <summary>
        /// The check boxes are stacked at 24-pixel steps from y=33, and tab order follows that
        /// vertical order. Selection Inversion sits at y=153, between Single-line Embeddings (129)
        /// and Auto-declarations (177). The three page events are wired at the end of this method,
        /// so their handlers only fire once the constructor has run it.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkFormatCodeTemplates = new CheckEdit();
            this.chkSmartPastes = new CheckEdit();
            this.chkDuplicateLines = new CheckEdit();
            this.chkFormatMultiLineEmbeddings = new CheckEdit();
            this.chkFormatSingleLineEmbeddings = new CheckEdit();
            this.chkFormatAutoDeclarations = new CheckEdit();
            this.chkFormatRefactorings = new CheckEdit();
            this.label1 = new LabelControl();
            this.chkSelectionInversions = new CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFormatCodeTemplates.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSmartPastes.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDuplicateLines.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFormatMultiLineEmbeddings.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFormatSingleLineEmbeddings.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFormatAutoDeclarations.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFormatRefactorings.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSelectionInversions.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkFormatCodeTemplates
            // 
            this.chkFormatCodeTemplates.Location = new System.Drawing.Point(20, 33);
            this.chkFormatCodeTemplates.Name = "chkFormatCodeTemplates";
            this.chkFormatCodeTemplates.Properties.Caption = "Code Templates";
            this.chkFormatCodeTemplates.Size = new System.Drawing.Size(322, 19);
            this.chkFormatCodeTemplates.TabIndex = 1;
            // 
            // chkSmartPastes
            // 
            this.chkSmartPastes.Location = new System.Drawing.Point(20, 57);
            this.chkSmartPastes.Name = "chkSmartPastes";
            this.chkSmartPastes.Properties.Caption = "Intelligent Paste operations";
            this.chkSmartPastes.Size = new System.Drawing.Size(322, 19);
            this.chkSmartPastes.TabIndex = 2;
            // 
            // chkDuplicateLines
            // 
            this.chkDuplicateLines.Location = new System.Drawing.Point(20, 81);
            this.chkDuplicateLines.Name = "chkDuplicateLines";
            this.chkDuplicateLines.Properties.Caption = "Duplicate Line operations";
            this.chkDuplicateLines.Size = new System.Drawing.Size(322, 19);
            this.chkDuplicateLines.TabIndex = 3;
            // 
            // chkFormatMultiLineEmbeddings
            // 
            this.chkFormatMultiLineEmbeddings.Location = new System.Drawing.Point(20, 105);
            this.chkFormatMultiLineEmbeddings.Name = "chkFormatMultiLineEmbeddings";
            this.chkFormatMultiLineEmbeddings.Properties.Caption = "Multi-line Embeddings";
            this.chkFormatMultiLineEmbeddings.Size = new System.Drawing.Size(322, 19);
            this.chkFormatMultiLineEmbeddings.TabIndex = 4;
            // 
            // chkFormatSingleLineEmbeddings
            // 
            this.chkFormatSingleLineEmbeddings.Location = new System.Drawing.Point(20, 129);
            this.chkFormatSingleLineEmbeddings.Name = "chkFormatSingleLineEmbeddings";
            this.chkFormatSingleLineEmbeddings.Properties.Caption = "Single-line Embeddings";
            this.chkFormatSingleLineEmbeddings.Size = new System.Drawing.Size(322, 19);
            this.chkFormatSingleLineEmbeddings.TabIndex = 5;
            // 
            // chkFormatAutoDeclarations
            // 
            this.chkFormatAutoDeclarations.Location = new System.Drawing.Point(20, 177);
            this.chkFormatAutoDeclarations.Name = "chkFormatAutoDeclarations";
            this.chkFormatAutoDeclarations.Properties.Caption = "Auto-declarations";
            this.chkFormatAutoDeclarations.Size = new System.Drawing.Size(322, 19);
            this.chkFormatAutoDeclarations.TabIndex = 7;
            // 
            // chkFormatRefactorings
            // 
            this.chkFormatRefactorings.Location = new System.Drawing.Point(20, 202);
            this.chkFormatRefactorings.Name = "chkFormatRefactorings";
            this.chkFormatRefactorings.Properties.Caption = "Refactoring operations";
            this.chkFormatRefactorings.Size = new System.Drawing.Size(322, 19);
            this.chkFormatRefactorings.TabIndex = 9;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(5, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(359, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Apply automatic code style formatting to the following CodeRush features:";
            // 
            // chkSelectionInversions
            // 
            this.chkSelectionInversions.Location = new System.Drawing.Point(20, 153);
            this.chkSelectionInversions.Name = "chkSelectionInversions";
            this.chkSelectionInversions.Properties.Caption = "Selection Inversion operations";
            this.chkSelectionInversions.Size = new System.Drawing.Size(322, 19);
            this.chkSelectionInversions.TabIndex = 6;
            // 
            // OptCodeStyleFormatting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkSelectionInversions);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkFormatRefactorings);
            this.Controls.Add(this.chkFormatAutoDeclarations);
            this.Controls.Add(this.chkFormatSingleLineEmbeddings);
            this.Controls.Add(this.chkFormatMultiLineEmbeddings);
            this.Controls.Add(this.chkDuplicateLines);
            this.Controls.Add(this.chkSmartPastes);
            this.Controls.Add(this.chkFormatCodeTemplates);
            this.Name = "OptCodeStyleFormatting";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCodeStyleFormatting_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCodeStyleFormatting_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCodeStyleFormatting_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFormatCodeTemplates.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSmartPastes.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDuplicateLines.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFormatMultiLineEmbeddings.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFormatSingleLineEmbeddings.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFormatAutoDeclarations.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFormatRefactorings.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSelectionInversions.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        } 
        /// <summary>
        /// The container is released only on explicit disposal, not during finalization, and base
        /// disposal runs in both cases.
        /// </summary>
        protected override void Dispose(bool aDisposing)
        {
            if (aDisposing && components != null)
                components.Dispose();

            base.Dispose(aDisposing);
        }
        #endregion

        #region Reloading / Saving Values
        /// <summary>
        /// The third argument, true, is returned when a key is absent. A storage with no saved
        /// values therefore shows every box checked, the same state RestoreDefaults produces.
        /// </summary>
        private void Reload(DecoupledStorage storage)
        {
            chkFormatCodeTemplates.Checked = storage.ReadBoolean("Preferences", "FormatTemplate", true);
            chkSmartPastes.Checked = storage.ReadBoolean("Preferences", "FormatSmartPaste", true);
            chkSelectionInversions.Checked = storage.ReadBoolean("Preferences", "FormatSelectionInversion", true);
            chkDuplicateLines.Checked = storage.ReadBoolean("Preferences", "FormatDuplicateLine", true);
            chkFormatMultiLineEmbeddings.Checked = storage.ReadBoolean("Preferences", "FormatMultiLineEmbedding", true);
            chkFormatSingleLineEmbeddings.Checked = storage.ReadBoolean("Preferences", "FormatSingleLineEmbedding", true);
            chkFormatAutoDeclarations.Checked = storage.ReadBoolean("Preferences", "FormatAutoDeclaration", true);
            chkFormatRefactorings.Checked = storage.ReadBoolean("Preferences", "FormatRefactoring", true);
        }
        #endregion

        /// <summary>
        /// Reloads from the storage passed in the event, so the boxes show the stored values rather
        /// than whatever was last on screen.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        /// <summary>
        /// Only the on-screen boxes change here; nothing reaches storage until CommitChanges runs.
        /// </summary>
        private void OptCodeStyleFormatting_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            chkFormatCodeTemplates.Checked = true;
            chkSmartPastes.Checked = true;
            chkDuplicateLines.Checked = true;
            chkFormatMultiLineEmbeddings.Checked = true;
            chkFormatSingleLineEmbeddings.Checked = true;
            chkFormatAutoDeclarations.Checked = true;
            chkFormatRefactorings.Checked = true;
            chkSelectionInversions.Checked = true;
        }

        private void OptCodeStyleFormatting_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        /// <summary>
        /// Writes each box's state under the key Reload reads it from. For example, unchecking Code
        /// Templates stores false under "FormatTemplate", and Reload then returns false instead of
        /// its true default.
        /// </summary>
        private void OptCodeStyleFormatting_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            ea.Storage.WriteBoolean("Preferences", "FormatTemplate", chkFormatCodeTemplates.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatSmartPaste", chkSmartPastes.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatSelectionInversion", chkSelectionInversions.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatDuplicateLine", chkDuplicateLines.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatMultiLineEmbedding", chkFormatMultiLineEmbeddings.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatSingleLineEmbedding", chkFormatSingleLineEmbeddings.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatAutoDeclaration", chkFormatAutoDeclarations.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatRefactoring", chkFormatRefactorings.Checked);
        }
    }
}
