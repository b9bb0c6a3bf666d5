using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_ExtractScript
{
    partial class ExractScriptPlugIn
    {
        public ExractScriptPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        #region Component Designer generated code

        public void LoadUserInterfaceText()
        {
            // Overrides the designer's display name, description and hint with text from the
            // ExtractScript resources.
            rpExtractScript.DisplayName = ExtractScript.Name;
            rpExtractScript.Description = ExtractScript.Description;
            rpExtractScript.ActionHintText = ExtractScript.Name;
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpExtractScript = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractScript)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpExtractScript
            // 
            this.rpExtractScript.ActionHintText = "";
            this.rpExtractScript.AutoActivate = true;
            this.rpExtractScript.AutoUndo = false;
            this.rpExtractScript.Description = "$Extracts Java script code to external file.";
            this.rpExtractScript.ProviderName = "Extract Script";
            this.rpExtractScript.Register = true;
            this.rpExtractScript.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExtractScript_LanguageSupported);
            this.rpExtractScript.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractScript_Apply);
            this.rpExtractScript.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractScript_CheckAvailability);
            this.rpExtractScript.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractScript_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractScript)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }	
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing) {
            // Clean up any resources being used.
            if(disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        private DevExpress.Refactor.Core.RefactoringProvider rpExtractScript;
        private System.ComponentModel.IContainer components;
    }
}
