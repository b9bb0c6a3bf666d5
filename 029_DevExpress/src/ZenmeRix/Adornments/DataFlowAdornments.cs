/*
 * Draws a curved arrow between two code ranges. RangeArrowDocAdornment reduces each range to its
 * midpoint and records whether the arrow runs backwards. Through NewAdornment it creates a
 * RangeArrowAdornment that carries the color and direction. That view adornment renders four
 * passes of a Bezier arrow painter in a fixed order (shadow, dark, light and main), each drawn
 * over the previous one, with colors blended from the base color.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments.Painters;

namespace DevExpress.ZenmeRix.Adornments
{
    public class RangeArrowDocAdornment : CodeDocumentAdornment
    {
        private Color _Color;

        private bool _Inverted;

        private static DocPoint GetCenterDocPoint(SourceRange range)
        {
            int column = (range.Start.Offset + range.End.Offset) / 2;
            int row = (range.Start.Line + range.End.Line) / 2;
            return new DocPoint(row, 0.0f, column, 0.0f);
        }

        public RangeArrowDocAdornment(SourceRange startRange, SourceRange endRange, Color color)
            : this(GetCenterDocPoint(startRange), GetCenterDocPoint(endRange), color)
        {
            // This runs after the chained constructor. Only this constructor sets the direction,
            // so the DocPoint overload always leaves the arrow non-inverted.
            _Inverted = startRange.StartsAfter(endRange);
        }

        public RangeArrowDocAdornment(DocPoint start, DocPoint end, Color color)
            : base(string.Empty, start, end)
        {
            _Color = color;
        }

        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
        {
            RangeArrowAdornment adornment = new RangeArrowAdornment(binding);
            adornment.Color = _Color;
            adornment.Inverted = _Inverted;
            return adornment;
        }
    }

    public class RangeArrowAdornment : CodeViewAdornment
    {
        #region Constants
        private const double FLT_BezierControlPointRotation = 18.0;
        #endregion Constants

        #region Fields
        private Color _OriginalColor;

        private bool _Highlighting;

        private bool _Inverted;

        /// <summary>
        /// Defaults to 4.0 and is only stored and exposed through HitRadius here.
        /// </summary>
        private double _HitRadius = 4.0;
        #endregion Fields

        #region Constructors
        public RangeArrowAdornment(IElementFrame binding)
            : base(binding)
        {
        }
        #endregion Constructors

        #region Routines
        /// <summary>
        /// Computes a weighted mix per channel, clamping percentages above 100 to 100; only R, G
        /// and B are read from the inputs. Blending red 200 with black at 60 percent gives 0.6 ×
        /// 200 + 0.4 × 0 = 120.
        /// </summary>
        private Color Blend(Color colorFirst, Color colorSecond, byte percentOfFirstColor)
        {
            if (percentOfFirstColor > 100)
                percentOfFirstColor = 100;

            byte n1 = (byte)colorFirst.R;
            byte n2 = (byte)colorFirst.G;
            byte n3 = (byte)colorFirst.B;
            byte n4 = (byte)colorSecond.R;
            byte n5 = (byte)colorSecond.G;
            byte n6 = (byte)colorSecond.B;

            float num = (float)percentOfFirstColor / 100f;
            float factor1 = (float)(100 - (int)percentOfFirstColor) / 100f;

            byte red = (byte)(num * n1 + factor1 * n4);
            byte green = (byte)(num * n2 + factor1 * n5);
            byte blue = (byte)(num * n3 + factor1 * n6);

            return Color.FromRgb(red, green, blue);
        }

        private void PaintDarkArrow(IDrawingSurface context, ViewElementFrameInfo viewInfo)
        {
            // The dark pass uses 60 percent base color and 40 percent black, at offset (1, -1) and
            // rotation 18.
            this.PaintArrow(context, viewInfo, 1.0, -1.0, 18.0, this.Blend(_OriginalColor, Colors.Black, 60));
        }
        private void PaintLightArrow(IDrawingSurface context, ViewElementFrameInfo viewInfo)
        {
            this.PaintArrow(context, viewInfo, 1.0, -1.0, 18.0, this.Blend(_OriginalColor, Colors.White, 40));
        }
        /// <summary>
        /// When Highlight is set, the base color is replaced by a mix of 70 percent base color and
        /// 30 percent white.
        /// </summary>
        private void PaintMainArrow(IDrawingSurface context, ViewElementFrameInfo viewInfo)
        {
            if (_Highlighting)
                this.PaintArrow(context, viewInfo, 1.0, -1.0, 18.0, this.Blend(_OriginalColor, Colors.White, 70));
            else
                this.PaintArrow(context, viewInfo, 1.0, -1.0, 18.0, _OriginalColor);
        }
        private void PaintShadowArrow(IDrawingSurface context, ViewElementFrameInfo viewInfo)
        {
            // The shadow uses no offset, half the control point rotation, and black with an alpha
            // of 44.
            this.PaintArrow(context, viewInfo, 0.0, 0.0, 9.0, Color.FromArgb(44, Colors.Black));
        }
        /// <summary>
        /// A new painter is built for each pass, and the offsets are truncated to int before
        /// SetOffset.
        /// </summary>
        private void PaintArrow(IDrawingSurface context, ViewElementFrameInfo viewInfo,
            double offsetX, double offsetY, double rotation, Color color)
        {
            BezierArrowAdornmentPainter arrowPainter = new BezierArrowAdornmentPainter(viewInfo);
            arrowPainter.ControlPointRotation = rotation;
            arrowPainter.SetOffset((int)offsetX, (int)offsetY);
            arrowPainter.Color = color;
            arrowPainter.Inverted = _Inverted;
            arrowPainter.Render(context);
        }
        #endregion Routines

        #region Overridden Methods
        /// <summary>
        /// The order matters: the main arrow is painted last so it sits on top of the shadow, dark
        /// and light passes.
        /// </summary>
        public override void Render(IDrawingSurface context)
        {
            // Get required info
            ViewElementFrameInfo viewInfo = this.GetViewElementFrameInfo();
            // Draw the shadow and arrows
            this.PaintShadowArrow(context, viewInfo);
            this.PaintDarkArrow(context, viewInfo);
            this.PaintLightArrow(context, viewInfo);
            this.PaintMainArrow(context, viewInfo);
        }
        #endregion Overridden ethods

        #region Public Properties
        public Color Color
        {
            get { return _OriginalColor; }
            set { _OriginalColor = value; }
        }
        public bool Highlight
        {
            get { return _Highlighting; }
            set { _Highlighting = value; }
        }
        public double HitRadius
        {
            get { return _HitRadius; }
            set { _HitRadius = value; }
        }
        public bool Inverted
        {
            get { return _Inverted; }
            set { _Inverted = value; }
        }
        #endregion Public Properties
    }
}
