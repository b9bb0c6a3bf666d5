using System.Collections.Generic;
using CR_DebuggerVisualizer.Options;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// Draws the refresh button shown in place of a value that has not been evaluated: a square
    /// border with two curved arrows.
    /// </summary>
    internal class UnevaluatedValuePainter : BaseValuePainter
    {
        private readonly ColorProperty _ArrowColorProperty;
        private readonly DoubleProperty _ArrowOpacityProperty;

        public UnevaluatedValuePainter()
        {
            _ArrowColorProperty = new ColorProperty(Color.Zero);
            _ArrowOpacityProperty = new DoubleProperty(0);
        }

        public void DrawUnevaluatedValue(IDrawingSurface context, Rect rectangle, bool drawValue)
        {
            if(!drawValue)
                return;
            // The border is drawn as a square whose side is the rectangle height, so the button
            // keeps its shape whatever the rectangle width.
            RenderValueBorder(context, new Rect(rectangle.Left, rectangle.Top, rectangle.Height, rectangle.Height), false, false, false, roundRightBottom: false);
            RenderArrows(context, rectangle.TopLeft, rectangle.Height);
        }

        private void RenderArrows(IDrawingSurface context, Point topLeft, double height)
        {
            // The arrow geometry is laid out on a 12-unit grid; a height of 24 gives a modifier of
            // 2, so an offset of 6.5 becomes 13.
            double dpiModifier = height/12;
            context.DrawBezierLine(_ArrowColorProperty, new[]
                                                            {
                                                                topLeft.Offset(3.5*dpiModifier, 9*dpiModifier),
                                                                topLeft.Offset(1.5*dpiModifier, 6*dpiModifier),
                                                                topLeft.Offset(1.5*dpiModifier, 4*dpiModifier),
                                                                topLeft.Offset(6.5*dpiModifier, 2*dpiModifier)
                                                            });
            // The cap sits at the end point of the first curve and is rotated to line up with the
            // curve's final direction.
            context.DrawPolygon(_ArrowColorProperty, _ArrowColorProperty, 1, GetArrowPoints(topLeft.Offset(6.5*dpiModifier, 2*dpiModifier), -0.5890486225480862, dpiModifier));
            context.DrawBezierLine(_ArrowColorProperty, new[]
                                                            {
                                                                topLeft.Offset(8.5*dpiModifier, 3*dpiModifier),
                                                                topLeft.Offset(10.5*dpiModifier, 6*dpiModifier),
                                                                topLeft.Offset(10.5*dpiModifier, 8*dpiModifier),
                                                                topLeft.Offset(5.5*dpiModifier, 10*dpiModifier)
                                                            });
            // The second cap sits at the end of the second curve, which runs the opposite way, so
            // the rotation is about pi radians more than the first.
            context.DrawPolygon(_ArrowColorProperty, _ArrowColorProperty, 1, GetArrowPoints(topLeft.Offset(5.5 * dpiModifier, 10 * dpiModifier), 2.552544031041707, dpiModifier));
        }

        /// <summary>
        /// The cap is rotated about the origin first and only then moved to the tip; the other
        /// order would rotate it around the wrong point.
        /// </summary>
        private static List<Point> GetArrowPoints(Point tip, double angle, double dpiModifier)
        {
            return PolygonHelper.TranslatePolygon(PolygonHelper.RotatePolygon(
                                                          CalculateArrowCapPolygonPoints(dpiModifier), angle
                                                          ), tip.X, tip.Y);
        }

        /// <summary>
        /// The cap's tip is at the origin and its body points toward negative X, so rotating by the
        /// curve angle keeps the tip on the curve end.
        /// </summary>
        private static List<Point> CalculateArrowCapPolygonPoints(double dpiModifier)
        {
            return new List<Point>
                       {
                           new Point(-2*dpiModifier, -1*dpiModifier),
                           new Point(-1*dpiModifier, 0*dpiModifier),
                           new Point(-2*dpiModifier, 1*dpiModifier),
                           new Point(0*dpiModifier, 0*dpiModifier)
                       };
        }

        /// <summary>
        /// The base colors are reloaded first, then the arrow values, which depend only on the
        /// options and not on focus or hover.
        /// </summary>
        public override void ReloadColors(IColorOptions options, ExpressionTreeNodeState state)
        {
            base.ReloadColors(options, state);
            ArrowColor = GetArrowColor(options, state);
            ArrowOpacity = GetArrowOpacity(options, state);
        }

        private static Color GetArrowColor(IColorOptions options, ExpressionTreeNodeState state)
        {
            return options.RefreshButtonArrowColor;
        }

        private static double GetArrowOpacity(IColorOptions options, ExpressionTreeNodeState state)
        {
            return options.RefreshButtonArrowOpacity;
        }

        protected override Color GetValueBackgroundColor(IColorOptions options, ExpressionTreeNodeState state)
        {
            if (state.Focus == ExpressionTreeNodeFocus.Focused)
                return options.RefreshButtonActiveBackgroundColor;
            else if (state.Focus == ExpressionTreeNodeFocus.ChildFocused)
                return options.RefreshButtonParentBackgroundColor;
            return options.RefreshButtonBackgroundColor;
        }

        protected override Color GetValueBorderColor(IColorOptions options, ExpressionTreeNodeState state)
        {
            if (state.Focus == ExpressionTreeNodeFocus.Focused)
                return options.RefreshButtonActiveBorderColor;
            else if (state.Focus == ExpressionTreeNodeFocus.ChildFocused)
                return options.RefreshButtonParentBorderColor;
            return options.RefreshButtonBorderColor;

        }

        /// <summary>
        /// The border is fully opaque under the mouse and 70 percent opaque otherwise, whatever the
        /// focus state.
        /// </summary>
        protected override double GetValueBorderOpacity(IColorOptions options, ExpressionTreeNodeState state)
        {
            return state.MouseOver ? 1 : 0.7;
        }

        public Color ArrowColor
        {
            get { return _ArrowColorProperty.Value; }
            set { _ArrowColorProperty.Value = value; }
        }

        public double ArrowOpacity
        {
            get { return _ArrowOpacityProperty.Value; }
            set { _ArrowOpacityProperty.Value = value; }
        }

        public ColorProperty ArrowColorProperty
        {
            get { return _ArrowColorProperty; }
        }
        public DoubleProperty ArrowOpacityProperty
        {
            get { return _ArrowOpacityProperty; }
        }
    }
}
