/*
 * Collects, per document, the syntax nodes a namespace rename must touch: namespace declaration
 * nodes, reference nodes keyed by their fully qualified node, and using or import nodes.
 * AddReferenceNode keeps one reference node per key, widening it to the node spanning both when a
 * second reference for the same key arrives. GetReferencesNodes re-derives the keys through the
 * document's language helper, and GetAllNodes adds each declaration keyed by itself.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeAnalysis;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Workspaces.Refactorings.RenameNamespaceToMatchFolderStructure {
  public class Container {
    internal HashSet<SyntaxNode> usingsOrImports;
    /// <summary>
    /// Maps each fully qualified node to the one reference node chosen for it; referenceNodes holds
    /// the same values for fast membership tests.
    /// </summary>
    internal Dictionary<SyntaxNode, SyntaxNode> qualifiedAndReferenceNodes;
    internal HashSet<SyntaxNode> referenceNodes;
    internal HashSet<SyntaxNode> declarationNodes;
    internal Document Document;

    public void AddUsingOrImport(SyntaxNode usingOrImport) {
      usingsOrImports.Add(usingOrImport);
    }

    public bool ContainsUsingOrImport(SyntaxNode usingOrImport) {
      return usingsOrImports.Contains(usingOrImport);
    }

    public Container(Document document) {
      Document = document;
      qualifiedAndReferenceNodes = new Dictionary<SyntaxNode, SyntaxNode>();
      declarationNodes = new HashSet<SyntaxNode>();
      referenceNodes = new HashSet<SyntaxNode>();
      usingsOrImports = new HashSet<SyntaxNode>();
    }

    public void AddReferenceNode(SyntaxNode fullQualifiedNode, SyntaxNode node) {
      if(qualifiedAndReferenceNodes.ContainsKey(fullQualifiedNode) == false) {
        qualifiedAndReferenceNodes.Add(fullQualifiedNode, node);
        referenceNodes.Add(node);
        return;
      }
      SyntaxNode previous = qualifiedAndReferenceNodes[fullQualifiedNode];
      if(node == previous)
        return;
      // Example: spans [10,14) and [15,20) recorded for one key give the union [10,20), and the
      // node covering that span replaces the stored one in both collections.
      var union = previous.Span.Union(node.Span);
      var newNode = Document.GetSyntaxRootSync().FindNode(union, false, true);
      // Nothing changes when the lookup finds no node or finds the node already stored.
      if(newNode == null || newNode == previous)
        return;
      if(referenceNodes.Contains(previous))
        referenceNodes.Remove(previous);
      referenceNodes.Add(newNode);
      qualifiedAndReferenceNodes[fullQualifiedNode] = newNode;
    }

    public bool IsNamespaceDeclaration(SyntaxNode node) {
      return declarationNodes.Contains(node);
    }

    public bool IsReference(SyntaxNode node) {
      return referenceNodes.Contains(node);
    }

    public void AddDeclarationNode(SyntaxNode node) {
      declarationNodes.Add(node);
    }

    public IEnumerable<string> GetNamespaceDeclarations() {
      // Returns null, not an empty list, when no declarations were added.
      if(declarationNodes == null || declarationNodes.Count == 0)
        return null;
      var result = new List<string>();
      foreach(var item in declarationNodes) {
        if(item != null)
          result.Add(item.ToString());
      }
      return result;
    }

    public Dictionary<SyntaxNode, SyntaxNode> GetReferencesNodes() {
      Dictionary<SyntaxNode, SyntaxNode> result = new Dictionary<SyntaxNode, SyntaxNode>();
      var service = NamespaceToMatchFolderLanguageService.GetLanguageHelper(Document);
      foreach(var item in referenceNodes) {
        var fullQualifiedNode = service.GetQualifiedParentOrSelf(item);
        // Without a qualified parent the node is its own key; Dictionary.Add throws if two
        // reference nodes produce the same key.
        if(fullQualifiedNode == null)
          result.Add(item, item);
        else
          result.Add(fullQualifiedNode, item);
      }
      return result;
    }

    public Dictionary<SyntaxNode, SyntaxNode> GetAllNodes() {
      var result = GetReferencesNodes();
      foreach(var declarationNode in declarationNodes) {
        // Add throws if a declaration node is already a key taken from the reference set.
        result.Add(declarationNode, declarationNode);
      }
      return result;
    }
  }
}
