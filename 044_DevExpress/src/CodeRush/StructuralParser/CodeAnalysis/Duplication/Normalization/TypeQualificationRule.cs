/*
 * Normalization rule that replaces type references, and element references whose first declaration
 * is a type, with a type reference created from the resolved declaration. Each replacement passes
 * through NormalizationUtils.ReduceToCommonType with the original element. An element that is
 * unresolved, resolves to void or resolves to a non-type is kept as it is. A new
 * SourceTreeResolver is made for each check.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
  public class TypeQualificationRule : NormalizationRule {
    /// <summary>
    /// Null here means only "not a type reference", which lets Execute try the element-reference
    /// path. An unresolved or void type returns the element itself, and that non-null result ends
    /// Execute's search.
    /// </summary>
    IElement QualifyTypeReferenceExpression(IElement element) {
      ITypeReferenceExpression typeRef = element as ITypeReferenceExpression;
      if(typeRef == null)
        return null;
      SourceTreeResolver resolver = new SourceTreeResolver();
      IElement resolvedElement = resolver.ResolveType(typeRef);
      if(resolvedElement == null)
        return element;
      if(ElementFilters.IsVoidType(resolvedElement as ITypeElement))
        return element;
      return SourceModelUtils.CreateTypeReferenceExpression(resolvedElement);
    }
    IElement QualifyElementReferenceExpression(IElement element) {
      IElementReferenceExpression elementReferenceExpression = element as IElementReferenceExpression;
      if(elementReferenceExpression == null)
        return null;
      SourceTreeResolver resolver = new SourceTreeResolver();
      IElement resolvedElement = resolver.FindFirstDeclaration(elementReferenceExpression);
      if(resolvedElement == null)
        return element;
      ITypeElement typeElement = resolvedElement as ITypeElement;
      if(typeElement == null)
        return element;
      return SourceModelUtils.CreateTypeReferenceExpression(typeElement);
    }

    /// <summary>
    /// The type-reference path is tried first, and any non-null result, even the unchanged element,
    /// is reduced and returned.
    /// </summary>
    public override IElement Execute(IElement element) {
      IElement full = QualifyTypeReferenceExpression(element);
      if(full != null)
        return NormalizationUtils.ReduceToCommonType(element, full);
      full = QualifyElementReferenceExpression(element);
      if(full != null)
        return NormalizationUtils.ReduceToCommonType(element, full);
      return element;
    }
    public override bool Supports(IElement element) {
      if(element == null)
        return false;
      return element is ITypeReferenceExpression || element is IElementReferenceExpression;
    }

    /// <summary>
    /// Post-order qualifies inner references before the elements that contain them.
    /// </summary>
    public override SourceTreeEnumerationMode EnumerationMode {
      get {
        return SourceTreeEnumerationMode.SingleRecursivePostOrderPass;
      }
    }
  }
}
