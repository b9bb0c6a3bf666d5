/*
 * Draws a closed curved arrow outline that runs from a tail source point to a head source point.
 * BuildPath hands GetArrowPointArray's points to the path. That method maps both source points to
 * view coordinates and sets the scales, which carry Mirror and the inversion. It then measures the
 * distance between the points in half line heights. That length selects one of seven range bands,
 * whose tables set how far and how sharply the two tail-side curves bend. _Inverted and
 * _RangeIndex are recomputed on each build and exposed through properties.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Base.Drawing;
using DevExpress.ZenmeRix.Common;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

namespace DevExpress.ZenmeRix.Adornments.Painters
{
    public class CurvedCodeArrowAdornmentPainter : PathAdornmentPainter
    {
        private const int INT_NumRanges = 7;
        private bool _Mirror;
        private bool _Inverted;
        private int _RangeIndex;
        private SourcePoint _HeadPoint;
        private SourcePoint _TailPoint;

        public CurvedCodeArrowAdornmentPainter(ViewElementFrameInfo viewInfo, SourcePoint tailPoint, SourcePoint headPoint, bool mirror)
            : base(viewInfo)
        {
            _TailPoint = tailPoint;
            _HeadPoint = headPoint;
            _Mirror = mirror;
        }
        /// <summary>
        /// HeadControlPoint and TailControlPoint differ only in the sign of the rotation passed to
        /// RotateAndExtend.
        /// </summary>
        private Point HeadControlPoint(Point pivot, Point control, double multiplier, double deltaRotation)
        {
            return pivot.RotateAndExtend(control, multiplier, deltaRotation);
        }
        private Point TailControlPoint(Point pivot, Point control, double multiplier, double deltaRotation)
        {
            return pivot.RotateAndExtend(control, multiplier, -deltaRotation);
        }
        /// <summary>
        /// Both scales share the magnitude LineHeight / 100; for example, a line height of 16 gives
        /// 0.16. The vertical scale starts negative and turns positive when the head lies above the
        /// tail (the head has the smaller Y), and Mirror negates the horizontal scale.
        /// </summary>
        private void CalculateScalingValues(Point headPt, Point tailPt)
        {
            HorizontalScale = LineHeight / 100f;
            VerticalScale = -HorizontalScale;
            _Inverted = headPt.Y < tailPt.Y;
            if (_Inverted)
                VerticalScale = -VerticalScale;
            if (_Mirror)
                HorizontalScale = -HorizontalScale;
        }
        /// <summary>
        /// Each table has one entry per range index (INT_NumRanges = 7). The Extend entries
        /// multiply the scaled line length and the Rotate entries multiply the rotation.
        /// </summary>
        double[] _ArrowInsideExtend = new double[] { 0.6, 0.6, 0.55, 0.55, 0.22, 0.16, 0.11 };
        double[] _ArrowInsideRotate = new double[] { 1.1, 1.1, 4.8, 2.6, 1.1, -0.6, 0.9 };
        double[] _ArrowOutsideExtend = new double[] { 0.3, 0.3, 0.3, 0.3, 0.28, 0.12, 0.08 };
        double[] _ArrowOutsideRotate = new double[] { 0.5, 0.5, 0.5, 0.8, 0.5, -0.4, 0.8 };
        double[] _TailInsideExtend = new double[] { 0.97, 0.47, 0.27, 0.17, 0.74, 0.64, 0.64 };
        double[] _TailInsideRotate = new double[] { -3.99, -3.99, -0.99, 2.41, 3.85, 3.05, 3.00 };
        double[] _TailOutsideExtend = new double[] { 1.1, 0.7, 0.45, 0.4, 0.34, 0.38, 0.38 };
        double[] _TailOutsideRotate = new double[] { -9.99, -3.99, -0.79, 1.91, 3.5, 3.0, 3.00 };

        /// <summary>
        /// Reports the band chosen by the last GetArrowPointArray call, and is 0 before the first
        /// build.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int RangeIndex {
            get {
                return _RangeIndex;
            }
        }
        private Point[] GetArrowPointArray()
        {
            Point headPoint = GetPoint(_HeadPoint);
            Point tailPoint = GetPoint(_TailPoint);
            // Shifts the tail left by half the width and down by half the height of the frame
            // geometry's end rectangle, before translation.
            tailPoint = tailPoint.Offset(-ViewInfo.ElementFrameGeometry.EndRect.Width / 2, ViewInfo.ElementFrameGeometry.EndRect.Height / 2);
            headPoint = TranslateToLocation(headPoint);
            tailPoint = TranslateToLocation(tailPoint);
            // Sets the scales and _Inverted before any NewPoint offset below is taken.
            CalculateScalingValues(headPoint, tailPoint);
            // Distance in half line heights. For example, a head and tail ten line heights apart
            // give 20, which selects band 5.
            double lineLength = Math.Abs(tailPoint.Y - headPoint.Y) / (LineHeight / 2);
            if (lineLength > 32)
                _RangeIndex = 6;
            else if (lineLength > 14)
                _RangeIndex = 5;
            else if (lineLength > 8)
                _RangeIndex = 4;
            else if (lineLength > 5)
                _RangeIndex = 3;
            else if (lineLength > 3)
                _RangeIndex = 2;
            else if (lineLength > 2)
                _RangeIndex = 1;
            else
                _RangeIndex = 0;
            // Rotation is half the length, capped at 18, and its sign reverses when exactly one of
            // inversion and mirroring applies. In the example, the rotation is 10, the multiplier
            // is 4.5, and the extend length is 20 × 0.6 = 12.
            double rotation = (lineLength / 2);
            if (rotation > 18)
                rotation = 18;
            if (_Inverted ^ _Mirror)
                rotation = -rotation;
            double multiplier = rotation * 0.45;
            lineLength = lineLength * 0.6f;
            Point innerInnerControl = NewPoint(headPoint, -69, 28);
            Point innerOuterControl = NewPoint(innerInnerControl, -98, 0);
            Point outerInnerControl = NewPoint(headPoint, -69, -28);
            Point outerOuterControl = NewPoint(outerInnerControl, -120, 0); 
            Point tailInnerControl = NewPoint(tailPoint, -89, -53);
            Point tailOuterControl = NewPoint(tailPoint, -178, -96);
            Point outerEndControl = NewPoint(outerInnerControl, 0, -56);
            Point topArrow = NewPoint(headPoint, -69, 84);
            // The head-side points are turned together around the head by the multiplier.
            outerEndControl = headPoint.Rotate(outerEndControl, multiplier);
            topArrow = headPoint.Rotate(topArrow, multiplier);
            innerInnerControl = headPoint.Rotate(innerInnerControl, multiplier);
            outerInnerControl = headPoint.Rotate(outerInnerControl, multiplier);
            innerOuterControl = headPoint.Rotate(innerOuterControl, multiplier);
            outerOuterControl = headPoint.Rotate(outerOuterControl, multiplier);
            // Read as a start point plus three points per cubic segment, these 19 points give six
            // segments. The head, barb and outer-end segments use repeated points and are
            // straight. The two segments through the tail use the band-tuned control points to
            // curve, and the path ends back at the head.
            Point[] curvedArrowPointArray = new Point[]   { headPoint, headPoint, topArrow, topArrow, topArrow, innerInnerControl, innerInnerControl,            HeadControlPoint(innerInnerControl, innerOuterControl, lineLength * _ArrowInsideExtend[_RangeIndex], rotation * _ArrowInsideRotate[_RangeIndex]),          
                                                                                                                   TailControlPoint(tailPoint, tailInnerControl, lineLength * _TailInsideExtend[_RangeIndex], rotation * _TailInsideRotate[_RangeIndex]),    
                                                                                                                   tailPoint,                                                                                                                                              TailControlPoint(tailPoint, tailOuterControl, lineLength * _TailOutsideExtend[_RangeIndex], rotation * _TailOutsideRotate[_RangeIndex]),  
                                                                                                                   HeadControlPoint(outerInnerControl, outerOuterControl, lineLength * _ArrowOutsideExtend[_RangeIndex], rotation * _ArrowOutsideRotate[_RangeIndex]),  
                                                                                                                   outerInnerControl, outerInnerControl, outerEndControl, outerEndControl, outerEndControl, headPoint, headPoint };
            return curvedArrowPointArray;
        }

        protected override void BuildPath(AdornmentGraphicsPath graphicPath)
        {
            graphicPath.AddBeziers(GetArrowPointArray());
        }

        public SourcePoint HeadPoint => _HeadPoint;
        public SourcePoint TailPoint => _TailPoint;
        public bool Inverted => _Inverted;

        public bool Mirror { get => _Mirror; set => _Mirror = value; }
    }
}
