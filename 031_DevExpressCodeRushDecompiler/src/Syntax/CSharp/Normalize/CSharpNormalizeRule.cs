/*
 * Provides shared helpers for the C# normalization rules: finding identifiers by name text,
 * reading the name of a single-variable declaration, and replacing a reference with a value inside
 * its outermost enclosing expression. ChangeReference chains GetTopExpression,
 * ReplaceReferenceOnValue and the ChangeManager, whose C# implementation CreateChangeManager
 * supplies.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.CSharp;
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using DevExpress.CodeAnalysis;
	using DevExpress.CodeAnalysis.CSharp;

	abstract class CSharpNormalizeRule : NormalizeRule {
		/// <summary>
		/// AncestorsAndSelf walks upward from element, so the last expression in that sequence is
		/// the outermost one. For `x` inside the statement `a + b * x;` this returns `a + b * x`.
		/// It returns null when neither element nor any ancestor is an expression.
		/// </summary>
		ExpressionSyntax GetTopExpression(SyntaxNode element) {
			return element.AncestorsAndSelf()
				.Where(x => x is ExpressionSyntax)
				.LastOrDefault() as ExpressionSyntax;
		}
		protected override CodeAnalysis.DocumentChangeManager CreateChangeManager() {
			return new CodeAnalysis.CSharp.DocumentChangeManager();
		}
		/// <summary>
		/// Compares by reference and returns the statement just before statement. It returns null
		/// when statement is first in block or is not a direct child of block.
		/// </summary>
		protected StatementSyntax GetPreviousStatement(BlockSyntax block, StatementSyntax statement) {
			StatementSyntax result = null;
			foreach(var item in block.Statements) {
				if(item == statement)
					return result;
				result = item;
			}
			return null;
		}
		/// <summary>
		/// Matches identifiers by text alone, so identifiers with the same name in other scopes
		/// also match. Identifiers whose direct parent is a VariableDeclaratorSyntax are skipped.
		/// The method is lazy: each enumeration walks the tree again and checks cancellation per
		/// node.
		/// </summary>
		public static IEnumerable<SyntaxNode> FindReferencesByName(SyntaxNode root, string name, CancellationToken cancelationToken) {
			var allNodes = root.DescendantNodesAndSelf();
			foreach(var node in allNodes) {
				cancelationToken.ThrowIfCancellationRequested();
				IdentifierNameSyntax identifier = node as IdentifierNameSyntax;
				if(identifier != null)
					if(!(identifier.Parent is VariableDeclaratorSyntax))
						if(identifier.Identifier.Text == name)
							yield return identifier;
			}
		}
		/// <summary>
		/// Returns null unless exactly one variable is declared; for example, `int a = 1, b;` gives
		/// null.
		/// </summary>
		protected string GetVariableName(VariableDeclarationSyntax declaration) {
			if(declaration == null || declaration.Variables.Count != 1)
				return null;
			var variable = declaration.Variables.First();
			if(variable == null)
				return null;
			return variable.Identifier.Text;
		}
		protected void ChangeReference(SyntaxNode reference, ExpressionSyntax value) {
			ExpressionSyntax expression = GetTopExpression(reference);
			ExpressionSyntax newExpression = ReplaceReferenceOnValue(reference, expression, value);
			ChangeManager.RegisterReplacement(expression, newExpression, true);
		}
		/// <summary>
		/// If reference is nested, it is swapped for `(value)` inside expression and the result is
		/// passed through Simplify; for example, `y` in `y.Length` with value `a + b` becomes `(a +
		/// b).Length` before Simplify. Otherwise value is parenthesized only when reference's
		/// parent is an expression.
		/// </summary>
		protected ExpressionSyntax ReplaceReferenceOnValue(SyntaxNode reference, ExpressionSyntax expression, ExpressionSyntax value) {
			if(expression != reference)
				return expression
					.ReplaceNode(reference, SyntaxFactory.ParenthesizedExpression(value))
					.Simplify();
			if(reference?.Parent is ExpressionSyntax)
				return SyntaxFactory.ParenthesizedExpression(value);
			return value;
		}
	}
}
