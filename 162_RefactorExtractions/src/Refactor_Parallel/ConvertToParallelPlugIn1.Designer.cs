using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_Parallel
{
    partial class ConvertToParallelPlugIn
    {
        ///<summary>
        /// Required designer variable.
        ///</summary>
        private System.ComponentModel.IContainer components;
        private RefactoringProvider rpConvertToParallel;

        ///<summary>
        /// Clean up any resources being used.
        ///</summary>
        ///<param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        ///<summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        ///</summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertToParallelPlugIn));
            this.rpConvertToParallel = new RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToParallel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConvertToParallel
            // 
            this.rpConvertToParallel.ActionHintText = "";
            this.rpConvertToParallel.AutoActivate = true;
            this.rpConvertToParallel.AutoUndo = true;
            this.rpConvertToParallel.Description = "Converts the code to run in parallel.";
            this.rpConvertToParallel.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpConvertToParallel.Image")));
            this.rpConvertToParallel.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpConvertToParallel.NeedsSelection = false;
            this.rpConvertToParallel.ProviderName = "Convert to Parallel";
            this.rpConvertToParallel.Register = true;
            this.rpConvertToParallel.SupportsAsyncMode = false;
            this.rpConvertToParallel.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpConvertToParallel_LanguageSupported);
            this.rpConvertToParallel.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToParallel_Apply);
            this.rpConvertToParallel.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToParallel_CheckAvailability);
            this.rpConvertToParallel.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToParallel_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToParallel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
    }
}
