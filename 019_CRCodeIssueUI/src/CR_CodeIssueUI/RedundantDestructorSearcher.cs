/*
 * Finds destructors that the content service judges redundant and reports them as dead code at
 * their first name range. Method elements from the scope are cast to IMethodElement, checked with
 * the service and collected, and CheckCodeIssues then filters out suppressed ones.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
  public class RedundantDestructorSearcher : BaseCodeIssueSearcher
  {
    IElementCollection GetIssueElements(IElement scope)
    {
      IElementCollection result = new IElementCollection();
      if (scope == null)
        return result;

      IElementFilter filter = new ElementTypeFilter(LanguageElementType.Method);
      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, filter))
      {
        IMethodElement methodElement = element as IMethodElement;
        if (methodElement == null)
          continue;

        // The enumeration yields methods of every kind, so whether this one is a destructor at all
        // is decided by this content service query.
        if (ParserServices.ContentService.IsAvailable("Redundant destructor", methodElement, false))
          result.Add(methodElement);
      }

      return result;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
    {
      foreach (IElement element in GetIssueElements(ea.Scope))
      {
        if (ea.IsSuppressed(element))
          continue;

        ea.AddDeadCode(element.FirstNameRange, "Redundant destructor");
      }
    }
  }
}
