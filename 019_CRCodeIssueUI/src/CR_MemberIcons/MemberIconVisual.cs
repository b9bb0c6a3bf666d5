/*
 * Draws one member icon as an editor tile. It looks the image up from the MemberIconRect the tile
 * is bound to and paints it through a fill-opacity property. The constructor registers a fill
 * colour taken from the editor background and a fill opacity derived from the saved IconOpacity
 * setting. Hovering makes the icon fully visible. Leaving the tile re-reads the settings, so a
 * changed option shows on the next mouse leave.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_MemberIcons
{
    class MemberIconVisual : DevExpress.ZenmeRix.Adornments.TileVisual
    {
        public DevExpress.ZenmeRix.Platform.Drawing.ColorProperty FillColorProperty;
        public DevExpress.ZenmeRix.Platform.Drawing.DoubleProperty FillOpacityProperty;
        public const string FillColorPropertyName = "FillColor";
        public const string FillOpacityName = "FillOpacity";

        public MemberIconVisual(DevExpress.ZenmeRix.Adornments.IElementFrame binding)
            : base(binding)
        {
            // RegisterProperty hands back the base property type, hence the casts;
            // FillColorPropertyName and FillOpacityName are the keys the two properties are
            // registered under.
            FillColorProperty = RegisterProperty(
                FillColorPropertyName,
                new DevExpress.ZenmeRix.Platform.Drawing.ColorProperty(
                    DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(CodeRush.VSSettings.BackgroundColor))) as DevExpress.ZenmeRix.Platform.Drawing.ColorProperty;
            FillOpacityProperty = RegisterProperty(FillOpacityName,
                new DevExpress.ZenmeRix.Platform.Drawing.DoubleProperty(GetFillOpacicty())
                ) as DevExpress.ZenmeRix.Platform.Drawing.DoubleProperty;
        }

        private DevExpress.ZenmeRix.Platform.Drawing.Image GetImage()
        {
            // A tile bound to anything other than a MemberIconRect gets no image, and Render then
            // draws nothing.
            MemberIconRect rect = Object as MemberIconRect;
            if (rect == null)
                return null;

            int iconIndex = rect.GetIconIndex();
            return CodeRush.Resources.GetSourceModelImage(iconIndex);
        }

        private double GetFillOpacicty()
        {
            MemberIconSettings m = MemberIconsPlugIn.GetSettings();
            // Maps the stored 0–255 value to an inverted 0–1 drawing opacity: the default 165
            // gives 1 − 165/255 ≈ 0.35, a mostly faded icon; a stored 0 gives 1.0 and 255 gives 0.
            return 1.0 - ((double)m.IconOpacity) / 255.0;
        }

        public override void Render(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context)
        {
            DevExpress.ZenmeRix.Platform.Drawing.Image icon = GetImage();
            if (icon == null)
                return;
            // The image is drawn into the tile's own computed bounds, scaled by the current fill
            // opacity.
            var bounds = CalculateGeometry().ToLocation().Bounds;
            context.DrawImage(icon, bounds, FillOpacityProperty);
        }

        public override void OnMouseEnter(EditorMouseEventArgs ea)
        {
            base.OnMouseEnter(ea);
            // Full opacity while the pointer is over the tile.
            FillOpacityProperty.Value = 1.0;
        }

        public override void OnMouseLeave(EditorMouseEventArgs ea)
        {
            base.OnMouseLeave(ea);
            // Reads the settings afresh instead of caching the constructor's value, so an opacity
            // changed on the options page applies here.
            FillOpacityProperty.Value = GetFillOpacicty();
        }
    }
}
