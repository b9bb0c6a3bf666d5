using DevExpress.CodeAnalysis.Metadata;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Navigation {
	/// <summary>
	/// A symbol of a referenced assembly: listed under its assembly, namespace and type, at the place of its
	/// declaration in the document the generator makes for it (its decompiled source).
	/// </summary>
	public class AssemblyLocationInfo : LocationInfoBase, ISymbolLocationInfo {
		public IconKind IconKind { get; private set; }
		public ISymbol Symbol { get; private set; }
		public ISymbolDocumentGenerator Generator { get; private set; }

		public static AssemblyLocationInfo CreateFromSymbol(IconKind iconKind, ISymbol symbol, ISymbolDocumentGenerator generator) {
			if (symbol == null)
				return null;
			INamedTypeSymbol type = symbol as INamedTypeSymbol ?? symbol.ContainingType;
			INamespaceSymbol containing = type?.ContainingNamespace ?? symbol as INamespaceSymbol;
			var info = new AssemblyLocationInfo {
				IconKind = iconKind,
				Symbol = symbol,
				Generator = generator,
				ProjectName = symbol.ContainingAssembly?.Name,
				NamespaceName = containing == null || containing.IsGlobalNamespace ? null : containing.ToDisplayString(),
				TypeName = type?.ToDisplayString(SymbolDisplayFormat.MinimallyQualifiedFormat),
				MemberName = symbol is INamedTypeSymbol ? null : symbol.Name,
				LineText = symbol.ToDisplayString()
			};
			return info;
		}
		/// <summary>The symbol's document from the generator (with or without bodies) and its span there.</summary>
		public Document GenerateDocument(bool withBody, out TextSpan span) {
			span = default(TextSpan);
			return Generator?.GenerateDocument(Symbol, withBody, out span);
		}
	}
}
