/*
 * Event data carrying a context string that a handler can set and read back; ClearValues resets it
 * to empty.
 */
#region Using Directives

using System;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Localization;
#endregion // Using Directives

namespace DevExpress.Refactor.Core {
  public class GetAvailabilityContextStringEventArgs : EventArgs {
    string _Context;
    internal GetAvailabilityContextStringEventArgs() {
    }
    internal void ClearValues() {
      _Context = string.Empty;
    }
    public string Context {
      get { return _Context; }
      // Context is null until ClearValues runs, and it is null again after null is assigned.
      set { _Context = value; }
    }
  }
} // End of namespace
