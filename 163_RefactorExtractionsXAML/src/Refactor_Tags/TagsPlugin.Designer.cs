namespace Refactor_Tags {
   partial class RefactoringToolsPlugIn {
      #region Component Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      }
      #endregion
   }
}
