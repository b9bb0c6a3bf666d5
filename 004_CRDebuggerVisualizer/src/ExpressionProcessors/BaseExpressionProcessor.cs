/*
 * Adapts the non-generic IExpressionProcessor entry points to a processor for one expression type.
 * Each explicit interface method casts its argument with Validate and calls the matching public
 * typed method. The public methods absorb null input. For top-expression validity, they also
 * reject expressions that use features the debugger engine cannot evaluate before asking the
 * subclass. The remaining logic lives in the abstract Core and Contains methods that subclasses
 * implement.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    abstract class BaseExpressionProcessor<TExpression> : IExpressionProcessor, IExpressionProcessor<TExpression>
        where TExpression : class
    {
        bool IExpressionProcessor.IsValidTopExpression<T>(T expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            var expr = Validate(expression);
            return IsValidTopExpression(expr, cache, vsDebugger);
        }

        bool IExpressionProcessor.CanBeVisualized<T>(T expression, IDeclarationCache cache)
        {
            var expr = Validate(expression);
            return CanBeVisualized(expr, cache);
        }

        ExpressionInfo IExpressionProcessor.GetExpressionInfo<T>(T expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            var expr = Validate(expression);
            return GetExpressionInfo(expr, cache, vsDebugger);
        }

        void IExpressionProcessor.Expand<T>(ExpressionInfo info, T expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            var expr = Validate(expression);
            Expand(info, expr, cache, vsDebugger);
        }

        /// <summary>
        /// Null passes through as null so that the typed methods can return their own null result.
        /// A non-null object of another type throws ArgumentException, naming both the actual and
        /// the expected type.
        /// </summary>
        TExpression Validate<T>(T expression)
        {
            if (expression == null)
                return null;

            var expr = expression as TExpression;
            if (expr == null)
                throw new ArgumentException(string.Format("Invalid expression type: {0}. Expected type was: {1}", expression.GetType().FullName, typeof(TExpression).FullName), "expression");

            return expr;
        }

        public bool IsValidTopExpression(TExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            if (expression == null)
                return false;

            // Each capability scan runs only when the engine lacks that feature, so the Contains
            // call is skipped on engines that support it. Any unsupported feature found returns
            // false before IsValidTopExpressionCore is called.
            if (!vsDebugger.SupportsEvaluationOfAnonymousMethods && ContainsAnonymousMethod(expression))
                return false;

            if (!vsDebugger.SupportsEvaluationOfAwaitExpressions && ContainsAwaitExpression(expression))
                return false;

            if (!vsDebugger.SupportsEvaluationOfObjectInitializers && ContainsObjectInitializerExpression(expression))
                return false;

            return IsValidTopExpressionCore(expression, cache, vsDebugger);
        }

        public bool CanBeVisualized(TExpression expression, IDeclarationCache cache)
        {
            if (expression == null)
                return false;

            return CanBeVisualizedCore(expression, cache);
        }

        public ExpressionInfo GetExpressionInfo(TExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            // A null expression yields null info, and Expand below does nothing for null, so
            // callers must handle a null result.
            if (expression == null)
                return null;

            return GetExpressionInfoCore(expression, cache, vsDebugger);
        }

        public void Expand(ExpressionInfo info, TExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            if (expression == null)
                return;

            ExpandCore(info, expression, cache, vsDebugger);
        }

        protected abstract void ExpandCore(ExpressionInfo info, TExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger);

        protected abstract bool IsValidTopExpressionCore(TExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger);

        protected abstract bool CanBeVisualizedCore(TExpression expression, IDeclarationCache cache);

        protected abstract ExpressionInfo GetExpressionInfoCore(TExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger);

        /// <summary>
        /// Subclasses report here whether the expression contains the given construct. A true
        /// result makes IsValidTopExpression return false whenever the engine's matching Supports
        /// flag is off.
        /// </summary>
        protected abstract bool ContainsAnonymousMethod(TExpression expression);
        protected abstract bool ContainsAwaitExpression(TExpression expression);
        protected abstract bool ContainsObjectInitializerExpression(TExpression expression);

    }
}
