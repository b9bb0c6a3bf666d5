/*
 * Carries the clicked menu button to click handlers, together with a CancelDefault flag that they
 * can set. Both constructors, SetValues and ClearValues reset CancelDefault to false, so a reused
 * instance never carries an earlier handler's cancellation into the next click.
 */
using System;

namespace DevExpress.CodeRush.VisualStudio.Menus {
  // MenuButtonClickEventArgs
  public sealed class MenuButtonClickEventArgs : EventArgs {
    #region Variables
    private IMenuButton _Button;
    private bool        _CancelDefault;
    #endregion
    #region Construction/Destruction

    public MenuButtonClickEventArgs() {
      ClearValues();
    }

    public MenuButtonClickEventArgs(IMenuButton button) {
      SetValues(button);
    }

    #endregion
    #region Methods

    public void ClearValues() {
      _Button        = null;
      _CancelDefault = false;
    }

    public void SetValues(IMenuButton button) {
      _Button        = button;
      _CancelDefault = false;
    }

    #endregion
    #region Properties

    public IMenuButton Button {
      get {
        return _Button;
      }
    }

    public bool CancelDefault {
      get {
        return _CancelDefault;
      }
      set {
        _CancelDefault = value;
      }
    }
    #endregion
  }
}
