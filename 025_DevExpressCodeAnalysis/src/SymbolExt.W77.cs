using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	public static partial class SymbolExt {
		/// <summary>Whether the property stands for a declaration that didn't resolve: its type is an error type.</summary>
		public static bool IsErrorPropertySymbol(this IPropertySymbol property) {
			return property?.Type?.TypeKind == TypeKind.Error;
		}
	}
}
