/*
 * Models a field whose only stored state is its type reference. The name and element type go to
 * the CommonVisibilityElement base constructor. Every other member returns a fixed false or null.
 * These members come from IFieldElement, IElement, IHasAttributes, IBaseVariable and
 * IHasArrayNameModifier.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace DevExpress.CodeRush.StructuralParser {

  [Serializable]
  internal class CommonField : CommonVisibilityElement, IHasType, IFieldElement, IMemberElement, IElement, IHasAttributes, IBaseVariable, IHasArrayNameModifier {
    /// <summary>
    /// Kept only as a CommonTypeReferenceElement; see the Type setter.
    /// </summary>
    CommonTypeReferenceElement _Type;

    public CommonField(string name, LanguageElementType elementType)
      : base(name, elementType) {
    }

    #region IHasType Members

    public ITypeReferenceExpression Type {
      get { return _Type; }
      // The as cast turns any ITypeReferenceExpression that is not a CommonTypeReferenceElement
      // into null. Assigning such a value clears the type, and the getter then returns null.
      set { _Type = value as CommonTypeReferenceElement; }
    }
    #endregion

    #region IFieldElement Members

    public bool IsConst {
      get { return false; }
    }

    public IExpression Expression {
      get { return null; }
    }

    public bool IsBitField {
      get { return false; }
    }

    public IExpression BitFieldSize {
      get { return null; }
    }

    public bool IsVolatile {
      get { return false; }
    }

    public bool IsWithEvents {
      get { return false; }
    }

    public bool IsObjectCreationInit {
      get { return false; }
    }

    public bool IsFixedSizeBuffer {
      get { return false; }
    }
    #endregion

    #region IElement Members

    public IElement NodeLink {
      get { return null; }
    }

    public bool HasNodeLink {
      get { return false; }
    }
    #endregion

    #region IHasAttributes Members

    /// <summary>
    /// Returns null rather than an empty collection, so callers must check before reading
    /// attributes.
    /// </summary>
    public IAttributeElementCollection Attributes {
      get { return null; }
    }
    #endregion

    #region IBaseVariable Members

    public bool IsLocal {
      get { return false; }
    }

    public bool IsField {
      get { return false; }
    }

    public bool IsParameter {
      get { return false; }
    }

    public bool IsTypeDef {
      get { return false; }
    }

    public bool IsAspxTag {
      get { return false; }
    }

    public bool IsRunAtServer {
      get { return false; }
    }

    /// <summary>
    /// No qualifier is stored, so the name is never reported as qualified.
    /// </summary>
    public IExpression NameQualifier {
      get { return null; }
    }
    #endregion    
	
    #region IHasArrayNameModifier Members
    /// <summary>
    /// Null rather than an empty collection, so enumerating it without a check throws.
    /// </summary>
    public ICollection Modifiers {
      get { return null; }
    }
    #endregion
  }
}
