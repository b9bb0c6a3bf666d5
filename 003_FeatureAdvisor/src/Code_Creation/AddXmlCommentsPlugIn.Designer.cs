namespace Code_Creation
{
    partial class AddXmlCommentsPlugIn
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddXmlCommentsPlugIn));
            this.cpAddXmlComments = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpAddXmlComments)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpAddXmlComments
            // 
            this.cpAddXmlComments.ActionHintText = "";
            this.cpAddXmlComments.AutoActivate = true;
            this.cpAddXmlComments.AutoUndo = true;
            this.cpAddXmlComments.Description = "Imports XML comments from a base type or interface if they exist otherwise creat" +
    "es a new XML comments stub.";
            this.cpAddXmlComments.NeedsSelection = false;
            this.cpAddXmlComments.ProviderName = "Add XML Comments";
            this.cpAddXmlComments.Register = true;
            this.cpAddXmlComments.SupportsAsyncMode = false;
            this.cpAddXmlComments.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpAddXmlComments_LanguageSupported);
            this.cpAddXmlComments.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpAddXmlComments_Apply);
            this.cpAddXmlComments.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpAddXmlComments_CheckAvailability);
            this.cpAddXmlComments.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpAddXmlComments_PreparePreview);
            #region codeRushGenCode
            // 
            // AddXmlCommentsPlugIn
            // 
            ((System.ComponentModel.ISupportInitialize)(this.cpAddXmlComments)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            #endregion codeRushGenCode
        }

        #endregion

        private DevExpress.CodeRush.Core.CodeProvider cpAddXmlComments;
    }
}
