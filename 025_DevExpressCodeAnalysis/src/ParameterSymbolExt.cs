using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>The order rules of parameters that the parameter selector keeps when it moves one.</summary>
	public static class ParameterSymbolExt {
		/// <summary>The first parameter of an extension method in its declared (unreduced) form.</summary>
		static bool IsThisParameter(IParameterSymbol parameter) {
			return parameter.Ordinal == 0 && parameter.ContainingSymbol is IMethodSymbol method && method.IsExtensionMethod && method.ReducedFrom == null;
		}
		/// <summary>
		/// A parameter that must stay where it is: the <c>this</c> parameter of an extension method (first) and a
		/// <c>params</c> array (last).
		/// </summary>
		public static bool ParameterHasStrongPosition(this IParameterSymbol parameter) {
			return parameter != null && (parameter.IsParams || IsThisParameter(parameter));
		}
		/// <summary>
		/// Whether two parameters can trade places and leave a valid signature: neither has a strong position, and both
		/// are optional or both required (optional parameters follow the required ones).
		/// </summary>
		public static bool CanReorderWith(this IParameterSymbol parameter, IParameterSymbol other) {
			if(parameter == null || other == null)
				return false;
			if(parameter.ParameterHasStrongPosition() || other.ParameterHasStrongPosition())
				return false;
			return parameter.IsOptional == other.IsOptional;
		}
		/// <summary>
		/// Whether the method's parameters are in an order the compiler accepts: no required parameter after an optional
		/// one, a <c>params</c> array only last.
		/// </summary>
		public static bool HasCorrectSignature(this IMethodSymbol method) {
			if(method == null)
				return false;
			ImmutableArray<IParameterSymbol> parameters = method.Parameters;
			bool optionalSeen = false;
			for(int i = 0; i < parameters.Length; i++) {
				IParameterSymbol parameter = parameters[i];
				if(parameter.IsParams) {
					if(i != parameters.Length - 1)
						return false;
					continue;
				}
				if(parameter.IsOptional)
					optionalSeen = true;
				else if(optionalSeen)
					return false;
			}
			return true;
		}
		/// <summary>The parameters of a method or property (an indexer's); null for any other symbol.</summary>
		public static IEnumerable<IParameterSymbol> GetParameters(this ISymbol symbol) {
			if(symbol is IMethodSymbol method)
				return method.Parameters;
			if(symbol is IPropertySymbol property)
				return property.Parameters;
			return null;
		}
		/// <summary>
		/// The parameter an argument binds to among <paramref name="parameters"/>: by name when it names one, else by its
		/// position (an argument past the last parameter goes to a <c>params</c> array).
		/// </summary>
		internal static IParameterSymbol FindParameter(IEnumerable<IParameterSymbol> parameters, string name, int index) {
			if(parameters == null || index < 0)
				return null;
			IParameterSymbol[] list = parameters.ToArray();
			if(!string.IsNullOrEmpty(name))
				return list.FirstOrDefault(p => p.Name == name);
			if(index < list.Length)
				return list[index];
			if(list.Length > 0 && list[list.Length - 1].IsParams)
				return list[list.Length - 1];
			return null;
		}
		/// <summary>The method or property a call binds to (the one candidate where it doesn't bind).</summary>
		internal static ISymbol GetCalledSymbol(SemanticModel model, SyntaxNode call) {
			if(model == null || call == null)
				return null;
			SymbolInfo info = model.GetSymbolInfo(call);
			if(info.Symbol != null)
				return info.Symbol;
			return info.CandidateSymbols.Length == 1 ? info.CandidateSymbols[0] : null;
		}
	}
}
