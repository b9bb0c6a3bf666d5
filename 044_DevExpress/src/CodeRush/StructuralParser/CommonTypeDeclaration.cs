/*
 * Represents a type declaration through a single class that implements the class, interface,
 * struct, enumeration and module element interfaces. It takes its name and element type through
 * the base constructor. Apart from IsTypeDeclaration, which is true, every query gives a fixed
 * answer. Ancestors, members, descendants, base types and attributes are null. Each Is,
 * DescendsFrom and XAML test is false, and UnderlyingType is an empty string. Callers get no
 * hierarchy or member data from it and must handle the null results.
 */
using System;
using System.ComponentModel;


namespace DevExpress.CodeRush.StructuralParser {
  [Serializable]
  internal class CommonTypeDeclaration : CommonElementWithTypeParameters, IClassElement, ITypeElement, IMemberElement, IElement, IHasAttributes, IGenericElement, IInterfaceElement, IStructElement, IEnumerationElement, IModuleElement {
    public CommonTypeDeclaration(string name, LanguageElementType elementType)
      : base(name, elementType) {
    }

    #region ITypeElement Members

    /// <summary>
    /// No ancestors are recorded, so both ancestor properties return null rather than empty values;
    /// code walking the hierarchy must stop here.
    /// </summary>
    public ITypeReferenceExpression PrimaryAncestor {
      get { return null; }
    }

    public ITypeReferenceExpressionCollection SecondaryAncestors {
      get { return null; }
    }

    /// <summary>
    /// Null, not an empty collection, so enumerating members needs a null check.
    /// </summary>
    public IMemberElementCollection Members {
      get { return null; }
    }

    public bool IsTypeParameter {
      get { return false; }
    }

    /// <summary>
    /// Overrides the base answer to mark this element as a type declaration; the attribute keeps it
    /// out of editor member lists.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override bool IsTypeDeclaration {
      get { return true; }
    }

    /// <summary>
    /// Every descendant lookup returns null, not an empty array, whatever resolver or scope is
    /// passed.
    /// </summary>
    public ITypeElement[] GetAllDescendants() {
      return null;
    }

    public ITypeElement[] GetAllDescendants(IElement scope) {
      return null;
    }

    public ITypeElement[] GetAllDescendants(ISourceTreeResolver resolver) {
      return null;
    }

    public ITypeElement[] GetAllDescendants(ISourceTreeResolver resolver, IElement scope) {
      return null;
    }

    /// <summary>
    /// No base type is known, so both overloads return null even when a resolver is supplied.
    /// </summary>
    public ITypeElement GetBaseType() {
      return null;
    }

    public ITypeElement GetBaseType(ISourceTreeResolver resolver) {
      return null;
    }

    public ITypeElement[] GetBaseTypes() {
      return null;
    }

    public ITypeElement[] GetBaseTypes(ISourceTreeResolver resolver) {
      return null;
    }

    public ITypeElement[] GetDescendants() {
      return null;
    }

    public ITypeElement[] GetDescendants(IElement scope) {
      return null;
    }

    public ITypeElement[] GetDescendants(ISourceTreeResolver resolver) {
      return null;
    }

    public ITypeElement[] GetDescendants(ISourceTreeResolver resolver, IElement scope) {
      return null;
    }

    #endregion

    #region IExpression Members
    /// <summary>
    /// The overridden type tests report no match for any argument.
    /// </summary>
    public override bool Is(string fullTypeName) {
      return false;
    }

    public override bool Is(ITypeElement parentElement) {
      return false;
    }

    public override bool Is(Type type) {
      return false;
    }

    public override bool Is(ISourceTreeResolver resolver, string fullTypeName) {
      return false;
    }

    /// <summary>
    /// These resolver overloads are not overrides but answer the same way, returning false.
    /// </summary>
    public bool Is(ISourceTreeResolver resolver, ITypeElement parentElement) {
      return false;
    }

    public bool Is(ISourceTreeResolver resolver, Type type) {
      return false;
    }
    #endregion    

    /// <summary>
    /// With no ancestors stored, every DescendsFrom form returns false.
    /// </summary>
    public bool DescendsFrom(string fullTypeName) {
      return false;
    }

    public bool DescendsFrom(ITypeElement parentElement) {
      return false;
    }

    public bool DescendsFrom(Type type) {
      return false;
    }

    public bool DescendsFrom(ISourceTreeResolver resolver, string fullTypeName) {
      return false;
    }

    public bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement parentElement) {
      return false;
    }

    public bool DescendsFrom(ISourceTreeResolver resolver, Type type) {
      return false;
    }

    #region IMemberElement Members
    /// <summary>
    /// Member search returns null regardless of name, filter or searchInAncestors.
    /// </summary>
    public IMemberElement FindMember(string name) {
      return null;
    }

    public IMemberElement FindMember(string name, bool searchInAncestors) {
      return null;
    }

    public IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors) {
      return null;
    }

    /// <summary>
    /// The FindMembers overloads return a null collection rather than an empty one.
    /// </summary>
    public IMemberElementCollection FindMembers(string name) {
      return null;
    }
    public IMemberElementCollection FindMembers(ISourceTreeResolver resolver, string name) {
      return null;
    }
    public IMemberElementCollection FindMembers(string name, bool searchInAncestors) {
      return null;
    }

    public IMemberElementCollection FindMembers(string name, IElementFilter filter, bool searchInAncestors) {
      return null;
    }
    #endregion
    #region IHasAttributes Members

    /// <summary>
    /// Null rather than empty, so attribute checks must guard against it.
    /// </summary>
    public IAttributeElementCollection Attributes {
      get { return null; }
    }
    #endregion

    #region IStructElement Members

    /// <summary>
    /// Returns an empty string, not null, so string operations on it do not throw.
    /// </summary>
    public string UnderlyingType {
      get { return string.Empty; }
    }
    #endregion

    #region XAML Support

    /// <summary>
    /// Hidden from editor member lists and fixed at false.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool IsXamlMarkupExtension {
      get { return false; }
    }
    #endregion
  }
}
