using System;
using System.ComponentModel;
using DevExpress.CodeRush.Menus;

namespace DevExpress.CodeRush.Core
{
    [Obsolete("Use DevExpress.CodeRush.Menus.IMenuComboBox")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OfficeComboBox : OfficeControl
    {
        internal OfficeComboBox(IMenuComboBox aComboBox) : base(aComboBox) { }
    }
}
