namespace Refactor_SortSelection
{
    partial class SortSelectionPlugIn
    {
        #region DevExpress Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpSortSelection = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpSortSelection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpSortSelection
            // 
            this.rpSortSelection.ActionHintText = "";
            this.rpSortSelection.AutoActivate = true;
            this.rpSortSelection.AutoUndo = true;
            this.rpSortSelection.Description = "";
            this.rpSortSelection.NeedsSelection = false;
            this.rpSortSelection.ProviderName = "Sort Selection";
            this.rpSortSelection.Register = true;
            this.rpSortSelection.SupportsAsyncMode = false;
            this.rpSortSelection.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSortSelection_Apply);
            this.rpSortSelection.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSortSelection_CheckAvailability);
            ((System.ComponentModel.ISupportInitialize)(this.rpSortSelection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        private System.ComponentModel.IContainer components = null;
        private DevExpress.Refactor.Core.RefactoringProvider rpSortSelection;
    }
}
