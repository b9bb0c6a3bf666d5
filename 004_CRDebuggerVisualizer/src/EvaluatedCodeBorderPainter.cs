/*
 * Picks the border color and opacity of evaluated code from node state. The border option color
 * applies when the node is focused or under the mouse, at full border opacity when focused and
 * 0.66 of it on mouse-over alone; otherwise the color is transparent at opacity 0.
 */
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.Core;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;

namespace CR_DebuggerVisualizer
	{
	class EvaluatedCodeBorderPainter : BaseCodeBorderPainter
		{
		protected override Color GetCodeBorderColor(IColorOptions options, ExpressionTreeNodeState state)
			{
			if (state.Focus == ExpressionTreeNodeFocus.Focused || state.MouseOver)
				return options.EvaluatedCodeBorderColor;
			return Constants.TransparentColor;
			}
		protected override double GetCodeBorderOpacity(IColorOptions options, ExpressionTreeNodeState state)
			{
			if (state.Focus == ExpressionTreeNodeFocus.Focused)
				return options.EvaluatedCodeBorderOpacity;
			else if(state.MouseOver)
				return options.EvaluatedCodeBorderOpacity * 0.66;
			return 0;
			}
		}
	}
