using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	public static partial class SymbolExt {
		/// <summary>
		/// The dotted name with namespaces and containing types, with the type arguments of a generic type when asked
		/// ("System.Nullable&lt;System.Windows.Media.Color&gt;"), and with the language's short forms (keywords, "T?")
		/// only when asked.
		/// </summary>
		public static string GetFullName(this ISymbol symbol, bool includeTypeArguments, bool useShortForms) {
			if(symbol == null)
				return null;
			if(symbol is INamespaceSymbol ns && ns.IsGlobalNamespace)
				return string.Empty;
			var format = new SymbolDisplayFormat(
				globalNamespaceStyle: SymbolDisplayGlobalNamespaceStyle.Omitted,
				typeQualificationStyle: SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces,
				genericsOptions: includeTypeArguments ? SymbolDisplayGenericsOptions.IncludeTypeParameters : SymbolDisplayGenericsOptions.None,
				miscellaneousOptions: useShortForms ? SymbolDisplayMiscellaneousOptions.UseSpecialTypes : SymbolDisplayMiscellaneousOptions.ExpandNullable);
			return symbol.ToDisplayString(format);
		}

		/// <summary>Whether the property stands for a declaration that didn't resolve: its type is an error type.</summary>
		public static bool IsErrorPropertySymbol(this IPropertySymbol property) {
			return property?.Type?.TypeKind == TypeKind.Error;
		}
	}
}
