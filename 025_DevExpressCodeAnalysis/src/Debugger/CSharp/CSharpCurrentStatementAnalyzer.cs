using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.Debugger.CSharp {
	/// <summary>C#'s reading of the current statement.</summary>
	public partial class CSharpCurrentStatementAnalyzer : CurrentStatementAnalyzer {
		public override ICodeGenerator CodeGenerator { get; } = new CSharpCodeGenerator();

		protected override SyntaxNode GetStatement(SyntaxNode node) => node?.AncestorsAndSelf().OfType<StatementSyntax>().FirstOrDefault();

		protected override IEnumerable<SyntaxNode> GetTopExpressions(SyntaxNode statement) {
			switch(statement) {
				case LocalDeclarationStatementSyntax local:
					return local.Declaration.Variables.Select(variable => variable.Initializer?.Value);
				case ExpressionStatementSyntax expressionStatement:
					return new[] { expressionStatement.Expression is AssignmentExpressionSyntax assignment ? assignment.Right : expressionStatement.Expression };
				case ReturnStatementSyntax @return: return new[] { @return.Expression };
				case ThrowStatementSyntax @throw: return new[] { @throw.Expression };
				case YieldStatementSyntax yield: return new[] { yield.Expression };
				case IfStatementSyntax @if: return new[] { @if.Condition };
				case WhileStatementSyntax @while: return new[] { @while.Condition };
				case DoStatementSyntax @do: return new[] { @do.Condition };
				case ForStatementSyntax @for: return new[] { @for.Condition };
				case CommonForEachStatementSyntax @foreach: return new[] { @foreach.Expression };
				case SwitchStatementSyntax @switch: return new[] { @switch.Expression };
				case LockStatementSyntax @lock: return new[] { @lock.Expression };
				case UsingStatementSyntax @using:
					return @using.Declaration?.Variables.Select(variable => variable.Initializer?.Value) ?? new[] { @using.Expression };
				default: return Enumerable.Empty<SyntaxNode>();
			}
		}

		protected override bool IsExpression(SyntaxNode node) => node is ExpressionSyntax;
		protected override bool IsCall(SyntaxNode node) => node is InvocationExpressionSyntax || node is BaseObjectCreationExpressionSyntax;
		protected override bool GetBranches(SyntaxNode statement, out SyntaxNode condition, out SyntaxNode whenTrue, out SyntaxNode whenFalse) {
			condition = whenTrue = whenFalse = null;
			switch(statement) {
				case IfStatementSyntax @if: condition = @if.Condition; whenTrue = @if.Statement; whenFalse = @if.Else?.Statement; return true;
				case WhileStatementSyntax @while: condition = @while.Condition; whenTrue = @while.Statement; return true;
				case ForStatementSyntax @for: condition = @for.Condition; whenTrue = @for.Statement; return true;
				default: return false;
			}
		}

		protected override bool IsFromQueryClause(SyntaxNode declaration) => declaration is FromClauseSyntax;
		protected override bool IsLiteral(SyntaxNode node) => node is LiteralExpressionSyntax;
		protected override bool IsTransparent(SyntaxNode node) => node is ParenthesizedExpressionSyntax;
		protected override bool IsInvokedMember(SyntaxNode node) => node.Parent is InvocationExpressionSyntax invocation && invocation.Expression == node;

		protected override bool CanBeEvaluatedHere(SyntaxNode parent, SyntaxNode child) {
			if(child is AnonymousFunctionExpressionSyntax)
				return false;
			if(parent is MemberAccessExpressionSyntax memberAccess)
				return child == memberAccess.Expression;
			return !(parent is MemberBindingExpressionSyntax);
		}
	}
}
