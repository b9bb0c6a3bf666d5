/*
 * Supplies view info for a ribbon drop-down item that shows the skin's quick-toolbar glyph, falls
 * back to the base glyph when the skin has none, and sizes the item's image to match that glyph.
 */
namespace DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.Internal
{
    using DevExpress.ZenmeRix.Controls.Skins;
    using DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.ViewInfo;
    using System.Drawing;

    public class RibbonQuickToolbarCustomizeItemViewInfo : RibbonDropDownItemViewInfo
    {
        public RibbonQuickToolbarCustomizeItemViewInfo(BaseRibbonViewInfo viewInfo, IRibbonItem item) : base(viewInfo, item)
        {
        }

        public override System.Drawing.Image ExtraGlyph
        {
            get
            {
                // The skin is looked up on every read, so a change of skin provider takes effect
                // the next time the glyph is read.
                SkinElement element = RibbonSkins.GetSkin(base.ViewInfo.Provider)[RibbonSkins.SkinQuickToolbarGlyph];
                if ((element.Glyph != null) && (element.Glyph.GetImages() != null))
                {
                    return element.Glyph.GetImages().Images[0];
                }
                return base.ExtraGlyph;
            }
            set
            {
                base.ExtraGlyph = value;
            }
        }

        public override System.Drawing.Size ImageSize
        {
            get
            {
                System.Drawing.Size imageSize = base.ImageSize;
                // The override is used here, so a skin glyph sets the size; base.ImageSize applies
                // only when no glyph exists.
                if (this.ExtraGlyph != null)
                {
                    return this.ExtraGlyph.Size;
                }
                return imageSize;
            }
        }

        /// <summary>
        /// Text-free button measuring paired with the normal button drawing routines.
        /// </summary>
        public override RibbonItemInfo GetInfo() => 
            new RibbonItemInfo(base.ItemCalculator.Helper.CalcButtonNoTextSize, base.ItemCalculator.Helper.CalcButtonNoTextViewInfo, base.ItemCalculator.Helper.DrawButton, base.ItemCalculator.Helper.DrawButtonText, base.ItemCalculator.Helper.GetButtonElementInfo);
    }
}
