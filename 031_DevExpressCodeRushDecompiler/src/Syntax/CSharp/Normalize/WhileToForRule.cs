/*
 * Rewrites a counting while loop as a for loop when three things hold: the statement just before
 * it assigns the loop variable, the condition compares that variable, and the body ends with a
 * step on it. For example, i = 0; while(i < n) { ...; i++; } becomes for(i = 0; i < n; i++) { ...
 * }. CollectChanges checks this shape step by step and returns false at the first mismatch. It
 * then registers deletion of the assignment and replacement of the while statement.
 */
using System.Threading;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using DevExpress.CodeAnalysis.Annotations.CodeStyle;
using DevExpress.CodeAnalysis.CSharp;
namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
	class WhileToForRule : CSharpNormalizeRule {
		/// <summary>
		/// Only the body's last statement is examined. It counts as the step when it is a compound
		/// assignment such as i += 2, or a postfix i++ or i-- on the loop variable; a plain
		/// assignment or a prefix ++i gives null.
		/// </summary>
		ExpressionStatementSyntax GetIncrementor(BlockSyntax whileBlock, string variable) {
			ExpressionStatementSyntax lastStatement = whileBlock.Statements.Last() as ExpressionStatementSyntax;
			if(lastStatement == null)
				return null;
			AssignmentExpressionSyntax assignment = lastStatement.Expression as AssignmentExpressionSyntax;
			if(assignment != null && assignment.Kind() != SyntaxKind.SimpleAssignmentExpression && assignment.Left.GetIdentifierName() == variable)
				return lastStatement;
			PostfixUnaryExpressionSyntax postfixUnary = lastStatement.Expression as PostfixUnaryExpressionSyntax;
			if(postfixUnary != null && postfixUnary.Operand.GetIdentifierName() == variable)
				return lastStatement;
			return null;
		}
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
			WhileStatementSyntax whileStatement = node as WhileStatementSyntax;
			if(whileStatement == null)
				return false;
			// The while statement must sit directly in a block so that a preceding statement can
			// be found.
			BlockSyntax parent = whileStatement.Parent as BlockSyntax;
			if(parent == null)
				return false;
			ExpressionStatementSyntax initializer = GetPreviousStatement(parent, whileStatement) as ExpressionStatementSyntax;
			if(initializer == null)
				return false;
			AssignmentExpressionSyntax assignment = initializer.Expression as AssignmentExpressionSyntax;
			if(assignment == null || assignment.Kind() != SyntaxKind.SimpleAssignmentExpression)
				return false;
			BinaryExpressionSyntax condition = whileStatement.Condition as BinaryExpressionSyntax;
			if(condition == null || !condition.IsRelationalExpression())
				return false;
			// The condition's left side must name the assigned variable, so a condition written as
			// n > i is not matched.
			string variable = assignment.Left.GetIdentifierName();
			string left = condition.Left.GetIdentifierName();
			if(variable != left)
				return false;
			BlockSyntax body = whileStatement.Statement as BlockSyntax;
			if(body == null || body.Statements.Count == 0)
				return false;
			// In a for loop a continue would run the step, so bodies that continue this loop are kept as while.
			if(body.DescendantNodes(n => !(n is ForStatementSyntax || n is ForEachStatementSyntax || n is WhileStatementSyntax || n is DoStatementSyntax)).OfType<ContinueStatementSyntax>().Any())
				return false;
			// The continue check above does not descend into nested loops, so a continue inside an
			// inner loop does not block the rewrite.
			ExpressionStatementSyntax incrementor = GetIncrementor(body, variable);
			if(incrementor == null)
				return false;
			// The step is moved out of the body into the for header, while the while condition and
			// the preceding assignment are reused as they are.
			BlockSyntax newBody = body.RemoveNode(incrementor, SyntaxRemoveOptions.AddElasticMarker);
			var initializers = SyntaxFactory.SeparatedList<ExpressionSyntax>().Add(assignment);
			var incrementors = SyntaxFactory.SeparatedList<ExpressionSyntax>().Add(incrementor.Expression);
			ForStatementSyntax forStatement = SyntaxFactory.ForStatement(null, initializers, condition, incrementors, newBody).WithAdditionalAnnotations(ApplyCodeStyleAnnotation.Annotation);

			ChangeManager.RegisterDeletion(initializer, false);
			ChangeManager.RegisterReplacement(whileStatement, forStatement, true);
			return true;
		}
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			return node is WhileStatementSyntax;
		}
		public override bool CheckRecursive {
			get { return true; }
		}
	}
}
