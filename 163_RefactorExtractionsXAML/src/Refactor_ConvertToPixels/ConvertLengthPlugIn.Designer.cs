namespace Refactor_ConvertToPixels
{
    partial class ConvertLengthPlugIn
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.Refactor.Core.RefactoringProvider rpConvertToPixels;
        private DevExpress.Refactor.Core.RefactoringProvider rpConvertToPoints;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.rpConvertToPixels = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.rpConvertToPoints = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpConvertToPixels)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpConvertToPoints)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpConvertToPixels
			// 
			this.rpConvertToPixels.ActionHintText = "$ConvertToPixels";
			this.rpConvertToPixels.AutoActivate = true;
			this.rpConvertToPixels.AutoUndo = false;
			this.rpConvertToPixels.Description = "$Converts to the equivalent pixel amount.";
			this.rpConvertToPixels.ProviderName = "Convert Length to Pixels";
			this.rpConvertToPixels.Register = true;
			this.rpConvertToPixels.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpConvertToPixels_LanguageSupported);
			this.rpConvertToPixels.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToPixels_Apply);
			this.rpConvertToPixels.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToPixels_CheckAvailability);
			this.rpConvertToPixels.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToPixels_PreparePreview);
			// 
			// rpConvertToPoints
			// 
			this.rpConvertToPoints.ActionHintText = "$ConvertToPoints";
			this.rpConvertToPoints.AutoActivate = true;
			this.rpConvertToPoints.AutoUndo = false;
			this.rpConvertToPoints.Description = "$Converts to the equivalent point amount.";
			this.rpConvertToPoints.ProviderName = "Convert Length to Points";
			this.rpConvertToPoints.Register = true;
			this.rpConvertToPoints.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpConvertToPoints_LanguageSupported);
			this.rpConvertToPoints.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToPoints_Apply);
			this.rpConvertToPoints.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToPoints_CheckAvailability);
			this.rpConvertToPoints.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToPoints_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpConvertToPixels)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpConvertToPoints)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

		public void LoadUserInterfaceText() {
			this.rpConvertToPixels.Description = DevExpress.Refactor.Core.UI.ConvertToPixels.Description;
			this.rpConvertToPixels.DisplayName = DevExpress.Refactor.Core.UI.ConvertToPixels.Name;
			this.rpConvertToPixels.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToPixels.ActionHintText;
			this.rpConvertToPoints.Description = DevExpress.Refactor.Core.UI.ConvertToPoints.Description;
			this.rpConvertToPoints.DisplayName = DevExpress.Refactor.Core.UI.ConvertToPoints.Name;
			this.rpConvertToPoints.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToPoints.ActionHintText;
		}
	}
}
