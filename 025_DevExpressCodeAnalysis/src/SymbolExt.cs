using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	public static class SymbolExt {
		static readonly SymbolDisplayFormat fullNameFormat = new SymbolDisplayFormat(
			globalNamespaceStyle: SymbolDisplayGlobalNamespaceStyle.Omitted,
			typeQualificationStyle: SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces);
		/// <summary>The dotted name with namespaces and containing types (empty for the global namespace).</summary>
		public static string GetFullName(this ISymbol symbol) {
			if(symbol == null)
				return null;
			if(symbol is INamespaceSymbol ns && ns.IsGlobalNamespace)
				return string.Empty;
			return symbol.ToDisplayString(fullNameFormat);
		}
	}

	public static class SemanticModelExt {
		static IEnumerable<INamespaceSymbol> SourceNamespaces(INamespaceSymbol parent) {
			foreach(var ns in parent.GetNamespaceMembers()) {
				if(ns.Locations.Any(l => l.IsInSource))
					yield return ns;
				foreach(var inner in SourceNamespaces(ns))
					yield return inner;
			}
		}
		/// <summary>
		/// The namespaces declared in the source of the project (its compilation's own assembly), the global one left
		/// out, outer ones before the ones they hold.
		/// </summary>
		public static IEnumerable<INamespaceSymbol> CollectTopLevelNamespaces(this SemanticModel semantic, int position, Project project) {
			var compilation = semantic?.Compilation;
			if(compilation == null)
				return Enumerable.Empty<INamespaceSymbol>();
			return SourceNamespaces(compilation.Assembly.GlobalNamespace).ToList();
		}
		/// <summary>The type of an expression (its converted type when it has no own type), or null.</summary>
		public static ITypeSymbol GetExpressionType(this SemanticModel semantic, SyntaxNode expression) {
			if(semantic == null || expression == null)
				return null;
			var info = semantic.GetTypeInfo(expression);
			return info.Type ?? info.ConvertedType;
		}
		/// <summary>The namespace of that full name declared in the project's source, or null.</summary>
		public static INamespaceSymbol FindNamespaceDeclarationByName(this SemanticModel semantic, string namespaceName, int position, Project project) {
			if(string.IsNullOrEmpty(namespaceName))
				return null;
			bool ignoreCase = project?.Language == LanguageNames.VisualBasic;
			return CollectTopLevelNamespaces(semantic, position, project)
				.FirstOrDefault(ns => string.Equals(ns.GetFullName(), namespaceName, ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal));
		}
	}
}
