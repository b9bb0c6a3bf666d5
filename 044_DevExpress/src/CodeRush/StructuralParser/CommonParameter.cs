/*
 * Models a parameter that stores only its type reference. The IParameterElement and
 * ILocalDeclaration queries get fixed answers: an In direction, not optional, not a param array,
 * not an arg list, and no default value. The Is overloads forward type tests to the stored type
 * and report false when none is set.
 */
using System;


namespace DevExpress.CodeRush.StructuralParser {
  [Serializable]
  internal class CommonParameter : CommonElement, IParameterElement, IElement, IHasType, ILocalDeclaration {
    /// <summary>
    /// Only CommonTypeReferenceElement values are kept here; every Is overload reads this field
    /// through Type.
    /// </summary>
    CommonTypeReferenceElement _Type;

    public CommonParameter(string name, LanguageElementType elementType)
      : base(name, elementType) {
    }

    #region IParameterElement Members

    ArgumentDirection IParameterElement.Direction {
      get { return ArgumentDirection.In; }
    }

    bool IParameterElement.IsOptional {
      get { return false; }
    }

    bool IParameterElement.IsParamArray {
      get { return false; }
    }
    bool IParameterElement.IsArgList {
      get { return false; }
    }

    IExpression IParameterElement.DefaultValue {
      get { return null; }
    }
    #endregion

    #region IHasType Members

    public ITypeReferenceExpression Type {
      get { return _Type; }
      // The as cast stores null for any other ITypeReferenceExpression, after which each Is
      // overload returns false.
      set { _Type = value as CommonTypeReferenceElement; }
    }
    #endregion

    #region ILocalDeclaration Members

    bool ILocalDeclaration.IsImplicit {
      get { return false; }
    }

    bool ILocalDeclaration.IsReturnedValue {
      get { return false; }
    }
    #endregion

    #region IExpression Members
    public bool Is(string fullTypeName) {
      // Without a type reference nothing can match, so the test returns false instead of
      // dereferencing null.
      return Type == null ? false : Type.Is(fullTypeName);
    }

    public bool Is(ITypeElement type) {
      return Type == null ? false : Type.Is(type);
    }

    public bool Is(Type type) {
      return Type == null ? false : Type.Is(type);
    }

    public bool Is(ISourceTreeResolver resolver, string fullTypeName) {
      return Type == null ? false : Type.Is(resolver, fullTypeName);
    }
    #endregion
  }
}
