/*
 * Models a generic type parameter as a lite syntax node with a name, a direction and an optional
 * activated type. It has three kinds of child: one optional constraint reference, a list of
 * constraints and a list of attributes. The child lists are created on first write through the
 * private ConstraintsList and AttributeList properties, while the public Constraints and
 * Attributes properties hand out shared empty collections instead of allocating. Visiting, child
 * enumeration and binary serialization walk the children in one order: constraint reference,
 * constraints, attributes. ReadData has to consume values in exactly the order WriteData writes
 * them.
 */
using DevExpress.CodeRush.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser
{
  [
  Serializable()
  ]
  internal class LiteTypeParameterElement : LitePartialElement, ITypeParameter, ITypeParameterModifier
  {
    string _Name;
    LiteTypeReferenceExpression _ConstraintReference;
    LiteTypeParameterConstraintCollection _ConstraintsList;
    ITypeReferenceExpression _ActivatedType;
    LiteAttributeElementCollection _AttributeList;
    /// <summary>
    /// Stays None until set, and is stored in the binary form as a single byte.
    /// </summary>
    TypeParameterDirection _Direction = TypeParameterDirection.None;

    public LiteTypeParameterElement()
    {
    }

    public LiteTypeParameterElement(string name)
    {
      _Name = name;
    }

    /// <summary>
    /// Absent children are skipped, so an element with no constraints or attributes visits nothing;
    /// the order matches GetAllChildren.
    /// </summary>
    protected override void Accept(IElementVisitor visitor)
    {
      if (_ConstraintReference != null)
        visitor.Visit(_ConstraintReference);
      if (_ConstraintsList != null)
        LiteModelUtils.VisitNodeList(_ConstraintsList, visitor);
      if (_AttributeList != null)
        LiteModelUtils.VisitNodeList(_AttributeList, visitor);
    }

    protected override IEnumerable<IElement> GetAllChildren()
    {
      if (_ConstraintReference != null)
        yield return _ConstraintReference;
      if (_ConstraintsList != null)
        foreach (IElement element in _ConstraintsList)
          yield return element;
      if (_AttributeList != null)
        foreach (IElement element in _AttributeList)
          yield return element;
    }

    /// <summary>
    /// A null source leaves this element untouched, and a source of another lite type copies only
    /// what the base copies. Children are cloned rather than shared, and each copy is attached to
    /// this element through SetParent or SetConstraintReference.
    /// </summary>
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
    {
      if (source == null)
        return;

      base.CloneDataFrom(source, options);

      LiteTypeParameterElement typeParameterSource = source as LiteTypeParameterElement;
      if (typeParameterSource == null)
        return;

      _Name = typeParameterSource._Name;
      _Direction = typeParameterSource._Direction;
      if (typeParameterSource._ConstraintsList != null)
      {
        _ConstraintsList = typeParameterSource._ConstraintsList.DeepClone(options) as LiteTypeParameterConstraintCollection;
        SetParent(_ConstraintsList);
      }
      if (typeParameterSource._ConstraintReference != null)
        SetConstraintReference(typeParameterSource._ConstraintReference.Clone(options) as LiteTypeReferenceExpression);
      if (typeParameterSource._AttributeList != null)
      {
        _AttributeList = typeParameterSource._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
        SetParent(_AttributeList);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options)
    {
      // Starts from an empty instance so that CloneDataFrom does all of the copying, base data
      // included.
      LiteTypeParameterElement clone = new LiteTypeParameterElement();
      clone.CloneDataFrom(this, options);
      return clone;
    }

    /// <summary>
    /// Only stores the reference; unlike SetConstraintReference it does not set a parent on the
    /// value.
    /// </summary>
    protected void SetActivatedType(ITypeReferenceExpression type)
    {
      _ActivatedType = type;
    }

    /// <summary>
    /// Keeps the parent link in step with the field; passing null clears the reference without
    /// changing the old child's parent.
    /// </summary>
    protected void SetConstraintReference(LiteTypeReferenceExpression constraintReference)
    {
      _ConstraintReference = constraintReference;
      if (_ConstraintReference != null)
        _ConstraintReference.SetParent(this);
    }

    /// <summary>
    /// Replaces rather than merges: the list is created if needed and cleared before adding, so a
    /// null argument ends with an empty list.
    /// </summary>
    public void SetAttributes(LiteAttributeElementCollection attributes)
    {
      AttributeList.Clear();
      AddAttributes(attributes);
    }

    public void AddAttribute(LiteAttributeElement attr)
    {
      if (attr == null)
        return;
      LiteElementHelper.AddElement(this, AttributeList, attr);
    }

    public void AddAttributes(LiteAttributeElementCollection attributes)
    {
      if (attributes == null)
        return;
      LiteElementHelper.AddElements(this, AttributeList, attributes);
    }

    /// <summary>
    /// Checks the constraint list first, then the constraint reference, then the attributes, and
    /// stops at the first match; an element found in none of them is ignored. A replacement for the
    /// reference that is not a LiteTypeReferenceExpression clears it.
    /// </summary>
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
    {
      if (LiteElementHelper.Contains(_ConstraintsList, oldElement))
        LiteElementHelper.Replace(_ConstraintsList, oldElement, newElement);
      else if (_ConstraintReference == oldElement)
        SetConstraintReference(newElement as LiteTypeReferenceExpression);
      else if (LiteElementHelper.Contains(_AttributeList, oldElement))
        LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
    }

    public void AddConstraint(LiteTypeParameterConstraintElement constraint)
    {
      if (constraint == null)
        return;
      LiteElementHelper.AddElement(this, ConstraintsList, constraint);
    }

    /// <summary>
    /// Passes the field directly, so removing never creates an empty list.
    /// </summary>
    public void RemoveConstraint(LiteTypeParameterConstraintElement constraint)
    {
      LiteElementHelper.RemoveElement(_ConstraintsList, constraint);
    }

    /// <summary>
    /// This order is the binary layout: base data, constraint reference, constraints, attributes,
    /// then the direction as one byte.
    /// </summary>
    public override void WriteData(BinaryWriter writer)
    {
      base.WriteData(writer);

      Write(writer, _ConstraintReference);
      Write(writer, _ConstraintsList);
      Write(writer, _AttributeList);

      writer.Write((byte)_Direction);
    }

    public override void ReadData(BinaryReader reader)
    {
      base.ReadData(reader);

      // Goes through SetConstraintReference so the reference that is read back is parented to this
      // element.
      SetConstraintReference(Read(reader, FirstFile as SourceFile) as LiteTypeReferenceExpression);
      ReadElements(ref _ConstraintsList, reader, FirstFile as SourceFile);
      ReadElements(ref _AttributeList, reader, FirstFile as SourceFile);

      _Direction = (TypeParameterDirection)reader.ReadByte();
    }

    /// <summary>
    /// Creates the list on first use, for callers that add; read-only paths use the field or
    /// Constraints so that elements without constraints stay without a list.
    /// </summary>
    LiteTypeParameterConstraintCollection ConstraintsList
    {
      get
      {
        if (_ConstraintsList == null)
          _ConstraintsList = new LiteTypeParameterConstraintCollection();
        return _ConstraintsList;
      }
    }

    LiteAttributeElementCollection AttributeList
    {
      get
      {
        if (_AttributeList == null)
          _AttributeList = new LiteAttributeElementCollection();
        return _AttributeList;
      }
    }

    public override string Name
    {
      get { return _Name; }
      set { _Name = value; }
    }

    /// <summary>
    /// Returns a shared empty collection when no list exists, so reading never allocates.
    /// </summary>
    public ITypeParameterConstraintCollection Constraints
    {
      get
      {
        if (_ConstraintsList == null)
          return EmptyLiteElements.EmptyITypeParameterConstraintCollection;
        return _ConstraintsList;
      }
    }

    public bool IsActivated
    {
      get { return ActivatedType != null; }
    }

    public virtual ITypeReferenceExpression ActivatedType
    {
      get { return _ActivatedType; }
      // The cast turns any reference that is not a LiteTypeReferenceExpression into null, which
      // makes IsActivated false; ITypeParameterModifier.SetActivatedType stores its value without
      // this cast.
      set { SetActivatedType(value as LiteTypeReferenceExpression); }
    }

    public override LanguageElementType ElementType
    {
      get { return LanguageElementType.GenericParameter; }
    }

    public override int ImageIndex
    {
      get { return 129; }
    }

    public LiteTypeReferenceExpression ConstraintReference
    {
      get { return _ConstraintReference; }
      set { SetConstraintReference(value); }
    }

    /// <summary>
    /// Explicit getter for the read-only interface member; the public Direction property adds a
    /// setter over the same field.
    /// </summary>
    TypeParameterDirection ITypeParameter.Direction
    {
      get
      {
        return _Direction;
      }
    }

    public TypeParameterDirection Direction
    {
      get
      {
        return _Direction;
      }
      set
      {
        _Direction = value;
      }
    }

    void ITypeParameterModifier.SetActivatedType(ITypeReferenceExpression type)
    {
      SetActivatedType(type);
    }

    void ITypeParameterModifier.AddConstraint(ITypeParameterConstraint constraint)
    {
      // A constraint that is not a LiteTypeParameterConstraintElement becomes null through the
      // cast and is then ignored by AddConstraint.
      AddConstraint(constraint as LiteTypeParameterConstraintElement);
    }

    void ITypeParameterModifier.RemoveConstraint(ITypeParameterConstraint constraint)
    {
      RemoveConstraint(constraint as LiteTypeParameterConstraintElement);
    }

    void ITypeParameterModifier.SetDirection(TypeParameterDirection direction)
    {
      Direction = direction;
    }

    public IAttributeElementCollection Attributes
    {
      get
      {
        if (_AttributeList == null)
          return EmptyLiteElements.EmptyIAttributeElementCollection;
        return _AttributeList;
      }
      // Null, or a value that is not a LiteAttributeElementCollection, empties the attribute list
      // rather than leaving it unchanged.
      set { SetAttributes(value as LiteAttributeElementCollection); }
    }
  }
}
