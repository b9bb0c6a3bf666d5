using System;
using System.ComponentModel;
using DevExpress.CodeRush.Menus;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The old name of a menu control: a wrapper around the IMenuControl of DevExpress.CodeRush.Menus.
    /// </summary>
    [Obsolete("Use DevExpress.CodeRush.Menus.IMenuControl")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OfficeControl
    {
        readonly IMenuControl _Control;

        internal OfficeControl(IMenuControl aControl)
        {
            _Control = aControl;
        }

        /// <summary>
        /// Wraps a menu control in the wrapper of its kind (a popup as an OfficePopup, and so on);
        /// null stays null.
        /// </summary>
        internal static OfficeControl Wrap(IMenuControl control)
        {
            if (control == null)
                return null;
            if (control is IMenuPopup)
                return new OfficePopup((IMenuPopup)control);
            if (control is IMenuButton)
                return new OfficeButton((IMenuButton)control);
            if (control is IMenuComboBox)
                return new OfficeComboBox((IMenuComboBox)control);
            return new OfficeControl(control);
        }

        public IMenuControl Control
        {
            get { return _Control; }
        }
    }
}
