/*
 * Draws a straight line between two points and, through LineTextRenderer, a text label placed and
 * rotated relative to that line. LineRenderer caches the line's angle in degrees and recomputes it
 * lazily after either endpoint changes, using LayoutChanged to mark it stale. LineTextRenderer
 * keeps a reference to one LineRenderer and reads that renderer's endpoints, cached angle and
 * brush on every Render call. The line's geometry must therefore be set before its text is
 * rendered. Text placement picks an anchor on or near the line, shifts it sideways by a fraction
 * of the text height, then draws the string under a transform that matches the chosen direction.
 */
using System;
using System.Drawing;

namespace DevExpress.CodeRush.Core
{
    public class LineRenderer
    {
        /// <summary>
        /// OneDeg is degrees per radian (about 57.2958), so multiplying radians by it gives
        /// degrees; OneRad is the reverse factor.
        /// </summary>
        public static double OneDeg = 180 / Math.PI;
        public static double OneRad = Math.PI / 180;

        private double _Angle;
        private Point _StartPoint = new Point(0, 0);
        private Point _EndPoint = new Point(0, 0);
        /// <summary>
        /// Starts dirty so the first read of Angle computes it.
        /// </summary>
        private bool _AngleDirty = true;
        private SolidBrush _Brush = new SolidBrush(Color.Black);
        private Pen _Pen = new Pen(Color.Black, 1);

        /// <summary>
        /// Only marks the cached angle stale; an override that skips the base call leaves Angle
        /// returning the old value.
        /// </summary>
        protected virtual void LayoutChanged()
        {
            _AngleDirty = true;
        }

        public Point StartPoint
        {
            get
            {
                return _StartPoint;
            }
            set
            {
                // Only a real change marks the layout dirty, so assigning the same point again
                // keeps the cached angle.
                if (!_StartPoint.Equals(value))
                {
                    _StartPoint.X = value.X;
                    _StartPoint.Y = value.Y;
                    LayoutChanged();
                }
            }
        }

        public Point EndPoint
        {
            get
            {
                return _EndPoint;
            }
            set
            {
                if (!_EndPoint.Equals(value))
                {
                    _EndPoint.X = value.X;
                    _EndPoint.Y = value.Y;
                    LayoutChanged();
                }
            }
        }

        /// <summary>
        /// Degrees measured from the +X axis, turning toward +Y, which points down on screen.
        /// Example: (0,0) to (10,10) gives atan(1) = 45. (10,0) to (0,10) gives -45 + 180 = 135. A
        /// vertical line going down gives 90, and one going up gives 270. A zero-length line gives
        /// 0. With dx &gt; 0 the result stays in (-90, 90), so negative angles do occur, e.g. -45
        /// for (0,10) to (10,0).
        /// </summary>
        public double Angle
        {
            get
            {
                if (_AngleDirty)
                {
                    double dx = EndPoint.X - StartPoint.X;
                    double dy = EndPoint.Y - StartPoint.Y;
                    _Angle = 0;
                    if (dx != 0)
                    {
                        // Atan alone only covers (-90, 90); adding 180 when the line runs leftward
                        // covers the other half-plane.
                        _Angle = Math.Atan(dy / dx) * OneDeg;
                        if (StartPoint.X > EndPoint.X)
                            _Angle += 180;
                    }
                    else if (dy != 0)
                    {
                        // Here dx is 0, so the atan term is 0 and the result is exactly 90, or 270
                        // when the line runs upward.
                        _Angle = (Math.Atan(dx / dy) * OneDeg) + 90;
                        if (StartPoint.Y > EndPoint.Y)
                            _Angle += 180;
                    }
                    _AngleDirty = false;
                }
                return _Angle;
            }
        }

        public Pen Pen
        {
            get
            {
                return _Pen;
            }
            set
            {
                _Pen = value;
            }
        }

        public SolidBrush Brush
        {
            get
            {
                return _Brush;
            }
            set
            {
                _Brush = value;
            }
        }

        public virtual bool Render(Graphics aGraphics)
        {
            // A zero-length line draws nothing and reports false.
            if (_StartPoint.Equals(_EndPoint))
                return false;
            aGraphics.DrawLine(_Pen, _StartPoint, _EndPoint);
            return true;
        }
    }

    public class LineTextRenderer
    {
        /// <summary>
        /// Multiplies the text height; the sideways shift actually used is half of this, i.e. 0.6
        /// times the text height.
        /// </summary>
        private double OFFSET = 1.2; // times the height of the text
        private string _Text;
        private TextPosition _Position = TextPosition.Through;
        private TextPlacement _Placement = TextPlacement.Middle;
        private TextDirection _Direction = TextDirection.Parallel;
        private Font _Font = new Font("Arial", 10);
        private LineRenderer _LineRenderer;

        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                _Text = value;
            }
        }

        public Font Font
        {
            get
            {
                return _Font;
            }
            set
            {
                _Font = value;
            }
        }

        public TextPosition Position
        {
            get
            {
                return _Position;
            }
            set
            {
                _Position = value;
            }
        }

        public TextPlacement Placement
        {
            get
            {
                return _Placement;
            }
            set
            {
                _Placement = value;
            }
        }

        public TextDirection Direction
        {
            get
            {
                return _Direction;
            }
            set
            {
                _Direction = value;
            }
        }

        /// <summary>
        /// Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        private int Round(double aValue)
        {
            return (int)Math.Round(aValue);
        }

        public LineTextRenderer(LineRenderer aLineRenderer)
        {
            _LineRenderer = aLineRenderer;
        }

        /// <summary>
        /// Only drops the reference to the line renderer; no drawing resources are released here.
        /// </summary>
        ~LineTextRenderer()
        {
            _LineRenderer = null;
        }

        /// <summary>
        /// Computes an anchor point from Placement, shifts it perpendicular to the line for
        /// Position, then draws with Direction deciding the rotation about that anchor.
        /// </summary>
        public void Render(Graphics aGraphics)
        {
            // Determine Angle of line.
            double deltaX = _LineRenderer.EndPoint.X - _LineRenderer.StartPoint.X;
            double deltaY = _LineRenderer.EndPoint.Y - _LineRenderer.StartPoint.Y;
            double lineLength = Math.Sqrt((deltaX * deltaX) + (deltaY * deltaY));

            Point textPoint = new Point(_LineRenderer.StartPoint.X, _LineRenderer.StartPoint.Y);

            // Measure the text's extent.
            SizeF size = new SizeF(aGraphics.MeasureString(this.Text, this.Font));

            // Offset the text above or below the annotated line.
            double offset = OFFSET * size.Height / 2;   // How much to offset text above or below the line.
            // Scaling the line's delta by this fraction yields a step along the line exactly
            // offset pixels long. Example: a 20-pixel text height gives offset 12; on a line from
            // (0,0) to (100,0) the proportion is 0.12, so dX = 12 and dY = 0.
            double proportion = offset / lineLength;    // What percentage of the full length of the line is the offset.
            int justHalfWidth = Round(size.Width / 2);
            int justHalfHeight = Round(size.Height / 2);

            Point linePoint = new Point(0, 0);
            int dX = Round(proportion * deltaX);
            int dY = Round(proportion * deltaY);
            // After and Before variants step that distance beyond or short of an endpoint along
            // the line's direction; with the example above, AfterEnd anchors at (112,0). Middle
            // rounds the midpoint, and Start and End use the endpoint as is.
            switch (_Placement)
            {
                case TextPlacement.AfterEnd:
                    linePoint = new Point(_LineRenderer.EndPoint.X + dX, _LineRenderer.EndPoint.Y + dY);
                    break;
                case TextPlacement.AfterStart:
                    linePoint = new Point(_LineRenderer.StartPoint.X + dX, _LineRenderer.StartPoint.Y + dY);
                    break;
                case TextPlacement.BeforeEnd:
                    linePoint = new Point(_LineRenderer.EndPoint.X - dX, _LineRenderer.EndPoint.Y - dY);
                    break;
                case TextPlacement.BeforeStart:
                    linePoint = new Point(_LineRenderer.StartPoint.X - dX, _LineRenderer.StartPoint.Y - dY);
                    break;
                case TextPlacement.End:
                    linePoint = _LineRenderer.EndPoint;
                    break;
                case TextPlacement.Middle:
                    linePoint = new Point(Round(_LineRenderer.StartPoint.X + deltaX / 2.0), Round(_LineRenderer.StartPoint.Y + deltaY / 2.0));
                    break;
                case TextPlacement.Start:
                    linePoint = _LineRenderer.StartPoint;
                    break;
            }
            // Angle can be negative, so the remainder is folded into [0, 360); -45 becomes 315.
            double normalizedAngle = _LineRenderer.Angle % 360;
            if (normalizedAngle < 0)
                normalizedAngle += 360;

            double statusTextAngle = 0;
            switch (this.Position)
            {
                case TextPosition.Above:
                    // The perpendicular is the line angle minus 90 degrees. For a horizontal line
                    // at 0 degrees this gives -90, so the shift is (0, -offset): up on screen.
                    statusTextAngle = (normalizedAngle - 90) * LineRenderer.OneRad;
                    // Between 90 and 270 the line runs leftward and its text is flipped upright,
                    // so the shift is negated to keep "above" on the same screen side. For 180
                    // degrees the raw shift (0, +offset) becomes (0, -offset).
                    if (normalizedAngle > 90 && normalizedAngle < 270)
                        linePoint.Offset(-Round(offset * Math.Cos(statusTextAngle)), -Round(offset * Math.Sin(statusTextAngle)));
                    else
                        linePoint.Offset(Round(offset * Math.Cos(statusTextAngle)), Round(offset * Math.Sin(statusTextAngle)));
                    break;
                case TextPosition.Below:
                    // Mirror of Above: at 0 degrees this gives 90, so the shift is (0, +offset),
                    // down on screen; Through applies no shift at all.
                    statusTextAngle = (normalizedAngle + 90) * LineRenderer.OneRad;
                    if (normalizedAngle > 90 && normalizedAngle < 270)
                        linePoint.Offset(-Round(offset * Math.Cos(statusTextAngle)), -Round(offset * Math.Sin(statusTextAngle)));
                    else
                        linePoint.Offset(Round(offset * Math.Cos(statusTextAngle)), Round(offset * Math.Sin(statusTextAngle)));
                    break;
            }

            Point lineEndPoint = new Point(_LineRenderer.EndPoint.X, _LineRenderer.EndPoint.Y);

            // Set on the caller's Graphics and left in place after this method returns.
            aGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            textPoint = linePoint;

            switch (_Direction)
            {
                // Offsets from the anchor with no rotation. Example: text 60 wide and 20 high
                // gives half width 30 and half height 10. Above then shifts by (-70,-10), so the
                // text ends left of the anchor. Below shifts by (10,-10), so it starts right of
                // the anchor. Through shifts by (-30,-10), centring the text on the anchor.
                case TextDirection.Horizontal: // Always horizontal to the bottom of the screen.
                    switch (_Position)
                    {
                        case TextPosition.Above:
                            textPoint.Offset(-justHalfWidth * 2 - justHalfHeight, -justHalfHeight);
                            break;
                        case TextPosition.Below:
                            textPoint.Offset(justHalfHeight, -justHalfHeight);
                            break;
                        case TextPosition.Through:
                            textPoint.Offset(-justHalfWidth, -justHalfHeight);
                            break;
                    }
                    aGraphics.DrawString(_Text, _Font, _LineRenderer.Brush, textPoint);
                    break;
                case TextDirection.Vertical: // Always vertical reading from bottom of the screen to the top.
                    // Translate, rotate, then translate back rotates about the anchor instead of
                    // the origin; 270 degrees makes the text read upward.
                    aGraphics.TranslateTransform(linePoint.X, linePoint.Y);
                    aGraphics.RotateTransform(270.0f);
                    aGraphics.TranslateTransform(-linePoint.X, -linePoint.Y);
                    textPoint.Offset(-justHalfWidth, -justHalfHeight);
                    aGraphics.DrawString(_Text, _Font, _LineRenderer.Brush, textPoint);
                    // ResetTransform clears the whole world transform, including any transform the
                    // caller had set before calling Render.
                    aGraphics.ResetTransform();
                    break;
                case TextDirection.Parallel:
                    aGraphics.TranslateTransform(linePoint.X, linePoint.Y);
                    // Text along a leftward-running line is turned another 180 degrees so it does
                    // not read upside down; this check uses the raw angle, not the normalized one.
                    if (_LineRenderer.Angle > 90 && _LineRenderer.Angle < 270)
                        aGraphics.RotateTransform((float)_LineRenderer.Angle + 180);
                    else
                        aGraphics.RotateTransform((float)_LineRenderer.Angle);
                    aGraphics.TranslateTransform(-linePoint.X, -linePoint.Y);
                    textPoint.Offset(-justHalfWidth, -justHalfHeight);
                    aGraphics.DrawString(_Text, _Font, _LineRenderer.Brush, textPoint);
                    aGraphics.ResetTransform();
                    break;
                case TextDirection.Orthogonal:
                    aGraphics.TranslateTransform(linePoint.X, linePoint.Y);
                    // Orthogonal text is always turned a quarter turn past the line angle, with no
                    // upright flip.
                    aGraphics.RotateTransform((float)_LineRenderer.Angle + 90);
                    aGraphics.TranslateTransform(-linePoint.X, -linePoint.Y);
                    textPoint.Offset(-justHalfWidth, -justHalfHeight);
                    aGraphics.DrawString(_Text, _Font, _LineRenderer.Brush, textPoint);
                    aGraphics.ResetTransform();
                    break;
            }
        }
    }

}
