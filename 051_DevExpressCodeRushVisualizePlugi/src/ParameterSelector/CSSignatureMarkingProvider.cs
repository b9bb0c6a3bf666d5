/*
 * Provides C# syntax and semantic data for marking the signature around the current parameter or
 * argument held in ParameterOrArgument. The base class reads the surrounding list through
 * GetSignatureNodesAndTokens and sorts each child with IsParameter, IsArgument,
 * IsAttributeArgument and IsComma. GetMarkingSpan picks the text region to highlight for the same
 * kinds of construct. Parameter and argument symbols are resolved through the shared semantic
 * Model. The supported constructs are method, constructor and indexer declarations, invocations,
 * object creations, element accesses, constructor initializers and attributes.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeRush.Core;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using System.Linq;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector
{
    public class CSSignatureMarkingProvider : SignatureMarkingProviderBase
    {
        private const double SignatureX = 0.0;
        private const double SignatureY = 0.0;
        /// <summary>
        /// Widens a span so it starts at the beginning of the line holding startPos, while the end
        /// stays at endPos. For example, a parameter list starting at column 20 of a line beginning
        /// at position 100 and ending at position 150 gives the span (100, 50).
        /// </summary>
        private TextSpan ExtendSpanIfNeeded(int startPos, int endPos)
        {
            int startLine;
            int endLine;
            int startOffset;
            int endOffset;
            TextView.TextBuffer.GetLineAndCharacterFromPosition(startPos, out startLine, out startOffset);
            TextView.TextBuffer.GetLineAndCharacterFromPosition(endPos, out endLine, out endOffset);
            startPos = TextView.TextBuffer.GetLineStartPosition(startLine);
            return new TextSpan(startPos, endPos - startPos);
        }
        /// <summary>
        /// The span of the separated parameter list runs from the first parameter to the end of the
        /// last one. It covers the commas between them but not the parentheses.
        /// </summary>
        private TextSpan GetMethodHeaderSpan(MethodDeclarationSyntax method)
        {
            var parameters = method.ParameterList.Parameters;
            return ExtendSpanIfNeeded(parameters.Span.Start, parameters.Span.End);
        }
        private TextSpan GetConstructorHeaderSpan(ConstructorDeclarationSyntax constructor)
        {
            var parameters = constructor.ParameterList.Parameters;
            return ExtendSpanIfNeeded(parameters.Span.Start, parameters.Span.End);
        }
        private TextSpan GetIndexerHeaderSpan(IndexerDeclarationSyntax indexer)
        {
            var parameters = indexer.ParameterList.Parameters;
            return ExtendSpanIfNeeded(parameters.Span.Start, parameters.Span.End);
        }
        private TextSpan GetMethodCallSpan(InvocationExpressionSyntax parentCall)
        {
            var arguments = parentCall.ArgumentList.Arguments;
            return ExtendSpanIfNeeded(arguments.Span.Start, arguments.Span.End);
        }
        private TextSpan GetElementAccessSpan(ElementAccessExpressionSyntax elementAccess)
        {
            var arguments = elementAccess.ArgumentList.Arguments;
            return ExtendSpanIfNeeded(arguments.Span.Start, arguments.Span.End);
        }
        private TextSpan GetObjectCreationSpan(ObjectCreationExpressionSyntax objectCreation)
        {
            var arguments = objectCreation.ArgumentList.Arguments;
            return ExtendSpanIfNeeded(arguments.Span.Start, arguments.Span.End);
        }
        private TextSpan GetConstructorInitializerSpan(ConstructorInitializerSyntax constructorInitializer)
        {
            var arguments = constructorInitializer.ArgumentList.Arguments;
            return ExtendSpanIfNeeded(arguments.Span.Start, arguments.Span.End);
        }
        /// <summary>
        /// Calls First and Last, which throw on an empty sequence. GetMarkingSpan therefore calls
        /// this only after HasAttributeArguments has passed.
        /// </summary>
        private TextSpan GetAttributeSpan(AttributeSyntax attribute)
        {
            var arguments = attribute.GetAttributeArguments();
            return ExtendSpanIfNeeded(arguments.First().SpanStart, arguments.Last().Span.End);
        }
        protected override bool ForceAllowReordering()
        {
            // NOTE: For constructor / method declarations we cannot understand whether we have sort of correct signature.
            //       For example, code
            //       public Customer(int id, string firstName, string lastName) 
            //       POSSIBLY has sort of correct signature (m.b. constructor contains some validation logic, etc.)
            //       In such a case we just have to restrict reordering.
            var methodOrProperty = ParameterOrArgument as ParameterSyntax;
            // Only declared parameters can force reordering. For arguments and attribute arguments
            // this returns false.
            if (methodOrProperty == null)
                return false;
            var targetMethodSymbol = GetTargetMethodOrPropertySymbol() as IMethodSymbol;
            if (targetMethodSymbol == null)
                return false;
            // Returns true only when the target is a method symbol whose signature is not judged
            // correct by HasCorrectSignature.
            return !targetMethodSymbol.HasCorrectSignature();
        }
        protected override ISymbol GetTargetMethodOrPropertySymbol()
        {
            // Yields null when nothing is selected, so callers must handle a missing symbol.
            return ParameterOrArgument?.GetDeclarationForArgumentOrParameter(Model);
        }
        /// <summary>
        /// Resolves the parameter symbol in a different way for each of the three kinds of selected
        /// node. Any other node yields null.
        /// </summary>
        protected override IParameterSymbol GetTargetParameterSymbol()
        {
            var parameter = ParameterOrArgument as ParameterSyntax;
            if (parameter != null)
                return Model.GetDeclaredSymbol(parameter);
            var argument = ParameterOrArgument as ArgumentSyntax;
            if (argument != null)
                return Model.GetParameterForArgument(argument);
            var attributeArgument = ParameterOrArgument as AttributeArgumentSyntax;
            if (attributeArgument != null)
                return Model.GetParameterSymbol(attributeArgument);
            return null;
        }
        protected override ChildSyntaxList? GetSignatureNodesAndTokens()
        {
            if (ParameterOrArgument is ParameterSyntax)
            {
                var methodDeclaration = ParameterOrArgument.GetParent<MethodDeclarationSyntax>();
                // The Contains check makes sure the parameter belongs directly to this list. For a
                // lambda parameter inside a method body, the enclosing method does not list it, so
                // the search moves on to constructors and indexers and may end with null.
                if (methodDeclaration != null && methodDeclaration.ParameterList != null && methodDeclaration.ParameterList.Parameters.Contains((ParameterSyntax)ParameterOrArgument))
                    return methodDeclaration.ParameterList.ChildNodesAndTokens();
                var constructorDeclaration = ParameterOrArgument?.GetParent<ConstructorDeclarationSyntax>();
                if (constructorDeclaration != null && constructorDeclaration.ParameterList != null && constructorDeclaration.ParameterList.Parameters.Contains((ParameterSyntax)ParameterOrArgument))
                    return constructorDeclaration.ParameterList.ChildNodesAndTokens();
                var indexerDeclaration = ParameterOrArgument?.GetParent<IndexerDeclarationSyntax>();
                if (indexerDeclaration != null && indexerDeclaration.ParameterList != null && indexerDeclaration.ParameterList.Parameters.Contains((ParameterSyntax)ParameterOrArgument))
                    return indexerDeclaration.ParameterList.ChildNodesAndTokens();
            }
            var argument = ParameterOrArgument as ArgumentSyntax;
            if (argument != null)
            {
                // The nearest enclosing construct wins. An invocation is tried before object
                // creation, element access and constructor initializer. Only the invocation is
                // checked to hold the argument directly.
                var methodCall = argument.GetParent<InvocationExpressionSyntax>();
                if (methodCall != null && methodCall.ArgumentList != null && methodCall.ArgumentList.Arguments.Contains(argument))
                    return methodCall.ArgumentList.ChildNodesAndTokens();
                var objectCreation = argument.GetParent<ObjectCreationExpressionSyntax>();
                // For object creation with only an initializer, such as new T { X = 1 },
                // ArgumentList is null and the result is null.
                if (objectCreation != null)
                    return objectCreation.ArgumentList?.ChildNodesAndTokens();
                var elementAccess = ParameterOrArgument?.GetParent<ElementAccessExpressionSyntax>();
                if (elementAccess != null)
                    return elementAccess.ArgumentList?.ChildNodesAndTokens();
                var constructorInitializer = argument.GetParentOrSelf<ConstructorInitializerSyntax>();
                if (constructorInitializer != null)
                    return constructorInitializer.ArgumentList?.ChildNodesAndTokens();
            }
            var attributeArgument = ParameterOrArgument as AttributeArgumentSyntax;
            if (attributeArgument != null)
            {
                // Only attributes that have arguments supply a list, so an attribute without
                // parentheses yields null.
                var attribute = attributeArgument.GetParent<AttributeSyntax>();
                if (attribute != null && attribute.HasAttributeArguments())
                    return attribute.ArgumentList.ChildNodesAndTokens();
            }
            return null;
        }
        protected override bool IsParameter(SyntaxNodeOrToken child, out bool hasStrongPosition)
        {
            // Tokens such as parentheses and commas are not parameters and keep a weak position.
            hasStrongPosition = false;
            if (!child.IsNode)
                return false;
            var parameter = child.AsNode() as ParameterSyntax;
            if (parameter == null)
                return false;
            hasStrongPosition = parameter.HasStrongPosition();
            return true;
        }
        protected override bool IsArgument(SyntaxNodeOrToken child, out IParameterSymbol relatedParameter, out bool hasStrongPosition)
        {
            // An argument whose parameter cannot be resolved still counts as an argument, but it
            // keeps hasStrongPosition false.
            relatedParameter = null;
            hasStrongPosition = false;
            if (!child.IsNode)
                return false;
            var argument = child.AsNode() as ArgumentSyntax;
            if (argument == null)
                return false;
            relatedParameter = Model.GetParameterForArgument(argument);
            if (relatedParameter != null)
                hasStrongPosition = relatedParameter.ParameterHasStrongPosition();
            return true;
        }
        protected override bool IsAttributeArgument(SyntaxNodeOrToken child, out IParameterSymbol relatedParameter, out bool hasStrongPosition)
        {
            relatedParameter = null;
            hasStrongPosition = false;
            if (!child.IsNode)
                return false;
            var attributeArgument = child.AsNode() as AttributeArgumentSyntax;
            if (attributeArgument == null)
                return false;
            // A property-style argument such as Name = value is always strong. A constructor
            // argument becomes strong when its resolved parameter reports a strong position.
            hasStrongPosition = attributeArgument.IsPropertyArgument();
            relatedParameter = Model.GetParameterSymbol(attributeArgument);
            if (relatedParameter != null)
                hasStrongPosition |= relatedParameter.ParameterHasStrongPosition();
            return true;
        }
        protected override bool IsComma(SyntaxNodeOrToken child)
        {
            // Commas are the separators the base class uses between items of the list.
            return child.IsToken && child.AsToken().IsKind(SyntaxKind.CommaToken);
        }
        /// <summary>
        /// Mirrors GetSignatureNodesAndTokens, but the membership tests differ. For method,
        /// constructor and indexer declarations and for object creation, the nearest enclosing node
        /// is used without checking that it lists the selected element. For invocation, element
        /// access and constructor initializer, the argument must be in the list directly. The
        /// result is the widened span from ExtendSpanIfNeeded.
        /// </summary>
        protected override TextSpan? GetMarkingSpan()
        {
            if (ParameterOrArgument is ParameterSyntax)
            {
                var methodDeclaration = ParameterOrArgument?.GetParent<MethodDeclarationSyntax>();
                if (methodDeclaration != null)
                    return GetMethodHeaderSpan(methodDeclaration);
                var constructorDeclaration = ParameterOrArgument?.GetParent<ConstructorDeclarationSyntax>();
                if (constructorDeclaration != null)
                    return GetConstructorHeaderSpan(constructorDeclaration);
                var indexerDeclaration = ParameterOrArgument?.GetParent<IndexerDeclarationSyntax>();
                if (indexerDeclaration != null)
                    return GetIndexerHeaderSpan(indexerDeclaration);
            }
            var argument = ParameterOrArgument as ArgumentSyntax;
            if (argument != null)
            {
                // The invocation check comes first. An argument nested in a call that is itself an
                // argument of a constructor is therefore matched to the inner call.
                var methodCall = ParameterOrArgument?.GetParent<InvocationExpressionSyntax>();
                if (methodCall != null && methodCall.ArgumentList != null && methodCall.ArgumentList.Arguments.Contains(argument))
                    return GetMethodCallSpan(methodCall);
                var objectCreation = ParameterOrArgument?.GetParent<ObjectCreationExpressionSyntax>();
                if (objectCreation != null)
                    return GetObjectCreationSpan(objectCreation);
                var elementAccess = ParameterOrArgument?.GetParent<ElementAccessExpressionSyntax>();
                if (elementAccess != null && elementAccess.ArgumentList != null)
                {
                    // If the argument is not held directly by the element access, the search
                    // continues to the constructor initializer and may end with null.
                    if (elementAccess.ArgumentList.Arguments.Contains(argument))
                        return GetElementAccessSpan(elementAccess);
                }
                var constructorInitializer = ParameterOrArgument?.GetParentOrSelf<ConstructorInitializerSyntax>();
                if (constructorInitializer != null && constructorInitializer.ArgumentList != null)
                {
                    if (constructorInitializer.ArgumentList.Arguments.Contains(argument))
                        return GetConstructorInitializerSpan(constructorInitializer);
                }

            }
            var attributeArgument = ParameterOrArgument as AttributeArgumentSyntax;
            // Property-style attribute arguments get no marking span, so null is returned for
            // them.
            if (attributeArgument != null && !attributeArgument.IsPropertyArgument())
            {
                var attribute = attributeArgument.GetParent<AttributeSyntax>();
                if (attribute != null && attribute.HasAttributeArguments())
                    return GetAttributeSpan(attribute);
            }
            return null;
        }
        /// <summary>
        /// Identifies which language this provider serves.
        /// </summary>
        public override string Language { get { return "C#"; } }
    }
}
