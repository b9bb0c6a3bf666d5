using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp {
	/// <summary>C# syntax the engine builds.</summary>
	public static class SyntaxFactoryUtil {
		public static SyntaxTrivia EndOfLineTrivia() => SyntaxFactory.EndOfLine(System.Environment.NewLine);
		/// <summary>A // comment of the text given.</summary>
		public static SyntaxTrivia SingleLineCommentTrivia(string comment) => SyntaxFactory.Comment(string.IsNullOrEmpty(comment) ? "//" : "// " + comment);
		public static ExpressionSyntax LogicalAndExpression(ExpressionSyntax left, ExpressionSyntax right) {
			return SyntaxFactory.BinaryExpression(SyntaxKind.LogicalAndExpression, CSharpSyntaxExt.Parenthesize(left), CSharpSyntaxExt.Parenthesize(right));
		}
		public static ExpressionSyntax LogicalOrExpression(ExpressionSyntax left, ExpressionSyntax right) {
			return SyntaxFactory.BinaryExpression(SyntaxKind.LogicalOrExpression, CSharpSyntaxExt.Parenthesize(left), CSharpSyntaxExt.Parenthesize(right));
		}
		public static TypeSyntax VarType() => SyntaxFactory.IdentifierName("var");
		/// <summary>using (type name = value) block</summary>
		public static UsingStatementSyntax UsingStatement(TypeSyntax type, SyntaxToken name, ExpressionSyntax value, BlockSyntax block) {
			var declaration = SyntaxFactory.VariableDeclaration(type, SyntaxFactory.SingletonSeparatedList(
				SyntaxFactory.VariableDeclarator(name).WithInitializer(SyntaxFactory.EqualsValueClause(value))));
			return SyntaxFactory.UsingStatement(declaration, null, block);
		}
	}
}
