/*
 * Supplies the C# side of renaming namespaces to match folders: it finds namespace names, type
 * references and using directives in syntax, and builds replacement names and using directives. A
 * replacement reference is built either as a qualified name or as a member access chain, matching
 * the shape of the original fully qualified node. Built nodes carry simplifier, formatter and
 * using-insertion annotations so later passes can shorten, format and add usings. Other members
 * answer structural questions, such as whether a namespace is nested or a type symbol is partial.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.FindSymbols;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.Formatting;
using Formatter = Microsoft.CodeAnalysis.Formatting.Formatter;
using Microsoft.CodeAnalysis.Simplification;
using System.Threading.Tasks;
using System.Linq;
using System.Reflection;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Annotations;
using DevExpress.CodeAnalysis.Refactorings;

namespace DevExpress.CodeAnalysis.Workspaces.Refactorings.RenameNamespaceToMatchFolderStructure {
  public class RenameNamespaceToMatchFolderCSharpHelper : INamespaceToMatchFolderLanguageService {

    /// <summary>
    /// Appends names left to right, so {"A","B"} gives (ns.A).B; only the first level ns.A gets the
    /// using-insertion and formatter annotations, and the whole chain gets a simplifier annotation.
    /// </summary>
    static ExpressionSyntax GenerateMemberAccess(ExpressionSyntax @namespace, string[] names) {

      ExpressionSyntax membersAccess = @namespace;
      for(int i = 0; i < names.Length; i++) {
        IdentifierNameSyntax identifier = SyntaxFactory.IdentifierName(names[i]);
        membersAccess = SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, membersAccess, identifier);
        if(i == 0) {
          membersAccess = membersAccess.WithAdditionalAnnotations(
            Simplifier.Annotation,
            AddUsingOrImportAnnotations.Annotation,
            Formatter.Annotation
          );
        }
      }
      return membersAccess.WithAdditionalAnnotations(Simplifier.Annotation);
    }

    /// <summary>
    /// Same construction as GenerateMemberAccess, but with QualifiedName nodes for references in
    /// type positions.
    /// </summary>
    static ExpressionSyntax GenerateTypeExpression(NameSyntax @namespace, string[] names) {

      NameSyntax outerMemberAccess = @namespace;
      for(int i = 0; i < names.Length; i++) {
        IdentifierNameSyntax identifier = SyntaxFactory.IdentifierName(names[i]);
        outerMemberAccess = SyntaxFactory.QualifiedName(outerMemberAccess, identifier);
        if(i == 0) {
          outerMemberAccess = outerMemberAccess.WithAdditionalAnnotations(
            Simplifier.Annotation,
            AddUsingOrImportAnnotations.Annotation,
            Formatter.Annotation
          );
        }
      }
      return outerMemberAccess.WithAdditionalAnnotations(Simplifier.Annotation);
    }

    /// <summary>
    /// A method symbol, such as a bound constructor call, is replaced by its containing type; a
    /// null document, semantic model or symbol yields null.
    /// </summary>
    ISymbol GetNamedTypeSymbol(Document document, SyntaxNode node) {
      ISymbol result = document?.GetSemanticModelSync()?.GetSymbolInfo(node).Symbol;
      if(result == null)
        return null;
      if(result is IMethodSymbol methodSymbol) {
        return methodSymbol.ContainingType;
      }
      return result;
    }

    public override SyntaxNode CreateNamespaceIdentifierNode(string namespaceName) => SyntaxFactory.ParseName(namespaceName).WithAdditionalAnnotations(Formatter.Annotation);

    public override SyntaxNode CreateReferenceNode(Document document, string namespaceName, SyntaxNode node) {
      INamespaceToMatchFolderLanguageService helper = NamespaceToMatchFolderLanguageService.GetLanguageHelper(document);
      SyntaxNode fullQualifiedNode = helper.GetFullQualifiedNode(node);
      // The type name is split on '.', so each segment becomes one identifier appended after the
      // new namespace.
      var stringTypeName = NamespaceToMatchFolderHelper.GetTypeName(GetNamedTypeSymbol(document, node), string.Empty);
      // A member access original gets a member access replacement; any other shape gets a
      // qualified name.
      if(helper.IsMemberAccess(fullQualifiedNode))
        return GenerateMemberAccess(SyntaxFactory.ParseExpression(namespaceName), stringTypeName.Split('.'));
      return GenerateTypeExpression(SyntaxFactory.ParseName(namespaceName), stringTypeName.Split('.'));
    }

    /// <summary>
    /// Turns "A.B.C" into a using directive with nested QualifiedName nodes, or null for null or
    /// empty input; an elastic line break and the formatter and WeakUsingOrImportAnnotation
    /// annotations are attached.
    /// </summary>
    public static UsingDirectiveSyntax GenerateUsingDirective(string namespaceName) {
      if(string.IsNullOrEmpty(namespaceName))
        return null;
      string[] namespaces = namespaceName.Split('.');
      if(namespaces == null || namespaces.Length == 0)
        return null;
      NameSyntax name = SyntaxFactory.IdentifierName(namespaces[0]);
      for(int i = 1; i < namespaces.Length; i++)
        name = SyntaxFactory.QualifiedName(name, SyntaxFactory.IdentifierName(namespaces[i]));
      return SyntaxFactory.UsingDirective(name).WithTrailingTrivia(SyntaxFactory.ElasticCarriageReturnLineFeed).WithAdditionalAnnotations(
        Formatter.Annotation,
        WeakUsingOrImportAnnotation.Annotation
      );
    }

    public override string GetDefaultNamespace(Project project, IProjectOperationsService projectService) {
      // Falls back to the project name when the service is absent or reports no default namespace.
      var defaultNamespace = projectService?.GetDefaultNamespace(project.FilePath);
      return defaultNamespace ?? project?.Name;
    }

    public override SyntaxNode GetFullQualifiedNode(SyntaxNode identifier) {
      // Qualified names are checked before member access; for a simple member access its left-hand
      // Expression is returned, and with neither ancestor the identifier itself is the result.
      var qualifiedName = NamespaceToMatchFolderHelper.FindLastAncestor<QualifiedNameSyntax>(identifier);
      if(qualifiedName != null)
        return qualifiedName;
      var memberExpr = NamespaceToMatchFolderHelper.FindLastAncestor<MemberAccessExpressionSyntax>(identifier);
      if(memberExpr != null)
        return memberExpr.IsKind(SyntaxKind.SimpleMemberAccessExpression) ? memberExpr.Expression : memberExpr;
      return identifier;
    }

    public override bool IsBaseExpression(SyntaxNode node) {
      return node is BaseExpressionSyntax;
    }

    public override SyntaxNode GetName(SyntaxNode namespaceDecalarationSyntax) {
      return (namespaceDecalarationSyntax as NamespaceDeclarationSyntax)?.Name;
    }

    public override async Task<SyntaxNode> GetNamespaceIdentifierReference(Solution solution, Location location) {
      // Finds the type declaration at the location and returns the Name of its nearest enclosing
      // namespace declaration, or null.
      var node = await location.GetNode<BaseTypeDeclarationSyntax>(solution, true, false, false).ConfigureAwait(false);
      return node?.FirstAncestorOrSelf<NamespaceDeclarationSyntax>()?.Name;
    }

    public override SyntaxNode GetQualifiedParentOrSelf(SyntaxNode node) {
      if(node is QualifiedNameSyntax || node is MemberAccessExpressionSyntax)
        return node;
      // Example: in A.B, node A ends before its parent does, so A is returned, while B ends where
      // A.B ends, so A.B is returned; a node with neither parent kind gives null.
      var parent = (node.Parent as QualifiedNameSyntax) ?? (SyntaxNode)(node.Parent as MemberAccessExpressionSyntax);
      if(parent == null)
        return null;
      if(parent.Span.End > node.Span.End)
        return node;
      return parent;
    }

    public override async Task<SyntaxNode> GetTypeReference(ReferenceLocation location) {
      var node = await location.GetNode<IdentifierNameSyntax>(location.Document?.Project?.Solution, true).ConfigureAwait(false);
      return node;
    }

    public override bool IsMemberAccess(SyntaxNode fullQualifiedNode) {
      return fullQualifiedNode is MemberAccessExpressionSyntax;
    }

    public override string GetDeclarationDefaultNamespace(Project project, IProjectOperationsService projectService) {
      return GetDefaultNamespace(project, projectService);
    }

    public override async Task<SyntaxNode> GetUsingsOrImports(ReferenceLocation location) {
      var node = await location.GetNode<UsingDirectiveSyntax>(location.Document?.Project?.Solution, false).ConfigureAwait(false);
      return node;
    }

    /// <summary>
    /// The syntax node types C# uses for namespace and type declarations.
    /// </summary>
    public override System.Type NamespaceType {
      get { return typeof(NamespaceDeclarationSyntax); }
    }

    public override System.Type TypeDeclarationType {
      get { return typeof(BaseTypeDeclarationSyntax); }
    }

    public override bool IsPartial(ISymbol sym) {
      var t = sym as ITypeSymbol;
      if(t == null)
        return false;
      try {
        // Calls TypeSymbolExtensions.IsPartial in the Roslyn C# assembly through reflection; a
        // failed lookup, a null result or an exception all give false.
        return (bool?)typeof(Microsoft.CodeAnalysis.CSharpExtensions)?.GetTypeInfo()?.Assembly?.GetType("Microsoft.CodeAnalysis.CSharp.Symbols.TypeSymbolExtensions")?.GetMethod("IsPartial", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)?.Invoke(null, new object[1] { t }) ?? false;
      } catch {
      }
      return false;
    }

    /// <summary>
    /// Depth-first over descendants; the node passed in is itself never tested.
    /// </summary>
    public override bool HasNestedNamespace(SyntaxNode node) {
      if(node == null)
        return false;
      foreach(var child in node.ChildNodes()) {
        if(child is NamespaceDeclarationSyntax)
          return true;
        if(HasNestedNamespace(child))
          return true;
      }
      return false;
    }

    public override bool HasParentNamespace(SyntaxNode ns) {
      // Starts from the parent so that the namespace passed in is not counted as its own parent.
      var parent = ns?.Parent?.FirstAncestorOrSelf<NamespaceDeclarationSyntax>();
      return parent != null;
    }

    public override IEnumerable<SyntaxNode> GetNewUsingsOrImports(IEnumerable<string> namespacesNames, Document document) {
      IEnumerable<UsingDirectiveSyntax> result = null;
      if(namespacesNames == null)
        return result;
      // Each name is expanded by GetAllNamespaces into namespace strings, each becoming one using
      // directive, and the lists are flattened; the query runs lazily, when the caller enumerates
      // it.
      result = namespacesNames.Select(n => {
        var ns = NamespaceToMatchFolderHelper.GetAllNamespaces(n);
        if(ns == null)
          return null;
        var res = new List<UsingDirectiveSyntax>();
        foreach(var item in ns) {
          res.Add(GenerateUsingDirective(item));
        }
        return res;
      }).SelectMany(n => n);
      return result;
    }

    /// <summary>
    /// The C# helper reports no members for deletion.
    /// </summary>
    public override List<System.Tuple<SyntaxNode, List<SyntaxNode>>> GetMembersForDeletion(Document document, HashSet<SyntaxNode> declarationNodes, string declarationNamespaceName) {
      return null;
    }
  }
}
