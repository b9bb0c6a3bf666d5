/*
 * Declares the language-specific operations that the namespace-to-folder refactoring depends on:
 * finding namespace, type and directive nodes, building replacement nodes, and reading a project's
 * default namespace. The C# and Visual Basic implementations are shared instances handed out by
 * NamespaceToMatchFolderLanguageService.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.FindSymbols;

namespace DevExpress.CodeAnalysis.Workspaces.Refactorings.RenameNamespaceToMatchFolderStructure
{
    public abstract class INamespaceToMatchFolderLanguageService
    {
        /// <summary>
        /// Visit treats a null result as nothing to replace, and otherwise replaces each Item1 with
        /// the nodes in Item2.
        /// </summary>
        public abstract List<Tuple<SyntaxNode, List<SyntaxNode>>> GetMembersForDeletion(Document document, HashSet<SyntaxNode> declarationNodes, string declarationNamespaceName);
        /// <summary>
        /// GetNamespace compares node types to this with exact runtime-type equality, so it must be
        /// the concrete namespace declaration class.
        /// </summary>
        public abstract Type NamespaceType { get; }
        public abstract Type TypeDeclarationType { get; }
        /// <summary>
        /// Visit treats a null result as no directives to insert.
        /// </summary>
        public abstract IEnumerable<SyntaxNode> GetNewUsingsOrImports(IEnumerable<string> namespaceNames, Document document = null);
        public abstract SyntaxNode GetName(SyntaxNode namespaceDecalarationSyntax);
        /// <summary>
        /// This value is the base of the name used to rewrite references;
        /// GetDeclarationDefaultNamespace below is the base for the declaration's own new name.
        /// </summary>
        public abstract string GetDefaultNamespace(Project project, IProjectOperationsService projectService);
        public abstract Task<SyntaxNode> GetTypeReference(ReferenceLocation reference);
        public abstract Task<SyntaxNode> GetNamespaceIdentifierReference(Solution solution, Location loc);
        public abstract SyntaxNode CreateReferenceNode(Document document, string namespaceName, SyntaxNode node);
        public abstract SyntaxNode CreateNamespaceIdentifierNode(string namespaceName);
        /// <summary>
        /// A null result makes DocumentsContainers.AddReferenceNode discard the reference.
        /// </summary>
        public abstract SyntaxNode GetFullQualifiedNode(SyntaxNode identifier);
        public abstract bool IsMemberAccess(SyntaxNode fullQualifiedNode);
        public abstract SyntaxNode GetQualifiedParentOrSelf(SyntaxNode node);
        public abstract string GetDeclarationDefaultNamespace(Project project, IProjectOperationsService projectService);
        public abstract Task<SyntaxNode> GetUsingsOrImports(ReferenceLocation reference);
        public abstract bool IsPartial(ISymbol typeSym);
        public abstract bool HasNestedNamespace(SyntaxNode ns);
        public abstract bool HasParentNamespace(SyntaxNode ns);
        public abstract bool IsBaseExpression(SyntaxNode node);
    }
}
