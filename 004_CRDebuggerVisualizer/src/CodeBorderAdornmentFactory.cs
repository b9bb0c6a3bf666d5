/*
 * Holds an expression's location, its result and its node state, and builds a CodeBorderAdornment
 * from them when Create is called.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;

namespace CR_DebuggerVisualizer
{
    class CodeBorderAdornmentFactory : AdornmentFactory
    {
        private readonly IExpressionValueLocation _ExpressionLocation;
        private readonly IExpressionResult _ExpressionResult;
        private readonly ExpressionTreeNodeState _State;

        public CodeBorderAdornmentFactory(IExpressionValueLocation expressionLocation, IExpressionResult expressionResult, ExpressionTreeNodeState state)
        {
            _ExpressionLocation = expressionLocation;
            _ExpressionResult = expressionResult;
            _State = state;
        }

        /// <summary>
        /// Pairs this factory's location with the existing factory's result and state, so the
        /// border at the new location carries over the earlier evaluation.
        /// </summary>
        public CodeBorderAdornmentFactory Merge(CodeBorderAdornmentFactory existing)
        {
            return new CodeBorderAdornmentFactory(_ExpressionLocation, existing._ExpressionResult, existing._State);
        }

        protected override TextDocumentAdornment CreateCore()
        {
            return new CodeBorderAdornment(_ExpressionLocation, _ExpressionResult, _State);
        }
    }
}
