namespace Code_Declare
{
    partial class AddMissingConstructorsPlugIn
    {
        /// <summary>
        /// Required by the Visual Studio Component Designer support
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.CodeRush.Core.CodeProvider cpAddConstructors;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if Visual Studio is disposing.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer supporting method; DO NOT modify with the code editor
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddMissingConstructorsPlugIn));
            this.cpAddConstructors = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpAddConstructors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpAddConstructors
            // 
            this.cpAddConstructors.ActionHintText = "Add Constructors";
            this.cpAddConstructors.AutoActivate = true;
            this.cpAddConstructors.AutoUndo = true;
            this.cpAddConstructors.CodeIssueMessage = null;
            this.cpAddConstructors.Description = "Adds base class constructors not implemented in this class.";
            this.cpAddConstructors.NeedsSelection = false;
            this.cpAddConstructors.ProviderName = "Add Missing Constructors";
            this.cpAddConstructors.Register = true;
            this.cpAddConstructors.SupportsAsyncMode = false;
            this.cpAddConstructors.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpAddConstructors_Apply);
            this.cpAddConstructors.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpAddConstructors_CheckAvailability);
            ((System.ComponentModel.ISupportInitialize)(this.cpAddConstructors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
    }
}
