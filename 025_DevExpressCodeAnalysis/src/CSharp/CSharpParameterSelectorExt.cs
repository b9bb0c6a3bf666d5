using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp {
	/// <summary>C# parameters and arguments as the parameter selector reads them.</summary>
	public static class CSharpParameterSelectorExt {
		/// <summary>A <c>this</c> or <c>params</c> parameter, or <c>__arglist</c>: it can't move.</summary>
		public static bool HasStrongPosition(this ParameterSyntax parameter) {
			if(parameter == null)
				return false;
			if(parameter.Identifier.IsKind(SyntaxKind.ArgListKeyword))
				return true;
			return parameter.Modifiers.Any(m => m.IsKind(SyntaxKind.ThisKeyword) || m.IsKind(SyntaxKind.ParamsKeyword));
		}
		/// <summary>An attribute argument that sets a property or field (<c>Name = value</c>).</summary>
		public static bool IsPropertyArgument(this AttributeArgumentSyntax argument) {
			return argument?.NameEquals != null;
		}
		/// <summary>The attribute's arguments; without <paramref name="includeProperties"/>, only those that go to its constructor.</summary>
		public static IReadOnlyList<AttributeArgumentSyntax> GetAttributeArguments(this AttributeSyntax attribute, bool includeProperties = true) {
			if(attribute?.ArgumentList == null)
				return new AttributeArgumentSyntax[0];
			return attribute.ArgumentList.Arguments.Where(a => includeProperties || !a.IsPropertyArgument()).ToList();
		}
		public static bool HasAttributeArguments(this AttributeSyntax attribute, bool includeProperties = true) {
			return attribute.GetAttributeArguments(includeProperties).Count > 0;
		}
		/// <summary>The parameter of the called method, indexer or constructor that the argument binds to.</summary>
		public static IParameterSymbol GetParameterForArgument(this SemanticModel model, ArgumentSyntax argument) {
			if(!(argument?.Parent is BaseArgumentListSyntax list))
				return null;
			ISymbol called = ParameterSymbolExt.GetCalledSymbol(model, list.Parent);
			return ParameterSymbolExt.FindParameter(called.GetParameters(), argument.NameColon?.Name.Identifier.ValueText, list.Arguments.IndexOf(argument));
		}
		public static IParameterSymbol GetParameterForArgument(this ArgumentSyntax argument, SemanticModel model) {
			return model.GetParameterForArgument(argument);
		}
		/// <summary>The attribute constructor's parameter that the argument binds to; null for a property argument.</summary>
		public static IParameterSymbol GetParameterSymbol(this SemanticModel model, AttributeArgumentSyntax argument) {
			if(argument == null || argument.IsPropertyArgument() || !(argument.Parent is AttributeArgumentListSyntax list))
				return null;
			ISymbol constructor = ParameterSymbolExt.GetCalledSymbol(model, list.Parent);
			int index = list.Arguments.Where(a => !a.IsPropertyArgument()).ToList().IndexOf(argument);
			return ParameterSymbolExt.FindParameter(constructor.GetParameters(), argument.NameColon?.Name.Identifier.ValueText, index);
		}
		public static IParameterSymbol GetDeclaredSymbol(this ParameterSyntax parameter, SemanticModel model) {
			return parameter == null ? null : model?.GetDeclaredSymbol(parameter);
		}
	}
}
