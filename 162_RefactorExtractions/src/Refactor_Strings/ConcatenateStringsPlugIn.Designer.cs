namespace Refactor_Strings
{
    partial class ConcatenateStringsPlugIn
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.Refactor.Core.RefactoringProvider rpConcatenateStrings;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.rpConcatenateStrings = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpConcatenateStrings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConcatenateStrings
            // 
            this.rpConcatenateStrings.ActionHintText = "";
            this.rpConcatenateStrings.AutoActivate = true;
            this.rpConcatenateStrings.AutoUndo = true;
            this.rpConcatenateStrings.Description = "Combines two or more concatenated string literals into a single string.";
            this.rpConcatenateStrings.NeedsSelection = false;
            this.rpConcatenateStrings.ProviderName = "Concatenate Strings";
            this.rpConcatenateStrings.Register = true;
            this.rpConcatenateStrings.SupportsAsyncMode = false;
            this.rpConcatenateStrings.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConcatenateStrings_Apply);
            this.rpConcatenateStrings.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConcatenateStrings_CheckAvailability);
            this.rpConcatenateStrings.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConcatenateStrings_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpConcatenateStrings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
    }
}
