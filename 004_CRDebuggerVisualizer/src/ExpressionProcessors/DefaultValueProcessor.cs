/*
 * Handles default-value expressions for the debugger visualizer: each one is accepted as a top
 * expression and as visualizable, fills no extra expression info, and expands into a single tree
 * node.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    class DefaultValueProcessor : BasePreRoslynExpressionProcessor<DefaultValueExpression>
    {
        protected override void ExpandCore(ExpressionInfo info, DefaultValueExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            // The node wraps the type reference with a null template, so the type is shown but no
            // placeholder code is substituted for it.
            info.Add(new PreRoslynExpressionTreeNodeData(expression.TypeReference, null));
        }

        protected override bool IsValidTopExpressionCore(DefaultValueExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            return true;
        }

        protected override bool CanBeVisualizedCore(DefaultValueExpression expression, IDeclarationCache cache)
        {
            return true;
        }

        protected override void FillExpressionInfo(ExpressionInfo info, DefaultValueExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            //DO NOTHING
        }
    }
}
