/*
 * Collapses an if/else whose branches each assign a value to the same simple identifier into one
 * assignment of a conditional expression, so `if (c) { x = a; } else { x = b; }` becomes `x = c ?
 * a : b;`.
 */
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
	class IfToConditionalExpressionRule : CSharpNormalizeRule {
		/// <summary>
		/// Only a braced block holding exactly one plain "=" assignment statement qualifies; unbraced
		/// branches return null.
		/// </summary>
		AssignmentExpressionSyntax GetAssignment(StatementSyntax syntax) {
			var block = syntax as BlockSyntax;
			if(block == null || block.Statements.Count != 1)
				return null;
			var es = block.Statements[0] as ExpressionStatementSyntax;
			if(es == null)
				return null;
			var assignment = es.Expression as AssignmentExpressionSyntax;
			return assignment != null && assignment.IsKind(SyntaxKind.SimpleAssignmentExpression) ? assignment : null;
		}
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
			var ifStatement = node as IfStatementSyntax;
			if(ifStatement == null)
				return false;
			var elseClause = ifStatement.Else;
			// Without an else branch there is no value for the false case, so the rule does not
			// apply.
			if(elseClause == null)
				return false;
			var left = GetAssignment(ifStatement.Statement);
			if(left == null)
				return false;
			var right = GetAssignment(elseClause.Statement);
			if(right == null)
				return false;
			var leftName = left.Left as IdentifierNameSyntax;
			if(leftName == null)
				return false;
			var rightName = right.Left as IdentifierNameSyntax;
			if(rightName == null)
				return false;
			// Both branches must assign the same simple identifier.
			if(leftName.Identifier.Text != rightName.Identifier.Text)
				return false;
			// The condition and the two assigned values are reused as they are, and the identifier
			// from the true branch becomes the assignment target.
			var condExpression = SyntaxFactory.ConditionalExpression(ifStatement.Condition, left.Right, right.Right);
			var statement = SyntaxFactory.ExpressionStatement(SyntaxFactory.AssignmentExpression(SyntaxKind.SimpleAssignmentExpression, leftName, condExpression));
			// The whole if statement, including its else clause, is replaced by the single new
			// expression statement.
			ChangeManager.RegisterReplacement(ifStatement, statement, true);
			return true;
		}
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			return node is IfStatementSyntax;
		}
		public override bool CheckRecursive => true;
	}
}
