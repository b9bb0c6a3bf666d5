/*
 * Event data whose settable QuickFixes collection lets handlers hand quick fixes back.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.SmartTags {
  public class GetQuickFixesEventArgs : EventArgs {
    public IEnumerable<object> QuickFixes { get; set; }
  }
}
