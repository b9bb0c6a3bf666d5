/*
 * Wraps a debugger expression context so that a text expression can be parsed, evaluated
 * synchronously in the current frame and turned into a result object. The COM objects it uses are
 * released after each call and on Dispose. EvaluateExpression returns null after disposal and on
 * any parse or evaluation failure.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.DebugMode;
using Microsoft.VisualStudio;
using VSDebug = Microsoft.VisualStudio.Debugger.Interop;

namespace CR_DebuggerVisualizer
{
    internal class DebugExpressionContext : IDisposable
    {
        /// <summary>
        /// COM context received at construction and never replaced; Dispose releases it.
        /// </summary>
        private VSDebug.IDebugExpressionContext2 _Context;
        private bool _Disposed;

        internal DebugExpressionContext(VSDebug.IDebugExpressionContext2 expressionContext)
        {
            _Context = expressionContext;
        }

        /// <summary>
        /// Parsing fails when it returns a failure code, a null expression or any message text.
        /// Evaluation fails when it returns a failure code or no property. The sourceCode text is
        /// only handed on to DebugProperty.CreateFrom, together with the inverse of
        /// evaluateSideEffects.
        /// </summary>
        public EvaluateExpressionResult EvaluateExpression(string codeToEvaluate, string sourceCode, IVSDebuggerEngine vsDebugger, bool evaluateSideEffects)
        {
            if (_Context == null || _Disposed)
                return null;

            VSDebug.IDebugExpression2 debugExpression = null;
            VSDebug.IDebugProperty2 debugProperty = null;
            DebugProperty property = null;

            try
            {
                int hr;
                string message;
                uint errorCode;
                hr = _Context.ParseText(codeToEvaluate, VSDebug.enum_PARSEFLAGS.PARSE_EXPRESSION, 0, out debugExpression, out message, out errorCode);
                if (hr != VSConstants.S_OK || debugExpression == null || !string.IsNullOrEmpty(message))
                    return null;

                // The cast hands the newer flag set to EvaluateSync through its older flags type.
                // The call waits up to 5000 milliseconds.
                var options = evaluateSideEffects ? enum_EVALFLAGS110.EvaluateSideEffects110 : enum_EVALFLAGS110.None110;
                hr = debugExpression.EvaluateSync((VSDebug.enum_EVALFLAGS)options, 5000, null, out debugProperty);
                if (hr != VSConstants.S_OK || debugProperty == null)
                    return null;

                property = DebugProperty.CreateFrom(debugProperty, vsDebugger, !evaluateSideEffects, sourceCode);
                return property?.EvaluationResult;
            }
            finally
            {
                // The finally block runs on every return path, including the early null returns.
                // Each call is therefore logged when logging is on, and the parsed expression is
                // released even when evaluation fails.
                if (DebuggerVisualizerPlugIn.LogDebuggerInfo)
                {
                    if (property != null)
                    {
                        IRuntimeValue value = property.EvaluationResult;
                        Log.SendMsg("\"{0}\" evaluated to {2} of type {1}, attributes = {3}", codeToEvaluate,
                            value.Type, value.Value, property.Attributes);
                    }
                    else
                    {
                        Log.SendMsg("\"{0}\" evaluated with errors", codeToEvaluate);
                    }
                }

                if (debugExpression != null && System.Runtime.InteropServices.Marshal.IsComObject(debugExpression))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(debugExpression);
            }
        }

        public void Dispose()
        {
            // The _Disposed guard keeps a second call from releasing the COM object twice.
            if (_Disposed)
                return;

            if (_Context != null && System.Runtime.InteropServices.Marshal.IsComObject(_Context))
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_Context);

            _Disposed = true;
        }
    }
}
