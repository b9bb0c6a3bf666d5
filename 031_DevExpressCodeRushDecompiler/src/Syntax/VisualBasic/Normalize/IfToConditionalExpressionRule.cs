/*
 * Replaces a multi-line If...Else block with no ElseIf parts by a single assignment of
 * If(condition, a, b). The block is rewritten only when the If branch and the Else branch each
 * contain exactly one simple assignment, both to the same plain identifier. The entire block is
 * registered as one replacement, and CheckRecursive returns true.
 */
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    class IfToConditionalExpressionRule : VisualBasicNormalizeRule {
        /// <summary>
        /// Returns null for empty or multi-statement branches and for compound assignments such as
        /// "+=", so only plain "=" qualifies.
        /// </summary>
        AssignmentStatementSyntax GetAssignment(SyntaxList<StatementSyntax> statements) {
            if (statements.Count != 1)
                return null;
            AssignmentStatementSyntax assignment = statements[0] as AssignmentStatementSyntax;
            return assignment != null && assignment.Kind() == SyntaxKind.SimpleAssignmentStatement ? assignment : null;
        }

        protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
            MultiLineIfBlockSyntax ifBlock = node as MultiLineIfBlockSyntax;
            if (ifBlock == null)
                return false;
            if (ifBlock.ElseIfBlocks.Count > 0)
                return false;
            ElseBlockSyntax elseBlock = ifBlock.ElseBlock;
            if (elseBlock == null)
                return false;
            AssignmentStatementSyntax ifAssignment = GetAssignment(ifBlock.Statements);
            if (ifAssignment == null)
                return false;
            AssignmentStatementSyntax elseAssignment = GetAssignment(elseBlock.Statements);
            if (elseAssignment == null)
                return false;
            IdentifierNameSyntax left1 = ifAssignment.Left as IdentifierNameSyntax;
            if (left1 == null)
                return false;
            IdentifierNameSyntax left2 = elseAssignment.Left as IdentifierNameSyntax;
            if (left2 == null)
                return false;
            // Targets are compared by their identifier text.
            if (left1.Identifier.Text != left2.Identifier.Text)
                return false;
            // "If c Then x = 1 Else x = 2" becomes "x = If(c, 1, 2)", reusing the If branch's
            // target node.
            var newExpression = SyntaxFactory.TernaryConditionalExpression(ifBlock.IfStatement?.Condition, ifAssignment.Right, elseAssignment.Right);
            var newAssignment = SyntaxFactory.AssignmentStatement(SyntaxKind.SimpleAssignmentStatement, left1, SyntaxFactory.Token(SyntaxKind.EqualsToken), newExpression);
            ChangeManager.RegisterReplacement(ifBlock, newAssignment, true);

            return true;
        }

        public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
            return node is MultiLineIfBlockSyntax;
        }
        public override bool CheckRecursive {
            get { return true; }
        }
    }
}
