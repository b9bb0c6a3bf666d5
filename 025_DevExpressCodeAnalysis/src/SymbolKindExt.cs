using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>What kind of name a symbol is, as the active-context queries ask.</summary>
	public static class SymbolKindExt {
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
