namespace Refactor_VBSpecific {
    partial class ConvertIsNothingCallPlugIn {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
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
    this.rpConvert = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
    ((System.ComponentModel.ISupportInitialize)(this.rpConvert)).BeginInit();
    ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
    // 
    // rpConvert
    // 
    this.rpConvert.ActionHintText = "$Convert IsNothing Call";
    this.rpConvert.AutoActivate = true;
    this.rpConvert.AutoUndo = true;
    this.rpConvert.Description = "$Converts IsNothing(expression) call to an appropriate \"expression is Nothing\" check.";
    this.rpConvert.ProviderName = "Convert to Is Nothing";
    this.rpConvert.Register = true;
    this.rpConvert.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpConvert_LanguageSupported);
    this.rpConvert.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvert_Apply);
    this.rpConvert.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvert_CheckAvailability);
    this.rpConvert.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvert_PreparePreview);
    ((System.ComponentModel.ISupportInitialize)(this.rpConvert)).EndInit();
    ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

  }

        #endregion

        private DevExpress.Refactor.Core.RefactoringProvider rpConvert;
    }
}
