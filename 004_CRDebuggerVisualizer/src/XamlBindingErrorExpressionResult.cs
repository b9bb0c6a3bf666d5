/*
 * Reads the error of a XAML binding from a BindingState value in the debugger's current context,
 * using fixed WPF debugging expressions. Evaluate first fetches the error. When the error's type
 * name contains "Exception", it also fetches that exception's Message and shows it instead, if it
 * evaluated without error and is not null. There is no source text, and GetCodeToEvaluate returns
 * an empty string.
 */
using System;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Debugger.Interop;
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer {
	class XamlBindingErrorExpressionResult : BaseResult {
		const string STR_ErrorCheck = @"((System.Windows.Data.Debugging.BindingDebugState)BindingState).Error";
		const string STR_ExceptionMessageCheck = @"((System.Exception)((System.Windows.Data.Debugging.BindingDebugState)BindingState).Error).Message";
		public XamlBindingErrorExpressionResult()
			: base(string.Empty) {
		}
		public override void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, EvaluationOptions options) {
			if(reason == EvaluateExpressionReason.ManualRefresh)
				options |= EvaluationOptions.AllowSideEffects;
			// Unlike the language-element results, nothing guards this call; each Evaluate
			// overwrites Result, and there is no stale or change tracking.
			Result = evaluator.EvaluateExpression(STR_ErrorCheck, "Error", options);
			if(Result != null && !Result.Value.IsNull && Result.Value.Type.Contains("Exception")) {
				IEvaluationResult exceptionMessage = evaluator.EvaluateExpression(STR_ExceptionMessageCheck, "Message", options);
				if(exceptionMessage != null && !exceptionMessage.IsError && !exceptionMessage.Value.IsNull)
					Result = exceptionMessage;
			}
		}
		public override string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return string.Empty;
		}
	}
}
