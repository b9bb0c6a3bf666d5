/*
 * Simplifies a Visual Basic multi-line If block that has an Else part when one of its branches is
 * empty. An If with an empty Then part and no ElseIf becomes an If on the inverted condition that
 * holds the Else statements. An empty Else part is dropped.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System.Threading;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    class RemoveEmptyIfRule : VisualBasicNormalizeRule {
        protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
            var ifBlock = node as MultiLineIfBlockSyntax;
            if(ifBlock == null)
                return false;
            var elseBlock = ifBlock.ElseBlock;
            // A block without an Else part is left unchanged, even if its Then part is empty.
            if(elseBlock == null)
                return false;
            if (ifBlock.Statements.Count == 0 && ifBlock.ElseIfBlocks.Count == 0) {
                var ifCondition = ifBlock.IfStatement;
                if(ifCondition == null || ifCondition.Condition == null)
                    return false;
                // The inverted condition is parenthesized before it becomes the new If condition,
                // and the old Else statements become the Then statements.
                var condition = SyntaxFactory.ParenthesizedExpression(ifCondition.Condition.Invert(false));
                ChangeManager.RegisterReplacement(node, SyntaxFactoryUtil.MultiLineIfBlock(
                    condition, elseBlock.Statements, null), true);
                return true;
            }
            // Reached when the Then part has statements or ElseIf blocks exist; an empty Else is
            // then removed while the rest of the block stays as it is.
            if (elseBlock.Statements.Count == 0) {
                ChangeManager.RegisterReplacement(node, ifBlock.WithElseBlock(null), true);
                return true;
            }

            return false;
        }

        public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
            return node is MultiLineIfBlockSyntax;
        }

        public override bool CheckRecursive {
            get { return true; }
        }
    }
}
