/*
 * Rejects member-access expressions outright: they are neither valid top expressions nor
 * visualizable, and expanding them or filling their info adds nothing.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    class MemberAccessProcessor : BasePreRoslynExpressionProcessor<MemberAccessExpression>
    {
        protected override void ExpandCore(ExpressionInfo info, MemberAccessExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            //DO NOTHING HERE !
        }

        protected override bool IsValidTopExpressionCore(MemberAccessExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            // Returning false here and in CanBeVisualizedCore keeps these expressions out of the
            // visualizer in every context.
            return false;
        }

        protected override bool CanBeVisualizedCore(MemberAccessExpression expression, IDeclarationCache cache)
        {
            return false;
        }

        protected override void FillExpressionInfo(ExpressionInfo info, MemberAccessExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            //DO NOTHING HERE !
        }
    }
}
