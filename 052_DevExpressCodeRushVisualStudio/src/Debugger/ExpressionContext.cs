/*
 * Evaluates expression text in one debugger expression context and turns the engine's property
 * into an EvaluateExpressionResult. EvaluateExpressionAsync moves the synchronous parse and
 * evaluate steps onto the thread pool. Every exit from the core reports to the optional output and
 * releases the parsed COM expression. Dispose releases the context once, after which evaluations
 * return null.
 */
using System;
using System.Threading.Tasks;
using DevExpress.CodeRush.Platform.Debugger;
using Microsoft.VisualStudio.Debugger.Interop;

namespace DevExpress.CodeRush.VisualStudio.Debugger {
	class ExpressionContext : IDisposable {
		IDebugExpressionContext2 context;
		IEvaluationOutput output;
		bool disposed;
		public ExpressionContext(IDebugExpressionContext2 expressionContext, IEvaluationOutput output) {
			this.context = expressionContext;
			this.output = output;
		}
		public Task<EvaluateExpressionResult> EvaluateExpressionAsync(string codeToEvaluate, string sourceCode, IDebuggerEngineInfo vsDebugger, bool evaluateSideEffects) {
			if(context == null || disposed)
				return Task.FromResult<EvaluateExpressionResult>(null);
			return Task.Run(() => EvaluateExpressionCore(codeToEvaluate, sourceCode, vsDebugger, evaluateSideEffects));
		}
		EvaluateExpressionResult EvaluateExpressionCore(string codeToEvaluate, string sourceCode, IDebuggerEngineInfo vsDebugger, bool evaluateSideEffects) {
			IDebugExpression2 expression = null;
			IDebugProperty2 debugProperty = null;
			DebugProperty property = null;
			try {
				// Parsing fails on a non-zero HRESULT, a null expression or any error text. This
				// early return still logs an error from the finally block, without an attempt
				// line.
				if(((context.ParseText(codeToEvaluate, enum_PARSEFLAGS.PARSE_EXPRESSION, 0, out expression, out string error, out uint _) != 0 || expression == null) || !string.IsNullOrEmpty(error)))
					return null;
				output?.WriteEvaluationAttempt(codeToEvaluate);
				// The two flag sets differ only in EVAL110_NOSIDEEFFECTS, which is added when side
				// effects are not allowed.
				var evalFlags = evaluateSideEffects
					? enum_EVALFLAGS110.EVAL110_RETURNVALUE | enum_EVALFLAGS110.EVAL110_NOEVENTS | enum_EVALFLAGS110.EVAL110_ALLOW_IMPLICIT_VARS | enum_EVALFLAGS110.EVAL110_FORCE_EVALUATION_NOW | enum_EVALFLAGS110.EVAL110_FORCE_REAL_FUNCEVAL
					: enum_EVALFLAGS110.EVAL110_RETURNVALUE | enum_EVALFLAGS110.EVAL110_NOSIDEEFFECTS | enum_EVALFLAGS110.EVAL110_NOEVENTS | enum_EVALFLAGS110.EVAL110_ALLOW_IMPLICIT_VARS | enum_EVALFLAGS110.EVAL110_FORCE_EVALUATION_NOW | enum_EVALFLAGS110.EVAL110_FORCE_REAL_FUNCEVAL;
				// Waits up to 5000 milliseconds; a failure code or a null property yields null.
				if(expression.EvaluateSync((enum_EVALFLAGS)evalFlags, 5000, null, out debugProperty) != 0 || debugProperty == null)
					return null;
				property = DebugProperty.CreateFrom(debugProperty, vsDebugger, !evaluateSideEffects, sourceCode);
				return property?.EvaluationResult;
			}
			finally {
				// Runs on every exit, so each call writes either a result line or an error line.
				if(property != null) {
					IRuntimeValue result = property.EvaluationResult;
					output?.WriteEvaluationResult(codeToEvaluate, result.Type, result.Value, property.Attributes.ToString());
				}
				else
					output?.WriteEvaluationError(codeToEvaluate);
				if(expression != null && System.Runtime.InteropServices.Marshal.IsComObject(expression))
					System.Runtime.InteropServices.Marshal.ReleaseComObject(expression);
			}
		}
		public void Dispose() {
			if(disposed)
				return;
			if(context != null && System.Runtime.InteropServices.Marshal.IsComObject(context)) {
				System.Runtime.InteropServices.Marshal.ReleaseComObject(context);
			}
			disposed = true;
		}
	}
}
