/*
 * Event data for hiding a refactoring preview; it adds nothing to its base and only passes the
 * menu rectangle on to RefactoringPreviewEventArgs.
 */
#region Using Directives

using System.Drawing;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Localization;
#endregion // Using Directives

namespace DevExpress.Refactor.Core {
  public class HideRefactoringPreviewEventArgs : RefactoringPreviewEventArgs {
    internal HideRefactoringPreviewEventArgs(Rectangle menuRect): base(menuRect) {
    }
  }
} // End of namespace
