using System.Drawing;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_ExtractionsXAML {
    partial class ExtractToXAMLResourcePlugIn {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtractToXAMLResourcePlugIn));
            this.rpExtractToXamlResource = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpExtractAllToXamlResource = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpReplaceWithXamlResource = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractToXamlResource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractAllToXamlResource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithXamlResource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpExtractToXamlResource
            // 
            this.rpExtractToXamlResource.ActionHintText = "";
            this.rpExtractToXamlResource.AutoActivate = true;
            this.rpExtractToXamlResource.AutoUndo = false;
            this.rpExtractToXamlResource.Description = "$Extract string to XAML resource file";
            this.rpExtractToXamlResource.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpExtractToXamlResource.NeedsSelection = false;
            this.rpExtractToXamlResource.ProviderName = "Extract to XAML Resource";
            this.rpExtractToXamlResource.Register = true;
            this.rpExtractToXamlResource.SupportsAsyncMode = false;
            this.rpExtractToXamlResource.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExtractToXaml_LanguageSupported);
            this.rpExtractToXamlResource.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractToXamlResource_Apply);
            this.rpExtractToXamlResource.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractToXamlResource_CheckAvailability);
            this.rpExtractToXamlResource.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractToXamlResource_PreparePreview);
            // 
            // rpExtractAllToXamlResource
            // 
            this.rpExtractAllToXamlResource.ActionHintText = "";
            this.rpExtractAllToXamlResource.AutoActivate = true;
            this.rpExtractAllToXamlResource.AutoUndo = false;
            this.rpExtractAllToXamlResource.Description = "$Extract all strings to XAML resource file";
            this.rpExtractAllToXamlResource.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpExtractAllToXamlResource.NeedsSelection = false;
            this.rpExtractAllToXamlResource.ProviderName = "Extract to XAML Resource (replace all)";
            this.rpExtractAllToXamlResource.Register = true;
            this.rpExtractAllToXamlResource.SupportsAsyncMode = false;
            this.rpExtractAllToXamlResource.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExtractToXaml_LanguageSupported);
            this.rpExtractAllToXamlResource.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractAllToXamlResource_Apply);
            this.rpExtractAllToXamlResource.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractAllToXamlResource_CheckAvailability);
            this.rpExtractAllToXamlResource.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractAllToXamlResource_PreparePreview);
            // 
            // rpReplaceWithXamlResource
            // 
            this.rpReplaceWithXamlResource.ActionHintText = "";
            this.rpReplaceWithXamlResource.AutoActivate = true;
            this.rpReplaceWithXamlResource.AutoUndo = false;
            this.rpReplaceWithXamlResource.Description = "$Replace this text with existing xaml resource";
            this.rpReplaceWithXamlResource.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpReplaceWithXamlResource.NeedsSelection = false;
            this.rpReplaceWithXamlResource.ProviderName = "Replace with XAML Resource";
            this.rpReplaceWithXamlResource.Register = true;
            this.rpReplaceWithXamlResource.SupportsAsyncMode = false;
            this.rpReplaceWithXamlResource.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExtractToXaml_LanguageSupported);
            this.rpReplaceWithXamlResource.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpReplaceWithXamlResource_Apply);
            this.rpReplaceWithXamlResource.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpReplaceWithXamlResource_CheckAvailability);
            this.rpReplaceWithXamlResource.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpReplaceWithXamlResource_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractToXamlResource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractAllToXamlResource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithXamlResource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion

        #region Component Designer generated providers

        private RefactoringProvider rpExtractToXamlResource;
        private RefactoringProvider rpExtractAllToXamlResource;
        private RefactoringProvider rpReplaceWithXamlResource;
        #endregion

    }
}
