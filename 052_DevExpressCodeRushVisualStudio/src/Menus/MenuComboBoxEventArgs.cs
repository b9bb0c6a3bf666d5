/*
 * Carries the combo box that raised a menu event. ClearValues nulls it and SetValues replaces it,
 * so one instance can be reused across events.
 */
using System;

namespace DevExpress.CodeRush.VisualStudio.Menus {
  // MenuComboBoxEventArgs
  public sealed class MenuComboBoxEventArgs : EventArgs {
    #region Variables
    private IMenuComboBox _ComboBox;
    #endregion
    #region Construction/Destruction

    public MenuComboBoxEventArgs() {
      ClearValues();
    }

    public MenuComboBoxEventArgs(IMenuComboBox comboBox) {
      SetValues(comboBox);
    }

    #endregion
    #region Methods

    public void ClearValues() {
      _ComboBox = null;
    }

    public void SetValues(IMenuComboBox comboBox) {
      _ComboBox = comboBox;
    }

    #endregion
    #region Properties

    public IMenuComboBox ComboBox {
      get {
        return _ComboBox;
      }
    }
    #endregion
  }
}
