using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>What kind of name a symbol is, as the active-context queries ask.</summary>
	public static class SymbolKindExt {
		/// <summary>Whether the type has a keyword of its own in every language of the engine (int, string, object, ...).</summary>
		public static bool IsBuiltInTypeForAllLanguages(this ITypeSymbol type) {
			if(type == null)
				return false;
			switch(type.SpecialType) {
				case SpecialType.System_Object:
				case SpecialType.System_Boolean:
				case SpecialType.System_Char:
				case SpecialType.System_SByte:
				case SpecialType.System_Byte:
				case SpecialType.System_Int16:
				case SpecialType.System_UInt16:
				case SpecialType.System_Int32:
				case SpecialType.System_UInt32:
				case SpecialType.System_Int64:
				case SpecialType.System_UInt64:
				case SpecialType.System_Decimal:
				case SpecialType.System_Single:
				case SpecialType.System_Double:
				case SpecialType.System_String:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Whether the symbol names something declared: in the solution's source, or also in a referenced assembly when
		/// <paramref name="canBeInAssembly"/> is set.
		/// </summary>
		public static bool IsDeclaredIdentifier(this ISymbol symbol, bool canBeInAssembly) {
			if(symbol == null)
				return false;
			return canBeInAssembly || symbol.Locations.Any(l => l.IsInSource);
		}
	}
}
