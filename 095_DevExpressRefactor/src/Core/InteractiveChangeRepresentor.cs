/*
 * Puts interactive pieces into the change representor: its factory overrides return an
 * InteractiveTextChange selector and an InteractiveSourceControlDialog instead of the base types.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace DevExpress.Refactor.Core {
  public class InteractiveChangeRepresentor : ChangeRepresentor {
    protected override TextChangeSelector CreateSelector() {
      return new InteractiveTextChange();
    }
    protected override SourceControlDialog CreateSourceControlDialog() {
      return new InteractiveSourceControlDialog();
    }
  }
}
