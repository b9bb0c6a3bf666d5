/*
 * Tree node for a derived type that does not find its own children. The caller builds the derived
 * hierarchy by pushing nodes in through AddDerivedType, and Children returns that list as it
 * stands.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Decompiler;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
  public class DerivedTypeReferenceTreeNode : TypeReferenceTreeNode {
    List<TreeNode> _DerivedTypes;
    public DerivedTypeReferenceTreeNode(ITypeInfo type)
      : base(type) {
      _DerivedTypes = new List<TreeNode>();
    }
    protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache) {
      cache = null;
      return new Comment { Name = "Double-click the derived type node in the tree list to view type declaration..." };
    }
    public void AddDerivedType(DerivedTypeReferenceTreeNode derivedType) {
      // Nothing checks for duplicates, so adding the same node twice lists it twice.
      _DerivedTypes.Add(derivedType);
    }
    public override IEnumerable<TreeNode> Children {
      get { return _DerivedTypes; }
    }
  }
}
