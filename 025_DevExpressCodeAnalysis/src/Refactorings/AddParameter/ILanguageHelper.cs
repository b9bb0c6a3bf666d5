/*
 * Declares the language-specific operations that shared code calls through plain SyntaxNode,
 * SyntaxToken and symbol values, so it never needs the concrete syntax classes of one language.
 * Callers read nodes, arguments, parameters, names, ref kinds and types through these members.
 * Several lookups are asynchronous, and some take a SemanticModel, Document or Solution for
 * information that syntax alone does not carry.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.FindSymbols;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Refactorings.AddParameter {
	public interface IAddParameterLanguageHelper {
		/// <summary>
		/// These Type properties let callers test a node's runtime type against a language's syntax
		/// classes without referencing those classes directly.
		/// </summary>
		Type MethodDeclarationSyntaxType { get; }
		Type InvocationExpressionSyntaxType { get; }
		Type ConstructorDeclarationSyntaxType { get; }
		Type LocalFunctionStatementSyntaxType { get; }
		Type AttributeSyntaxType { get; }
		Type ObjectCreationExpressionSyntaxType { get; }
		Type StatementSyntaxType { get; }
		string GetArgumentIdentifierName(SyntaxNode argument);
		string GetName(SyntaxNode node);
		IReadOnlyList<SyntaxNode> GetParametersFromParameterListSyntax(SyntaxNode parameterListSyntax);
		bool IsOptional(SyntaxNode parameterSyntax);
		SyntaxNode GetArgumentList(SyntaxNode node);
		IReadOnlyList<SyntaxNode> GetArguments(SyntaxNode node);
		IReadOnlyList<SyntaxNode> GetArgumentsFromArgumentList(SyntaxNode argumentListSyntax);
		SyntaxNode GetArgumentValue(ITypeSymbol type, SemanticModel semantic, Document document, int position);
		SyntaxNode FindParameter(SyntaxNode root, TextSpan span);
		SyntaxNode GetParameterType(SyntaxNode parameter);
		SyntaxNode FindParameterListSyntax(SyntaxNode root, TextSpan span);
		/// <summary>
		/// Omitting cancellationToken passes default(CancellationToken), which can never be
		/// cancelled.
		/// </summary>
		ITypeSymbol GetArgumentType(SyntaxNode argument, SemanticModel semanticModel, CancellationToken cancellationToken = default);
		Task<Tuple<SyntaxNode, SyntaxNode>> GetMethodWithParameters(Location location, Document document, Solution solution);
		SyntaxNode GetParameterList(SyntaxNode methodDeclaration, Document document);
		SyntaxToken GetIdentifier(SyntaxNode node);
		Task<SyntaxNode> GetReferenceNode(ReferenceLocation location);
		IReadOnlyList<SyntaxNode> GetTypeParameters(SyntaxNode methodDeclarationSyntax);
		bool IsParams(SyntaxNode node);
		bool IsNamedArgument(SyntaxNode argumentSyntax);
		bool HasConstructorInitializer(SyntaxNode constructorDeclaration);
		string PostProcessName(string paramName);
		string GetPredefinedTypeName(SyntaxNode paramType);
		bool CanAddParameter(SyntaxNode methodDeclaration);
		SyntaxNode GetAssignedEvent(SyntaxNode syntaxNode);
		RefKind GetRefKindForParameter(SyntaxNode parameter);
		RefKind GetRefKindForArgument(SyntaxNode syntaxNode);
		/// <summary>
		/// Implementations map a reference node to one of the two MethodReferenceKind values.
		/// </summary>
		MethodReferenceKind GetReferenceKindForMethod(SyntaxNode methodReference);
	}

	/// <summary>
	/// Tells a reference that invokes the method apart from one that names it as a method group.
	/// </summary>
	public enum MethodReferenceKind {
		Invocation,
		MethodGroup,
	}
}
