using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp {
	/// <summary>The C# side of the decompiler's syntax questions (Visual Basic's are in Syntax.VisualBasic.Extensions).</summary>
	static class Extensions {
		/// <summary>
		/// The navigation link of a declaration is on its name (a constructor's, a destructor's and
		/// an operator's on their keyword or name token); a node inside a using directive or a
		/// namespace name links as that directive's or namespace's name; any other node links as
		/// itself.
		/// </summary>
		public static bool HasNavAnnotation(this SyntaxNode node, out NavLinkInfo navLinkInfo) {
			SyntaxToken? token = null;
			switch (node) {
				case BaseTypeDeclarationSyntax type: token = type.Identifier; break;
				case DelegateDeclarationSyntax @delegate: token = @delegate.Identifier; break;
				case MethodDeclarationSyntax method: token = method.Identifier; break;
				case ConstructorDeclarationSyntax constructor: token = constructor.Identifier; break;
				case DestructorDeclarationSyntax destructor: token = destructor.Identifier; break;
				case PropertyDeclarationSyntax property: token = property.Identifier; break;
				case EventDeclarationSyntax @event: token = @event.Identifier; break;
				case IndexerDeclarationSyntax indexer: token = indexer.ThisKeyword; break;
				case OperatorDeclarationSyntax @operator: token = @operator.OperatorToken; break;
				case ConversionOperatorDeclarationSyntax conversion: token = conversion.OperatorKeyword; break;
				case EnumMemberDeclarationSyntax member: token = member.Identifier; break;
				case VariableDeclaratorSyntax variable: token = variable.Identifier; break;
				case GenericNameSyntax generic: token = generic.Identifier; break;
				case AccessorDeclarationSyntax accessor when accessor.Keyword.HasNavAnnotation(): token = accessor.Keyword; break;
			}
			if (token != null) {
				navLinkInfo = new NavLinkInfo(token.Value);
				return navLinkInfo.HasAnnotation;
			}
			UsingDirectiveSyntax usingDirective;
			if (node.IsParentedBy(out usingDirective)) {
				navLinkInfo = new NavLinkInfo(usingDirective.Name);
				return navLinkInfo.HasAnnotation;
			}
			BaseNamespaceDeclarationSyntax namespaceDeclaration;
			if (node.IsParentedBy(out namespaceDeclaration) && namespaceDeclaration.Name.Span.Contains(node.Span)) {
				navLinkInfo = new NavLinkInfo(namespaceDeclaration.Name);
				return navLinkInfo.HasAnnotation;
			}
			navLinkInfo = new NavLinkInfo(node);
			return navLinkInfo.HasAnnotation;
		}
		/// <summary>The nodes without the continue statements (which the end of a loop's body makes of no effect).</summary>
		public static IEnumerable<SyntaxNode> FilterOutFlowBreaks(this IEnumerable<SyntaxNode> nodes) {
			return nodes.Where(n => !(n is ContinueStatementSyntax));
		}
	}
}
