namespace Code_Creation
{
    partial class AddElseStatementPlugIn
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.cpAddElse = new DevExpress.CodeRush.Core.CodeProvider(this.components);

            ((System.ComponentModel.ISupportInitialize)(this.cpAddElse)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            // 
            // cpAddElse
            // 
            this.cpAddElse.ActionHintText = "";
            this.cpAddElse.AutoActivate = true;
            this.cpAddElse.AutoUndo = true;
            this.cpAddElse.Description = "Adds an else statement to this conditional statement.";
            this.cpAddElse.ProviderName = "Add Else Statement";
            this.cpAddElse.Register = true;
            this.cpAddElse.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpAddElse_Apply);
            this.cpAddElse.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpAddElse_CheckAvailability);
            
            ((System.ComponentModel.ISupportInitialize)(this.cpAddElse)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        private DevExpress.CodeRush.Core.CodeProvider cpAddElse;
    }
}
