using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>What kind of type a symbol is, in the same terms for C# and Visual Basic.</summary>
	public static partial class TypeSymbolExt {
		public static bool IsAnyKind(this ISymbol symbol, params SymbolKind[] kinds) {
			return symbol != null && kinds.Contains(symbol.Kind);
		}

		/// <summary>Whether the type is IEnumerable or IEnumerable&lt;T&gt;, or implements one of them (arrays and strings do).</summary>
		public static bool IsIEnumerable(this ITypeSymbol symbol) {
			return IsOrImplements(symbol, SpecialType.System_Collections_IEnumerable, SpecialType.System_Collections_Generic_IEnumerable_T);
		}

		/// <summary>Whether the type is IDictionary or IDictionary&lt;TKey, TValue&gt;, or implements one of them.</summary>
		public static bool IsIDictionary(this ITypeSymbol symbol) {
			if (symbol == null)
				return false;
			return symbol.AllInterfaces.Add(symbol as INamedTypeSymbol).Any(t => t != null && t.TypeKind == TypeKind.Interface
				&& (t.OriginalDefinition.GetFullName() == "System.Collections.IDictionary" || t.OriginalDefinition.GetFullName() == "System.Collections.Generic.IDictionary"));
		}

		/// <summary>Whether both C# and Visual Basic have a keyword for the type (object, string, the numbers, bool, char; not decimal's VB date).</summary>
		public static bool IsBuiltInTypeForAllLanguages(this ITypeSymbol symbol) {
			if (symbol == null)
				return false;
			switch (symbol.SpecialType) {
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
			}
			return false;
		}

		static bool IsOrImplements(ITypeSymbol symbol, params SpecialType[] types) {
			if (symbol == null)
				return false;
			if (types.Contains(symbol.OriginalDefinition.SpecialType))
				return true;
			return symbol.AllInterfaces.Any(i => types.Contains(i.OriginalDefinition.SpecialType));
		}
	}
}
