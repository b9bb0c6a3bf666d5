/*
 * A text change selector whose UI factory returns an InteractiveTextChangeUI; both constructors
 * defer to the base, one of them passing an IContainer.
 */
using System.ComponentModel;

using DevExpress.CodeRush.PlugInCore;

namespace DevExpress.Refactor.Core {
  public class InteractiveTextChange : TextChangeSelector {
    public InteractiveTextChange() {
    }
    public InteractiveTextChange(IContainer container):base(container) {
    }
    protected override TextChangeSelectorUI CreateSelectorUI() {
      return new InteractiveTextChangeUI();
    }
  }
}
