/*
 * Abstract base for painters that draw a shape from relative coordinates. Subclasses supply the
 * shape through GetPoints and tune the scaling through the denominators for word width, character
 * width and line height. The defaults are 250, 50 and 100, and the extra-character value defaults
 * to zero.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using DevExpress.ZenmeRix.Base.Drawing;

namespace DevExpress.ZenmeRix.Adornments.Painters
{
    public abstract class CoordinateAdornmentPainter : PathAdornmentPainter
    {
        private double _WordWidthExtraChars;
        private double _WordWidthDenominator = 250.0;
        private double _CharWidthDenominator = 50.0;
        private double _LineHeightDenominator = 100.0;
        protected abstract Point[] GetPoints(Point startPt);
        public CoordinateAdornmentPainter(ViewElementFrameInfo viewInfo)
            : base(viewInfo)
        {
        }
        /// <summary>
        /// Sets all four values, including the extra-character count that the two-value overload
        /// does not touch.
        /// </summary>
        protected void SetScalingDenominators(double wordWidth, double wordWidthExtraChars, double charWidth, double lineHeight)
        {
            _WordWidthDenominator = wordWidth;
            _WordWidthExtraChars = wordWidthExtraChars;
            _CharWidthDenominator = charWidth;
            _LineHeightDenominator = lineHeight;
        }
        /// <summary>
        /// The word width denominator is set equal to the character width, and WordWidthExtraChars
        /// keeps its current value.
        /// </summary>
        protected void SetScalingDenominators(double charWidth, double lineHeight)
        {
            _CharWidthDenominator = charWidth;
            _LineHeightDenominator = lineHeight;
            _WordWidthDenominator = charWidth;
        }

        public double WordWidthExtraChars { get => _WordWidthExtraChars; set => _WordWidthExtraChars = value; }
        public double WordWidthDenominator { get => _WordWidthDenominator; set => _WordWidthDenominator = value; }
        public double CharWidthDenominator { get => _CharWidthDenominator; set => _CharWidthDenominator = value; }
        public double LineHeightDenominator { get => _LineHeightDenominator; set => _LineHeightDenominator = value; }
    }
}
