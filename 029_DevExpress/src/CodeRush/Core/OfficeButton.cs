using System;
using System.ComponentModel;
using DevExpress.CodeRush.Menus;

namespace DevExpress.CodeRush.Core
{
    [Obsolete("Use DevExpress.CodeRush.Menus.IMenuButton")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OfficeButton : OfficeControl
    {
        internal OfficeButton(IMenuButton aButton) : base(aButton) { }
    }
}
