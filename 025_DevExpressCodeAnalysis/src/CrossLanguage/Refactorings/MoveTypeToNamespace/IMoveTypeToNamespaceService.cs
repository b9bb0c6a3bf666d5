/*
 * Declares the language-specific syntax and symbol operations that a move-type-to-namespace
 * refactoring calls through one interface. Callers work with plain SyntaxNode and INamespaceSymbol
 * values, so the same refactoring code can run against any language that supplies an
 * implementation.
 */
using System;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.MoveTypeToNamespace {
	public interface IMoveTypeToNamespaceService {
		bool IsNestedType(SyntaxNode node);
		string GetTypeName(SyntaxNode node);
		SyntaxNode GenerateUsingOrImport(string name);
		Task<SyntaxNode> GetTypeNodeAsync(RefactoringContext context);
		SyntaxNode GetParentNamespace(SyntaxNode syntaxNode);
		INamespaceSymbol GetNamespaceSymbol(SyntaxNode node, RefactoringContext context);
		bool NamespaceHasOnlyDeclaration(SyntaxNode @namespace, SyntaxNode type);
		SyntaxNode ParseName(string name);
		SyntaxNode GetName(SyntaxNode syntaxNode);
		Type IdentifierType { get; }
		Type GenericIdentifierType { get; }
		SyntaxNode GetParentSourceFile(SyntaxNode syntaxNode);
		SyntaxNode CreateNamespace(string newNamespaceName, SyntaxNode syntaxNode);
		/// <summary>
		/// Returns a SyntaxNode rather than a bool, so a caller gets the matching namespace node
		/// itself and not only whether one exists.
		/// </summary>
		SyntaxNode HasNamespaceInDocument(string namespaceName, RefactoringContext context);
		SyntaxNode InsertTypeInNamespace(RefactoringContext context, SyntaxNode typeNode, SyntaxNode existingNamespace);
		bool IsWholeUsing(SyntaxNode syntaxNode, INamespaceSymbol namespaceSymbol);
	}
}
