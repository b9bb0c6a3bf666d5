/*
 * Builds a list of references to an element inside a scope and, when that element is a type,
 * extends it with references to members whose declarations depend on it. Each direct reference is
 * mapped to its enclosing member, or to its enclosing field when it has no parent member. That
 * member counts when the reference is one of its base types, its declared type or a parameter's
 * type, and the search then repeats for it. Results are appended in search order and duplicates
 * are kept.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {

public class CascadeReferenceSearcher {
  IElementCollection FindReferences(IElement scope, IElement element){
    ReferenceSearcher searcher = new ReferenceSearcher();
    IElementCollection references = searcher.FindLiteReferences(scope, element);
    return references;
  }
  /// <summary>
  /// Falls back to the enclosing field because ParentMember alone may be null for a reference
  /// inside a field declaration.
  /// </summary>
  IMemberElement GetParentMember(IElement element){
    IMemberElement parent = element.ParentMember;
    if (parent == null)
      parent = element.GetParent(LanguageElementType.Field) as IFieldElement;
    return parent;
  }

  /// <summary>
  /// Yields the member the reference sits in only when that member's declaration uses the reference
  /// as a type; otherwise null, including for a null reference.
  /// </summary>
  IElement GetCascadeMember(IElement reference){
    if (reference == null)
      return null;
    IMemberElement parent = GetParentMember(reference);
    if (IsCascadeMember(parent, reference ))
      return parent;
    return null;
  }

  /// <summary>
  /// Only type reference expressions qualify, so references in ordinary code such as calls or
  /// variable uses never cascade.
  /// </summary>
  bool IsCascadeMember(IMemberElement member, IElement reference){
    if (member == null)
      return false;
    ITypeReferenceExpression typeReference = reference as ITypeReferenceExpression;
    if (typeReference == null)
      return false;
    if (IsBaseType(member, typeReference))
      return true;
    if (HasType(member, typeReference))
      return true;
    if (HasParameterWithType(member, typeReference))
      return true;
    return false;
  }
  /// <summary>
  /// Applies only when the member is itself a type: the reference must be the node the type names
  /// as its primary ancestor or lists among its secondary ancestors.
  /// </summary>
  bool IsBaseType(IMemberElement member, ITypeReferenceExpression reference){
    if (member == null || reference == null)
      return false;
    ITypeElement type = member as ITypeElement;
    if (type == null)
      return false;

    if (type.PrimaryAncestor == reference)
      return true;
    ITypeReferenceExpressionCollection ancestors = type.SecondaryAncestors;
    if (ancestors == null)
      return false;
    return ancestors.IndexOf(reference) >= 0;
  }

  bool HasType(IElement member, ITypeReferenceExpression reference) {
    if(member == null || reference == null)
      return false;
    IHasType iHasType = member as IHasType;
    if (iHasType != null && iHasType.Type == reference)
      return true;
    return false;
  }
  /// <summary>
  /// Checks each parameter with HasType, so a method taking an A parameter matches the reference A
  /// written in that parameter.
  /// </summary>
  bool HasParameterWithType(IMemberElement member, ITypeReferenceExpression reference) {
    if (member == null || reference == null)
      return false;
    IWithParameters iWithParameters = member as IWithParameters;
    if (iWithParameters == null)
      return false;
    IParameterElementCollection parameters = iWithParameters.Parameters;
    if (parameters == null)
      return false;
    foreach (IParameterElement parameter in parameters) {
      if (HasType(parameter, reference))
        return true;
    }
    return false;
  }
  public IElementCollection FindCascadeReferences(IElement scope, IElement element){
    IElementCollection result = new IElementCollection();
    IElementCollection references = FindReferences(scope, element);
    if (references != null)
      result.AddRange(references); 

    // Cascading stops unless the element is a type. Example: searching class A finds "A" in "class
    // B : A", so B is searched recursively. It also finds "A" in "A f;", so f's references are
    // added, but f is not a type and the chain ends there.
    ITypeElement typeElement = element as ITypeElement;
    if (typeElement == null || references == null)
      return result;

    foreach (IElement reference in (NodeList)references) {
      IElement cascadeMember = GetCascadeMember(reference);
      if (cascadeMember != null) {
        IElementCollection cascadeReferences = FindCascadeReferences(scope, cascadeMember);
        if (cascadeReferences != null)
          result.AddRange(cascadeReferences);
      }
    }
    return result;
  }
}
}
