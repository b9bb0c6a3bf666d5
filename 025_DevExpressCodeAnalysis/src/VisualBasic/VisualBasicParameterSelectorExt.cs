using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic {
	/// <summary>Visual Basic parameters and arguments as the parameter selector reads them.</summary>
	public static class VisualBasicParameterSelectorExt {
		/// <summary>The attribute's arguments; without <paramref name="includeNamed"/>, only the positional ones (a named one, <c>Name:=value</c>, may set a property).</summary>
		public static IReadOnlyList<ArgumentSyntax> GetAttributeArguments(this AttributeSyntax attribute, bool includeNamed = true) {
			if(attribute?.ArgumentList == null)
				return new ArgumentSyntax[0];
			return attribute.ArgumentList.Arguments.Where(a => includeNamed || !a.IsNamed).ToList();
		}
		public static bool HasAttributeArguments(this AttributeSyntax attribute, bool includeNamed = true) {
			return attribute.GetAttributeArguments(includeNamed).Count > 0;
		}
		/// <summary>The parameter of the called method, property or constructor that the argument binds to.</summary>
		public static IParameterSymbol GetParameterForArgument(this ArgumentSyntax argument, SemanticModel model) {
			if(!(argument?.Parent is ArgumentListSyntax list))
				return null;
			ISymbol called = ParameterSymbolExt.GetCalledSymbol(model, list.Parent);
			string name = (argument as SimpleArgumentSyntax)?.NameColonEquals?.Name.Identifier.ValueText;
			return ParameterSymbolExt.FindParameter(called.GetParameters(), name, list.Arguments.IndexOf(argument));
		}
		public static IParameterSymbol GetDeclaredSymbol(this ParameterSyntax parameter, SemanticModel model) {
			return parameter == null ? null : model?.GetDeclaredSymbol(parameter);
		}
	}
}
