/*
 * Draws an arrow adornment and animates it by sliding its start point toward an end point. Both
 * points are corners of the bound element frame's geometry, chosen by the angle. On each frame
 * RedrawFrame takes an offset from GetSteps, whose direction is cached once with the longer axis
 * moving one unit. HasDistance then counts down the remaining distance, shrinks the last offset so
 * the arrow lands exactly, and returns false afterwards. Render paints the arrow from the moved
 * start point and the registered colours and side length.
 */
using System;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.CodeRush.PlugInCore.Adornments
{
    public class ArrowAdornment : AnimatedAdornment, IVisualObjectSize, IBackgroundRenderedObject
    {
        private double _FillColorOpacity = 0.50;
        private double _BorderColorOpacity = 0.50;

        /// <summary>
        /// Cached by SetStepsIfNeeded: the longer axis is plus or minus one and the other its
        /// proportion; both zero means not yet computed.
        /// </summary>
        private double _StepX;
        private double _StepY;
        private double _MaxDistance;
        /// <summary>
        /// Remaining absolute distance per axis, lowered each frame by HasDistance.
        /// </summary>
        private double _DistanceY;
        private double _DistanceX;
        private double _Angle;

        ConvertablePointProperty _StartPoint;
        DoubleProperty _SideLength;
        ColorProperty _FillColor;
        ColorProperty _BorderColor;

        private string _StartPointName = "StartPointName";
        private string _SideLengthName = "SideLengthName";
        private string _FillColorName = "FillColorName";
        private string _BorderColorName = "BorderColorName";

        public ArrowAdornment(string feature, IElementFrame binding, double sideLength, Color borderColor, Color fillColor, double fillColorOpacty, double borderColorOpacity, double angle) : base(feature, binding)
        {
            // Only one turn is removed: 450 becomes 90, but 720 becomes 360, which then counts as
            // 180 or more.
            if (angle >= 360)
                angle -= 360;

            _Angle = angle;

            _FillColorOpacity = fillColorOpacty;
            _BorderColorOpacity = borderColorOpacity;

            _BorderColor = RegisterProperty(_BorderColorName, new ColorProperty(borderColor)) as ColorProperty;
            _FillColor = RegisterProperty(_FillColorName, new ColorProperty(fillColor)) as ColorProperty;
            // Needs _Angle set first, because GetStartPoint picks its corner from it.
            _StartPoint = RegisterProperty(_StartPointName, new ConvertablePointProperty(GetStartPoint())) as ConvertablePointProperty;
            _SideLength = RegisterProperty(_SideLengthName, new DoubleProperty(sideLength)) as DoubleProperty;
        }

        private Point GetStartPoint()
        {
            ElementFrameGeometry geo = CalculateGeometry();
            geo = geo.ToLocation();

            // Below 180 the arrow runs from the end rectangle to the start rectangle; GetEndPoint
            // makes the opposite choice.
            if (_Angle < 180)
                return geo.EndRect.TopLeft;

            return geo.StartRect.TopLeft;
        }

        private Point GetEndPoint()
        {
            ElementFrameGeometry geo = CalculateGeometry();
            geo = geo.ToLocation();

            if (_Angle < 180)
                return geo.StartRect.TopLeft;

            return geo.EndRect.TopLeft;
        }

        protected override double Distance
        {
            get 
            { 
                // Measured from geometry, not from the animated start point: offsets (30, -10)
                // give the square root of 1000, about 31.6.
                Point startPoint = GetStartPoint();
                Point endPoint = GetEndPoint();

                double distanceX = (double)endPoint.X - (double)startPoint.X;
                double distanceY = (double)endPoint.Y - (double)startPoint.Y;

                return Math.Sqrt(distanceX * distanceX + distanceY * distanceY);
            }
        }

        private void SetStepsIfNeeded()
        {
            if (_StepX != 0 || _StepY != 0)
                return;

            Point startPoint = GetStartPoint();
            Point endPoint = GetEndPoint();

            double distanceX = (double)endPoint.X - (double)startPoint.X;
            double distanceY = (double)endPoint.Y - (double)startPoint.Y;

            // Dividing by the larger absolute offset normalises the direction: offsets (30, -10)
            // give steps (1, -0.333) and remaining distances 30 and 10.
            double max = Math.Max(Math.Abs(distanceX), Math.Abs(distanceY));

            _StepX = distanceX / max;
            _StepY = distanceY / max;

            _DistanceX = Math.Abs(distanceX);
            _DistanceY = Math.Abs(distanceY);
            _MaxDistance = Math.Max(_DistanceX, _DistanceY);
        }

        private void GetSteps(out double stepX, out double stepY)
        {
            SetStepsIfNeeded();

            // With a base Step of 4 the example moves (4, -1.333) per frame.
            stepX = _StepX * Step;
            stepY = _StepY * Step;
        }

        private bool HasDistance(ref double stepX, ref double stepY)
        {
            double absoluteStepX = Math.Abs(stepX);
            double absoluteStepY = Math.Abs(stepY);

            // When what is left on both axes fits in one step, the step is cut to the exact
            // remainder with its sign kept: with 2 and 0.667 left and a step of (4, -1.333), the
            // last offset is (2, -0.667).
            if (_DistanceX > 0 || _DistanceY > 0)
            {
                if (_DistanceX <= absoluteStepX && _DistanceY <= absoluteStepY)
                {
                    if (stepX < 0)
                        stepX = -_DistanceX;
                    else
                        stepX = _DistanceX;

                    if (stepY < 0)
                        stepY = -_DistanceY;
                    else
                        stepY = _DistanceY;

                    _DistanceX = 0;
                    _DistanceY = 0;
                    return true;
                }
            }

            // Once both remainders are zero this drives them negative, so the next call returns
            // false and nothing moves.
            _DistanceX -= absoluteStepX;
            _DistanceY -= absoluteStepY;

            if (_DistanceX > 0 || _DistanceY > 0)
                return true;

            return false;
        }

        public override void Render(IDrawingSurface context)
        {
            ElementFrameGeometry geo = CalculateGeometry();
            geo = geo.ToLocation();

            context.DrawArrow(_FillColor, _BorderColor, _FillColorOpacity, _BorderColorOpacity, _StartPoint, (DoubleProperty)SideLength, _Angle);
        }

        public override bool RedrawFrame()
        {
            double stepX;
            double stepY;

            GetSteps(out stepX, out stepY);
            
            if (!HasDistance(ref stepX, ref stepY))
                return false;

            _StartPoint.ChangeCoordinates(stepX, stepY);

            return true;
        }

        public Image GetImageFromRect(Rect rect)
        {
            if (this.View == null)
                return null;

            return this.View.GetTextViewImage(rect);
        }

        public object Graphics
        {
            get 
            {
                IGdiTextView gdiView = this.View as IGdiTextView;
                if (gdiView == null)
                    return null;

                return gdiView.Graphics;
            }
        }
        
        public TextView View { get; set; }
        public Point StartPoint
        {
            get { return (Point)GetValue(_StartPointName); }
            set { SetValue(_StartPointName, value); }
        }
        public double SideLength
        {
            get { return (double)GetValue(_SideLengthName); }
            set { SetValue(_SideLengthName, value); }
        }
        public int ClientHeight
        {
            // These dereference View without a null check, so View must be set before they are
            // read.
            get { return View.Height; }
        }
        public int ClientWidth
        {
            get { return View.Width; }
        }
    }
}
