using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic {
	/// <summary>Visual Basic syntax questions and rewrites the engine's code cleanups share.</summary>
	public static class VisualBasicSyntaxExt {
		public static ExpressionSyntax GetParensNestedExpression(this ExpressionSyntax expression) {
			while (expression is ParenthesizedExpressionSyntax)
				expression = ((ParenthesizedExpressionSyntax)expression).Expression;
			return expression;
		}
		public static string GetName(this SimpleNameSyntax name) => name.Identifier.ValueText;
		public static string GetName(this ParameterSyntax parameter) => parameter.Identifier.Identifier.ValueText;
		/// <summary>An identifier token of the name: in brackets where it is a keyword (with escape) or where asked, with its type character.</summary>
		public static SyntaxToken ToIdentifierToken(this string name, bool escape = true, string typeCharacter = null, bool bracketed = false) {
			bool brackets = bracketed || escape && SyntaxFacts.GetKeywordKind(name) != SyntaxKind.None;
			string text = (brackets ? "[" + name + "]" : name) + (typeCharacter ?? string.Empty);
			return SyntaxFactory.Identifier(default(SyntaxTriviaList), text, brackets, name, TypeCharacter.None, default(SyntaxTriviaList));
		}
		/// <summary>The statements of a block (a method's, an If's, a loop's, ...); empty for other nodes.</summary>
		public static SyntaxList<StatementSyntax> GetStatements(SyntaxNode block) {
			switch (block) {
				case MethodBlockBaseSyntax method: return method.Statements;
				case MultiLineIfBlockSyntax ifBlock: return ifBlock.Statements;
				case ElseBlockSyntax elseBlock: return elseBlock.Statements;
				case ElseIfBlockSyntax elseIf: return elseIf.Statements;
				case WhileBlockSyntax whileBlock: return whileBlock.Statements;
				case DoLoopBlockSyntax doBlock: return doBlock.Statements;
				case ForOrForEachBlockSyntax forBlock: return forBlock.Statements;
				case TryBlockSyntax tryBlock: return tryBlock.Statements;
				case CatchBlockSyntax catchBlock: return catchBlock.Statements;
				case FinallyBlockSyntax finallyBlock: return finallyBlock.Statements;
				case UsingBlockSyntax usingBlock: return usingBlock.Statements;
				case CaseBlockSyntax caseBlock: return caseBlock.Statements;
				case MultiLineLambdaExpressionSyntax lambda: return lambda.Statements;
			}
			return default(SyntaxList<StatementSyntax>);
		}
		/// <summary>The block with the statements given.</summary>
		public static SyntaxNode WithStatements(SyntaxNode block, SyntaxList<StatementSyntax> statements) {
			switch (block) {
				case MethodBlockSyntax method: return method.WithStatements(statements);
				case ConstructorBlockSyntax constructor: return constructor.WithStatements(statements);
				case OperatorBlockSyntax @operator: return @operator.WithStatements(statements);
				case AccessorBlockSyntax accessor: return accessor.WithStatements(statements);
				case MultiLineIfBlockSyntax ifBlock: return ifBlock.WithStatements(statements);
				case ElseBlockSyntax elseBlock: return elseBlock.WithStatements(statements);
				case ElseIfBlockSyntax elseIf: return elseIf.WithStatements(statements);
				case WhileBlockSyntax whileBlock: return whileBlock.WithStatements(statements);
				case DoLoopBlockSyntax doBlock: return doBlock.WithStatements(statements);
				case ForBlockSyntax forBlock: return forBlock.WithStatements(statements);
				case ForEachBlockSyntax forEachBlock: return forEachBlock.WithStatements(statements);
				case TryBlockSyntax tryBlock: return tryBlock.WithStatements(statements);
				case CatchBlockSyntax catchBlock: return catchBlock.WithStatements(statements);
				case FinallyBlockSyntax finallyBlock: return finallyBlock.WithStatements(statements);
				case UsingBlockSyntax usingBlock: return usingBlock.WithStatements(statements);
				case CaseBlockSyntax caseBlock: return caseBlock.WithStatements(statements);
				case MultiLineLambdaExpressionSyntax lambda: return lambda.WithStatements(statements);
			}
			return block;
		}
		static SyntaxList<StatementSyntax>? Siblings(StatementSyntax statement) {
			var statements = GetStatements(statement.Parent);
			return statements.Count == 0 && !(statement.Parent is MethodBlockBaseSyntax) ? (SyntaxList<StatementSyntax>?)null : statements;
		}
		/// <summary>The statement after this one in its block; null for the last one.</summary>
		public static StatementSyntax NextSibling(this StatementSyntax statement) {
			var siblings = Siblings(statement);
			if (siblings == null)
				return null;
			int index = siblings.Value.IndexOf(statement);
			return index >= 0 && index + 1 < siblings.Value.Count ? siblings.Value[index + 1] : null;
		}
		public static StatementSyntax GetPreviousSiblingStatement(this StatementSyntax statement) {
			var siblings = Siblings(statement);
			if (siblings == null)
				return null;
			int index = siblings.Value.IndexOf(statement);
			return index > 0 ? siblings.Value[index - 1] : null;
		}
		/// <summary>The node or its nearest ancestor of the kind given; null when there is none.</summary>
		public static SyntaxNode GetParentOrSelf(this SyntaxNode node, SyntaxKind kind) => node?.AncestorsAndSelf().FirstOrDefault(n => n.IsKind(kind));
		public static bool IsLiteralExpression(this ExpressionSyntax expression) => expression is LiteralExpressionSyntax;
		public static bool IsTrueLiteral(this ExpressionSyntax expression) => expression != null && expression.IsKind(SyntaxKind.TrueLiteralExpression);
		public static bool IsFalseLiteral(this ExpressionSyntax expression) => expression != null && expression.IsKind(SyntaxKind.FalseLiteralExpression);
		public static bool IsNothingLiteral(this ExpressionSyntax expression) => expression != null && expression.IsKind(SyntaxKind.NothingLiteralExpression);
		/// <summary>The parameters of a method, constructor, operator or accessor block.</summary>
		public static ParameterListSyntax GetParameterList(this MethodBlockBaseSyntax method) => method.BlockStatement.ParameterList;
		public static IEnumerable<ParameterSyntax> GetParameters(this MethodBlockBaseSyntax method) => method.GetParameterList()?.Parameters;
		/// <summary>The argument's expression (a named argument's value); null for an omitted one.</summary>
		public static ExpressionSyntax Expression(this ArgumentSyntax argument) => (argument as SimpleArgumentSyntax)?.Expression;
		public static ConstructorBlockSyntax InsertStatementsBefore(this ConstructorBlockSyntax constructor, StatementSyntax statement, IEnumerable<StatementSyntax> statements) {
			int index = constructor.Statements.IndexOf(statement);
			return constructor.WithStatements(constructor.Statements.InsertRange(index < 0 ? 0 : index, statements));
		}
		static readonly Dictionary<SyntaxKind, SyntaxKind> inverted = new Dictionary<SyntaxKind, SyntaxKind> {
			{ SyntaxKind.EqualsExpression, SyntaxKind.NotEqualsExpression },
			{ SyntaxKind.NotEqualsExpression, SyntaxKind.EqualsExpression },
			{ SyntaxKind.LessThanExpression, SyntaxKind.GreaterThanOrEqualExpression },
			{ SyntaxKind.GreaterThanOrEqualExpression, SyntaxKind.LessThanExpression },
			{ SyntaxKind.GreaterThanExpression, SyntaxKind.LessThanOrEqualExpression },
			{ SyntaxKind.LessThanOrEqualExpression, SyntaxKind.GreaterThanExpression },
			{ SyntaxKind.IsExpression, SyntaxKind.IsNotExpression },
			{ SyntaxKind.IsNotExpression, SyntaxKind.IsExpression },
		};
		static readonly Dictionary<SyntaxKind, SyntaxKind> operatorTokens = new Dictionary<SyntaxKind, SyntaxKind> {
			{ SyntaxKind.EqualsExpression, SyntaxKind.EqualsToken },
			{ SyntaxKind.NotEqualsExpression, SyntaxKind.LessThanGreaterThanToken },
			{ SyntaxKind.LessThanExpression, SyntaxKind.LessThanToken },
			{ SyntaxKind.GreaterThanOrEqualExpression, SyntaxKind.GreaterThanEqualsToken },
			{ SyntaxKind.GreaterThanExpression, SyntaxKind.GreaterThanToken },
			{ SyntaxKind.LessThanOrEqualExpression, SyntaxKind.LessThanEqualsToken },
			{ SyntaxKind.IsExpression, SyntaxKind.IsKeyword },
			{ SyntaxKind.IsNotExpression, SyntaxKind.IsNotKeyword },
		};
		/// <summary>The condition that holds when this one doesn't (as C#'s Invert: comparisons turn over, Not drops, True and False flip).</summary>
		public static ExpressionSyntax Invert(this ExpressionSyntax condition, bool deMorgan) {
			ExpressionSyntax expression = condition.GetParensNestedExpression();
			SyntaxKind kind = expression.Kind();
			if (expression is BinaryExpressionSyntax binary) {
				SyntaxKind invertedKind;
				if (inverted.TryGetValue(kind, out invertedKind))
					return SyntaxFactory.BinaryExpression(invertedKind, binary.Left, SyntaxFactory.Token(operatorTokens[invertedKind]), binary.Right);
				if (deMorgan && (kind == SyntaxKind.AndAlsoExpression || kind == SyntaxKind.OrElseExpression))
					return kind == SyntaxKind.AndAlsoExpression
						? SyntaxFactoryUtil.OrElseExpression(binary.Left.Invert(true), binary.Right.Invert(true))
						: SyntaxFactoryUtil.AndAlsoExpression(binary.Left.Invert(true), binary.Right.Invert(true));
			}
			if (kind == SyntaxKind.NotExpression)
				return ((UnaryExpressionSyntax)expression).Operand.GetParensNestedExpression();
			if (kind == SyntaxKind.TrueLiteralExpression)
				return SyntaxFactory.FalseLiteralExpression(SyntaxFactory.Token(SyntaxKind.FalseKeyword));
			if (kind == SyntaxKind.FalseLiteralExpression)
				return SyntaxFactory.TrueLiteralExpression(SyntaxFactory.Token(SyntaxKind.TrueKeyword));
			return SyntaxFactory.NotExpression(SyntaxFactoryUtil.Parenthesize(expression));
		}
		static readonly Dictionary<SyntaxKind, SyntaxKind> compoundAssignments = new Dictionary<SyntaxKind, SyntaxKind> {
			{ SyntaxKind.AddExpression, SyntaxKind.AddAssignmentStatement },
			{ SyntaxKind.SubtractExpression, SyntaxKind.SubtractAssignmentStatement },
			{ SyntaxKind.MultiplyExpression, SyntaxKind.MultiplyAssignmentStatement },
			{ SyntaxKind.DivideExpression, SyntaxKind.DivideAssignmentStatement },
			{ SyntaxKind.IntegerDivideExpression, SyntaxKind.IntegerDivideAssignmentStatement },
			{ SyntaxKind.ConcatenateExpression, SyntaxKind.ConcatenateAssignmentStatement },
			{ SyntaxKind.LeftShiftExpression, SyntaxKind.LeftShiftAssignmentStatement },
			{ SyntaxKind.RightShiftExpression, SyntaxKind.RightShiftAssignmentStatement },
		};
		static readonly Dictionary<SyntaxKind, SyntaxKind> compoundTokens = new Dictionary<SyntaxKind, SyntaxKind> {
			{ SyntaxKind.AddAssignmentStatement, SyntaxKind.PlusEqualsToken },
			{ SyntaxKind.SubtractAssignmentStatement, SyntaxKind.MinusEqualsToken },
			{ SyntaxKind.MultiplyAssignmentStatement, SyntaxKind.AsteriskEqualsToken },
			{ SyntaxKind.DivideAssignmentStatement, SyntaxKind.SlashEqualsToken },
			{ SyntaxKind.IntegerDivideAssignmentStatement, SyntaxKind.BackslashEqualsToken },
			{ SyntaxKind.ConcatenateAssignmentStatement, SyntaxKind.AmpersandEqualsToken },
			{ SyntaxKind.LeftShiftAssignmentStatement, SyntaxKind.LessThanLessThanEqualsToken },
			{ SyntaxKind.RightShiftAssignmentStatement, SyntaxKind.GreaterThanGreaterThanEqualsToken },
		};
		/// <summary>x = x op y as x op= y; any other assignment as it is.</summary>
		public static AssignmentStatementSyntax CompressAssignment(this AssignmentStatementSyntax assignment) {
			if (!assignment.IsKind(SyntaxKind.SimpleAssignmentStatement))
				return assignment;
			var binary = assignment.Right.GetParensNestedExpression() as BinaryExpressionSyntax;
			SyntaxKind compound;
			if (binary == null || !compoundAssignments.TryGetValue(binary.Kind(), out compound) || !SyntaxFactory.AreEquivalent(binary.Left.GetParensNestedExpression(), assignment.Left))
				return assignment;
			return SyntaxFactory.AssignmentStatement(compound, assignment.Left, SyntaxFactory.Token(compoundTokens[compound]), binary.Right.GetParensNestedExpression()).WithTriviaFrom(assignment);
		}
		/// <summary>The node with a documentation comment (''' lines) made of the XML given.</summary>
		public static SyntaxNode AddDocumentationComment(this SyntaxNode node, string documentationXml) {
			if (string.IsNullOrEmpty(documentationXml))
				return node;
			var lines = documentationXml.Replace("\r\n", "\n").Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0);
			string text = string.Concat(lines.Select(line => "''' " + line + System.Environment.NewLine));
			return node.WithLeadingTrivia(node.GetLeadingTrivia().AddRange(SyntaxFactory.ParseLeadingTrivia(text)));
		}
	}
}
