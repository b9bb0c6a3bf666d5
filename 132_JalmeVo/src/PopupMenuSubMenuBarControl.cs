/*
 * Opens sub-menus one pixel left of and one pixel above the location the caller asks for. For
 * example, a request at (100, 50) opens at (99, 49).
 */
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;

namespace JalmeVo
{
    public class PopupMenuSubMenuBarControl : SubMenuBarControl
    {
        public PopupMenuSubMenuBarControl(BarManager barManager, BarCustomContainerItemLink containerLink)
            : base(barManager, containerLink)
        {
        }

        public override void OpenPopup(LocationInfo locInfo, IPopup parentPopup)
        {
            // Only Location is read from locInfo; the new LocationInfo is built from the shifted
            // point alone.
            LocationInfo NewLocation = new LocationInfo(new System.Drawing.Point(locInfo.Location.X - 1, locInfo.Location.Y - 1));
            base.OpenPopup(NewLocation, parentPopup);
        }
    }
}
