namespace Code_Inversion
{
    partial class ConvertEqualExpressionsPlugIn
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cpUseEquals = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpUseEqualityOperator = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpUseEquals)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpUseEqualityOperator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.cpUseEquals.ActionHintText = "";
            this.cpUseEquals.AutoActivate = true;
            this.cpUseEquals.AutoUndo = true;
            this.cpUseEquals.Description = "Converts a equality operator (e.g., \"x == y\") to an equivalent comparison using t" +
    "he call to Equals (e.g., \"x.Equals( y )\").";
            this.cpUseEquals.NeedsSelection = false;
            this.cpUseEquals.ProviderName = "Use Equals";
            this.cpUseEquals.Register = true;
            this.cpUseEquals.SupportsAsyncMode = false;
            this.cpUseEquals.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpUseEquals_Apply);
            this.cpUseEquals.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpUseEquals_CheckAvailability);
            this.cpUseEquals.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpUseEquals_PreparePreview);
            this.cpUseEqualityOperator.ActionHintText = "";
            this.cpUseEqualityOperator.AutoActivate = true;
            this.cpUseEqualityOperator.AutoUndo = true;
            this.cpUseEqualityOperator.Description = "Converts a call to Equals (e.g., \"x.Equals( y )\") to an equivalent comparison usin" +
    "g the equality operator (e.g., \"x == y\").";
            this.cpUseEqualityOperator.NeedsSelection = false;
            this.cpUseEqualityOperator.ProviderName = "Use Equality Operator";
            this.cpUseEqualityOperator.Register = true;
            this.cpUseEqualityOperator.SupportsAsyncMode = false;
            this.cpUseEqualityOperator.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpUseEqualityOperator_Apply);
            this.cpUseEqualityOperator.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpUseEqualityOperator_CheckAvailability);
            this.cpUseEqualityOperator.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpUseEqualityOperator_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.cpUseEquals)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpUseEqualityOperator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        DevExpress.CodeRush.Core.CodeProvider cpUseEquals;
        DevExpress.CodeRush.Core.CodeProvider cpUseEqualityOperator;
    }
}
