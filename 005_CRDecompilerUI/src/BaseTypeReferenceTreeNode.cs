/*
 * Builds a tree node for a base type whose children are collected lazily. They are the type's own
 * base type, wrapped in this same node class so the chain can be expanded upward, followed by
 * nodes for its base interfaces. The detail pane shows only a hint comment for this node.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Decompiler;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
  public class BaseTypeReferenceTreeNode : TypeReferenceTreeNode {
    List<TreeNode> _Children;
    List<TreeNode> CollectChildren() {
      List<TreeNode> result = new List<TreeNode>();
      if (_Type.BaseType != null)
        result.Add(new BaseTypeReferenceTreeNode(_Type.BaseType));
      foreach (TypeReferenceTreeNode node in TypeTreeNode.GetBaseInterfacesNodes(_Type))
        result.Add(node);
      // Returns null rather than an empty list when there are no bases; Children treats both cases
      // as having no children.
      return result.Count > 0 ? result : null;
    }
    protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache) {
      cache = null;
      return new Comment { Name = "Double-click the base type node in the tree list to view type declaration..." };
    }
    public BaseTypeReferenceTreeNode(ITypeInfo type) : base(type) {
    }
    public override IEnumerable<TreeNode> Children {
      get {
        // Children are collected on the first enumeration and cached from then on when the list is
        // not null.
        if (_Children == null)
          _Children = CollectChildren();
        if (_Children == null || _Children.Count == 0)
          yield break;
        foreach (TreeNode node in _Children)
          yield return node;
      }
    }
  }
}
