/*
 * Scans a scope for object creation expressions, resolves the type being created, and asks
 * IsInvalidInstance whether creating that type is an issue. With a resolve result, the type comes
 * from its reference-to-declaration mapping; without one, it is resolved through the parser's
 * source tree resolver. Expressions with no object type, or whose type does not resolve to a type
 * element, are never reported.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
  public abstract class BaseInstanceCreationCodeIssueSearcher : BaseEnumerableCodeIssueSearcher {
    protected override ElementTypeFilter GetElementTypeFilter() {
      return new ElementTypeFilter(LanguageElementType.ObjectCreationExpression);
    }
    protected override bool ElementIsAppropriate(IElement element) {
      return element is IObjectCreationExpression;
    }
    protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element) {
      IExpression objectType = ((IObjectCreationExpression)element).ObjectType;
      if (objectType == null)
        return false;
      ITypeElement instanceType = null;
      if (resolveResult != null) {
        ReferenceDeclarationMapping mappings = resolveResult.GetReferenceDeclarationMapping();
        if (mappings != null)
          instanceType = mappings[objectType] as ITypeElement;
      }
      else {
        ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
        instanceType = objectType.Resolve(resolver) as ITypeElement;
      }
      if (instanceType == null)
        return false;
      return IsInvalidInstance(instanceType);
    }

    protected virtual bool IsInvalidInstance(ITypeElement type) {
      return false;
    }
  }
}
