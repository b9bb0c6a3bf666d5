/*
 * Evaluates a XAML binding path in the debugger by casting the binding's final source to a known
 * type and appending the path code. When a separate binding error result has a non-null value,
 * that error takes the place of the debugger result in Value and in the state flags.
 */
namespace CR_DebuggerVisualizer
{
    #region Using Directives

    using DevExpress.CodeRush.StructuralParser;

    #endregion Using Directives

    internal class XamlBindingPathExpressionResult : BaseResult
    {
        private readonly string _FinalSourceType;
        private readonly ExpressionInfo _ExpressionInfo;
        private readonly IExpressionResult _ErrorResult;

        private string _ExpressionQualifier;

        public XamlBindingPathExpressionResult(ExpressionInfo expressionInfo, string finalSourceType, IExpressionResult bindingErrorResult)
            : base(expressionInfo.SourceCode)
        {
            _ErrorResult = bindingErrorResult;
            _ExpressionInfo = expressionInfo;
            _FinalSourceType = finalSourceType;
        }

        public override void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, EvaluationOptions options)
        {
            if (evaluator == null) return;
            // Without a final source type nothing is evaluated and Result is left unchanged.
            if (string.IsNullOrEmpty(_FinalSourceType)) return;

            // Stored because Value strips it from exception text. For example, with type
            // MyApp.Person and path code Name, the evaluated code is this qualifier followed by
            // Name.
            _ExpressionQualifier = "((" + _FinalSourceType + ")(((System.Windows.Data.Debugging.BindingDebugState)(BindingState)).FinalSource)).";
            string code = _ExpressionQualifier + _ExpressionInfo.GetCodeToEvaluate(vsDebugger, cache);
            if (DebuggerVisualizerPlugIn.LogDebuggerInfo)
            {
                DevExpress.CodeRush.Diagnostics.DebugMode.Log.SendMsg("Attempted to evaluate \"{0}\" because of {1}", code, reason);
            }
            // Side effects are allowed only for a manual refresh.
            if (reason == EvaluateExpressionReason.ManualRefresh)
                options = options | EvaluationOptions.AllowSideEffects;
            Result = evaluator.EvaluateExpression(code, _ExpressionInfo.SourceCode, options);
        }

        public override string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache)
        {
            // Code is built inside Evaluate, so an empty string is returned here.
            return string.Empty;
        }

        public override string Value
        {
            get
            {
                if (!HasBindingError && EvaluationThrewException)
                    return base.Value.Replace(_ExpressionQualifier, string.Empty);
                return HasBindingError ? _ErrorResult.Value : base.Value;
            }
        }

        public override bool IsEvaluated
        {
            get
            {
                // A binding error counts as evaluated and as an exception, so the node shows the
                // error without debugger evaluation.
                return HasBindingError
                    || base.IsEvaluated;
            }
        }

        public override bool EvaluationThrewException
        {
            get
            {
                return HasBindingError
                    || base.EvaluationThrewException;
            }
        }

        public override bool IsNullValue
        {
            // A binding error hides the null and boolean checks below as well.
            get
            { return !HasBindingError && base.IsNullValue; }
        }

        public override bool IsBooleanTrueValue
        {
            get
            { return !HasBindingError && base.IsBooleanTrueValue; }
        }

        public override bool IsBooleanFalseValue
        {
            get
            { return !HasBindingError && base.IsBooleanFalseValue; }
        }

        private bool HasBindingError
        {
            // An error holds only when an error result exists and its value is not null.
            get { return _ErrorResult != null && !_ErrorResult.IsNullValue; }
        }
    }
}
