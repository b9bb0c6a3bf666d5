/*
 * Abstract base for tree nodes that stand for a type reference. The constructor resolves an
 * unresolved type once and keeps it in _Type, and the name, icon and detail declaration all use
 * that field. The main element is empty here, and subclasses return their own. The detail view
 * gets the type's declaration without its body.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Decompiler;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
  public abstract class TypeReferenceTreeNode : MemberTreeNode, IDetailTreeNode {
    protected ITypeInfo _Type;
    ITypeInfo ResolveTypeIfNeeded(ITypeInfo type) {
      if (type == null)
        return null;
      if (!type.IsUnresolved)
        return type;
      ITypeInfo result = DecompilerHelper.ResolveType(type);
      // If resolving fails, the unresolved type is kept so the node still has something to
      // display.
      return result != null ? result : type;
    }
    public TypeReferenceTreeNode(ITypeInfo type)
      : base(null, type) {
      _Type = ResolveTypeIfNeeded(type);
    }
    protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache) {
      cache = null;
      return null;
    }
    public override string Name { get { return _Type.GetDisplayText(DisplayTextOptions.ModifierList | DisplayTextOptions.TypeInfo); } }
    public override int ImageIndex { get { return IconHelper.GetTypeIconIndex(_Type); } }
    LanguageElement IDetailTreeNode.GetDetailElement(ParserLanguageID languageID, InstructionProcessor processor, ref ElementsCache cache) {
      // Uses the resolved _Type, not _Info from the base.
      TypeDeclaration typeDeclaration = MetaDataHelper.GetTypeDeclaration(_Type, languageID, cache) as TypeDeclaration;
      if (typeDeclaration == null)
        return null;
      // Only the declaration header is shown, with no member code block and no closing semicolon.
      typeDeclaration.GenerateCodeBlock = false;
      typeDeclaration.HasEndingSemicolon = false;
      return typeDeclaration;
    }
  }
}
