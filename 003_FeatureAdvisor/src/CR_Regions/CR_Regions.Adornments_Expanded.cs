/*
 * Draws the named line at the start of an expanded region. CalculateGeometry works like the end
 * adornment's: it keeps the base geometry for GDI views and converts it otherwise. Render and
 * CanDraw both need the start-position check, and CanDraw also needs the region to be expanded in
 * the view.
 */
namespace CR_Regions {
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows;
    using System.Windows.Media;
    using System.Xaml;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Adornments;
    using DevExpress.ZenmeRix.Platform.Drawing;

    public class ExpandedStartAdornment : ExpandedAdornment {
        public ExpandedStartAdornment(IElementFrame binding, TextView view, RegionDirective region, RegionOptions options)
            : base(binding, view, region, options) {
        }

        public override ElementFrameGeometry CalculateGeometry() {
            ElementFrameGeometry geometry = base.CalculateGeometry();
            if (TextView is IGdiTextView)
                return geometry;
            return geometry.ToLocation();
        }

        public override void Render(IDrawingSurface context) {
            ElementFrameGeometry geometry = GetDrawingGeometry();
            // A null geometry means there is nowhere to draw, so Render returns at once.
            if (geometry == null)
                return;
            if(!CanDrawAtRegionStart())
                return;
            DevExpress.ZenmeRix.Platform.Drawing.Rect startRect = geometry.StartRect;
            // The false flag marks this as the start line; the end adornment passes true when it
            // shows the name there.
            DrawNamedLine(context, startRect, false);
        }

        protected override bool CanDraw() {
            // The expansion check comes first; a collapsed region is never drawn, whatever its
            // start position.
            if(!Region.IsExpandedInView(View))
                return false;
            if (!CanDrawAtRegionStart())
                return false;
            return true;
        }
    }
}
