/*
 * Holds an expression's location, its result and its node state, and builds a
 * CodeBackgroundAdornment from them when Create is called.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;

namespace CR_DebuggerVisualizer
{
    class CodeBackgroundAdornmentFactory : AdornmentFactory
    {
        private readonly IExpressionValueLocation _ExpressionLocation;
        private readonly IExpressionResult _ExpressionResult;
        private readonly ExpressionTreeNodeState _State;

        public CodeBackgroundAdornmentFactory(IExpressionValueLocation expressionLocation, IExpressionResult expressionResult, ExpressionTreeNodeState state)
        {
            _ExpressionLocation = expressionLocation;
            _ExpressionResult = expressionResult;
            _State = state;
        }

        /// <summary>
        /// Keeps this factory's location but takes the result and node state from the existing
        /// factory, so the background at the new location reuses the earlier evaluation and its
        /// state object.
        /// </summary>
        public CodeBackgroundAdornmentFactory Merge(CodeBackgroundAdornmentFactory existing)
        {
            return new CodeBackgroundAdornmentFactory(_ExpressionLocation, existing._ExpressionResult, existing._State);
        }

        protected override TextDocumentAdornment CreateCore()
        {
            return new CodeBackgroundAdornment(_ExpressionLocation, _ExpressionResult, _State);
        }
    }
}
