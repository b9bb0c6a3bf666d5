/*
 * Receives debugger events and completes a pending expression-evaluation task when the matching
 * evaluation-complete event arrives. Events of other kinds, or events for a different expression
 * object, are ignored with a zero return. On a match, the result property is wrapped as a
 * DebugProperty and the task gets its result or an exception. The outcome is then written to the
 * optional output, and the expression COM object is released.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using DevExpress.CodeRush.Platform.Debugger;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.VisualStudio.Debugger
{
	internal class EvaluationEventCallback : IDebugEventCallback2
	{
		readonly string codeToEvaluate;
		readonly IDebugExpression2 debugExpression;
		readonly bool evaluateSideEffects;
		readonly string sourceCode;
		readonly TaskCompletionSource<EvaluateExpressionResult> taskCompletionSource;
		readonly IDebuggerEngineInfo vsDebugger;
		readonly IEvaluationOutput output;

		public EvaluationEventCallback(IDebugExpression2 debugExpression, IEvaluationOutput output, string codeToEvaluate, string sourceCode, IDebuggerEngineInfo vsDebugger, bool evaluateSideEffects, TaskCompletionSource<EvaluateExpressionResult> taskCompletionSource)
		{
			this.debugExpression = debugExpression;
			this.output = output;
			this.codeToEvaluate = codeToEvaluate;
			this.sourceCode = sourceCode;
			this.vsDebugger = vsDebugger;
			this.evaluateSideEffects = evaluateSideEffects;
			this.taskCompletionSource = taskCompletionSource;
		}

		public int Event(IDebugEngine2 pEngine, IDebugProcess2 pProcess, IDebugProgram2 pProgram, IDebugThread2 pThread, IDebugEvent2 pEvent, ref Guid riidEvent, uint dwAttrib)
		{
			var c = pEvent as IDebugExpressionEvaluationCompleteEvent2;
			if (c == null)
				return 0;
			IDebugExpression2 e;
			int r = c.GetExpression(out e);
			// The match is by reference to the expression object given at construction, so events
			// for other evaluations sharing this callback fall through.
			if (r != VSConstants.S_OK || debugExpression != e)
				return 0;
			DebugProperty property = null;
			try
			{
				IDebugProperty2 p;
				r = c.GetResult(out p);
				if (r != VSConstants.S_OK)
				{
					// The HRESULT is cast to unsigned before hex formatting, so E_FAIL reads as
					// 80004005 rather than a negative decimal.
					taskCompletionSource.SetException(new Exception($"Error while evaluation of {sourceCode}: Result = {(uint)r:x}"));
					return 0;
				}

				// The read-only flag passed on is the negation of evaluateSideEffects; if
				// CreateFrom yields null the task receives a null result and the finally block
				// reports an error.
				property = DebugProperty.CreateFrom(p, vsDebugger, !evaluateSideEffects, sourceCode);
				taskCompletionSource.SetResult(property?.EvaluationResult);
			}
			catch (Exception ex)
			{
				// TrySetException is used because the task may already be completed at this point;
				// the exception is still rethrown to the caller of Event.
				taskCompletionSource.TrySetException(ex);
				throw;
			}
			finally
			{
				if (property != null)
				{
					var propertyEvaluationResult = property.EvaluationResult;
					output?.WriteEvaluationResult(codeToEvaluate, propertyEvaluationResult.Type, propertyEvaluationResult.Value.Value, property.Attributes.ToString());
				}
				else
				{
					output?.WriteEvaluationError(codeToEvaluate);
				}

				// The release runs after the output step in every matching case, success or
				// failure.
				if (debugExpression != null && Marshal.IsComObject(debugExpression))
					Marshal.ReleaseComObject(debugExpression);
			}
			return 0;
		}
	}
}
