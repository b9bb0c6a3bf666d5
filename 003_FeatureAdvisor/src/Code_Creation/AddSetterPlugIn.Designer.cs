namespace Code_Creation
{
    partial class AddSetterPlugIn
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
            this.cpAddSetter = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpAddSetter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpAddSetter
            // 
            this.cpAddSetter.ActionHintText = "Add Setter";
            this.cpAddSetter.AutoActivate = true;
            this.cpAddSetter.AutoUndo = true;
            this.cpAddSetter.Description = "Adds a new Setter accessor to this read-only property.";
            this.cpAddSetter.ProviderName = "Add Setter";
            this.cpAddSetter.Register = true;
            this.cpAddSetter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpAddSetter_Apply);
            this.cpAddSetter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpAddSetter_CheckAvailability);
            #region codeRushGenCode
            // 
            // AddSetterPlugIn
            // 
            ((System.ComponentModel.ISupportInitialize)(this.cpAddSetter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            #endregion codeRushGenCode
        }

        #endregion

        private DevExpress.CodeRush.Core.CodeProvider cpAddSetter;
    }
}
