/*
 * A frame fixed at two client pixel points. Its geometry is a 1-pixel-wide, line-high rectangle at
 * each point, with no tracking of text edits or scrolling.
 */
#region Using Directives

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

#endregion

namespace DevExpress.ZenmeRix.Gdi.Adornments
{
    class GdiPointsBinding : IElementFrame
    {     
        TextView _View = null;
        Point _StartPoint = Point.Zero;
        Point _EndPoint = Point.Zero ;

        public GdiPointsBinding(TextView view, Point startPoint, Point endPoint)
        {
            _View = view;
            _StartPoint = startPoint;
            _EndPoint = endPoint;
        }

        public ElementFrameGeometry CalculateGeometry()
        {
            ElementFrameGeometry geometry = ElementFrameGeometry.Zero;

            // Zero is read as "no point", so a point exactly at (0,0), a missing view or a
            // cleaned-up binding all give Zero geometry.
            if (_View == null || _StartPoint.IsZero || _EndPoint.IsZero)
                return geometry;
            try
            {
                // With `LineHeight` 16, each end gets a 1×16 rectangle whose top-left is the
                // point.
                Size size = new Size(1, _View.LineHeight);

                Rect rcStart = new Rect(_StartPoint, size);
                Rect rcEnd = new Rect(_EndPoint, size);

                geometry = new ElementFrameGeometry(
                    _StartPoint ,
                    rcStart,
                    _EndPoint,
                    rcEnd
                    );

                return geometry;
            }
            catch
            {
                return geometry;
            }   
        }

        /// <summary>
        /// Returns null; this frame has no base frame.
        /// </summary>
        public IElementFrame GetBaseFrame() { return null; }

        /// <summary>
        /// After this, `CalculateGeometry` returns Zero, because both points are Zero.
        /// </summary>
        public void CleanUp()
        {
            _View = null;
            _StartPoint = Point.Zero;
            _EndPoint = Point.Zero;
        }
    }
}
