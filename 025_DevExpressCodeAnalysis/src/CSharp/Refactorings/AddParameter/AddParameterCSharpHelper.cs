/*
 * Answers the add-parameter refactoring's language-neutral questions for C# by inspecting Roslyn
 * syntax nodes: finding declarations and their parameter lists, reading arguments at call sites,
 * and sorting references into calls and method groups. GetMethodWithParameters turns a symbol
 * location into a declaration and parameter list. GetReferenceNode turns a found reference into
 * the enclosing call-like node, which GetArgumentList, GetArguments and GetReferenceKindForMethod
 * then read. The only shared state is the static Facts accessor, which is resolved on each use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.CSharp.LanguageSyntax;
using DevExpress.CodeAnalysis.LanguageSyntax;
using DevExpress.CodeAnalysis.Refactorings.AddParameter;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.FindSymbols;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.CSharp.Refactorings.AddParameter {
	partial class AddParameterCSharpHelper : IAddParameterLanguageHelper {
		public Type MethodDeclarationSyntaxType => typeof(MethodDeclarationSyntax);
		public Type InvocationExpressionSyntaxType => typeof(InvocationExpressionSyntax);
		public Type ConstructorDeclarationSyntaxType => typeof(ConstructorDeclarationSyntax);
		/// <summary>
		/// The type is looked up by name in the Roslyn assembly, so this is null when the loaded
		/// Roslyn lacks local functions; GetMethodWithParameters then skips that lookup.
		/// </summary>
		public Type LocalFunctionStatementSyntaxType => typeof(ConstructorDeclarationSyntax).Assembly.GetType("Microsoft.CodeAnalysis.CSharp.Syntax.LocalFunctionStatementSyntax");
		public Type ObjectCreationExpressionSyntaxType => typeof(ObjectCreationExpressionSyntax);
		public Type AttributeSyntaxType => typeof(AttributeSyntax);
		public Type StatementSyntaxType => typeof(StatementSyntax);
		/// <summary>
		/// Anything that is not a ParameterListSyntax yields an empty list rather than null, so
		/// callers can enumerate the result without a check.
		/// </summary>
		public IReadOnlyList<SyntaxNode> GetParametersFromParameterListSyntax(SyntaxNode parameterListSyntax) {
			var parameterList = parameterListSyntax as ParameterListSyntax;
			if(parameterList == null)
				return new SeparatedSyntaxList<ParameterSyntax>();
			return parameterList.Parameters;
		}
		/// <summary>
		/// Only a default-value clause makes a parameter optional here; a params parameter returns
		/// false.
		/// </summary>
		public bool IsOptional(SyntaxNode parameterSyntax) {
			var parameterList = parameterSyntax as ParameterSyntax;
			if(parameterList == null)
				return false;
			return parameterList.Default != null;
		}
		/// <summary>
		/// An attribute written without parentheses, such as [Serializable], has no argument list,
		/// so the attribute itself is returned. This keeps it from looking like a method group, and
		/// GetArgumentsFromArgumentList maps it to an empty list. An object creation without
		/// parentheses yields null.
		/// </summary>
		public SyntaxNode GetArgumentList(SyntaxNode node) {
			if(node is InvocationExpressionSyntax)
				return (node as InvocationExpressionSyntax)?.ArgumentList;
			if(node is ConstructorInitializerSyntax)
				return (node as ConstructorInitializerSyntax)?.ArgumentList;
			if(node is ObjectCreationExpressionSyntax)
				return (node as ObjectCreationExpressionSyntax)?.ArgumentList;
			if(node is AttributeSyntax)
				return (node as AttributeSyntax)?.ArgumentList ?? node;
			return null;
		}
		/// <summary>
		/// Returns null when the node is not one of the four call-like kinds, or when
		/// GetArgumentList gives null.
		/// </summary>
		public IReadOnlyList<SyntaxNode> GetArguments(SyntaxNode node) => GetArgumentsFromArgumentList(GetArgumentList(node));
		public IReadOnlyList<SyntaxNode> GetArgumentsFromArgumentList(SyntaxNode argumentListSyntax) {
			if(argumentListSyntax == null)
				return null;
			if(argumentListSyntax is ArgumentListSyntax)
				return (argumentListSyntax as ArgumentListSyntax)?.Arguments;
			if(argumentListSyntax is AttributeArgumentListSyntax)
				return (argumentListSyntax as AttributeArgumentListSyntax)?.Arguments;
			if(argumentListSyntax is AttributeSyntax)
				return new SeparatedSyntaxList<AttributeArgumentSyntax>();
			return null;
		}
		/// <summary>
		/// With no known type, the shared DefaultArgumentValue text is parsed as the argument.
		/// Otherwise a default expression for the type is built for the given position.
		/// </summary>
		public SyntaxNode GetArgumentValue(ITypeSymbol type, SemanticModel semantic, Document document, int position) {
			if(type == null)
				return SyntaxFactory.ParseExpression(AddParameterHelper.DefaultArgumentValue);
			return type.GetDefaultValueExpression(semantic, document.GetCurrentSyntaxService<ICSharpSyntaxService>(), position);
		}
		public static SyntaxNodeFacts Facts => LanguageFeatures.GetFeature<SyntaxNodeFacts>(LanguageNames.CSharp);
		public SyntaxNode FindParameter(SyntaxNode root, TextSpan span) {
			if(root == null)
				return null;
			return root.FindNode<ParameterSyntax>(span);
		}
		public SyntaxNode GetParameterType(SyntaxNode parameter) => (parameter as ParameterSyntax)?.Type;
		public SyntaxNode FindParameterListSyntax(SyntaxNode root, TextSpan span) {
			if(root == null)
				return null;
			return root.FindNode<ParameterListSyntax>(span);
		}
		/// <summary>
		/// A name comes back only when the argument is a bare identifier: Foo(count) gives "count",
		/// while Foo(a.b) or Foo(1) give null. Plain arguments are tried before attribute
		/// arguments.
		/// </summary>
		public string GetArgumentIdentifierName(SyntaxNode argument) => ((argument as ArgumentSyntax)?.Expression as IdentifierNameSyntax)?.ToString() ?? ((argument as AttributeArgumentSyntax)?.Expression as IdentifierNameSyntax)?.ToString();
		public ITypeSymbol GetArgumentType(SyntaxNode argument, SemanticModel semanticModel, CancellationToken cancellationToken = default(CancellationToken)) => Facts.GetArgumentType(argument, semanticModel, cancellationToken);
		public async Task<Tuple<SyntaxNode, SyntaxNode>> GetMethodWithParameters(Location location, Document document, Solution solution) {
			// The local function is looked up first, so when both lookups would succeed the local
			// function wins over any method declaration.
			SyntaxNode statementSyntax = LocalFunctionStatementSyntaxType != null ? await location.GetNode(LocalFunctionStatementSyntaxType, solution).ConfigureAwait(false) : null;
			SyntaxNode methodDeclarationSyntax = statementSyntax ?? await location.GetNode<BaseMethodDeclarationSyntax>(solution).ConfigureAwait(false);
			if(methodDeclarationSyntax == null)
				return null;
			// The parameter list in the returned pair can be null if GetParameterList does not
			// recognise the declaration.
			var parameterList = GetParameterList(methodDeclarationSyntax, document);
			return Tuple.Create(methodDeclarationSyntax, parameterList);
		}
		/// <summary>
		/// BaseMethodDeclarationSyntax covers methods, constructors, operators and similar members.
		/// A local function falls through to the syntax service chosen by the project's parse
		/// options.
		/// </summary>
		public SyntaxNode GetParameterList(SyntaxNode node, Document document) {
			var methodDeclarationSyntax = node as BaseMethodDeclarationSyntax;
			if(methodDeclarationSyntax != null)
				return methodDeclarationSyntax.ParameterList;
			var project = document.Project;
			var syntaxService = LanguageFeatures.GetFeature<LanguageSyntaxService>(project.Language)?.GetSyntaxVersionService<ICSharpSyntaxService>(project.ParseOptions);
			if(syntaxService != null && syntaxService.IsLocalFunctionStatement(node))
				return syntaxService.GetParameterList(node as CSharpSyntaxNode);
			return null;
		}
		/// <summary>
		/// Kinds other than methods, constructors and parameters give a default token, so GetName
		/// returns that token's text.
		/// </summary>
		public SyntaxToken GetIdentifier(SyntaxNode node) {
			var method = node as MethodDeclarationSyntax;
			if(method != null)
				return method.Identifier;
			var constructor = node as ConstructorDeclarationSyntax;
			if(constructor != null)
				return constructor.Identifier;
			var parameter = node as ParameterSyntax;
			if(parameter != null)
				return parameter.Identifier;
			return new SyntaxToken();
		}
		/// <summary>
		/// The checks run in a fixed order: object creation, invocation, constructor initializer,
		/// attribute, then a bare name. Each node is accepted only when the reference lies outside
		/// its argument list. In Run(Handler), a reference to Handler sits inside Run's arguments,
		/// so it is not taken for a call of Handler. It falls through to the SimpleNameSyntax,
		/// which GetReferenceKindForMethod reports as a method group.
		/// </summary>
		public async Task<SyntaxNode> GetReferenceNode(ReferenceLocation location) {
			Solution solution = location.Document?.Project?.Solution;
			var objectCreation = await location.GetNode<ObjectCreationExpressionSyntax>(solution).ConfigureAwait(false);
			if(objectCreation != null && (objectCreation.ArgumentList == null || !objectCreation.ArgumentList.Span.Contains(location.Location.SourceSpan)))
				return objectCreation;
			var invocation = await location.GetNode<InvocationExpressionSyntax>(solution).ConfigureAwait(false);
			if(invocation != null && !invocation.ArgumentList.Span.Contains(location.Location.SourceSpan))
				return invocation;
			var constructorInitializer = await location.GetNode<ConstructorInitializerSyntax>(solution).ConfigureAwait(false);
			if(constructorInitializer != null && !constructorInitializer.ArgumentList.Span.Contains(location.Location.SourceSpan))
				return constructorInitializer;
			var attribute = await location.GetNode<AttributeSyntax>(solution).ConfigureAwait(false);
			if(attribute != null && (attribute.ArgumentList == null || !attribute.ArgumentList.Span.Contains(location.Location.SourceSpan)))
				return attribute;
			var node = await location.GetNode<SimpleNameSyntax>(solution).ConfigureAwait(false);
			return node;
		}
		/// <summary>
		/// Null for constructors, local functions and non-generic methods.
		/// </summary>
		public IReadOnlyList<SyntaxNode> GetTypeParameters(SyntaxNode methodDeclarationSyntax) => (methodDeclarationSyntax as MethodDeclarationSyntax)?.TypeParameterList?.Parameters;
		public bool IsParams(SyntaxNode node) {
			var parameter = node as ParameterSyntax;
			if(parameter == null)
				return false;
			var modifiers = parameter.Modifiers;
			return modifiers.Any(t => t.IsKind(SyntaxKind.ParamsKeyword));
		}
		public bool IsNamedArgument(SyntaxNode argumentSyntax) {
			var argument = argumentSyntax as ArgumentSyntax;
			if(argument == null)
				return false;
			return argument.NameColon != null;
		}
		public bool HasConstructorInitializer(SyntaxNode constructorDeclaration) => (constructorDeclaration as ConstructorDeclarationSyntax)?.Initializer != null;
		public string GetName(SyntaxNode node) {
			SyntaxToken token = GetIdentifier(node);
			return token.Text;
		}
		public string PostProcessName(string paramName) {
			if(string.IsNullOrEmpty(paramName))
				return paramName;
			SyntaxToken token = SyntaxFactory.ParseToken(paramName);
			if(token == default(SyntaxToken) || !token.IsKeyword())
				return paramName;
			return '@' + paramName;
		}
		/// <summary>
		/// No C# declaration is excluded here.
		/// </summary>
		public bool CanAddParameter(SyntaxNode methodDeclaration) {
			return true;
		}
		/// <summary>
		/// Only out and ref are distinguished; an argument passed with in reports None.
		/// </summary>
		public RefKind GetRefKindForArgument(SyntaxNode syntaxNode) {
			var argument = syntaxNode as ArgumentSyntax;
			if(argument == null)
				return RefKind.None;
			if(argument.RefOrOutKeyword.IsKind(SyntaxKind.OutKeyword))
				return RefKind.Out;
			if(argument.RefOrOutKeyword.IsKind(SyntaxKind.RefKeyword))
				return RefKind.Ref;
			return RefKind.None;
		}
		/// <summary>
		/// Out is tested before ref, and modifiers such as in, this or params report None.
		/// </summary>
		public RefKind GetRefKindForParameter(SyntaxNode parameter) {
			var parameterSyntax = parameter as ParameterSyntax;
			if(parameterSyntax == null)
				return RefKind.None;
			var modifiers = parameterSyntax.Modifiers;
			if(modifiers.Any(SyntaxKind.OutKeyword))
				return RefKind.Out;
			if(modifiers.Any(SyntaxKind.RefKeyword))
				return RefKind.Ref;
			return RefKind.None;
		}
		/// <summary>
		/// The kind depends only on whether GetArgumentList finds a list. A bare name or an object
		/// creation without parentheses counts as a method group; anything with a list, including
		/// parameterless attributes, counts as an invocation.
		/// </summary>
		public MethodReferenceKind GetReferenceKindForMethod(SyntaxNode syntaxNode) {
			SyntaxNode argumentList = GetArgumentList(syntaxNode);
			if(argumentList == null)
				return MethodReferenceKind.MethodGroup;
			return MethodReferenceKind.Invocation;
		}
		/// <summary>
		/// For button.Click += OnClick, the reference is the assignment's right side, so
		/// button.Click is returned. For button.Click += new EventHandler(OnClick), the name sits
		/// three levels below the object creation (argument, argument list, creation), and that
		/// creation must itself be the right side. Any other position returns null.
		/// </summary>
		public SyntaxNode GetAssignedEvent(SyntaxNode syntaxNode) {
			var node = syntaxNode.GetParent<AssignmentExpressionSyntax>();
			if(node != null) {
				if(syntaxNode == node.Right)
					return node.Left;
				var outerMostExpression = syntaxNode.Parent?.Parent?.Parent as ObjectCreationExpressionSyntax;
				if(outerMostExpression != null && syntaxNode.IsParentedBy(outerMostExpression.ArgumentList) && outerMostExpression == node.Right)
					return node.Left;
			}
			return null;
		}
	}
}
