/*
 * Picks the background color and opacity of evaluated code from node state. The option color
 * applies when the node is focused or under the mouse. Opacity is the full option value when
 * focused and 0.66 of it on mouse-over alone, so 0.6 becomes 0.396; otherwise the color is
 * transparent at opacity 0.
 */
using CR_DebuggerVisualizer.Options;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;

namespace CR_DebuggerVisualizer
	{
	class EvaluatedCodeBackgroundPainter : BaseCodeBackgroundPainter
		{
		protected override Color GetCodeBackgroundColor(IColorOptions options, ExpressionTreeNodeState state)
			{
			if (state.Focus == ExpressionTreeNodeFocus.Focused || state.MouseOver)
				return options.EvaluatedCodeBackgroundColor;
			return Constants.TransparentColor;
			}
		protected override double GetCodeBackgroundOpacity(IColorOptions options, ExpressionTreeNodeState state)
			{
			if (state.Focus == ExpressionTreeNodeFocus.Focused)
				return options.EvaluatedCodeBackgroundOpacity;
			else if (state.MouseOver)
				return options.EvaluatedCodeBackgroundOpacity * 0.66;
			return 0;
			}
		}
	}
