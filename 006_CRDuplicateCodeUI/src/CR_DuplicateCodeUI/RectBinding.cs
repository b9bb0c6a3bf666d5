/*
 * Fixed frame between two points given at construction. CalculateGeometry returns them as start
 * and end, with a zero-size rect at each. There is no base frame and nothing to clean up.
 */
using System.Drawing.Drawing2D;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DuplicateCodeUI
{
    /// <summary>
    /// A low-weight class to calculate geometry.
    /// </summary>
    class RectBinding : IElementFrame
    {
        private Point _StartPoint;
        private Point _EndPoint;
        public RectBinding(Point start, Point end)
        {
            _StartPoint = start;
            _EndPoint = end;
        }
        public ElementFrameGeometry CalculateGeometry()
        {
            // The rects are empty and do not span start to end. With (0,0) and (17,17), as the
            // progress adornment passes, the result is start (0,0) and end (17,17), each with a
            // 0x0 rect.
            return new ElementFrameGeometry(_StartPoint, new Rect(_StartPoint, new Size(0.0, 0.0)), _EndPoint, new Rect(_EndPoint, new Size(0.0, 0.0)));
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
