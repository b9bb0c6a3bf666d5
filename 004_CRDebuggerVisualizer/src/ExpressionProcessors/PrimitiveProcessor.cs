/*
 * Processor for literal expressions. A literal can be visualized as part of a larger expression
 * but is never a valid top expression. Expanding a literal adds nothing, and filling its info only
 * sets the IsPrimitiveLiteral flag.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    internal class PrimitiveProcessor : BasePreRoslynExpressionProcessor<PrimitiveExpression>
    {
        /// <summary>
        /// False here keeps a bare literal such as 42 from being offered as a top-level expression.
        /// </summary>
        protected override bool IsValidTopExpressionCore(PrimitiveExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            return false;
        }


        protected override bool CanBeVisualizedCore(PrimitiveExpression expression, IDeclarationCache cache)
        {
            return true;
        }


        protected override void ExpandCore(ExpressionInfo info, PrimitiveExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
        }


        protected override void FillExpressionInfo(ExpressionInfo info, PrimitiveExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            // This flag is the only information recorded for a literal.
            info.IsPrimitiveLiteral = true;
        }
    }
}
