using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Debugger {
	public abstract partial class CurrentStatementAnalyzer {
		/// <summary>
		/// The locals of the member that holds the active statement (its query range variables too), in source order;
		/// those of a lambda or local function inside it are nested.
		/// </summary>
		public IEnumerable<VariableInfo> GetLocals(SyntaxNode activeNode, ISymbolCache cache) {
			SyntaxNode body = GetMemberNode(activeNode, cache, out ISymbol member);
			if(body == null)
				return Enumerable.Empty<VariableInfo>();
			return body.DescendantNodes().Select(node => cache.SemanticModel.GetDeclaredSymbol(node))
				.Where(symbol => symbol is ILocalSymbol || symbol is IRangeVariableSymbol).Distinct(SymbolEqualityComparer.Default)
				.Select(local => new VariableInfo(local, !SymbolEqualityComparer.Default.Equals(local.ContainingSymbol, member), IsFromQueryClause)).ToList();
		}

		/// <summary>The parameters of the member that holds the active statement, in order.</summary>
		public IEnumerable<ArgumentInfo> GetArguments(SyntaxNode activeNode, ISymbolCache cache) {
			GetMemberNode(activeNode, cache, out ISymbol member);
			IEnumerable<IParameterSymbol> parameters = (member as IMethodSymbol)?.Parameters ?? (member as IPropertySymbol)?.Parameters ?? Enumerable.Empty<IParameterSymbol>();
			return parameters.Where(parameter => parameter.Locations.Any(location => location.IsInSource)).Select(parameter => new ArgumentInfo(parameter, false)).ToList();
		}

		/// <summary>A query's from clause (the declaration of a range variable that it introduces).</summary>
		protected abstract bool IsFromQueryClause(SyntaxNode declaration);

		/// <summary>
		/// The member's declaration (a method, accessor, constructor, expression-bodied property, ...) that holds the node,
		/// past the local functions in it, with its symbol.
		/// </summary>
		static SyntaxNode GetMemberNode(SyntaxNode node, ISymbolCache cache, out ISymbol member) {
			member = null;
			if(node == null || cache?.SemanticModel == null)
				return null;
			foreach(SyntaxNode ancestor in node.AncestorsAndSelf()) {
				ISymbol symbol = cache.SemanticModel.GetDeclaredSymbol(ancestor);
				if(symbol is INamedTypeSymbol || symbol is INamespaceSymbol)
					break;
				if((symbol is IMethodSymbol method && method.MethodKind != MethodKind.LocalFunction) || symbol is IPropertySymbol) {
					member = symbol;
					return ancestor;
				}
			}
			return null;
		}
	}
}
