/*
 * Reads the final source object of a XAML binding by evaluating a fixed WPF debugging expression
 * on BindingState, labelled "FinalSource". Each Evaluate replaces Result outright, with side
 * effects allowed on a manual refresh, and there is no stale or change tracking and no code text
 * of its own.
 */
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Debugger.Interop;
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer {
	class XamlBindingFinalSourceExpressionResult : BaseResult {
		const string STR_FinalSourceCheck = @"((System.Windows.Data.Debugging.BindingDebugState)BindingState).FinalSource";
		public XamlBindingFinalSourceExpressionResult()
			: base(string.Empty) { }
		public override void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, EvaluationOptions options) {
			if(reason == EvaluateExpressionReason.ManualRefresh)
				options |= EvaluationOptions.AllowSideEffects;
			Result = evaluator.EvaluateExpression(STR_FinalSourceCheck, "FinalSource", options);
		}
		public override string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return string.Empty;
		}
	}
}
