/*
 * Reports constructor initializers that the content service marks as a redundant base constructor
 * call, and adds each one as dead code at its first name range. GetIssueElements collects the
 * candidates from the scope first, and CheckCodeIssues then drops suppressed elements before
 * adding each issue.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
  public class RedundantBaseConstructorCallSearcher : BaseCodeIssueSearcher
  {
    IElementCollection GetIssueElements(IElement scope)
    {
      IElementCollection result = new IElementCollection();
      // A null scope yields an empty collection, so CheckCodeIssues adds nothing.
      if (scope == null)
        return result;

      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IConstructorInitializerElement))))
      {
        if (ParserServices.ContentService.IsAvailable("Redundant base constructor call", element, false))
          result.Add(element);
      }

      return result;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
    {
      foreach (IElement element in GetIssueElements(ea.Scope))
      {
        if (ea.IsSuppressed(element))
          continue;

        ea.AddDeadCode(element.FirstNameRange, "Redundant base constructor call");
      }
    }
  }
}
