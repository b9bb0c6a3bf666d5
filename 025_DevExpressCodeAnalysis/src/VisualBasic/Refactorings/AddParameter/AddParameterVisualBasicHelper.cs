/*
 * Supplies the Visual Basic side of a language-neutral add-parameter refactoring. It reports which
 * node types stand for methods, constructors, calls, object creations and attributes, and reads
 * parameters, arguments, names, types and ref kinds out of those nodes. Most members test the
 * shape of the node passed in and return null, an empty list or a default token when it is not the
 * expected kind, so callers must tolerate those results. The asynchronous members resolve a
 * location against the solution to find the declaration or the call site to rewrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Refactorings.AddParameter;
using DevExpress.CodeAnalysis.VisualBasic.LanguageSyntax;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.FindSymbols;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic.Refactorings.AddParameter {
    partial class AddParameterVisualBasicHelper : IAddParameterLanguageHelper {
        public Type MethodDeclarationSyntaxType => typeof(MethodStatementSyntax);
        public Type InvocationExpressionSyntaxType => typeof(InvocationExpressionSyntax);
        public Type ConstructorDeclarationSyntaxType => typeof(SubNewStatementSyntax);
        /// <summary>
        /// Visual Basic has no local function syntax, so there is no node type to report and
        /// callers receive null.
        /// </summary>
        public Type LocalFunctionStatementSyntaxType => null;
        public Type ObjectCreationExpressionSyntaxType => typeof(ObjectCreationExpressionSyntax);
        public Type AttributeSyntaxType => typeof(AttributeSyntax);
        public Type StatementSyntaxType => typeof(StatementSyntax);

        public IReadOnlyList<SyntaxNode> GetParametersFromParameterListSyntax(SyntaxNode parameterListSyntax) {
            if (parameterListSyntax is ParameterListSyntax parameterList) {
                return parameterList.Parameters;
            }
            // A node that is not a parameter list yields an empty list rather than null, so
            // callers can enumerate the result without a check.
            return new SeparatedSyntaxList<ParameterSyntax>();
        }

        /// <summary>
        /// Optionality is decided only by the presence of a default value clause on the parameter;
        /// no modifier is examined.
        /// </summary>
        public bool IsOptional(SyntaxNode parameterSyntax) {
            if (parameterSyntax is ParameterSyntax parameter)
                return parameter.Default != null;

            return false;
        }

        /// <summary>
        /// Gives text only when the whole argument expression is a bare identifier, e.g. Foo(count)
        /// gives "count", while Foo(count + 1) or an omitted argument gives null.
        /// </summary>
        public string GetArgumentIdentifierName(SyntaxNode argument) {
            return ((argument as SimpleArgumentSyntax)?.Expression as IdentifierNameSyntax)?.ToString();
        }

        /// <summary>
        /// When a call or attribute is written without parentheses its argument list is null, and
        /// the node itself is returned so callers still have an anchor.
        /// </summary>
        public SyntaxNode GetArgumentList(SyntaxNode node) {
            if (node is InvocationExpressionSyntax invocation)
                return invocation.ArgumentList ?? node;
            if (node is ObjectCreationExpressionSyntax creation)
                return creation.ArgumentList ?? node;
            if (node is AttributeSyntax attribute)
                return attribute.ArgumentList ?? node;

            // Any other node yields null, which GetArgumentsFromArgumentList passes straight
            // through.
            return null;
        }

        public IReadOnlyList<SyntaxNode> GetArguments(SyntaxNode node) {
            return GetArgumentsFromArgumentList(GetArgumentList(node));
        }

        public IReadOnlyList<SyntaxNode> GetArgumentsFromArgumentList(SyntaxNode argumentListSyntax) {

            if (argumentListSyntax == null) {
                return null;
            }
            if (argumentListSyntax is ArgumentListSyntax argumentList)
                return argumentList.Arguments;

            // Reached when GetArgumentList fell back to a parenthesis-less attribute; an empty
            // list means "no arguments yet".
            if (argumentListSyntax is AttributeSyntax)
                return new SeparatedSyntaxList<AttributeSyntax>();

            // Any other node yields null, including an invocation or object creation that
            // GetArgumentList returned in place of a missing list.
            return null;
        }

        public SyntaxNode GetArgumentValue(ITypeSymbol type, SemanticModel semantic, Document document, int position) {
            // Without a known type, a shared Visual Basic default expression text is parsed
            // instead.
            if (type == null)
                return SyntaxFactory.ParseExpression(AddParameterHelper.DefaultVisualBasicArgumentValue);

            return type.GetDefaultValueExpression(semantic, document.GetCurrentSyntaxService<IVisualBasicSyntaxService>(), position);
        }

        /// <summary>
        /// The Visual Basic syntax-facts feature is looked up on each access; GetArgumentType
        /// delegates to it.
        /// </summary>
        public static SyntaxNodeFacts Facts => LanguageFeatures.GetFeature<SyntaxNodeFacts>(LanguageNames.VisualBasic);

        public SyntaxNode FindParameter(SyntaxNode root, TextSpan span) {
            if (root == null) return null;
            return root.FindNode<ParameterSyntax>(span);
        }

        public SyntaxNode GetParameterType(SyntaxNode parameter) {
            return (parameter as ParameterSyntax)?.AsClause?.Type;
        }

        public SyntaxNode FindParameterListSyntax(SyntaxNode root, TextSpan span) {
            if (root == null) return null;
            return root.FindNode<ParameterListSyntax>(span);
        }

        public ITypeSymbol GetArgumentType(SyntaxNode argument, SemanticModel semanticModel, CancellationToken cancellationToken = default(CancellationToken)) {
            return Facts.GetArgumentType(argument, semanticModel, cancellationToken);
        }

        public async Task<Tuple<SyntaxNode, SyntaxNode>> GetMethodWithParameters(Location location, Document document, Solution solution) {
            // A plain method statement is tried first, then any method base such as a Sub New
            // statement; the result pairs the declaration with its parameter list.
            SyntaxNode method = await location.GetNode<MethodStatementSyntax>(solution).ConfigureAwait(false);
            if (method == null)
                method = await location.GetNode<MethodBaseSyntax>(solution).ConfigureAwait(false);
            if (method == null) return null;
            return Tuple.Create(method, GetParameterList(method, document));
        }

        public SyntaxNode GetParameterList(SyntaxNode baseMethodDeclarationSyntax, Document document) {
            // Falls back to the declaration itself when it has no parameter list, as in a Sub
            // declared without parentheses.
            return (baseMethodDeclarationSyntax as MethodBaseSyntax)?.ParameterList ?? baseMethodDeclarationSyntax;
        }

        public SyntaxToken GetIdentifier(SyntaxNode node) {
            if (node is MethodStatementSyntax method)
                return method.Identifier;
            // A constructor has no name token, so its New keyword stands in; a parameter's name
            // sits inside a modified identifier.
            if (node is SubNewStatementSyntax sub)
                return sub.NewKeyword;
            if (node is ParameterSyntax param)
                return param.Identifier.Identifier;
            // The default token has empty text, which is what GetName returns for unsupported
            // nodes.
            return default(SyntaxToken);
        }

        public async Task<SyntaxNode> GetReferenceNode(ReferenceLocation location) {
            var solution = location.Document?.Project?.Solution;
            // Candidates are tried in order: object creation, invocation, attribute; each is
            // accepted only when the reference lies outside its argument list, so a reference
            // found inside an argument is not taken as a call of the enclosing node.
            var objectCreation = await location.GetNode<ObjectCreationExpressionSyntax>(solution).ConfigureAwait(false);
            if (objectCreation != null && objectCreation.ArgumentList?.Span.Contains(location.Location.SourceSpan) != true)
                return objectCreation;
            var expression = await location.GetNode<InvocationExpressionSyntax>(solution).ConfigureAwait(false);
            if (expression != null && expression.ArgumentList?.Span.Contains(location.Location.SourceSpan) != true)
                return expression;

            var attribute = await location.GetNode<AttributeSyntax>(solution).ConfigureAwait(false);
            if (attribute != null && attribute.ArgumentList?.Span.Contains(location.Location.SourceSpan) != true)
                return attribute;
            var node = await location.GetNode<SimpleNameSyntax>(solution).ConfigureAwait(false);
            // Names inside an Implements clause are not call sites, so null is returned and they
            // are skipped; any other match is returned as a bare name.
            if (node?.GetParent<ImplementsClauseSyntax>() != null)
                return null;
            return node;
        }

        public IReadOnlyList<SyntaxNode> GetTypeParameters(SyntaxNode methodDeclarationSyntax) {
            // Null for a non-generic method or for any node that is not a method statement.
            return (methodDeclarationSyntax as MethodStatementSyntax)?.TypeParameterList?.Parameters;
        }

        public bool IsParams(SyntaxNode node) {
            // ParamArray is the Visual Basic form of a params parameter.
            return (node as ParameterSyntax)?.Modifiers.Any(SyntaxKind.ParamArrayKeyword) == true;
        }

        public bool IsNamedArgument(SyntaxNode argumentSyntax) {
            if (argumentSyntax is ArgumentSyntax argument)
                return argument.IsNamed;

            return false;
        }

        public string GetName(SyntaxNode node) {
            return GetIdentifier(node).Text;
        }

        public bool HasConstructorInitializer(SyntaxNode constructorDeclaration) {
            // Checks only the first statement of the constructor block for MyBase.New(...); for
            // example Sub New(x) followed by MyBase.New(x) gives true, while Me.New(...) or a
            // later MyBase.New gives false.
            var constructorBlock = constructorDeclaration?.Parent as ConstructorBlockSyntax;
            if (constructorBlock == null || constructorBlock.Statements.Count == 0)
                return false;
            return (constructorBlock.Statements[0] as ExpressionStatementSyntax)?.Expression is InvocationExpressionSyntax invocation &&
                invocation.Expression is MemberAccessExpressionSyntax invocationMemberAccess &&
                invocationMemberAccess.Name?.Identifier.ToString() == "New" &&
                invocationMemberAccess.Expression is MyBaseExpressionSyntax;
        }

        public string PostProcessName(string paramName) {
            // Null or empty names are returned unchanged.
            if (string.IsNullOrEmpty(paramName))
                return paramName;
            SyntaxToken parsed = SyntaxFactory.ParseToken(paramName);
            // Keyword names are bracket-escaped, e.g. "Integer" becomes "[Integer]".
            if (parsed != default(SyntaxToken) && Microsoft.CodeAnalysis.VisualBasic.VisualBasicExtensions.IsKeyword(parsed))
                return $"[{paramName}]";

            return paramName;
        }

        public bool CanAddParameter(SyntaxNode methodDeclaration) {
            // Only a method with a Handles clause is refused; any other node, including a
            // constructor, passes because the cast yields null.
            return (methodDeclaration as MethodStatementSyntax)?.HandlesClause == null;
        }

        public RefKind GetRefKindForArgument(SyntaxNode syntaxNode) {
            // Visual Basic call sites carry no ref marker on arguments, so None is returned for
            // every argument.
            return Microsoft.CodeAnalysis.RefKind.None;
        }

        public RefKind GetRefKindForParameter(SyntaxNode parameter) {
            var p = parameter as ParameterSyntax;
            if (p == null)
                return RefKind.None;

            // A ByVal modifier is reported as None and ByRef as Ref; a parameter with neither
            // modifier reports None.
            if (p.Modifiers.Any(SyntaxKind.ByValKeyword))
                return RefKind.None;

            if (p.Modifiers.Any(SyntaxKind.ByRefKeyword))
                return RefKind.Ref;

            return RefKind.None;
        }

        public MethodReferenceKind GetReferenceKindForMethod(SyntaxNode syntaxNode) {
            // A name used as the operand of AddressOf is a method group; every other reference is
            // treated as an invocation.
            if (syntaxNode.Parent is UnaryExpressionSyntax unaryExpression && unaryExpression.Kind() == SyntaxKind.AddressOfExpression)
                return MethodReferenceKind.MethodGroup;

            return MethodReferenceKind.Invocation;
        }

        public SyntaxNode GetAssignedEvent(SyntaxNode syntaxNode) {
            // For AddHandler or RemoveHandler, the event expression is returned only when the node
            // is or lies within the delegate part, e.g. from OnClick in AddHandler btn.Click,
            // AddressOf OnClick it returns btn.Click.
            var parent = syntaxNode.GetParent<AddRemoveHandlerStatementSyntax>();
            if(parent != null) {
                if(syntaxNode == parent.DelegateExpression || syntaxNode.IsParentedBy(parent.DelegateExpression)) 
                    return parent.EventExpression;
            }
            return null;
        }
    }
}
