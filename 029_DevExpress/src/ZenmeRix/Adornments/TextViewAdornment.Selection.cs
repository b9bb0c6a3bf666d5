using System;

namespace DevExpress.ZenmeRix.Adornments {
  public partial class TextViewAdornment {
    /// <summary>Raised when the holder marks the adornment selected or no longer selected.</summary>
    public event EventHandler IsSelectedChanged;

    protected virtual void OnIsSelectedChanged() {
      EventHandler handler = IsSelectedChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
  }
}
