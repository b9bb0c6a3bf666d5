/*
 * Implements IElementFrame for one fixed point, reporting that point and a zero-size rectangle at
 * it as both start and end geometry, with no base frame.
 */
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace FeatureAdvisor
{
    internal class PointBinding : IElementFrame {
        Point _Point;
        public PointBinding(Point point) { _Point = point; }
        public ElementFrameGeometry CalculateGeometry() { 
            return new ElementFrameGeometry(_Point, new Rect(_Point, new Size(0,0)), _Point, new Rect(_Point, new Size(0,0)));
        }
        public void CleanUp() {}
        public IElementFrame GetBaseFrame() { return null; }
    }
}
