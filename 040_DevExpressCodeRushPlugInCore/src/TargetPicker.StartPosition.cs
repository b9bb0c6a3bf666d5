using DevExpress.CodeRush.Core;
using System;

namespace DevExpress.CodeRush.PlugInCore {
  public partial class TargetPicker {
    /// <summary>
    /// The picker as StartWithPicker shows it, with its first spot moved before it is shown: at the top of the start
    /// member's block (AfterBlockStart: above the first sibling) or below the start member (AfterLowerMember).
    /// </summary>
    private void StartWithPickerAt(TextView view, DevExpress.CodeRush.StructuralParser.LanguageElement start, InsertCode insertAt) {
      if(view == null)
        throw new ArgumentNullException("view", "Text view can't be null");
      if(start == null)
        throw new ArgumentNullException("start", "Start element can't be null");
      _Silent = false;
      InitializeLocation(start);
      if(insertAt == InsertCode.AfterBlockStart)
        Location.MoveHome();
      else if(Location.BottomElement == start)
        Location.MoveDown();
      EnsurePickerIsVisible();
      Refresh();
      if((ActiveView != null))
        ActiveView.HideCaret();
      StartBigHint();
      StartCodePreviewBigHint();
      ShowShortcutsHint();
    }
  }
}
