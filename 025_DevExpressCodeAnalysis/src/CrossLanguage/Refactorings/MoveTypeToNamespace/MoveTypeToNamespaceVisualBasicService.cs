/*
 * Does the Visual Basic side of moving a type or enum declaration into another namespace, for code
 * that works with plain SyntaxNode values. GetTypeNode maps a block or its header statement to the
 * whole block, and most of the other methods start there. GetTypeNodeAsync finds the declaration
 * under the caret. The namespace helpers either build a new Namespace block around the type or
 * append the type to an existing block. Both put a caret annotation on the moved type and a
 * formatter annotation on the namespace, so the caller can reformat and select it. Any unexpected
 * node type returns null or false rather than throwing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Workspaces.Refactorings.RenameNamespaceToMatchFolderStructure;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Formatting;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.MoveTypeToNamespace {
	public class MoveTypeToNamespaceVisualBasicService : IMoveTypeToNamespaceService {
		public SyntaxNode GenerateUsingOrImport(string name) {
			return RenameNamespaceToMatchFolderVisualBasicHelper.GenerateImportStatement(name);
		}

		/// <summary>
		/// Handles type blocks and statements (classes, structures, modules, interfaces) and enum
		/// blocks and statements. For any other node it returns null.
		/// </summary>
		public string GetTypeName(SyntaxNode node) {
			if (node is TypeBlockSyntax)
				return (node as TypeBlockSyntax).BlockStatement?.Identifier.Value.ToString();
			else if (node is TypeStatementSyntax)
				return (node as TypeStatementSyntax).Identifier.Value.ToString();
			else if (node is EnumBlockSyntax)
				return (node as EnumBlockSyntax).EnumStatement?.Identifier.Value.ToString();
			else if (node is EnumStatementSyntax)
				return (node as EnumStatementSyntax).Identifier.Value.ToString();
			return null;
		}

		public bool IsNestedType(SyntaxNode node) {
			// Counts only type blocks as outer types, so an enum inside a class is nested.
			// Comparing with true turns a null chain into false.
			return GetTypeNode(node)?.Ancestors()?.Any(x => x is TypeBlockSyntax) == true;
		}

		public async Task<SyntaxNode> GetTypeNodeAsync(RefactoringContext context) {
			if (context == null)
				return null;
			SyntaxNode root = await context.Document.GetSyntaxRootAsync(context.CancellationToken).ConfigureAwait(false);
			if (root == null)
				return null;
			// A result comes back only when the caret is on the declared name itself. With the
			// caret on a keyword such as Class, the token is not an identifier, so the method
			// returns null.
			SyntaxToken token = root.FindToken(context.TextSpan.Start);
			if (!token.IsKind(SyntaxKind.IdentifierToken))
				return null;
			SyntaxNode parent = token.Parent;
			if (parent is TypeStatementSyntax || parent is EnumStatementSyntax)
				return GetTypeNode(parent);
			return null;
		}

		public SyntaxNode GetParentNamespace(SyntaxNode syntaxNode) {
			// Only a direct parent counts. A type at file level, or one nested in another type,
			// gives null.
			return GetTypeNode(syntaxNode)?.Parent as NamespaceBlockSyntax;
		}

		public INamespaceSymbol GetNamespaceSymbol(SyntaxNode node, RefactoringContext context) {
			var namespaceBlock = node as NamespaceBlockSyntax;
			if (namespaceBlock == null)
				return null;
			return context?.GetSymbol(namespaceBlock) as INamespaceSymbol;
		}

		public bool NamespaceHasOnlyDeclaration(SyntaxNode @namespace, SyntaxNode namespaceDeclarationSyntax) {
			var namespaceBlock = @namespace as NamespaceBlockSyntax;
			if (namespaceBlock == null || namespaceDeclarationSyntax == null)
				return false;
			var children = namespaceBlock.ChildNodes();
			if (children == null)
				return false;
			// Removes the Namespace and End Namespace lines from the children. For example, a
			// block holding only the header, "Class C ... End Class" and End Namespace leaves one
			// child, which must be the same node passed in.
			children = children.Where(ch => !(ch is NamespaceStatementSyntax || ch is EndBlockStatementSyntax));
			return children.Count() == 1 && children.First() == namespaceDeclarationSyntax;
		}

		public SyntaxNode ParseName(string name) {
			if (string.IsNullOrEmpty(name))
				return null;
			return SyntaxFactory.ParseName(name);
		}

		public SyntaxNode GetName(SyntaxNode syntaxNode) {
			return (syntaxNode as NamespaceBlockSyntax).NamespaceStatement?.Name;
		}

		public SyntaxNode GetParentSourceFile(SyntaxNode syntaxNode) {
			return syntaxNode?.Parent as CompilationUnitSyntax;
		}

		public SyntaxNode GetTypeNode(SyntaxNode node) {
			if (node is TypeBlockSyntax)
				return node as TypeBlockSyntax;
			else if (node is TypeStatementSyntax)
				return (node as TypeStatementSyntax).Parent as TypeBlockSyntax;
			else if (node is EnumBlockSyntax)
				return node as EnumBlockSyntax;
			else if (node is EnumStatementSyntax)
				return (node as EnumStatementSyntax).Parent as EnumBlockSyntax;
			return null;
		}

		public SyntaxNode CreateNamespace(string newNamespaceName, SyntaxNode syntaxNode) {
			var typeNode = GetTypeNode(syntaxNode) as StatementSyntax;
			var namespaceName = ParseName(newNamespaceName) as NameSyntax;
			if (namespaceName == null || typeNode == null)
				return null;
			// The newline keeps the type off the Namespace header line. Being elastic, it can
			// still be changed by the formatter.
			namespaceName = namespaceName.WithTrailingTrivia(SyntaxFactory.ElasticEndOfLine(Environment.NewLine));
			var newNamespace = SyntaxFactory.NamespaceBlock(SyntaxFactory.NamespaceStatement(namespaceName), SyntaxFactory.List(new[] { typeNode.WithAdditionalAnnotations(SelectionAnnotations.CaretAnnotation) })).
												 WithAdditionalAnnotations(Formatter.Annotation);
			return newNamespace;
		}

		public SyntaxNode HasNamespaceInDocument(string namespaceName, RefactoringContext context) {
			// Finds the namespace symbol by name at the caret, takes its first location in this
			// document's file, and resolves that location to a namespace block. This blocks the
			// calling thread.
			var namespaceDeclaration = (context.Semantic.FindNamespaceDeclarationByName(namespaceName, context.TextSpan.Start, context.Document.Project)?.Locations.FirstOrDefault(l => l.SourceTree.FilePath == context.Document.FilePath)
				?.GetNode(typeof(NamespaceBlockSyntax), context?.Document?.Project?.Solution, true))?.WaitForResult();
			var namespaceBlock = namespaceDeclaration as NamespaceBlockSyntax;
			// The comparison ignores case, as Visual Basic names do.
			if (namespaceBlock != null && namespaceBlock.NamespaceStatement != null && namespaceBlock.NamespaceStatement.Name != null && string.Compare(namespaceBlock.NamespaceStatement.Name.ToString(), namespaceName, true) == 0)
				return namespaceBlock;
			return null;
		}

		public SyntaxNode InsertTypeInNamespace(RefactoringContext context, SyntaxNode typeNode, SyntaxNode existingNamespace) {
			var namespaceNode = existingNamespace as NamespaceBlockSyntax;
			if (namespaceNode == null)
				return null;
			var type = GetTypeNode(typeNode) as DeclarationStatementSyntax;
			if (type == null)
				return null;
			// AddMembers places the type after the namespace's existing members and returns a new
			// node.
			var newNamespace = namespaceNode.AddMembers(new[] { type.WithAdditionalAnnotations(SelectionAnnotations.CaretAnnotation) }).
												 WithAdditionalAnnotations(Formatter.Annotation);
			return newNamespace;
		}

		public bool IsWholeUsing(SyntaxNode syntaxNode, INamespaceSymbol namespaceSymbol) {
			// Takes the text of all clauses together. "Imports System, System.Linq" or an alias
			// clause therefore never equals a single namespace name, while "Imports
			// System.Collections" matches System.Collections under any casing.
			string importClausName = (syntaxNode as ImportsStatementSyntax is ImportsStatementSyntax) ? (syntaxNode as ImportsStatementSyntax).ImportsClauses.ToString() : null;
			if (string.IsNullOrEmpty(importClausName))
				return false;
			string namespaceName = namespaceSymbol?.ToDisplayString();
			if (string.IsNullOrEmpty(namespaceName))
				return false;
			return namespaceName.Equals(importClausName, System.StringComparison.OrdinalIgnoreCase);
		}
		
		/// <summary>
		/// Lets language-neutral callers test whether a node is a Visual Basic simple or generic
		/// name without referring to Visual Basic syntax types.
		/// </summary>
		public Type IdentifierType { get { return typeof(IdentifierNameSyntax); } }
		public Type GenericIdentifierType { get { return typeof(GenericNameSyntax); } }
	}
}
