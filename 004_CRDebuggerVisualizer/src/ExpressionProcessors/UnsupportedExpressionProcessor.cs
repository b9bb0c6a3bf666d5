/*
 * Fallback processor returned for any expression type without a registered processor. Each member
 * logs an error naming the full name of the expression's runtime type. It then reports false,
 * returns an empty ExpressionInfo, or adds nothing. A log entry is written on every call, so
 * repeated queries about one expression produce repeated entries.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.DebugMode;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    internal class UnsupportedExpressionProcessor : IExpressionProcessor
    {
        public bool IsValidTopExpression<T>(T expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            // GetType is taken from the instance, so a null expression throws before anything is
            // logged.
            LogUnsupportedExpression(expression.GetType());

            return false;
        }


        public bool CanBeVisualized<T>(T expression, IDeclarationCache cache)
        {
            LogUnsupportedExpression(expression.GetType());

            return false;
        }


        public ExpressionInfo GetExpressionInfo<T>(T expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            LogUnsupportedExpression(expression.GetType());

            // A fresh, unfilled ExpressionInfo is returned on each call.
            return new ExpressionInfo();
        }


        public void Expand<T>(ExpressionInfo info, T expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            LogUnsupportedExpression(expression.GetType());
        }


        /// <summary>
        /// Uses FullName so that same-named types from different namespaces can be told apart in
        /// the log.
        /// </summary>
        static void LogUnsupportedExpression(Type type)
        {
            Log.SendError("Detected unsupported expression type: {0}", type.FullName);
        }
    }
}
