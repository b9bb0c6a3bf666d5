/*
 * Gives unevaluated code a background only when it has focus or is hovered, with hovering at
 * two-thirds of the focused opacity; for example, 0.3 becomes about 0.2. Otherwise the background
 * is transparent with zero opacity.
 */
using CR_DebuggerVisualizer.Options;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer {
	class UnevaluatedCodeBackgroundPainter : BaseCodeBackgroundPainter {
		protected override Color GetCodeBackgroundColor(IColorOptions options, ExpressionTreeNodeState state) {
			if(state.Focus == ExpressionTreeNodeFocus.Focused || state.MouseOver)
				return options.NotEvaluatedCodeBackgroundColor;
			return Constants.TransparentColor;
		}
		protected override double GetCodeBackgroundOpacity(IColorOptions options, ExpressionTreeNodeState state) {
			if(state.Focus == ExpressionTreeNodeFocus.Focused)
				return options.NotEvaluatedCodeBackgroundOpacity;
			if(state.MouseOver)
				return options.NotEvaluatedCodeBackgroundOpacity * .66;
			return 0;
		}
	}
}
