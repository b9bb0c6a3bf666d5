using System;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Workspaces.Refactorings.RenameNamespaceToMatchFolderStructure;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Formatting;

namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.MoveTypeToNamespace {
	/// <summary>
	/// The C# side of Move Type to Namespace (the Visual Basic side is <see cref="MoveTypeToNamespaceVisualBasicService"/>):
	/// type declarations (classes, structs, interfaces, records, enums) in namespace declarations.
	/// </summary>
	public class MoveTypeToNamespaceCSharpService : IMoveTypeToNamespaceService {
		public SyntaxNode GenerateUsingOrImport(string name) {
			return RenameNamespaceToMatchFolderCSharpHelper.GenerateUsingDirective(name);
		}

		public string GetTypeName(SyntaxNode node) {
			return (node as BaseTypeDeclarationSyntax)?.Identifier.ValueText;
		}

		public bool IsNestedType(SyntaxNode node) {
			return node?.Ancestors().Any(x => x is TypeDeclarationSyntax) == true;
		}

		public async Task<SyntaxNode> GetTypeNodeAsync(RefactoringContext context) {
			if(context == null)
				return null;
			SyntaxNode root = await context.Document.GetSyntaxRootAsync(context.CancellationToken).ConfigureAwait(false);
			if(root == null)
				return null;
			// Only a caret on the type's name counts.
			SyntaxToken token = root.FindToken(context.TextSpan.Start);
			if(!token.IsKind(SyntaxKind.IdentifierToken))
				return null;
			var type = token.Parent as BaseTypeDeclarationSyntax;
			return type != null && type.Identifier == token ? type : null;
		}

		public SyntaxNode GetParentNamespace(SyntaxNode syntaxNode) {
			return syntaxNode?.Parent as NamespaceDeclarationSyntax;
		}

		public INamespaceSymbol GetNamespaceSymbol(SyntaxNode node, RefactoringContext context) {
			var namespaceDeclaration = node as NamespaceDeclarationSyntax;
			if(namespaceDeclaration == null)
				return null;
			return context?.GetSymbol(namespaceDeclaration) as INamespaceSymbol;
		}

		public bool NamespaceHasOnlyDeclaration(SyntaxNode @namespace, SyntaxNode namespaceDeclarationSyntax) {
			var namespaceDeclaration = @namespace as NamespaceDeclarationSyntax;
			if(namespaceDeclaration == null || namespaceDeclarationSyntax == null)
				return false;
			// Usings and extern aliases inside the namespace are not members.
			return namespaceDeclaration.Members.Count == 1 && namespaceDeclaration.Members[0] == namespaceDeclarationSyntax;
		}

		public SyntaxNode ParseName(string name) {
			if(string.IsNullOrEmpty(name))
				return null;
			return SyntaxFactory.ParseName(name);
		}

		public SyntaxNode GetName(SyntaxNode syntaxNode) {
			return (syntaxNode as NamespaceDeclarationSyntax)?.Name;
		}

		public SyntaxNode GetParentSourceFile(SyntaxNode syntaxNode) {
			return syntaxNode?.Parent as CompilationUnitSyntax;
		}

		public SyntaxNode CreateNamespace(string newNamespaceName, SyntaxNode syntaxNode) {
			var typeNode = syntaxNode as MemberDeclarationSyntax;
			var namespaceName = ParseName(newNamespaceName) as NameSyntax;
			if(namespaceName == null || typeNode == null)
				return null;
			return SyntaxFactory.NamespaceDeclaration(namespaceName)
				.WithMembers(SyntaxFactory.SingletonList(typeNode.WithAdditionalAnnotations(SelectionAnnotations.CaretAnnotation)))
				.WithAdditionalAnnotations(Formatter.Annotation);
		}

		public SyntaxNode HasNamespaceInDocument(string namespaceName, RefactoringContext context) {
			var namespaceDeclaration = (context.Semantic.FindNamespaceDeclarationByName(namespaceName, context.TextSpan.Start, context.Document.Project)?.Locations.FirstOrDefault(l => l.SourceTree?.FilePath == context.Document.FilePath)
				?.GetNode(typeof(NamespaceDeclarationSyntax), context?.Document?.Project?.Solution, true))?.WaitForResult();
			var declaration = namespaceDeclaration as NamespaceDeclarationSyntax;
			// The declaration must name the namespace whole (not namespace A { namespace B ... } for A.B).
			if(declaration != null && declaration.Name.ToString() == namespaceName)
				return declaration;
			return null;
		}

		public SyntaxNode InsertTypeInNamespace(RefactoringContext context, SyntaxNode typeNode, SyntaxNode existingNamespace) {
			var namespaceNode = existingNamespace as NamespaceDeclarationSyntax;
			var type = typeNode as MemberDeclarationSyntax;
			if(namespaceNode == null || type == null)
				return null;
			return namespaceNode.AddMembers(type.WithAdditionalAnnotations(SelectionAnnotations.CaretAnnotation))
				.WithAdditionalAnnotations(Formatter.Annotation);
		}

		public bool IsWholeUsing(SyntaxNode syntaxNode, INamespaceSymbol namespaceSymbol) {
			var directive = syntaxNode as UsingDirectiveSyntax;
			if(directive == null || directive.Alias != null || !directive.StaticKeyword.IsKind(SyntaxKind.None) || directive.Name == null)
				return false;
			string namespaceName = namespaceSymbol?.ToDisplayString();
			if(string.IsNullOrEmpty(namespaceName))
				return false;
			return NamespaceToMatchFolderHelper.Trim(directive.Name.ToString()) == namespaceName;
		}

		public Type IdentifierType => typeof(IdentifierNameSyntax);
		public Type GenericIdentifierType => typeof(GenericNameSyntax);
	}
}
