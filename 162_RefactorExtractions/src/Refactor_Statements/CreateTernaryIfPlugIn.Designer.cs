using System.ComponentModel;
using System.Drawing;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Statements
{
    partial class CreateTernaryIfPlugIn
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.Refactor.Core.RefactoringProvider rpCreateTernaryIf = null;

        /// <summary>
        /// For internal use.  Do not call manually.
        /// </summary>
        private void InitializeComponent()
        {
            #region Component designer generated code
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateTernaryIfPlugIn));
            rpCreateTernaryIf = new DevExpress.Refactor.Core.RefactoringProvider(components);
            ((System.ComponentModel.ISupportInitialize)(rpCreateTernaryIf)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpCreateTernaryIf
            // 
            this.rpCreateTernaryIf.ActionHintText = "$Compress to Ternary";
            this.rpCreateTernaryIf.AutoActivate = true;
            this.rpCreateTernaryIf.AutoUndo = true;
            this.rpCreateTernaryIf.CodeIssueMessage = null;
            this.rpCreateTernaryIf.Description = "$Compresses active if statement to ternary conditional expression.";
            this.rpCreateTernaryIf.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpCreateTernaryIf.Image")));
            this.rpCreateTernaryIf.NeedsSelection = false;
            this.rpCreateTernaryIf.ProviderName = "Compress to Ternary Expression";
            this.rpCreateTernaryIf.Register = true;
            this.rpCreateTernaryIf.RequiresSubMenuChoice = false;
            this.rpCreateTernaryIf.SupportsAsyncMode = false;
            this.rpCreateTernaryIf.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateTernaryIf_CheckAvailability);
            this.rpCreateTernaryIf.LanguageSupported += new LanguageSupportedEventHandler(this.rpCreateTernaryIf_LanguageSupported);
            this.rpCreateTernaryIf.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateTernaryIf_Apply);
            this.rpCreateTernaryIf.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCreateTernaryIf_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(rpCreateTernaryIf)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            #endregion
        }
    }
}
