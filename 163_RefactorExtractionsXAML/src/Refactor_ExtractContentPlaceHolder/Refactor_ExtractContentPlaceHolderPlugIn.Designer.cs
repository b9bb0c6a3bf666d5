namespace Refactor_ExtractContentPlaceHolder
{
    #region Using Directives

    using DevExpress.Refactor.Core;
    using DevExpress.CodeRush.PlugInCore;

    #endregion

    partial class Refactor_ExtractContentPlaceHolderPlugIn
    {
        #region Refactorings
        private DevExpress.Refactor.Core.RefactoringProvider rpECPH;
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpECPH = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpECPH)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpECPH
            // 
            this.rpECPH.ActionHintText = "$";
            this.rpECPH.AutoActivate = true;
            this.rpECPH.AutoUndo = false;
            this.rpECPH.Description = "$Moves the selected content from a .master page to a new .aspx file, placing it" +
                " inside <asp:content> tags, and inserts a new <asp:contentplaceholder> tag at th" +
                "e extraction point inside the master page";
            this.rpECPH.ProviderName = "Extract ContentPlaceHolder";
            this.rpECPH.Register = true;
            this.rpECPH.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpECPH_CheckAvailability);
            this.rpECPH.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpECPH_PreparePreview);
            this.rpECPH.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpECPH_LanguageSupported);
            this.rpECPH.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpECPH_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpECPH)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
