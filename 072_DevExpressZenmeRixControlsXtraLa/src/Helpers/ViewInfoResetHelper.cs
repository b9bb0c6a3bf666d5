/*
 * A visitor that clears each visited item's view info and painter.
 */
using DevExpress.ZenmeRix.Controls.XtraLayout.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraLayout.Helpers {
    public class ViewInfoResetHelper : BaseVisitor {
        public override void Visit(BaseLayoutItem item) {
            item.SetViewInfoAndPainter(null, null);
        }
    }
}
