/*
 * Computes and draws the polyline that links the start and end points of an element frame. The
 * constructor copies the style settings and frame geometry, and it classes the link as horizontal,
 * vertical or diagonal by whether the two points share Y or X. Render runs CalcPoints first, which
 * moves the stored points in place, so each further Render call shifts them again.
 * RenderConnectionLine then builds the main path, adding an elbow for diagonals when diagonal
 * lines are not allowed. RenderConnectionTags adds short tag segments at the ends, and one
 * DrawLines call paints the result.
 */
#region Using Directives

using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments;

#endregion  // Using Directives

namespace CR_StructuralHighlighting
{
    class ConnectionPainer
    {
        private ColorProperty _Pen;
        private DoubleProperty _Thickness;
        private ConnectionStyle _ConnectionStyle;
        private bool _AllowDiagonalLines;
        private int _LinePositionOffset;
        private Point _StartPoint;
        private Point _EndPoint;
        private double _SpaceWidth;
        private double _LineHeight;
        private double _HalfCharWidth;
        private bool _IsVerticalLine;
        private bool _IsHorizontalLine;
        private bool _IsDiagonal;
        private bool _HasStartPrevText;
        private bool _HasEndPrevText;
        private bool _UseSingleVerticalLine;
        private int _MiniTagLength = 2;
        /// <summary>
        /// Tag lengths for the Inside style. They stay 0 unless CalcPoints sets them to
        /// _MiniTagLength, and a length of 0 suppresses that tag.
        /// </summary>
        private int _InsideEndTagLength;
        private int _InsideStartTagLength;

        public ConnectionPainer(ElementFrameGeometry geometry, ConnectionStyleInfo info)
        {
            _Pen = new ColorProperty(info.Color);
            _Thickness = new DoubleProperty(info.Thickness);
            _UseSingleVerticalLine = info.UseSingleVerticalLine;
            _ConnectionStyle = info.ConnectionStyle;
            _AllowDiagonalLines = info.AllowDiagonalLines;
            _LinePositionOffset = info.LinePositionOffset;
            _StartPoint = geometry.StartPoint;
            _EndPoint = geometry.EndPoint;
            // The start rectangle's width serves as the character width and its height as the line
            // height for every shift below.
            _SpaceWidth = geometry.StartRect.Width;
            _LineHeight = geometry.StartRect.Height;
            _HalfCharWidth = _SpaceWidth / 2;
            // Equal start and end points count as both vertical and horizontal, and never as
            // diagonal.
            _IsVerticalLine = _StartPoint.X == _EndPoint.X;
            _IsHorizontalLine = _StartPoint.Y == _EndPoint.Y;
            _IsDiagonal = !_IsHorizontalLine && !_IsVerticalLine;
            _HasStartPrevText = info.HasStartPrevText;
            _HasEndPrevText = info.HasEndPrevText;
            _MiniTagLength = 2;
            _InsideEndTagLength = 0;
            _InsideStartTagLength = 0;
        }

        /// <summary>
        /// Adjusts _StartPoint and _EndPoint by style, orientation and offset, and enables the
        /// Inside mini tags; the builders read all of these afterwards.
        /// </summary>
        private void CalcPoints()
        {
            if (_IsHorizontalLine)
            {
                if (_ConnectionStyle == ConnectionStyle.Inside)
                {
                    _StartPoint = _StartPoint.MoveRight(_SpaceWidth);
                    _InsideEndTagLength = _MiniTagLength;
                    _InsideStartTagLength = _MiniTagLength;
                }
                _StartPoint = _StartPoint.MoveDown(_LinePositionOffset);
                _EndPoint = _EndPoint.MoveDown(_LinePositionOffset);
            }

            // A zero-length link is both horizontal and vertical, so it passes through both
            // blocks.
            if (_IsVerticalLine || _IsDiagonal)
            {
                _StartPoint = _StartPoint.MoveDown(_LineHeight);
                // The offset moves the points sideways, except for a diagonal that is allowed to
                // be drawn as one straight segment.
                if (!_IsDiagonal || !_AllowDiagonalLines)
                {
                    _StartPoint = _StartPoint.MoveRight(_LinePositionOffset);
                    _EndPoint = _EndPoint.MoveRight(_LinePositionOffset);
                }
                // A diagonal drawn as an elbow gets only an end mini tag, which only the Inside
                // style reads.
                if (_IsDiagonal && !_AllowDiagonalLines)
                {
                    _InsideEndTagLength = _MiniTagLength;
                }
                if (_ConnectionStyle == ConnectionStyle.Inside)
                {
                    _StartPoint = _StartPoint.MoveRight(_HalfCharWidth);
                    _EndPoint = _EndPoint.MoveRight(_HalfCharWidth);
                }
                if (_ConnectionStyle == ConnectionStyle.Outside)
                {
                    // The start point moves back up half a line, so its net drop is half a line.
                    // With a line height of 16, it ends up 8 below where it began.
                    double diff = _LineHeight / 2;
                    _StartPoint = _StartPoint.MoveUp(diff);
                    if (_IsVerticalLine)
                        _EndPoint = _EndPoint.MoveDown(diff);
                }
            }

            // Side applies to every orientation and moves both points 2 units left.
            if (_ConnectionStyle == ConnectionStyle.Side)
            {
                var DefaultSideMargin = 2;
                _StartPoint = _StartPoint.MoveLeft(DefaultSideMargin);
                _EndPoint = _EndPoint.MoveLeft(DefaultSideMargin);
            }
        }

        /// <summary>
        /// An Outside horizontal link omits its start point here because RenderConnectionTags
        /// prepends its own start points.
        /// </summary>
        private List<Point> RenderConnectionLine(IDrawingSurface context)
        {
            var result = new List<Point>();
            if (_ConnectionStyle != ConnectionStyle.Outside || !_IsHorizontalLine)
                result.Add(_StartPoint);
            if (!_IsDiagonal || _AllowDiagonalLines)
            {
                result.Add(_EndPoint);
                return result;
            }

            Point diagonalPoint;
            // When the start is right of the end, the elbow runs horizontally first, then down.
            // Otherwise it drops vertically first: with start (10,5) and end (40,30), the elbow is
            // (10,30).
            if (_StartPoint.X > _EndPoint.X)
            {
                diagonalPoint = new Point(_EndPoint.X, _StartPoint.Y);
                if (_ConnectionStyle == ConnectionStyle.Outside && _HasStartPrevText)
                    diagonalPoint = diagonalPoint.MoveDown(_LineHeight / 2);
            }
            else
            {
                diagonalPoint = new Point(_StartPoint.X, _EndPoint.Y);
                if (_ConnectionStyle == ConnectionStyle.Outside)
                {
                    if (_HasEndPrevText)
                        diagonalPoint = diagonalPoint.MoveDown(_LineHeight);
                    else
                        diagonalPoint = diagonalPoint.MoveDown(_LineHeight / 2);
                }
            }

            result.AddRange(new[] { diagonalPoint, _EndPoint });
            return result;
        }

        /// <summary>
        /// Prepends p1 then p2, so the path runs p1, p2 and then continues to the previous first
        /// point.
        /// </summary>
        private void AddStartPoints(Point p1, Point p2, List<Point> points)
        {
            points.Insert(0, p1);
            points.Insert(1, p2);
        }

        private List<Point> RenderConnectionTags(List<Point> result)
        {
            if (result == null)
                result = new List<Point>();
            if (_ConnectionStyle == ConnectionStyle.Outside)
            {
                // Discards the line points, so an empty list is passed to DrawLines.
                if (_IsHorizontalLine && _UseSingleVerticalLine)
                    return new List<Point>();

                // Vertical Outside links keep their points unchanged.
                if (_IsHorizontalLine || _IsDiagonal)
                {
                    var diff = _LineHeight / 2;
                    if (_IsHorizontalLine)
                        AddStartPoints(_StartPoint.MoveDown(diff), _StartPoint.MoveDown(_LineHeight), result);
                    else if (_HasStartPrevText)
                        result.Insert(1, _StartPoint.MoveDown(diff));
                    else
                        result.Insert(0, _StartPoint);
                    // Drops the original end point so that the end is replaced by the half-line
                    // and full-line points below it.
                    if (result.Count > 0)
                        result.RemoveAt(result.Count - 1);
                    if (_HasEndPrevText)
                    {
                        result.Add(_EndPoint.MoveDown(_LineHeight));
                        result.Add(_EndPoint.MoveDown(diff));
                    }
                    else
                        result.Add(_EndPoint.MoveDown(diff));
                    // When the path starts and ends at the same Y, the middle points are removed
                    // to leave one straight segment: [a,b,c,d] becomes [a,d].
                    if (!_HasEndPrevText && result.Count > 2)
                        if (result[0].Y == result[result.Count - 1].Y)
                            result.RemoveRange(1, result.Count - 2);
                }
                return result;
            }

            // Outside has already returned, so a vertical link in any style other than Side gets
            // no tags.
            if (_ConnectionStyle == ConnectionStyle.Side || !_IsVerticalLine)
            {
                double lengthStart;
                if (_ConnectionStyle == ConnectionStyle.Inside)
                    lengthStart = _InsideStartTagLength;
                else
                    lengthStart = _LineHeight * 9.0 / 10;
                Point tagStart;
                if (_IsHorizontalLine)
                {
                    // CalcPoints already moved a horizontal link down by the offset, so the tag
                    // shrinks by the same amount. With an offset of 3, 18 becomes 15.
                    lengthStart -= _LinePositionOffset;
                    tagStart = _StartPoint.MoveDown(lengthStart);
                }
                else
                    tagStart = _StartPoint.MoveUp(lengthStart);
                // A length of 0 skips the start tag, for example an Inside link whose mini tag was
                // never enabled.
                if (lengthStart != 0)
                    AddStartPoints(tagStart, _StartPoint, result);

                double lengthEnd;
                if (_ConnectionStyle == ConnectionStyle.Inside)
                    lengthEnd = _InsideEndTagLength;
                else
                    lengthEnd = lengthStart;
                Point tagEnd = _EndPoint.MoveDown(lengthEnd);
                if (lengthEnd != 0)
                {
                    result.Add(_EndPoint);
                    result.Add(tagEnd);
                }

                if (_ConnectionStyle == ConnectionStyle.Side)
                {
                    // The path steps 3 units right of each tag tip and back, which gives a Side
                    // tag its tick.
                    AddStartPoints(tagStart, tagStart.MoveRight(3), result);
                    result.Add(tagEnd);
                    result.Add(tagEnd.MoveRight(3));
                }
            }
            return result;
        }

        /// <summary>
        /// CalcPoints must run before both builders, because they read the moved points and tag
        /// lengths it sets.
        /// </summary>
        public void Render(IDrawingSurface context)
        {
            CalcPoints();
            var points = RenderConnectionLine(context);
            points = RenderConnectionTags(points);
            context.DrawLines(_Pen, _Thickness, points);
        }
    }

}
