/*
 * Forwards expansion, top-level validity and visualizability checks for an argument wrapper to the
 * wrapped inner expression through ExpressionUtils. It also records in the expression info whether
 * the argument is passed by out or ref. Only out or ref arguments are flagged as valid nested top
 * expressions.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    class ArgumentDirectionProcessor : BasePreRoslynExpressionProcessor<ArgumentDirectionExpression>
    {
        protected override void ExpandCore(ExpressionInfo info, ArgumentDirectionExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            ExpressionUtils.Expand(expression.Expression, info, cache, vsDebugger);
        }

        protected override bool IsValidTopExpressionCore(ArgumentDirectionExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            return ExpressionUtils.IsValidTopExpression(expression.Expression, cache, vsDebugger);
        }

        protected override bool CanBeVisualizedCore(ArgumentDirectionExpression expression, IDeclarationCache cache)
        {
            return ExpressionUtils.CanBeVisualized(expression.Expression, cache);
        }

        protected override void FillExpressionInfo(ExpressionInfo info, ArgumentDirectionExpression expression, IDeclarationCache cache,
            IVSDebuggerEngine vsDebugger)
        {
            info.IsOutOrRefArgument = IsOutOrRefArgument(expression);

            // The out/ref flag alone drives nested top-expression validity, so an argument without
            // out or ref is never marked valid as a nested top expression.
            info.IsValidNestedTopExpression = info.IsOutOrRefArgument;
        }

        static bool IsOutOrRefArgument(ArgumentDirectionExpression expression)
        {
            // A null expression counts as not out or ref instead of throwing.
            if (expression == null)
                return false;

            return expression.Direction == ArgumentDirection.Out || expression.Direction == ArgumentDirection.Ref;
        }
    }
}
