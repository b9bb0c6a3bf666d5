using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis {
	public static partial class SymbolExt {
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
		/// <summary>The type of the value a symbol stands for (a method's return type), or null.</summary>
		public static ITypeSymbol GetSymbolType(this ISymbol symbol) {
			switch(symbol) {
				case IPropertySymbol property: return property.Type;
				case IFieldSymbol field: return field.Type;
				case ILocalSymbol local: return local.Type;
				case IParameterSymbol parameter: return parameter.Type;
				case IEventSymbol @event: return @event.Type;
				case IMethodSymbol method: return method.ReturnType;
				case ITypeSymbol type: return type;
				default: return null;
			}
		}
		/// <summary>Whether no declaration of the symbol is in source (it comes from a referenced assembly).</summary>
		public static bool IsDeclaredInMetadata(this ISymbol symbol) {
			return symbol != null && !symbol.Locations.Any(l => l.IsInSource);
		}
		/// <summary>Whether the type, or one of its base types, has that full name.</summary>
		public static bool Is(this ITypeSymbol type, string fullName) {
			for(var current = type; current != null; current = current.BaseType)
				if(current.GetFullName() == fullName)
					return true;
			return false;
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
		public static bool IsInTree(this SemanticModel semantic, SyntaxNode node) => node != null && semantic?.SyntaxTree == node.SyntaxTree;

		/// <summary>
		/// A local's name made from the given one that clashes with no symbol seen at the position, no name declared
		/// in the span (the method) and none of the names already taken: the name itself, else the name with the
		/// first free number after it (name1, name2, ...).
		/// </summary>
		public static string GetUniqueLocalName(this SemanticModel semantic, TextSpan span, int position, string name, ImmutableHashSet<string> used = null) {
			if(semantic == null || string.IsNullOrEmpty(name))
				return name;
			var taken = new HashSet<string>(semantic.LookupSymbols(position).Select(s => s.Name));
			var root = semantic.SyntaxTree.GetRoot();
			if(span.Length > 0 && span.End <= root.FullSpan.End)
				foreach(var node in root.FindNode(span).DescendantNodesAndSelf()) {
					var declared = semantic.GetDeclaredSymbol(node);
					if(declared != null)
						taken.Add(declared.Name);
				}
			if(used != null)
				taken.UnionWith(used);
			if(!taken.Contains(name))
				return name;
			for(int i = 1; ; i++)
				if(!taken.Contains(name + i))
					return name + i;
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
