namespace Refactor_MoveStyleAttributesToTheme {
   /// <summary>
   /// The designer part of MoveStyleAttributesToThemePlugIn, the folder's plug-in shell (the
   /// refactoring itself is MoveStyleAttrebutesToThemePlugIn's): it holds no providers.
   /// </summary>
   partial class MoveStyleAttributesToThemePlugIn {
      private void InitializeComponent() {
         components = new System.ComponentModel.Container();
      }
   }
}
