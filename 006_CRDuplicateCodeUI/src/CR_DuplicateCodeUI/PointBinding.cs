/*
 * Fixed frame for a single point. CalculateGeometry reports the point as both start and end, each
 * with a zero-size rect. There is no base frame and nothing to clean up.
 */
using System.Drawing.Drawing2D;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DuplicateCodeUI
{
    /// <summary>
    /// A low-weight class to calculate geometry.
    /// </summary>
    class PointBinding : IElementFrame
    {
        private Point _Point;
        public PointBinding(Point point)
        {
            _Point = point;
        }
        public ElementFrameGeometry CalculateGeometry()
        {
            // Example: point (3,4) gives start (3,4) and end (3,4), plus two empty rects placed at
            // (3,4).
            return new ElementFrameGeometry(_Point, new Rect(_Point, new Size(0.0, 0.0)), _Point, new Rect(_Point, new Size(0.0, 0.0)));
        }
        public void CleanUp()
        {
        }
        public IElementFrame GetBaseFrame()
        {
            return null;
        }
    }
}
