/*
 * Builds an ExpressionTree for one analyzed expression, after first obtaining the tree of its
 * external parent expression so the new tree can link to it. The parent is taken from the
 * context's known top tree at the parent's span when one exists. Otherwise the parent is built by
 * recursing through this same method, so a chain of external parents is built from the outermost
 * expression inward.
 */
using System.Threading.Tasks;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeAnalysis.Debugger.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees
{
    static class ExpressionTreeBuilder
    {
        public static async Task<ExpressionTree> BuildExpressionTree(IDebuggerContext context, ExpressionInfo expression, TextSpan statementSpan)
        {
            if (expression == null)
            {
                return null;
            }
            ExpressionTree parentTree = null;
            if (context != null)
            {
                ExpressionInfo parentExpression = expression.ExternalParentExpression;
                if (parentExpression != null)
                {
                    var parentExpressionSpan = parentExpression.Span;
                    // With ??, the second await runs only when the context knows no tree for the
                    // parent span.
                    parentTree = await context.GetKnownTopExpressionTreeAsync(parentExpressionSpan).ConfigureAwait(false) ??
                                    await BuildExpressionTree(context, parentExpression, parentExpressionSpan).ConfigureAwait(false);
                }
            }
            return BuildExpressionTreeCore(context.TextDocument.TextBuffer, parentTree, expression);
        }

        private static ExpressionTree BuildExpressionTreeCore(ITextBuffer buffer, ExpressionTree parentTree, ExpressionInfo expression)
        {
            // The root node gets a null parent node, while the tree itself links to parentTree.
            var node = new ExpressionTreeNode(buffer, null, expression);
            return new ExpressionTree(buffer, node, expression.AssignedToSpan, parentTree);
        }
    }
}
