/*
 * Processor that declines any expression it receives. It reports the expression as neither
 * visualizable nor a valid top expression, and it adds nothing when expanding or filling info. It
 * is registered for expression kinds that should be passed over quietly instead of reaching the
 * error-logging default processor.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    internal class DoNothingProcessor : BasePreRoslynExpressionProcessor<Expression>
    {
        protected override bool CanBeVisualizedCore(Expression expression, IDeclarationCache cache)
        {
            return false;
        }


        protected override bool IsValidTopExpressionCore(Expression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            return false;
        }


        protected override void ExpandCore(ExpressionInfo info, Expression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
        }


        protected override void FillExpressionInfo(ExpressionInfo info, Expression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
        }
    }
}
