/*
 * Reports property setters that the content service calls a redundant private setter, as dead
 * code. For each property in the scope, the setter and not the property is the element that gets
 * queried, collected, checked for suppression and marked over its first range.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
  public class RedundantPrivateSetterSearcher : BaseCodeIssueSearcher
  {
    IElementCollection GetIssueElements(IElement scope)
    {
      IElementCollection result = new IElementCollection();
      if (scope == null)
        return result;

      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, 
        new ElementTypeFilter(typeof(IPropertyElement))))
      {
        IPropertyElement propertyElement = element as IPropertyElement;
        if (propertyElement == null)
          continue;
        IMethodElement setter = propertyElement.SetMethod;
        // A read-only property has no setter, so it is skipped before the service is called.
        if (setter == null)
          continue;
        if (ParserServices.ContentService.IsAvailable("Redundant private setter", setter, false))
          result.Add(setter);
      }

      return result;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
    {
      foreach (IElement element in GetIssueElements(ea.Scope))
      {
        if (ea.IsSuppressed(element))
          continue;

        ea.AddDeadCode(element.FirstRange, "Redundant private setter");
      }
    }
  }
}
