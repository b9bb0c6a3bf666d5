/*
 * Supplies the Visual Basic syntax details that the shared signature-marking base class requests
 * for a parameter or an argument. Owners are found with GetParent instead of fixed parent steps.
 * Declarations are method statements, Sub New statements and property statements, and argument
 * owners are attributes, invocations and object creations. When both an invocation and an object
 * creation are found for an argument, span containment picks between them. Marked spans use Span,
 * which excludes trivia, widened to the start of the first item's line.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.VisualBasic;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System.Linq;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
	[ExportLanguageFeature]
	public class VBParameterLocationProvider : SignatureMarkingProviderBase {
		const double SignatureX = 0;
		const double SignatureY = 0;

		/// <summary>
		/// Moves the start back to the beginning of the line holding startPos and keeps endPos. For
		/// example, items from position 120 to 150 on a line starting at 100 give a span with start
		/// 100 and length 50. Callers pass Span, so the span ends at the last item's text without
		/// trailing trivia.
		/// </summary>
		TextSpan ExtendSpanIfNeeded(int startPos, int endPos) {
			int line, offset;
			TextView.TextBuffer.GetLineAndCharacterFromPosition(startPos, out line, out offset);
			int endLine, endOffset;
			TextView.TextBuffer.GetLineAndCharacterFromPosition(endPos, out endLine, out endOffset);
			startPos = TextView.TextBuffer.GetLineStartPosition(line);
			return new TextSpan(startPos, endPos - startPos);
		}
		TextSpan GetMethodHeaderSpan(MethodStatementSyntax method) {
			var parameters = method.ParameterList.Parameters;
			return ExtendSpanIfNeeded(parameters.Span.Start, parameters.Span.End);
		}
		private TextSpan GetConstructorHeaderSpan(SubNewStatementSyntax constructor) {
			var parameters = constructor.ParameterList.Parameters;
			return ExtendSpanIfNeeded(parameters.Span.Start, parameters.Span.End);
		}
		private TextSpan GetIndexerHeaderSpan(PropertyStatementSyntax indexer) {
			var parameters = indexer.ParameterList.Parameters;
			return ExtendSpanIfNeeded(parameters.Span.Start, parameters.Span.End);
		}
		private TextSpan GetMethodCallSpan(InvocationExpressionSyntax parentCall) {
			var arguments = parentCall.ArgumentList.Arguments;
			return ExtendSpanIfNeeded(arguments.Span.Start, arguments.Span.End);
		}
		private TextSpan GetObjectCreationSpan(ObjectCreationExpressionSyntax objectCreation) {
			var arguments = objectCreation.ArgumentList.Arguments;
			return ExtendSpanIfNeeded(arguments.Span.Start, arguments.Span.End);
		}
		/// <summary>
		/// First and Last throw on an empty sequence, so GetMarkingSpan calls this only after
		/// HasAttributeArguments(false) reports arguments.
		/// </summary>
		private TextSpan GetAttributeSpan(AttributeSyntax attribute) {
			var attributeArguments = attribute.GetAttributeArguments(false);
			return ExtendSpanIfNeeded(attributeArguments.First().Span.Start, attributeArguments.Last().Span.End);
		}
		/// <summary>
		/// Only a declared parameter whose owner resolves to a method symbol, such as a Sub,
		/// Function or Sub New, can force reordering, and only when HasCorrectSignature is false.
		/// Property statements resolve to property symbols and return false.
		/// </summary>
		protected override bool ForceAllowReordering() {
			if(!(ParameterOrArgument is ParameterSyntax))
				return false;
			if(!(GetTargetMethodOrPropertySymbol() is IMethodSymbol method))
				return false;
			return !method.HasCorrectSignature();
		}
		/// <summary>
		/// Returns null when there is no semantic model. Declaration owners are tried in the order
		/// method, Sub New, property, and for arguments the attribute is tried first.
		/// </summary>
		protected override ISymbol GetTargetMethodOrPropertySymbol() {
			if(Model == null)
				return null;
			if(ParameterOrArgument is ParameterSyntax) {
				var method = ParameterOrArgument?.GetParent<MethodStatementSyntax>();
				if(method != null)
					return method.GetDeclaredSymbol(Model);
				var constructor = ParameterOrArgument?.GetParent<SubNewStatementSyntax>();
				if(constructor != null)
					return constructor.GetDeclaredSymbol(Model);
				var indexer = ParameterOrArgument?.GetParent<PropertyStatementSyntax>();
				if(indexer != null)
					return indexer.GetDeclaredSymbol(Model);
			}
			if(ParameterOrArgument is ArgumentSyntax) {
				var attribute = ParameterOrArgument?.GetParent<AttributeSyntax>();
				if(attribute != null)
					return Model.GetSymbolInfo(attribute).Symbol;
				var objectCreation = ParameterOrArgument?.GetParent<ObjectCreationExpressionSyntax>();
				var invocation = ParameterOrArgument?.GetParent<InvocationExpressionSyntax>();
				// The invocation wins unless its span contains the object creation's span. For
				// Bar(New Foo(x)), when GetParent returns Bar(...) and New Foo(x), the invocation
				// contains the creation, so the creation is used. For New Foo(Bar(x)) the
				// invocation Bar(x) is used.
				if(invocation != null && (objectCreation == null || !invocation.Span.Contains(objectCreation.Span)))
					return Model.GetSymbolInfo(invocation).Symbol;
				if(objectCreation != null)
					return Model.GetSymbolInfo(objectCreation).Symbol;
			}
			return null;
		}
		/// <summary>
		/// A declared parameter resolves to its own symbol, and an argument maps through
		/// GetParameterForArgument; any other node gives null.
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
		/// Uses the same owners and the same invocation-versus-creation rule as the symbol lookup.
		/// It returns every child of the list, including the parentheses and commas; null means no
		/// supported owner was found.
		/// </summary>
		protected override ChildSyntaxList? GetSignatureNodesAndTokens() {
			if(ParameterOrArgument is ParameterSyntax) {
				var methodDeclaration = ParameterOrArgument.GetParent<MethodStatementSyntax>();
				if(methodDeclaration != null)
					return methodDeclaration.ParameterList?.ChildNodesAndTokens();
				var constructorDeclaration = ParameterOrArgument.GetParent<SubNewStatementSyntax>();
				if(constructorDeclaration != null)
					return constructorDeclaration.ParameterList?.ChildNodesAndTokens();
				var indexerDeclaration = ParameterOrArgument.GetParent<PropertyStatementSyntax>();
				if(indexerDeclaration != null)
					return indexerDeclaration.ParameterList?.ChildNodesAndTokens();
			}
			var argument = ParameterOrArgument as ArgumentSyntax;
			if(argument != null) {
				var attribute = argument.GetParent<AttributeSyntax>();
				if(attribute != null)
					return attribute.ArgumentList?.ChildNodesAndTokens();
				var objectCreation = argument.GetParent<ObjectCreationExpressionSyntax>();
				var invocation = argument.GetParent<InvocationExpressionSyntax>();
				if(invocation != null && (objectCreation == null || !invocation.Span.Contains(objectCreation.Span)))
					return invocation.ArgumentList?.ChildNodesAndTokens();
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
			if(!(child.AsNode() is ParameterSyntax parameter))
				return false;

			return true;
		}

		/// <summary>
		/// An argument whose parameter can't be resolved still counts, with relatedParameter null
		/// and hasStrongPosition false.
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
		/// Requires an enclosing attribute on top of IsArgument. A named argument such as
		/// Name:=value also counts as having a strong position.
		/// </summary>
		protected override bool IsAttributeArgument(SyntaxNodeOrToken child, out IParameterSymbol relatedParameter, out bool hasStrongPosition) {
			if(!IsArgument(child, out relatedParameter, out hasStrongPosition))
				return false;
			if(!(child.AsNode() is ArgumentSyntax argument))
				return false;
			if(argument.GetParent<AttributeSyntax>() == null)
				return false;
			hasStrongPosition = hasStrongPosition || argument.IsNamed;
			return true;
		}
		/// <summary>
		/// Only tokens can be commas, so nodes are rejected before the kind is compared.
		/// </summary>
		protected override bool IsComma(SyntaxNodeOrToken child) {
			return child.IsToken && child.AsToken().IsKind(SyntaxKind.CommaToken);
		}
		/// <summary>
		/// An attribute with no arguments skips the attribute branch and falls through to the
		/// invocation and object creation checks, which use the containment rule above.
		/// </summary>
		protected override TextSpan? GetMarkingSpan() {
			if(ParameterOrArgument is ParameterSyntax) {
				var method = ParameterOrArgument?.GetParent<MethodStatementSyntax>();
				if(method != null)
					return GetMethodHeaderSpan(method);
				var constructor = ParameterOrArgument?.GetParent<SubNewStatementSyntax>();
				if(constructor != null)
					return GetConstructorHeaderSpan(constructor);
				var indexer = ParameterOrArgument?.GetParent<PropertyStatementSyntax>();
				if(indexer != null)
					return GetIndexerHeaderSpan(indexer);
			}
			if(ParameterOrArgument is ArgumentSyntax) {
				var attribute = ParameterOrArgument?.GetParent<AttributeSyntax>();
				if(attribute != null && attribute.HasAttributeArguments(false))
					return GetAttributeSpan(attribute);
				var objectCreation = ParameterOrArgument?.GetParent<ObjectCreationExpressionSyntax>();
				var invocation = ParameterOrArgument?.GetParent<InvocationExpressionSyntax>();
				if(invocation != null && (objectCreation == null || !invocation.Span.Contains(objectCreation.Span)))
					return GetMethodCallSpan(invocation);
				if(objectCreation != null)
					return GetObjectCreationSpan(objectCreation);
			}
			return null;
		}
		/// <summary>
		/// The same text as LanguageNames.VisualBasic.
		/// </summary>
		public override string Language { get { return "Visual Basic"; } }
	}
}
