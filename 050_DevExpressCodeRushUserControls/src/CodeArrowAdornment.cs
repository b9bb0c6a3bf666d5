/*
 * Draws a curved arrow with a translucent shadow in a text view. The arrow runs from the
 * adornment's own location toward a second point. The constructor records which side of the
 * location the second point lies on, horizontally and vertically, and how far away it is in client
 * coordinates. Render takes the start point from the adornment's geometry and builds four Bezier
 * points from that start and the recorded offset. It draws the shadow first and then the arrow, so
 * the arrow paints over its shadow.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using System;

namespace DevExpress.CodeRush.UserControls
{
    public class CodeArrowAdornment : ViewPortAdornment
    {
        public CodeArrowAdornment(TextView textView, Point locationPoint, Point insertionPoint) : base(textView, locationPoint, true)
        {
            double locationPointX = locationPoint.X.Value;
            double locationPointY = locationPoint.Y.Value;
            double insertionPointX = insertionPoint.X.Value;
            double insertionPointY = insertionPoint.Y.Value;
            // Equal X coordinates count as Right and equal Y coordinates as Bottom, so a zero
            // offset still picks a direction.
            if (locationPointX <= insertionPointX)
            {
                _InsertionPointHorPosition = HorizontalPosition.Right;
            }
            else
            {
                _InsertionPointHorPosition = HorizontalPosition.Left;
            }
            if (locationPointY <= insertionPointY)
            {
                _InsertionPointVerticalPosition = VerticalPosition.Bottom;
            }
            else
            {
                _InsertionPointVerticalPosition = VerticalPosition.Top;
            }
            // Both points are truncated to int before conversion, and only the absolute
            // differences are kept. For example, client points (100,50) and (160,20) give a 60 x
            // 30 size with Right and Top.
            System.Drawing.Point clientLocationPoint = textView.ToClientPoint(new System.Drawing.Point((int)locationPointX, (int)locationPointY));
            System.Drawing.Point clientInsertionPoint = textView.ToClientPoint(new System.Drawing.Point((int)insertionPointX, (int)insertionPointY));
            _ArrowSize = new Size((double)Math.Abs(clientLocationPoint.X - clientInsertionPoint.X), (double)Math.Abs(clientLocationPoint.Y - clientInsertionPoint.Y));
        }

        /// <summary>
        /// Used only to push the two middle control points left of the start: 14 * 2 / 3.0 is about
        /// 9.33, plus the 1-pixel offset.
        /// </summary>
        private const int INT_ArrowRadius = 14;

        private Color _ArrowColor = Color.FromArgb(84, 122, 180);
        private Size _ArrowSize;
        /// <summary>
        /// Black with alpha 44, so the shadow is mostly transparent.
        /// </summary>
        private Color _ShadowColor = Color.FromArgb(44, 0, 0, 0);
        private HorizontalPosition _InsertionPointHorPosition;
        private VerticalPosition _InsertionPointVerticalPosition;

        private enum HorizontalPosition
        {
            Left,
            Right
        }

        private enum VerticalPosition
        {
            Bottom,
            Top
        }

        /// <summary>
        /// Moves the start point by the recorded size in the recorded directions. For example,
        /// start (10,10) with size 60 x 30, Right and Top gives (70,-20).
        /// </summary>
        private Point CalculateEndPoint(Point startPoint)
        {
            Coordinate endPointX = Coordinate.Zero;
            Coordinate endPointY = Coordinate.Zero;
            if (_InsertionPointHorPosition == HorizontalPosition.Right)
            {
                endPointX = startPoint.X + _ArrowSize.Width;
            }
            else
            {
                endPointX = startPoint.X - _ArrowSize.Width;
            }
            if (_InsertionPointVerticalPosition == VerticalPosition.Bottom)
            {
                endPointY = startPoint.Y + _ArrowSize.Height;
            }
            else
            {
                endPointY = startPoint.Y - _ArrowSize.Height;
            }
            return new Point(endPointX, endPointY);
        }

        /// <summary>
        /// Returns start, two control points and the end point, in the order the Bezier call takes
        /// them. For height 30, point1 is at start.Y + 15 - 10 - 1 = start.Y + 4 and point2 at
        /// start.Y + 22.5. Both control points always sit left of and below the start, whatever the
        /// direction.
        /// </summary>
        private Point[] GetArrowPoints(Point startPoint)
        {
            int offset = 1;
            double height = (double)_ArrowSize.Height;
            Point endPoint = CalculateEndPoint(startPoint);
            Point point1 = new Point(startPoint.X - INT_ArrowRadius * 2 / 3.0 - offset, startPoint.Y + height / 2 - height / 3 - offset);
            Point point2 = new Point(startPoint.X - INT_ArrowRadius * 2 / 3.0 - offset, startPoint.Y + height / 2 + height / 4);
            return new Point[] { startPoint, point1, point2, endPoint };
        }

        /// <summary>
        /// Draws nothing unless exactly four points are given. The start point is shifted by (2,1)
        /// and the rest by (1,0), so the shadow falls slightly right and down.
        /// </summary>
        private void DrawShadow(IDrawingSurface context, Point[] points)
        {
            if (points.Length != 4)
            {
                return;
            }
            Point[] shadowSet = new Point[4];
            Array.Copy(points, shadowSet, points.Length);
            shadowSet[0].Offset(2, 1);
            shadowSet[1].Offset(1, 0);
            shadowSet[2].Offset(1, 0);
            shadowSet[3].Offset(1, 0);
            context.DrawBezierLineWithArrowCap(_ShadowColor, shadowSet);
        }

        private void DrawArrow(IDrawingSurface context, Point[] arrowPoints)
        {
            if (arrowPoints.Length != 4)
            {
                return;
            }
            context.DrawBezierLineWithArrowCap(_ArrowColor, arrowPoints);
        }

        /// <summary>
        /// The shadow must be drawn before the arrow, or it would cover the arrow.
        /// </summary>
        public override void Render(IDrawingSurface context)
        {
            ElementFrameGeometry geometry = CalculateGeometry();
            geometry = geometry.ToLocation();
            Point[] arrowPoints = GetArrowPoints(geometry.StartPoint);
            DrawShadow(context, arrowPoints);
            DrawArrow(context, arrowPoints);
        }
    }
}
