using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp {
	/// <summary>C# syntax questions and rewrites the engine's code cleanups share.</summary>
	public static class CSharpSyntaxExt {
		/// <summary>The expression inside any number of parentheses.</summary>
		public static ExpressionSyntax GetParensNestedExpression(this ExpressionSyntax expression) {
			while (expression is ParenthesizedExpressionSyntax)
				expression = ((ParenthesizedExpressionSyntax)expression).Expression;
			return expression;
		}
		/// <summary>The name an identifier names; null for other nodes.</summary>
		public static string GetIdentifierName(this SyntaxNode node) {
			return (node as IdentifierNameSyntax)?.Identifier.ValueText;
		}
		public static string GetName(this ParameterSyntax parameter) => parameter.Identifier.ValueText;
		public static string GetName(this SimpleNameSyntax name) => name.Identifier.ValueText;
		/// <summary>An identifier token of the name; escaped with @ where the name is a keyword (unless escape is false).</summary>
		public static SyntaxToken ToIdentifierToken(this string name, bool escape = true) {
			if (escape && SyntaxFacts.GetKeywordKind(name) != SyntaxKind.None)
				return SyntaxFactory.Identifier(default(SyntaxTriviaList), SyntaxKind.IdentifierToken, "@" + name, name, default(SyntaxTriviaList));
			return SyntaxFactory.Identifier(name);
		}
		static SyntaxList<StatementSyntax>? Siblings(StatementSyntax statement) {
			if (statement.Parent is BlockSyntax block)
				return block.Statements;
			if (statement.Parent is SwitchSectionSyntax section)
				return section.Statements;
			return null;
		}
		/// <summary>The statement after this one in its block; null for the last one.</summary>
		public static StatementSyntax NextSibling(this StatementSyntax statement) {
			var siblings = Siblings(statement);
			if (siblings == null)
				return null;
			int index = siblings.Value.IndexOf(statement);
			return index >= 0 && index + 1 < siblings.Value.Count ? siblings.Value[index + 1] : null;
		}
		/// <summary>The statement before this one in its block; null for the first one.</summary>
		public static StatementSyntax GetPreviousSiblingStatement(this StatementSyntax statement) {
			var siblings = Siblings(statement);
			if (siblings == null)
				return null;
			int index = siblings.Value.IndexOf(statement);
			return index > 0 ? siblings.Value[index - 1] : null;
		}
		public static bool IsLiteralExpression(this ExpressionSyntax expression) => expression is LiteralExpressionSyntax;
		public static bool IsTrueLiteral(this ExpressionSyntax expression) => expression != null && expression.IsKind(SyntaxKind.TrueLiteralExpression);
		public static bool IsFalseLiteral(this ExpressionSyntax expression) => expression != null && expression.IsKind(SyntaxKind.FalseLiteralExpression);
		public static bool IsNullLiteral(this ExpressionSyntax expression) => expression != null && expression.IsKind(SyntaxKind.NullLiteralExpression);
		public static bool IsRelationalExpression(this BinaryExpressionSyntax expression) {
			switch (expression.Kind()) {
				case SyntaxKind.LessThanExpression:
				case SyntaxKind.LessThanOrEqualExpression:
				case SyntaxKind.GreaterThanExpression:
				case SyntaxKind.GreaterThanOrEqualExpression:
				case SyntaxKind.EqualsExpression:
				case SyntaxKind.NotEqualsExpression:
					return true;
			}
			return false;
		}
		public static bool IsAnyAssignExpression(this AssignmentExpressionSyntax expression) => SyntaxFacts.IsAssignmentExpression(expression.Kind());
		public static VariableDeclarationSyntax WithoutVariable(this VariableDeclarationSyntax declaration, VariableDeclaratorSyntax variable) {
			return declaration.WithVariables(declaration.Variables.Remove(variable));
		}
		static readonly Dictionary<SyntaxKind, SyntaxKind> inverted = new Dictionary<SyntaxKind, SyntaxKind> {
			{ SyntaxKind.EqualsExpression, SyntaxKind.NotEqualsExpression },
			{ SyntaxKind.NotEqualsExpression, SyntaxKind.EqualsExpression },
			{ SyntaxKind.LessThanExpression, SyntaxKind.GreaterThanOrEqualExpression },
			{ SyntaxKind.GreaterThanOrEqualExpression, SyntaxKind.LessThanExpression },
			{ SyntaxKind.GreaterThanExpression, SyntaxKind.LessThanOrEqualExpression },
			{ SyntaxKind.LessThanOrEqualExpression, SyntaxKind.GreaterThanExpression },
		};
		static readonly Dictionary<SyntaxKind, SyntaxKind> operatorTokens = new Dictionary<SyntaxKind, SyntaxKind> {
			{ SyntaxKind.EqualsExpression, SyntaxKind.EqualsEqualsToken },
			{ SyntaxKind.NotEqualsExpression, SyntaxKind.ExclamationEqualsToken },
			{ SyntaxKind.LessThanExpression, SyntaxKind.LessThanToken },
			{ SyntaxKind.GreaterThanOrEqualExpression, SyntaxKind.GreaterThanEqualsToken },
			{ SyntaxKind.GreaterThanExpression, SyntaxKind.GreaterThanToken },
			{ SyntaxKind.LessThanOrEqualExpression, SyntaxKind.LessThanEqualsToken },
		};
		/// <summary>
		/// The condition that holds when this one doesn't: a comparison turns over (== to !=, &lt;
		/// to &gt;=), a negation and true/false drop or flip, and with deMorgan an &amp;&amp; or ||
		/// turns over each side; any other condition is negated as a whole.
		/// </summary>
		public static ExpressionSyntax Invert(this ExpressionSyntax condition, bool deMorgan) {
			ExpressionSyntax expression = condition.GetParensNestedExpression();
			SyntaxKind kind = expression.Kind();
			if (expression is BinaryExpressionSyntax binary) {
				SyntaxKind invertedKind;
				if (inverted.TryGetValue(kind, out invertedKind))
					return SyntaxFactory.BinaryExpression(invertedKind, binary.Left, SyntaxFactory.Token(operatorTokens[invertedKind]).WithTriviaFrom(binary.OperatorToken), binary.Right);
				if (deMorgan && (kind == SyntaxKind.LogicalAndExpression || kind == SyntaxKind.LogicalOrExpression))
					return SyntaxFactory.BinaryExpression(kind == SyntaxKind.LogicalAndExpression ? SyntaxKind.LogicalOrExpression : SyntaxKind.LogicalAndExpression,
						Parenthesize(binary.Left.Invert(true)), Parenthesize(binary.Right.Invert(true)));
			}
			if (kind == SyntaxKind.LogicalNotExpression)
				return ((PrefixUnaryExpressionSyntax)expression).Operand.GetParensNestedExpression();
			if (kind == SyntaxKind.TrueLiteralExpression)
				return SyntaxFactory.LiteralExpression(SyntaxKind.FalseLiteralExpression);
			if (kind == SyntaxKind.FalseLiteralExpression)
				return SyntaxFactory.LiteralExpression(SyntaxKind.TrueLiteralExpression);
			return SyntaxFactory.PrefixUnaryExpression(SyntaxKind.LogicalNotExpression, Parenthesize(expression));
		}
		/// <summary>The expression in parentheses unless it binds tighter than any operator (a name, literal, call, member access).</summary>
		public static ExpressionSyntax Parenthesize(ExpressionSyntax expression) {
			return IsPrimary(expression) ? expression : SyntaxFactory.ParenthesizedExpression(expression);
		}
		static bool IsPrimary(ExpressionSyntax expression) {
			return expression is IdentifierNameSyntax || expression is LiteralExpressionSyntax || expression is ParenthesizedExpressionSyntax
				|| expression is MemberAccessExpressionSyntax || expression is InvocationExpressionSyntax || expression is ElementAccessExpressionSyntax
				|| expression is ThisExpressionSyntax || expression is BaseExpressionSyntax || expression is GenericNameSyntax || expression is TypeOfExpressionSyntax
				|| expression is DefaultExpressionSyntax || expression is ObjectCreationExpressionSyntax || expression is PredefinedTypeSyntax;
		}
		/// <summary>
		/// The expression without the parentheses it doesn't need: those around a name, literal,
		/// call or member access, and those of an expression that stands alone (a statement's, an
		/// argument's, an initializer's).
		/// </summary>
		public static ExpressionSyntax Simplify(this ExpressionSyntax expression) {
			var result = (ExpressionSyntax)new RedundantParenthesesRemover().Visit(expression);
			while (result is ParenthesizedExpressionSyntax parenthesized && !(expression.Parent is ExpressionSyntax))
				result = parenthesized.Expression.WithTriviaFrom(parenthesized);
			return result;
		}
		class RedundantParenthesesRemover : CSharpSyntaxRewriter {
			public override SyntaxNode VisitParenthesizedExpression(ParenthesizedExpressionSyntax node) {
				var visited = (ParenthesizedExpressionSyntax)base.VisitParenthesizedExpression(node);
				ExpressionSyntax inner = visited.Expression;
				if (IsPrimary(inner) || node.Parent is ArgumentSyntax || node.Parent is EqualsValueClauseSyntax || node.Parent is ParenthesizedExpressionSyntax)
					return inner.WithTriviaFrom(visited);
				return visited;
			}
		}
		static readonly Dictionary<SyntaxKind, SyntaxKind> compoundAssignments = new Dictionary<SyntaxKind, SyntaxKind> {
			{ SyntaxKind.AddExpression, SyntaxKind.AddAssignmentExpression },
			{ SyntaxKind.SubtractExpression, SyntaxKind.SubtractAssignmentExpression },
			{ SyntaxKind.MultiplyExpression, SyntaxKind.MultiplyAssignmentExpression },
			{ SyntaxKind.DivideExpression, SyntaxKind.DivideAssignmentExpression },
			{ SyntaxKind.ModuloExpression, SyntaxKind.ModuloAssignmentExpression },
			{ SyntaxKind.BitwiseAndExpression, SyntaxKind.AndAssignmentExpression },
			{ SyntaxKind.BitwiseOrExpression, SyntaxKind.OrAssignmentExpression },
			{ SyntaxKind.ExclusiveOrExpression, SyntaxKind.ExclusiveOrAssignmentExpression },
			{ SyntaxKind.LeftShiftExpression, SyntaxKind.LeftShiftAssignmentExpression },
			{ SyntaxKind.RightShiftExpression, SyntaxKind.RightShiftAssignmentExpression },
		};
		/// <summary>x = x op y as x op= y; any other statement as it is.</summary>
		public static ExpressionStatementSyntax CompressAssignment(this ExpressionStatementSyntax statement) {
			var assignment = statement.Expression as AssignmentExpressionSyntax;
			if (assignment == null || !assignment.IsKind(SyntaxKind.SimpleAssignmentExpression))
				return statement;
			var binary = assignment.Right.GetParensNestedExpression() as BinaryExpressionSyntax;
			SyntaxKind compound;
			if (binary == null || !compoundAssignments.TryGetValue(binary.Kind(), out compound) || !SyntaxFactory.AreEquivalent(binary.Left.GetParensNestedExpression(), assignment.Left))
				return statement;
			return statement.WithExpression(SyntaxFactory.AssignmentExpression(compound, assignment.Left, binary.Right.GetParensNestedExpression()));
		}
		/// <summary>The node with a documentation comment (/// lines) made of the XML given.</summary>
		public static SyntaxNode AddDocumentationComment(this SyntaxNode node, string documentationXml) {
			if (string.IsNullOrEmpty(documentationXml))
				return node;
			var lines = documentationXml.Replace("\r\n", "\n").Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0);
			string text = string.Concat(lines.Select(line => "/// " + line + System.Environment.NewLine));
			return node.WithLeadingTrivia(node.GetLeadingTrivia().AddRange(SyntaxFactory.ParseLeadingTrivia(text)));
		}
	}
}
