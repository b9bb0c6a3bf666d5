using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Simplification;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic {
	/// <summary>Visual Basic syntax the engine builds from text.</summary>
	public static class SyntaxFactoryUtil {
		/// <summary>The (possibly dotted) name parsed from its text; marked for simplification when asked.</summary>
		public static NameSyntax QualifiedName(string name, bool simplify) {
			var result = SyntaxFactory.ParseName(name);
			return simplify ? result.WithAdditionalAnnotations(Simplifier.Annotation) : result;
		}
		public static SyntaxTrivia EndOfLineTrivia() => SyntaxFactory.EndOfLineTrivia(System.Environment.NewLine);
		/// <summary>A ' comment of the text given.</summary>
		public static SyntaxTrivia CommentTrivia(string comment) => SyntaxFactory.CommentTrivia(string.IsNullOrEmpty(comment) ? "'" : "' " + comment);
		/// <summary>The expression in parentheses unless it binds tighter than any operator.</summary>
		public static ExpressionSyntax Parenthesize(ExpressionSyntax expression) {
			return expression is IdentifierNameSyntax || expression is LiteralExpressionSyntax || expression is ParenthesizedExpressionSyntax
				|| expression is MemberAccessExpressionSyntax || expression is InvocationExpressionSyntax || expression is MeExpressionSyntax
				? expression : SyntaxFactory.ParenthesizedExpression(expression);
		}
		public static ExpressionSyntax AndAlsoExpression(ExpressionSyntax left, ExpressionSyntax right) => SyntaxFactory.AndAlsoExpression(Parenthesize(left), Parenthesize(right));
		public static ExpressionSyntax OrElseExpression(ExpressionSyntax left, ExpressionSyntax right) => SyntaxFactory.OrElseExpression(Parenthesize(left), Parenthesize(right));
		/// <summary>If condition Then statements [Else elseStatements] End If</summary>
		public static MultiLineIfBlockSyntax MultiLineIfBlock(ExpressionSyntax condition, SyntaxList<StatementSyntax> statements, SyntaxList<StatementSyntax>? elseStatements) {
			var ifStatement = SyntaxFactory.IfStatement(condition).WithThenKeyword(SyntaxFactory.Token(SyntaxKind.ThenKeyword));
			ElseBlockSyntax elseBlock = elseStatements == null ? null : SyntaxFactory.ElseBlock(elseStatements.Value);
			return SyntaxFactory.MultiLineIfBlock(ifStatement, statements, default(SyntaxList<ElseIfBlockSyntax>), elseBlock);
		}
		/// <summary>Using name As type = value ... End Using</summary>
		public static UsingBlockSyntax UsingBlock(TypeSyntax type, ModifiedIdentifierSyntax name, ExpressionSyntax value, SyntaxList<StatementSyntax> statements) {
			var declarator = SyntaxFactory.VariableDeclarator(SyntaxFactory.SingletonSeparatedList(name), SyntaxFactory.SimpleAsClause(type), SyntaxFactory.EqualsValue(value));
			var usingStatement = SyntaxFactory.UsingStatement(null, SyntaxFactory.SingletonSeparatedList(declarator));
			return SyntaxFactory.UsingBlock(usingStatement, statements);
		}
	}
}
