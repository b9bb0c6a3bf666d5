/*
 * Models a member read from metadata: it holds a name, a visibility, a bitmask of access
 * specifiers and an attribute collection that is created only when first written. Each boolean
 * modifier property, such as IsStatic or IsSealed, reads or writes its own flag in the bitmask
 * through SpecifierIsSet and SetSpecifierValue. The attribute list is the only set of children
 * this class manages: cloning, visiting, child enumeration and replacement all work on it.
 * WriteData and ReadData store visibility, specifiers and attributes after the base data, so both
 * must keep that order. The Is overloads defer to the member's type reference when a subclass
 * implements IHasType.
 */
namespace DevExpress.CodeRush.StructuralParser
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using System.Runtime.CompilerServices;

  [Serializable]
  internal abstract class LiteMetaDataMemberElement : LiteMetaDataElement, IMemberElement, IElement, IHasAttributes, IMemberElementModifier, IElementModifier, IHasAttributesModifier
  {
    private string _Name;
    private MemberVisibility _Visibility;
    private AccessSpecifiersFlags _Specifiers;
    /// <summary>
    /// Stays null until a mutator goes through AttributeList; Attributes, Accept and GetAllChildren
    /// treat null as empty, so members without attributes never allocate a collection.
    /// </summary>
    private LiteAttributeElementCollection _AttributeList;

    /// <summary>
    /// Starts with default visibility and no specifier bits set; the name stays null until
    /// assigned.
    /// </summary>
    public LiteMetaDataMemberElement()
    {
      _Visibility = MemberVisibility.DefaultVisibility;
      _Specifiers = new AccessSpecifiersFlags();
    }

    public LiteMetaDataMemberElement(string name)
      : this()
    {
      _Name = name;
    }

    /// <summary>
    /// Yields the declared type only when the concrete subclass implements IHasType; otherwise
    /// null, which makes every Is overload return false.
    /// </summary>
    private ITypeReferenceExpression GetTypeRef()
    {
      IHasType _this = this as IHasType;
      if (_this == null)
        return null;
      return _this.Type;
    }

    /// <summary>
    /// True only when all bits of flag are set, so a flag made of several bits needs each of them
    /// present.
    /// </summary>
    protected bool SpecifierIsSet(AccessSpecifiersFlags flag)
    {
      return (_Specifiers & flag) == flag;
    }

    /// <summary>
    /// Clears flag's bits when value is false and sets them when true, leaving other bits alone;
    /// for example, with Static and Sealed set, SetSpecifierValue(Sealed, false) leaves only
    /// Static.
    /// </summary>
    protected void SetSpecifierValue(AccessSpecifiersFlags flag, bool value)
    {
      _Specifiers = !value ? _Specifiers & ~flag : _Specifiers | flag;
    }

    /// <summary>
    /// A null source changes nothing. Base data is copied first, and member fields only when source
    /// is a member element. Attributes are deep-cloned rather than shared, and the clone is
    /// re-parented to this element. If source has no attributes, this element keeps its own list
    /// instead of clearing it.
    /// </summary>
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
    {
      if (source == null)
        return;
      base.CloneDataFrom(source, options);
      if (!(source is LiteMetaDataMemberElement))
        return;
      LiteMetaDataMemberElement element = (LiteMetaDataMemberElement) source;
      this._Name = element._Name;
      this._Visibility = element._Visibility;
      this._Specifiers = element._Specifiers;
      if (element._AttributeList == null)
        return;
      this._AttributeList = ((NodeList) element._AttributeList).DeepClone(options) as LiteAttributeElementCollection;
      this.SetParent(this._AttributeList);
    }

    /// <summary>
    /// Visits only the attributes and does not call the base Accept.
    /// </summary>
    protected override void Accept(IElementVisitor visitor)
    {
      if (this._AttributeList == null)
        return;
      LiteModelUtils.VisitNodeList(this._AttributeList, visitor);
    }

    /// <summary>
    /// Yields nothing when no attribute list exists, without creating one.
    /// </summary>
    protected override IEnumerable<IElement> GetAllChildren()
    {
      if (this._AttributeList != null)
      {
        foreach (IElement element in (NodeList) this._AttributeList)
          yield return element;
      }
    }

    /// <summary>
    /// Ignores its argument; attributes must be added through AddAttribute or AddAttributes.
    /// </summary>
    public override void AddChild(LiteElement element)
    {
    }

    /// <summary>
    /// A null attribute is ignored; the AttributeList getter creates the list on the first add.
    /// </summary>
    public void AddAttribute(LiteMetaDataAttributeElement attr)
    {
      if (attr == null)
        return;
      LiteElementHelper.AddElement(this, this.AttributeList, attr);
    }

    public void AddAttributes(LiteAttributeElementCollection attributes)
    {
      if (attributes == null)
        return;
      LiteElementHelper.AddElements(this, (IList) this.AttributeList, attributes);
    }

    /// <summary>
    /// Clears first, so passing null leaves the member with an empty but allocated list.
    /// </summary>
    public void SetAttributes(LiteAttributeElementCollection attributes)
    {
      this.AttributeList.Clear();
      this.AddAttributes(attributes);
    }

    /// <summary>
    /// Goes through AttributeList, so removing from a member with no attributes allocates an empty
    /// list.
    /// </summary>
    public void RemoveAttribute(LiteMetaDataAttributeElement attribute)
    {
      if (attribute == null)
        return;
      LiteElementHelper.RemoveElement(this.AttributeList, attribute);
    }

    /// <summary>
    /// Does nothing unless oldElement is in the attribute list, so elements outside it are never
    /// replaced here.
    /// </summary>
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
    {
      if (!LiteElementHelper.Contains(this._AttributeList, oldElement))
        return;
      LiteElementHelper.Replace(this._AttributeList, oldElement, newElement);
    }

    /// <summary>
    /// The overloads differ only in their defaults: no base call and empty code before and after.
    /// </summary>
    public string GetOverrideCode()
    {
      return SourceModelUtils.GetOverrideCode((IMemberElement) this, false, string.Empty, string.Empty);
    }

    public string GetOverrideCode(bool callBase)
    {
      return SourceModelUtils.GetOverrideCode((IMemberElement) this, callBase, string.Empty, string.Empty);
    }

    public string GetOverrideCode(bool callBase, string codeBefore, string codeAfter)
    {
      return SourceModelUtils.GetOverrideCode((IMemberElement) this, callBase, codeBefore, codeAfter);
    }

    /// <summary>
    /// Writes base data, then visibility and specifiers as ints, then the attributes; ReadData must
    /// consume them in the same order.
    /// </summary>
    public override void WriteData(BinaryWriter writer)
    {
      base.WriteData(writer);
      writer.Write((int) this._Visibility);
      writer.Write((int) this._Specifiers);
      LiteElement.Write(writer, (ISerializableCollection) this._AttributeList);
    }

    public override void ReadData(BinaryReader reader)
    {
      base.ReadData(reader);
      // The int is narrowed through byte before it becomes MemberVisibility, so only its low eight
      // bits are kept.
      this._Visibility = (MemberVisibility) (byte) reader.ReadInt32();
      this._Specifiers = (AccessSpecifiersFlags) reader.ReadInt32();
      // Fills the field directly by reference instead of going through the AttributeList getter.
      this.ReadElements<LiteAttributeElementCollection>(ref this._AttributeList, reader);
    }

    /// <summary>
    /// Each Is overload returns false when the member has no type reference, and otherwise returns
    /// the type reference's own answer.
    /// </summary>
    public virtual bool Is(string fullTypeName)
    {
      ITypeReferenceExpression typeRef = this.GetTypeRef();
      if (typeRef == null)
        return false;
      return typeRef.Is(fullTypeName);
    }

    public virtual bool Is(ITypeElement type)
    {
      ITypeReferenceExpression typeRef = this.GetTypeRef();
      if (typeRef == null)
        return false;
      return typeRef.Is(type);
    }

    public virtual bool Is(Type type)
    {
      ITypeReferenceExpression typeRef = this.GetTypeRef();
      if (typeRef == null)
        return false;
      return typeRef.Is(type);
    }

    public virtual bool Is(ISourceTreeResolver resolver, string fullTypeName)
    {
      ITypeReferenceExpression typeRef = this.GetTypeRef();
      if (typeRef == null)
        return false;
      return typeRef.Is(resolver, fullTypeName);
    }

    /// <summary>
    /// Creates the collection on demand. Only mutators use it, so reading Attributes never
    /// allocates.
    /// </summary>
    private LiteAttributeElementCollection AttributeList
    {
      get
      {
        if (this._AttributeList == null)
          this._AttributeList = new LiteAttributeElementCollection();
        return this._AttributeList;
      }
    }

    public override string Name
    {
      get
      {
        return this._Name;
      }
      set
      {
        this._Name = value;
      }
    }

    /// <summary>
    /// There is never a qualifier; this always returns null.
    /// </summary>
    public IExpression NameQualifier
    {
      get
      {
        return (IExpression) null;
      }
    }

    /// <summary>
    /// The getter returns a shared empty collection when none exists. The setter replaces every
    /// attribute, and a value that is not a LiteAttributeElementCollection becomes null, which just
    /// clears the list.
    /// </summary>
    public IAttributeElementCollection Attributes
    {
      get
      {
        if (this._AttributeList == null)
          return (IAttributeElementCollection) EmptyLiteElements.EmptyIAttributeElementCollection;
        return (IAttributeElementCollection) this._AttributeList;
      }
      set
      {
        this.SetAttributes(value as LiteAttributeElementCollection);
      }
    }

    public string Signature
    {
      get
      {
        return SignatureBuilder.GetSignature((IElement) this);
      }
    }

    public MemberVisibility Visibility
    {
      get
      {
        return this._Visibility;
      }
      set
      {
        this._Visibility = value;
      }
    }

    /// <summary>
    /// Returns false whatever _Visibility holds.
    /// </summary>
    public bool IsDefaultVisibility
    {
      get
      {
        return false;
      }
    }

    public bool IsAbstract
    {
      get
      {
        return this.SpecifierIsSet(AccessSpecifiersFlags.Abstract);
      }
      set
      {
        this.SetSpecifierValue(AccessSpecifiersFlags.Abstract, value);
      }
    }

    public bool IsVirtual
    {
      get
      {
        return this.SpecifierIsSet(AccessSpecifiersFlags.Virtual);
      }
      set
      {
        this.SetSpecifierValue(AccessSpecifiersFlags.Virtual, value);
      }
    }

    public bool IsOverride
    {
      get
      {
        return this.SpecifierIsSet(AccessSpecifiersFlags.Override);
      }
      set
      {
        this.SetSpecifierValue(AccessSpecifiersFlags.Override, value);
      }
    }

    public bool IsNew
    {
      get
      {
        return this.SpecifierIsSet(AccessSpecifiersFlags.New);
      }
      set
      {
        this.SetSpecifierValue(AccessSpecifiersFlags.New, value);
      }
    }

    /// <summary>
    /// Unlike the other flag properties, IsVolatile and IsConst are virtual, so a subclass may
    /// derive them differently.
    /// </summary>
    public virtual bool IsVolatile
    {
      get
      {
        return this.SpecifierIsSet(AccessSpecifiersFlags.Volatile);
      }
      set
      {
        this.SetSpecifierValue(AccessSpecifiersFlags.Volatile, value);
      }
    }

    public virtual bool IsConst
    {
      get
      {
        return this.SpecifierIsSet(AccessSpecifiersFlags.Const);
      }
      set
      {
        this.SetSpecifierValue(AccessSpecifiersFlags.Const, value);
      }
    }

    /// <summary>
    /// ConstVolatile is tested as a flag in its own right and is true only when all of its bits are
    /// set.
    /// </summary>
    public bool IsConstVolatile
    {
      get
      {
        return this.SpecifierIsSet(AccessSpecifiersFlags.ConstVolatile);
      }
      set
      {
        this.SetSpecifierValue(AccessSpecifiersFlags.ConstVolatile, value);
      }
    }

    public bool IsPartial
    {
      get
      {
        return this.SpecifierIsSet(AccessSpecifiersFlags.Partial);
      }
      set
      {
        this.SetSpecifierValue(AccessSpecifiersFlags.Partial, value);
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return this.SpecifierIsSet(AccessSpecifiersFlags.Readonly);
      }
      set
      {
        this.SetSpecifierValue(AccessSpecifiersFlags.Readonly, value);
      }
    }

    public bool IsStatic
    {
      get
      {
        return this.SpecifierIsSet(AccessSpecifiersFlags.Static);
      }
      set
      {
        this.SetSpecifierValue(AccessSpecifiersFlags.Static, value);
      }
    }

    public bool IsSealed
    {
      get
      {
        return this.SpecifierIsSet(AccessSpecifiersFlags.Sealed);
      }
      set
      {
        this.SetSpecifierValue(AccessSpecifiersFlags.Sealed, value);
      }
    }

    public bool IsExtern
    {
      get
      {
        return this.SpecifierIsSet(AccessSpecifiersFlags.Extern);
      }
      set
      {
        this.SetSpecifierValue(AccessSpecifiersFlags.Extern, value);
      }
    }

    /// <summary>
    /// IsIterator, Implements, CodeChildren and HasDelimitedBlock return fixed values that never
    /// depend on the member's state.
    /// </summary>
    public bool IsIterator
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The setter discards its value, so the base getter always reports false.
    /// </summary>
    public virtual bool IsExplicitInterfaceMember
    {
      get
      {
        return false;
      }
      set
      {
      }
    }

    public IExpressionCollection Implements
    {
      get
      {
        return (IExpressionCollection) EmptyLiteElements.EmptyIExpressionCollection;
      }
    }

    public override IElementCollection CodeChildren
    {
      get
      {
        return (IElementCollection) EmptyLiteElements.EmptyIElementCollection;
      }
    }

    public bool HasDelimitedBlock
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The explicit IMemberElementModifier members forward to the public properties, so both paths
    /// share the same flag and visibility storage.
    /// </summary>
    void IMemberElementModifier.SetIsAbstract(bool isAbstract)
    {
      this.IsAbstract = isAbstract;
    }

    void IMemberElementModifier.SetIsSealed(bool isSealed)
    {
      this.IsSealed = isSealed;
    }

    void IMemberElementModifier.SetIsStatic(bool isStatic)
    {
      this.IsStatic = isStatic;
    }

    void IMemberElementModifier.SetIsExtern(bool isExtern)
    {
      this.IsExtern = isExtern;
    }

    void IMemberElementModifier.SetIsOverride(bool isOverride)
    {
      this.IsOverride = isOverride;
    }

    void IMemberElementModifier.SetIsReadOnly(bool isReadOnly)
    {
      this.IsReadOnly = isReadOnly;
    }

    void IMemberElementModifier.SetIsVirtual(bool isVirtual)
    {
      this.IsVirtual = isVirtual;
    }

    void IMemberElementModifier.SetVisibility(MemberVisibility visibility)
    {
      this.Visibility = visibility;
    }

    /// <summary>
    /// The as cast turns an attribute of any other type into null, which AddAttribute then ignores;
    /// RemoveAttribute below does the same.
    /// </summary>
    void IHasAttributesModifier.AddAttribute(IAttributeElement attribute)
    {
      this.AddAttribute(attribute as LiteMetaDataAttributeElement);
    }

    void IHasAttributesModifier.RemoveAttribute(IAttributeElement attribute)
    {
      this.RemoveAttribute(attribute as LiteMetaDataAttributeElement);
    }
  }
}
