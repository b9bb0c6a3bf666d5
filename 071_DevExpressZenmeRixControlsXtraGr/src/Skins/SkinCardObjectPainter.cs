/*
 * Paints a grid card's client area with a skin element, picking the selected-card skin when the
 * card is selected or focused and the plain card skin otherwise. UpdateInfo chooses the skin and
 * DrawObject narrows its bounds to the card's client area before painting.
 */
using DevExpress.ZenmeRix.Controls.Skins;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Customization;
using DevExpress.ZenmeRix.Controls.XtraGrid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.Drawing;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.ViewInfo;
using DevExpress.ZenmeRix.Controls.Skins.Info;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Skins {
    public class SkinCardObjectPainter : CardObjectPainter {
        /// <summary>
        /// Source of the grid skin, looked up again on every draw.
        /// </summary>
        ISkinProvider provider;
        public SkinCardObjectPainter(ISkinProvider provider) {
            this.provider = provider;
        }
        SkinElementInfo UpdateInfo(ObjectInfoArgs e) {
            CardObjectInfoArgs args = (CardObjectInfoArgs)e;
            // Either flag alone is enough, so a focused but unselected card still gets the
            // selected skin.
            bool Active = ((args.Card.State & (GridRowCellState.Selected | GridRowCellState.Focused)) != 0);
            SkinElementInfo SkinInfo = new SkinElementInfo(GridSkins.GetSkin(provider)[Active ? GridSkins.SkinCardSelected : GridSkins.SkinCard], ((DevExpress.ZenmeRix.Controls.Utils.Drawing.GraphicsInfoArgs)e).Bounds);
            return SkinInfo;
        }
        public override void DrawObject(ObjectInfoArgs e) {
            CardObjectInfoArgs args = (CardObjectInfoArgs)e;
            SkinElementInfo SkinInfo = UpdateInfo(e);
            SkinInfo.Bounds = args.CardClientBounds;
            // Nothing is painted when the client area has no height (for example Height 0) or the
            // view reports the card as collapsed.
            if (SkinInfo.Bounds.Height < 1 || args.ViewInfo.View.GetCardCollapsed(args.Card.RowHandle)) return;
            ObjectPainter.DrawObject(((GraphicsInfoArgs)e).Cache, SkinElementPainter.Default, SkinInfo);
        }
    }
}
