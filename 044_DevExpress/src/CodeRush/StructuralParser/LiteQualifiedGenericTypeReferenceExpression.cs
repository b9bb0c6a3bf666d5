/*
 * Represents a qualified generic type reference by adding a list of type arguments to the
 * qualified type reference it extends. The argument list stays null until the first argument is
 * added through TypeArgumentsList, and the members that read it check for that null. Cloning,
 * visiting, child enumeration, child replacement and binary serialization each run the base
 * behaviour first, or fall back to it, and extend it to the type arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser {
  [Serializable]
  class LiteQualifiedGenericTypeReferenceExpression : LiteQualifiedTypeReferenceExpression {
    private LiteTypeReferenceExpressionCollection _TypeArgumentsList;

    public LiteQualifiedGenericTypeReferenceExpression() {
    }
    public LiteQualifiedGenericTypeReferenceExpression(string name, LiteTypeReferenceExpression baseType)
      : base(name, baseType) {
    }

    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
      if (source == null)
        return;
      base.CloneDataFrom(source, options);
      // A source of another type supplies only base data, so no arguments are copied.
      if (!(source is LiteQualifiedGenericTypeReferenceExpression))
        return;
      LiteQualifiedGenericTypeReferenceExpression src = (LiteQualifiedGenericTypeReferenceExpression)source;
      if (src._TypeArgumentsList != null) {
        _TypeArgumentsList = ((NodeList)src._TypeArgumentsList).DeepClone(options) as LiteTypeReferenceExpressionCollection;
        // The copied arguments get this node as their parent, not the source node.
        SetParent(_TypeArgumentsList);
      }
    }
    protected override void Accept(IElementVisitor visitor) {
      base.Accept(visitor);
      if (_TypeArgumentsList != null)
        LiteModelUtils.VisitNodeList(_TypeArgumentsList, visitor);
    }
    /// <summary>
    /// Wraps the base call so the iterator below does not use base access directly.
    /// </summary>
    IEnumerable<IElement> GetBaseAllChildren() {
      return base.GetAllChildren();
    }
    protected override IEnumerable<IElement> GetAllChildren() {
      foreach (IElement child in GetBaseAllChildren())
        yield return child;
      if (_TypeArgumentsList != null) {
        foreach (IElement item in _TypeArgumentsList)
          yield return item;
      }
    }
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
      // Type arguments are searched first, and any element not found among them goes to the base
      // replacement.
      if (LiteElementHelper.Contains(_TypeArgumentsList, oldElement)) {
        LiteElementHelper.Replace(_TypeArgumentsList, oldElement, newElement);
        return;
      }
      base.ReplaceChild(oldElement, newElement);
    }
    public override void AddTypeArgument(ITypeReferenceExpression argument) {
      // An argument that is not a LiteTypeReferenceExpression becomes null here and is ignored by
      // the overload below.
      AddTypeArgument(argument as LiteTypeReferenceExpression);
    }
    public void AddTypeArgument(LiteTypeReferenceExpression argument) {
      if (argument == null)
        return;
      LiteElementHelper.AddElement(this, TypeArgumentsList, argument);
    }
    public void RemoveTypeArgument(LiteTypeReferenceExpression argument) {
      LiteElementHelper.RemoveElement(_TypeArgumentsList, argument);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options) {
      LiteQualifiedGenericTypeReferenceExpression result = new LiteQualifiedGenericTypeReferenceExpression();
      result.CloneDataFrom(this, options);
      return result;
    }
    public override void WriteData(BinaryWriter writer) {
      base.WriteData(writer);
      // ReadData reads in the same order, base fields and then the argument list, so both must
      // change together.
      Write(writer, _TypeArgumentsList);
    }
    public override void ReadData(BinaryReader reader) {
      base.ReadData(reader);
      ReadElements(ref _TypeArgumentsList, reader, FirstSourceFile);
    }

    LiteTypeReferenceExpressionCollection TypeArgumentsList {
      get {
        // The list is created on first use, so nodes without arguments carry no collection.
        if (_TypeArgumentsList == null)
          _TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
        return _TypeArgumentsList;
      }
    }
    public override ITypeReferenceExpressionCollection TypeArguments {
      get {
        // Returns a shared empty collection instead of allocating one, so reading the arguments
        // never creates the list.
        if (_TypeArgumentsList == null)
          return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
        return _TypeArgumentsList;
      }
    }
  }
}
