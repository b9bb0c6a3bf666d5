/*
 * Draws the marker on the end line of an expanded region. Geometry comes from the base class.
 * Render then draws either a named line or the plain region end, depending on ShowNameAtTheEnd.
 * CanDraw allows drawing only when the region is expanded in the view and the end-position check
 * passes.
 */
namespace CR_Regions {
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.ZenmeRix.Platform.Drawing;
    using DevExpress.ZenmeRix.Adornments;
    using System.Windows;
    using System.Windows.Media;
    using System.Xaml;

    public class ExpandedEndAdornment : ExpandedAdornment {
        public ExpandedEndAdornment(IElementFrame binding, TextView view, RegionDirective region, RegionOptions options)
            : base(binding, view, region, options) {
        }

        public override ElementFrameGeometry CalculateGeometry() {
            ElementFrameGeometry geometry = base.CalculateGeometry();
            // GDI text views use the base geometry unchanged; every other view gets it converted
            // through ToLocation.
            if (TextView is IGdiTextView)
                return geometry;
            return geometry.ToLocation();
        }
        public override void Render(IDrawingSurface context) {
            // A null drawing geometry gives nothing to place, so rendering stops before any
            // drawing call.
            ElementFrameGeometry geometry = GetDrawingGeometry();
            if (geometry == null)
                return;

            if(!CanDrawAtRegionEnd())
                return;

            DevExpress.ZenmeRix.Platform.Drawing.Rect startRect = geometry.StartRect;
            // When the name is shown at the end, the named line takes the place of the plain end
            // marker; the true argument sets it apart from the start adornment, which passes
            // false.
            if(ShowNameAtTheEnd) {
                DrawNamedLine(context, startRect, true);
                return;
            }

            DrawRegionEnd(context, geometry);
        }

        /// <summary>
        /// Both checks must pass; Render repeats the end check but not the expansion check.
        /// </summary>
        protected override bool CanDraw() {
            if(!Region.IsExpandedInView(View))
                return false;
            if (!CanDrawAtRegionEnd())
                return false;
            return true;
        }
    }
}
