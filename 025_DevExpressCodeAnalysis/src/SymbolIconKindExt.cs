using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	public static class SymbolIconKindExt {
		/// <summary>The icon of the symbol's kind as declared with that accessibility (Private_Method for a private method).</summary>
		public static IconKind GetIconKind(this ISymbol symbol, Accessibility accessibility) {
			IconKind kind = GetBaseIconKind(symbol);
			if (kind == IconKind.None || kind == IconKind.Operator)
				return kind;
			switch (accessibility) {
				case Accessibility.Protected:
				case Accessibility.ProtectedOrInternal:
				case Accessibility.ProtectedAndInternal:
					return kind + 1;
				case Accessibility.Private:
					return kind + 2;
				case Accessibility.Internal:
					return kind + 3;
				default:
					return kind;
			}
		}

		static IconKind GetBaseIconKind(ISymbol symbol) {
			switch (symbol) {
				case INamedTypeSymbol type:
					switch (type.TypeKind) {
						case TypeKind.Class: return IconKind.Class;
						case TypeKind.Struct: return IconKind.Structure;
						case TypeKind.Interface: return IconKind.Interface;
						case TypeKind.Enum: return IconKind.Enum;
						case TypeKind.Delegate: return IconKind.Delegate;
						case TypeKind.Module: return IconKind.Module;
						default: return IconKind.None;
					}
				case IMethodSymbol method:
					return method.MethodKind == MethodKind.UserDefinedOperator || method.MethodKind == MethodKind.Conversion ? IconKind.Operator : IconKind.Method;
				case IPropertySymbol _: return IconKind.Property;
				case IEventSymbol _: return IconKind.Event;
				case IFieldSymbol field: return field.IsConst ? IconKind.Constant : IconKind.Field;
				default: return IconKind.None;
			}
		}
	}
}
