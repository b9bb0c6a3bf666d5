/*
 * Supplies layout metrics for popup sub-control forms with no framing. Border size and content
 * indent both come out as zero, so content starts at the form's edge.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;

namespace JalmeVo
{
    public class PopupMenuSubControlViewInfo : ControlFormViewInfo    {
        public PopupMenuSubControlViewInfo(BarManager manager, BarDrawParameters pars, PopupMenuSubControl form)
            : base(manager, pars, form)
        {
        }

        protected override Size CalcBorderSize()
        {
            return Size.Empty;
        }

        protected override int CalcContentIndent(BarIndent indent)
        {
            return 0;
        }

    }
}
