/*
 * Draws the line along the top of an expression, with a color based on the node's focus and on
 * whether the expression was evaluated or threw. ReloadColors stores the color and thickness in
 * the property objects that DrawTopLine passes to the drawing call, so it must run first. Until it
 * does, the color is Color.Zero and the thickness 0.
 */
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.Core;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
namespace CR_DebuggerVisualizer
	{
	class ExpressionLinePainter
		{
		readonly ColorProperty _TopLineColorProperty;
		readonly DoubleProperty _TopLineThicknessProperty;

		public ExpressionLinePainter()
			{
			_TopLineColorProperty = new ColorProperty(Color.Zero);
			_TopLineThicknessProperty = new DoubleProperty(0);
			}

		public virtual void ReloadColors(IColorOptions options, ExpressionTreeNodeState state, bool isEvaluated, bool exceptionWasThrown)
			{
			TopLineColor = GetTopLineColor(options, state, isEvaluated, exceptionWasThrown);
			TopLineThickness = GetTopLineThickness(options, state);
			}
		/// <summary>
		/// A thrown exception takes precedence over everything else. An evaluated node uses the
		/// value colors (active line color, parent border color or plain border color), and an
		/// unevaluated node uses the refresh button line colors for the same three focus cases.
		/// </summary>
		Color GetTopLineColor(IColorOptions options, ExpressionTreeNodeState state, bool isEvaluated, bool exceptionWasThrown)
			{
			if (exceptionWasThrown)
				return options.ExceptionThrownLineColor;
			if (isEvaluated)
				{
				if (state.Focus == ExpressionTreeNodeFocus.Focused)
					return options.ExpressionValueActiveExpressionLineColor;
				else if (state.Focus == ExpressionTreeNodeFocus.ChildFocused)
					return options.ExpressionValueParentBorderColor;
				return options.ExpressionValueBorderColor;
				}
			else if (state.Focus == ExpressionTreeNodeFocus.Focused)
				return options.RefreshButtonActiveExpressionLineColor;
			else if (state.Focus == ExpressionTreeNodeFocus.ChildFocused)
				return options.RefreshButtonParentExpressionLineColor;
			return options.RefreshButtonExpressionLineColor;
			}
		double GetTopLineThickness(IColorOptions options, ExpressionTreeNodeState state)
			{
			return 1;
			}
		/// <summary>
		/// The line is extended 1.5 units left and 0.5 units right of the given points.
		/// </summary>
		public void DrawTopLine(IDrawingSurface context, Point topLeft, Point topRight)
			{
			context.DrawLine(_TopLineColorProperty, _TopLineThicknessProperty, topLeft.Offset(-1.5, 0), topRight.Offset(0.5, 0));
			}

		Color TopLineColor
		{
			get { return _TopLineColorProperty.Value; }
			set { _TopLineColorProperty.Value = value; }
		}
		double TopLineThickness
		{
			get { return _TopLineThicknessProperty.Value; }
			set { _TopLineThicknessProperty.Value = value; }
		}
		public ColorProperty TopLineColorProperty
		{
			get { return _TopLineColorProperty; }
		}
		public DoubleProperty TopLineThicknessProperty
		{
			get { return _TopLineThicknessProperty; }
		}
		}
	}
