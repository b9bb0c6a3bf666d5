/*
 * Sets the border color and opacity for unevaluated code from the node's state. A focused node
 * gets the full configured opacity, mouse-over alone gets two thirds of it, and any other state is
 * transparent with opacity 0.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer {
  class UnevaluatedCodeBorderPainter : BaseCodeBorderPainter{

    #region Overrides of BaseCodeBorderPainter

    protected override Color GetCodeBorderColor(IColorOptions options, ExpressionTreeNodeState state) {
      if (state.Focus == ExpressionTreeNodeFocus.Focused || state.MouseOver) {
        return options.NotEvaluatedCodeBorderColor;        
      }
      return Constants.TransparentColor;
    }


    protected override double GetCodeBorderOpacity(IColorOptions options, ExpressionTreeNodeState state) {
      if (state.Focus == ExpressionTreeNodeFocus.Focused) {
        return options.NotEvaluatedCodeBorderOpacity;
      }
      if (state.MouseOver) {
        // For example, an opacity option of 0.9 gives 0.594 while hovering.
        return options.NotEvaluatedCodeBorderOpacity * 0.66;
        
      }
      return 0;
    }    
    #endregion
  }
}
