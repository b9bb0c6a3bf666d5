/*
 * Node data for a structural-parser expression, exposing the base Expression cast back to that
 * parser's Expression type.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    internal class PreRoslynExpressionTreeNodeData : ExpressionTreeNodeData
    {
        public PreRoslynExpressionTreeNodeData(Expression expression, string parentCodeTemplate)
            :base(expression, parentCodeTemplate)
        {
        }

        public new Expression Expression
        {
            get
            {
                return (Expression)base.Expression;
            }
        }
    }
}
