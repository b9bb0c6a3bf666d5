/*
 * Creates ExpressionLineAdornment instances from a stored location, node state and expression
 * result. Merge combines two factories into a new one instead of changing either of them.
 */
using DevExpress.ZenmeRix.Adornments;

namespace CR_DebuggerVisualizer {
  internal class ExpressionLineAdornmentFactory : AdornmentFactory {

    readonly ValueAdornmentRect _Location;
    readonly ExpressionTreeNodeState _State;
    readonly IExpressionResult _ExpressionResult;

    public ExpressionLineAdornmentFactory(ValueAdornmentRect expressionLocation, ExpressionTreeNodeState state, IExpressionResult expressionResult) {
      _Location = expressionLocation;
      _State = state;
      _ExpressionResult = expressionResult;
    }

    /// <summary>
    /// The new factory keeps this factory's location but takes its state and result from existing.
    /// Neither input factory is modified.
    /// </summary>
    public ExpressionLineAdornmentFactory Merge(ExpressionLineAdornmentFactory existing) {
      return new ExpressionLineAdornmentFactory(_Location, existing._State, existing._ExpressionResult);
    }

    protected override TextDocumentAdornment CreateCore() {
      return new ExpressionLineAdornment(_Location, _State, _ExpressionResult);
    }
  }
}
