/*
 * Event data holding the rectangle of the menu that a preview belongs to; the prepare and hide
 * preview args build on it.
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
  public class RefactoringPreviewEventArgs : RefactoringEventArgs {
    private Rectangle _MenuRect;
    internal RefactoringPreviewEventArgs(Rectangle menuRect) {
      ClearValues();
      // Set after ClearValues, because ClearValues resets it to Rectangle.Empty.
      _MenuRect = menuRect;
    }
    internal override void ClearValues() {
      _MenuRect = Rectangle.Empty;
      base.ClearValues();
    }
    public Rectangle MenuRect {
      get { return _MenuRect; }
    }
  }
} // End of namespace
