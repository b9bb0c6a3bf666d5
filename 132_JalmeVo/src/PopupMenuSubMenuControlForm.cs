/*
 * Sub-menu form whose constructor removes the window border, giving the frameless look
 * PopupMenuSubItemLink relies on.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraBars.Forms;

namespace JalmeVo
{
    public class PopupMenuSubMenuControlForm : SubMenuControlForm
    {
        public PopupMenuSubMenuControlForm(BarManager manager, Control containedControl)
            : base(manager, containedControl)
        {
            FormBorderStyle = FormBorderStyle.None;
        }
    }
}
