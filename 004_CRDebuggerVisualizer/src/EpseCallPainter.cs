/*
 * Draws a three-line fading underline under a span and sets its color and opacity from the node's
 * focus and mouse-over state. ReloadColors must run before DrawEpseUnderline for the drawing to
 * match the current state; until then the color is Color.Zero and the opacity 0. The color and
 * opacity are kept in property objects that are passed to the drawing calls and exposed publicly.
 */
using System.Drawing;

using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

namespace CR_DebuggerVisualizer
	{
	class EpseCallPainter
		{
		readonly ColorProperty _EpseCallColorProperty;
		readonly DoubleProperty _EpseCallOpacityProperty;

		public EpseCallPainter()
			{
			_EpseCallColorProperty = new ColorProperty(Color.Zero);
			_EpseCallOpacityProperty = new DoubleProperty(0);
			}

		/// <summary>
		/// The line at the given points uses the full opacity, the line one unit lower uses half of
		/// it and the line two units lower uses a quarter; an opacity of 0.8 gives 0.8, 0.4 and
		/// 0.2.
		/// </summary>
		public void DrawEpseUnderline(IDrawingSurface context, Point startPoint, Point endPoint)
		{
			context.DrawLine(EpseCallColorProperty, startPoint.Offset(0, 2), endPoint.Offset(0, 2), EpseCallOuterOpacity, 1);
			context.DrawLine(EpseCallColorProperty, startPoint.Offset(0, 1), endPoint.Offset(0, 1), EpseCallMiddleOpacity, 1);
			context.DrawLine(EpseCallColorProperty, startPoint, endPoint, EpseCallOpacityProperty, 1);
		}
		public void ReloadColors(IColorOptions options, ExpressionTreeNodeState state)
			{
			EpseCallColor = GetEpseCallColor(options, state);
			EpseCallInsideOpacity = GetEpseCallInsideOpacity(options, state);
			}
		/// <summary>
		/// GetEpseCallColor uses the same test as this method, so a node that is neither focused
		/// nor under the mouse gets a transparent color at opacity 0.
		/// </summary>
		static double GetEpseCallInsideOpacity(IColorOptions options, ExpressionTreeNodeState state)
			{
			if (state.Focus == ExpressionTreeNodeFocus.Focused || state.MouseOver)
				return options.EpseCallBorderOpacity;
			return 0;
			}
		static Color GetEpseCallColor(IColorOptions options, ExpressionTreeNodeState state)
			{
			if (state.Focus == ExpressionTreeNodeFocus.Focused || state.MouseOver)
				return options.EpseCallBorderColor;
			return Constants.TransparentColor;
			}

		protected Color EpseCallColor
			{
			get { return EpseCallColorProperty.Value; }
			set { EpseCallColorProperty.Value = value; }
			}
		protected double EpseCallInsideOpacity
			{
			get { return EpseCallOpacityProperty.Value; }
			set { EpseCallOpacityProperty.Value = value; }
			}
		protected double EpseCallMiddleOpacity
			{
			get { return EpseCallOpacityProperty.Value / 2; }
			}
		protected double EpseCallOuterOpacity
			{
			get { return EpseCallOpacityProperty.Value / 4; }
			}

		public ColorProperty EpseCallColorProperty
		{
			get { return _EpseCallColorProperty; }
		}
		public DoubleProperty EpseCallOpacityProperty
		{
			get { return _EpseCallOpacityProperty; }
		}
		}
	}
