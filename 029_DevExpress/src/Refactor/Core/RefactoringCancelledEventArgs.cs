/*
 * Event data with no fields; only code in this assembly can create it.
 */
#region Using Directives

using System;

#endregion // Using Directives

namespace DevExpress.Refactor.Core {
  public class RefactoringCancelledEventArgs : EventArgs {
    internal RefactoringCancelledEventArgs() {
    }
  }
} // End of namespace
