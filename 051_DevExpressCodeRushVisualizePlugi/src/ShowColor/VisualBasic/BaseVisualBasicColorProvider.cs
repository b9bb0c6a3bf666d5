/*
 * Holds shared Roslyn helpers for Visual Basic color providers. They find the syntax node that a
 * color reference covers, build a bare or qualified color name, and give a symbol's name without
 * its parameter list. TryGetNodeToReplaceAndQualifier returns a qualifier expression, and
 * GetMemberAccess takes one.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System.Text;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.VisualBasic {
	internal abstract class BaseVisualBasicColorProvider : SyntaxBasedColorProvider {
		public BaseVisualBasicColorProvider(string containingTypeName, string colorTypeName) : base(containingTypeName, colorTypeName) { }
		/// <summary>
		/// A null qualifier yields just the identifier. Otherwise it yields qualifier.colorName, so
		/// Color and "Red" give Color.Red.
		/// </summary>
		protected static ExpressionSyntax GetMemberAccess(ExpressionSyntax qualifier, string colorName) {
			var right = SyntaxFactory.IdentifierName(colorName);
			if (qualifier == null)
				return right;
			return SyntaxFactory.SimpleMemberAccessExpression(qualifier, right);
		}
		protected bool TryGetNodeToReplaceAndQualifier(SyntaxNode root, TextSpan colorSpan, out SyntaxNode nodeToReplace, out ExpressionSyntax qualifier) {
			nodeToReplace = null;
			qualifier = null;
			var node = root.FindNode(colorSpan, false, false);
			// Returns false unless the span lands on an identifier, and both out values then stay
			// null.
			if (!(node is IdentifierNameSyntax))
				return false;
			var memberAccess = node.Parent as MemberAccessExpressionSyntax;
			nodeToReplace = memberAccess;
			if (nodeToReplace == null)
				nodeToReplace = node;
			// Climbs to the call made by the color reference, such as Color.FromArgb(...), so it is
			// replaced as a whole; a member used on the color, as in Color.Red.ToArgb(), stays.
			if (nodeToReplace.Parent is InvocationExpressionSyntax) {
				nodeToReplace = nodeToReplace.Parent;
				if (nodeToReplace.Parent is InvocationExpressionSyntax)
					nodeToReplace = nodeToReplace.Parent;
			}
			qualifier = memberAccess;
			if (memberAccess != null) {
				// When the identifier is the right-hand name, as Red in Color.Red, the qualifier
				// becomes Color. Otherwise the whole member access is kept as the qualifier.
				if (memberAccess.Name == node)
					qualifier = memberAccess.Expression;
			}
			return true;
		}
		protected static string GetFullName(ISymbol symbol) {
			// Methods return their containing type's display string joined to the metadata name by
			// a dot.
			if (symbol.Kind == SymbolKind.Method) {
				var containingType = symbol.ContainingType;
				if (containingType == null)
					return symbol.MetadataName;
				return containingType.ToDisplayString() + "." + symbol.MetadataName;
			}
			var displayParts = symbol.ToDisplayParts();
			var sb = new StringBuilder(displayParts.Length);
			for (int i = 0; i < displayParts.Length; i++) {
				string s = displayParts[i].ToString();
				// Other symbols keep display parts only up to the first "(", which drops any
				// parameter list.
				if (s == "(")
					break;
				sb.Append(s);
			}
			return sb.ToString();
		}
		public override string Language { get { return LanguageNames.VisualBasic; } }
		protected sealed class NamedColorInfo {
			public ArgbColor Color { get; set; }
			public string Name { get; set; }
		}
	}
}
