/*
 * Holds the shared setup for arrow shapes anchored at a single source point. The constructor sets
 * the scaling denominators, and GetStartPoint moves a given point to where drawing begins.
 * CalculateScale takes the base scales and negates them according to Inverted and Mirror before
 * storing them, so one set of relative coordinates can be drawn in four orientations.
 */
using DevExpress.ZenmeRix.Base.Drawing;
using DevExpress.ZenmeRix.Common;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.ZenmeRix.Adornments.Painters
{
    public abstract class BaseArrowAdornmentPainter : PointAdornmentPainter
    {
        private bool _Inverted;
        private bool _Mirror;
        private int _HorizontalOffset;
        private int _VerticalOffset;

        public BaseArrowAdornmentPainter(ViewElementFrameInfo viewInfo, SourcePoint point)
            : base(viewInfo, point)
        {
            SetScalingDenominators(88.4f, 170.0);
        }
        /// <summary>
        /// NewPoint moves startPt through the ref argument, and its return value is not used. The
        /// offsets are then added to the moved point as they are. The result is both written back
        /// to startPt and returned.
        /// </summary>
        protected Point GetStartPoint(ref Point startPt)
        {
            NewPoint(ref startPt, 0, 107);
            startPt = startPt.Offset(_HorizontalOffset, _VerticalOffset);
            return startPt;
        }
        /// <summary>
        /// After the base computes the scales, negating them reverses the direction of every
        /// relative offset. For example, a VerticalScale of 0.5 becomes -0.5 when Inverted is set.
        /// Mirror negates both the horizontal and the per-character horizontal scale so that the
        /// two stay consistent.
        /// </summary>
        protected override void CalculateScale(TextView textView)
        {
            base.CalculateScale(textView);
            double vertical = VerticalScale;
            double horizontal = HorizontalScale;
            double charHorizontal = HorizontalCharScale;
            if (_Inverted)
                vertical = -VerticalScale;
            if (_Mirror)
            {
                horizontal = -HorizontalScale;
                charHorizontal = -HorizontalCharScale;
            }
            SetScaleValues(horizontal, vertical, charHorizontal);
        }

        public bool Inverted { get => _Inverted; set => _Inverted = value; }
        public bool Mirror { get => _Mirror; set => _Mirror = value; }
        public int HorizontalOffset { get => _HorizontalOffset; set => _HorizontalOffset = value; }
        public int VerticalOffset { get => _VerticalOffset; set => _VerticalOffset = value; }
    }
}
