/*
 * Supplies the C# syntax details that the shared signature-marking base class requests when the
 * parameter selector starts on a parameter or an argument. Each override starts from
 * ParameterOrArgument and first decides whether it is a declared parameter of a method,
 * constructor or indexer, or an argument of an attribute, invocation or object creation. It
 * reaches the owning node through the parent's parent or through GetParent. From that owner it
 * resolves symbols through Model, returns the list's children, classifies them, and computes the
 * span to mark, which starts at the beginning of the line holding the first item.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using System.Linq;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
	[ExportLanguageFeature]
	public class CSParameterLocationProvider : SignatureMarkingProviderBase {
		const double SignatureX = 0;
		const double SignatureY = 0;


		/// <summary>
		/// Widens the span to the left so that it begins at the start of the line holding startPos,
		/// and keeps endPos as the end. For example, items from position 120 to 150 on a line
		/// starting at 100 give a span with start 100 and length 50. Callers pass the list's
		/// FullSpan, so leading and trailing trivia of the items are included.
		/// </summary>
		TextSpan ExtendSpanIfNeeded(int startPos, int endPos) {
			int line, offset;
			TextView.TextBuffer.GetLineAndCharacterFromPosition(startPos, out line, out offset);
			int endLine, endOffset;
			TextView.TextBuffer.GetLineAndCharacterFromPosition(endPos, out endLine, out endOffset);
			startPos = TextView.TextBuffer.GetLineStartPosition(line);
			return new TextSpan(startPos, endPos - startPos);
		}
		TextSpan GetMethodHeaderSpan(MethodDeclarationSyntax method) {
			var parameters = method.ParameterList.Parameters;
			return ExtendSpanIfNeeded(parameters.FullSpan.Start, parameters.FullSpan.End);
		}
		private TextSpan GetConstructorHeaderSpan(ConstructorDeclarationSyntax constructor) {
			var parameters = constructor.ParameterList.Parameters;
			return ExtendSpanIfNeeded(parameters.FullSpan.Start, parameters.FullSpan.End);
		}
		private TextSpan GetIndexerHeaderSpan(IndexerDeclarationSyntax indexer) {
			var parameters = indexer.ParameterList.Parameters;
			return ExtendSpanIfNeeded(parameters.FullSpan.Start, parameters.FullSpan.End);
		}
		private TextSpan GetMethodCallSpan(InvocationExpressionSyntax parentCall) {
			var arguments = parentCall.ArgumentList.Arguments;
			return ExtendSpanIfNeeded(arguments.FullSpan.Start, arguments.FullSpan.End);
		}
		private TextSpan GetObjectCreationSpan(ObjectCreationExpressionSyntax objectCreation) {
			var arguments = objectCreation.ArgumentList.Arguments;
			return ExtendSpanIfNeeded(arguments.FullSpan.Start, arguments.FullSpan.End);
		}
		/// <summary>
		/// First and Last throw on an empty sequence, so GetMarkingSpan calls this only after
		/// HasAttributeArguments(false) reports arguments.
		/// </summary>
		private TextSpan GetAttributeSpan(AttributeSyntax attribute) {
			var attributeArguments = attribute.GetAttributeArguments(false);
			return ExtendSpanIfNeeded(attributeArguments.First().FullSpan.Start, attributeArguments.Last().FullSpan.End);
		}
		/// <summary>
		/// Only a declared parameter whose owner resolves to a method symbol can force reordering,
		/// and it does so when HasCorrectSignature is false. Methods and constructors qualify.
		/// Indexers resolve to property symbols and return false, as do arguments and unresolved
		/// owners.
		/// </summary>
		protected override bool ForceAllowReordering() {
			if(!(ParameterOrArgument is ParameterSyntax))
				return false;
			if(!(GetTargetMethodOrPropertySymbol() is IMethodSymbol method))
				return false;
			return !method.HasCorrectSignature();
		}
		/// <summary>
		/// Returns null when there is no semantic model. A parameter's parent is its parameter
		/// list, and that list's parent is the declaration, so Parent.Parent is tested against each
		/// declaration kind in turn. For arguments, the enclosing attribute is tried before the
		/// invocation or object creation that owns the argument list. An unresolved symbol comes
		/// back as null.
		/// </summary>
		protected override ISymbol GetTargetMethodOrPropertySymbol() {
			if(Model == null)
				return null;
			if(ParameterOrArgument is ParameterSyntax) {
				var method = ParameterOrArgument?.Parent?.Parent as MethodDeclarationSyntax;
				if(method != null)
					return method.GetDeclaredSymbol(Model);
				var constructor = ParameterOrArgument?.Parent?.Parent as ConstructorDeclarationSyntax;
				if(constructor != null)
					return constructor.GetDeclaredSymbol(Model);
				var indexer = ParameterOrArgument?.Parent?.Parent as IndexerDeclarationSyntax;
				if(indexer != null)
					return indexer.GetDeclaredSymbol(Model);
			}
			if(ParameterOrArgument is ArgumentSyntax) {
				var attribute = ParameterOrArgument?.GetParent<AttributeSyntax>();
				if(attribute != null)
					return Model.GetSymbolInfo(attribute).Symbol;
				var invocation = ParameterOrArgument?.Parent?.Parent as InvocationExpressionSyntax;
				if(invocation != null)
					return Model.GetSymbolInfo(invocation).Symbol;
				var objectCreation = ParameterOrArgument?.Parent?.Parent as ObjectCreationExpressionSyntax;
				if(objectCreation != null)
					return Model.GetSymbolInfo(objectCreation).Symbol;
			}
			return null;
		}
		/// <summary>
		/// A declared parameter resolves to its own symbol, and an argument maps through
		/// GetParameterForArgument to the parameter it fills; any other node gives null.
		/// </summary>
		protected override IParameterSymbol GetTargetParameterSymbol() {
			var parameter = ParameterOrArgument as ParameterSyntax;
			if(parameter != null)
				return parameter.GetDeclaredSymbol(Model);
			var argument = ParameterOrArgument as ArgumentSyntax;
			if(argument != null)
				return argument.GetParameterForArgument(Model);
			return null;
		}
		/// <summary>
		/// Uses the same owner dispatch as GetTargetMethodOrPropertySymbol and returns every child
		/// of the list. That includes the opening and closing parenthesis or bracket tokens and the
		/// separating commas as well as the items. Null means no supported owner was found.
		/// </summary>
		protected override ChildSyntaxList? GetSignatureNodesAndTokens() {
			if(ParameterOrArgument is ParameterSyntax) {
				var methodDeclaration = ParameterOrArgument.Parent?.Parent as MethodDeclarationSyntax;
				if(methodDeclaration != null)
					return methodDeclaration.ParameterList?.ChildNodesAndTokens();
				var constructorDeclaration = ParameterOrArgument.Parent?.Parent as ConstructorDeclarationSyntax;
				if(constructorDeclaration != null)
					return constructorDeclaration.ParameterList?.ChildNodesAndTokens();
				var indexerDeclaration = ParameterOrArgument.Parent?.Parent as IndexerDeclarationSyntax;
				if(indexerDeclaration != null)
					return indexerDeclaration.ParameterList?.ChildNodesAndTokens();
			}
			var argument = ParameterOrArgument as ArgumentSyntax;
			if(argument != null) {
				var attribute = argument.GetParent<AttributeSyntax>();
				if(attribute != null)
					return attribute.ArgumentList?.ChildNodesAndTokens();
				var invocation = argument.Parent?.Parent as InvocationExpressionSyntax;
				if(invocation != null)
					return invocation.ArgumentList?.ChildNodesAndTokens();
				var objectCreation = argument.Parent?.Parent as ObjectCreationExpressionSyntax;
				if(objectCreation != null)
					return objectCreation.ArgumentList?.ChildNodesAndTokens();
			}
			return null;
		}
		/// <summary>
		/// Any ParameterSyntax node counts, and a declared parameter never reports a strong
		/// position here.
		/// </summary>
		protected override bool IsParameter(SyntaxNodeOrToken child, out bool hasStrongPosition) {
			hasStrongPosition = false;
			if(!child.IsNode)
				return false;
			if(!(child.AsNode() is ParameterSyntax parameter)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// A child counts as an argument even when its parameter can't be resolved. In that case
		/// relatedParameter stays null and hasStrongPosition stays false, because only a resolved
		/// parameter is asked about its position.
		/// </summary>
		protected override bool IsArgument(SyntaxNodeOrToken child, out IParameterSymbol relatedParameter, out bool hasStrongPosition) {
			relatedParameter = null;
			hasStrongPosition = false;
			if(!child.IsNode)
				return false;
			if(!(child.AsNode() is ArgumentSyntax argument))
				return false;
			relatedParameter = argument.GetParameterForArgument(Model);
			if(relatedParameter != null)
				hasStrongPosition = relatedParameter.ParameterHasStrongPosition();
			return true;
		}
		/// <summary>
		/// Builds on IsArgument and also requires an enclosing attribute. A named argument such as
		/// Name: value also counts as having a strong position, whatever its parameter reports.
		/// </summary>
		protected override bool IsAttributeArgument(SyntaxNodeOrToken child, out IParameterSymbol relatedParameter, out bool hasStrongPosition) {
			if(!IsArgument(child, out relatedParameter, out hasStrongPosition))
				return false;
			if(!(child.AsNode() is ArgumentSyntax argument))
				return false;
			if(argument.GetParent<AttributeSyntax>() == null)
				return false;
			hasStrongPosition = hasStrongPosition || argument.NameColon != null;
			return true;
		}
		/// <summary>
		/// IsKind compares the kind of either a node or a token, so no IsToken test is needed
		/// before matching CommaToken.
		/// </summary>
		protected override bool IsComma(SyntaxNodeOrToken child) {
			return child.IsKind(SyntaxKind.CommaToken);
		}
		/// <summary>
		/// Uses the same dispatch as the symbol lookup. An attribute with no arguments skips the
		/// attribute branch and falls through to the invocation and object creation checks, and the
		/// method ends with null.
		/// </summary>
		protected override TextSpan? GetMarkingSpan() {
			if(ParameterOrArgument is ParameterSyntax) {
				var method = ParameterOrArgument?.Parent?.Parent as MethodDeclarationSyntax;
				if(method != null)
					return GetMethodHeaderSpan(method);
				var constructor = ParameterOrArgument?.Parent?.Parent as ConstructorDeclarationSyntax;
				if(constructor != null)
					return GetConstructorHeaderSpan(constructor);
				var indexer = ParameterOrArgument?.Parent?.Parent as IndexerDeclarationSyntax;
				if(indexer != null)
					return GetIndexerHeaderSpan(indexer);
			}
			if(ParameterOrArgument is ArgumentSyntax) {
				var attribute = ParameterOrArgument?.GetParent<AttributeSyntax>();
				if(attribute != null && attribute.HasAttributeArguments(false))
					return GetAttributeSpan(attribute);
				var invocation = ParameterOrArgument?.Parent?.Parent as InvocationExpressionSyntax;
				if(invocation != null)
					return GetMethodCallSpan(invocation);
				var objectCreation = ParameterOrArgument?.Parent?.Parent as ObjectCreationExpressionSyntax;
				if(objectCreation != null)
					return GetObjectCreationSpan(objectCreation);
			}
			return null;
		}

		public override string Language { get { return LanguageNames.CSharp; } }
	}
}
