using System.Linq;
using System.Threading;
using DevExpress.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
	/// <summary>
	/// "i = start : While i &lt; limit ... i += 1 : End While" as "For i = start To limit - 1 ... Next"
	/// (&lt;= gives To limit). The loop qualifies when its last statement adds 1 to the variable,
	/// nothing else in it assigns the variable or the limit or continues the loop, and the limit is
	/// a constant or a name (or a name's Length or Count), since For evaluates its bound once.
	/// </summary>
	class WhileToForRule : VisualBasicNormalizeRule {
		static string NameOf(ExpressionSyntax expression) => (expression as IdentifierNameSyntax)?.Identifier.ValueText;
		static bool IsIncrement(StatementSyntax statement, string variable) {
			var assignment = statement as AssignmentStatementSyntax;
			if (assignment == null || NameOf(assignment.Left) != variable)
				return false;
			ExpressionSyntax step = null;
			if (assignment.IsKind(SyntaxKind.AddAssignmentStatement))
				step = assignment.Right;
			else if (assignment.IsKind(SyntaxKind.SimpleAssignmentStatement) && assignment.Right is BinaryExpressionSyntax add && add.IsKind(SyntaxKind.AddExpression) && NameOf(add.Left) == variable)
				step = add.Right;
			return step is LiteralExpressionSyntax literal && literal.Token.Value is int value && value == 1;
		}
		static string LimitName(ExpressionSyntax limit) {
			if (limit is LiteralExpressionSyntax)
				return string.Empty;
			if (limit is IdentifierNameSyntax)
				return NameOf(limit);
			if (limit is MemberAccessExpressionSyntax member && (member.Name.Identifier.ValueText == "Length" || member.Name.Identifier.ValueText == "Count"))
				return NameOf(member.Expression);
			return null;
		}
		static bool Assigns(SyntaxNode body, string name) {
			return !string.IsNullOrEmpty(name) && body.DescendantNodes().OfType<AssignmentStatementSyntax>().Any(a => NameOf(a.Left) == name);
		}
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
			var whileBlock = node as WhileBlockSyntax;
			if (whileBlock == null || whileBlock.Statements.Count == 0)
				return false;
			var initializer = whileBlock.GetPreviousSiblingStatement() as AssignmentStatementSyntax;
			if (initializer == null || !initializer.IsKind(SyntaxKind.SimpleAssignmentStatement))
				return false;
			string variable = NameOf(initializer.Left);
			var condition = whileBlock.WhileStatement.Condition.GetParensNestedExpression() as BinaryExpressionSyntax;
			if (variable == null || condition == null || NameOf(condition.Left) != variable)
				return false;
			bool inclusive = condition.IsKind(SyntaxKind.LessThanOrEqualExpression);
			if (!inclusive && !condition.IsKind(SyntaxKind.LessThanExpression))
				return false;
			string limitName = LimitName(condition.Right.GetParensNestedExpression());
			StatementSyntax last = whileBlock.Statements.Last();
			if (limitName == null || !IsIncrement(last, variable))
				return false;
			var body = whileBlock.Statements.Take(whileBlock.Statements.Count - 1).ToList();
			if (body.Any(s => Assigns(s, variable) || Assigns(s, limitName) || s.DescendantNodesAndSelf().Any(n => n.IsKind(SyntaxKind.ContinueWhileStatement))))
				return false;
			ExpressionSyntax limit = condition.Right.WithoutTrivia();
			if (!inclusive)
				limit = SyntaxFactory.SubtractExpression(SyntaxFactoryUtil.Parenthesize(limit), SyntaxFactory.NumericLiteralExpression(SyntaxFactory.Literal(1)));
			var forStatement = SyntaxFactory.ForStatement(initializer.Left.WithoutTrivia(), initializer.Right.WithoutTrivia(), limit);
			var forBlock = SyntaxFactory.ForBlock(forStatement, SyntaxFactory.List(body), SyntaxFactory.NextStatement()).WithTriviaFrom(whileBlock);
			ChangeManager.RegisterDeletion(initializer, false);
			ChangeManager.RegisterReplacement(whileBlock, forBlock, false);
			return true;
		}
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			return node is WhileBlockSyntax;
		}
	}
}
