/*
 * Flags constructors that the content service reports as redundant, adding each one as a hint at
 * its first name range. GetIssueElements walks every method element in the scope and keeps those
 * the service accepts, and CheckCodeIssues skips suppressed elements before adding hints.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
  public class RedundantConstructorSearcher : BaseCodeIssueSearcher
  {
    IElementCollection GetIssueElements(IElement scope)
    {
      IElementCollection result = new IElementCollection();
      if (scope == null)
        return result;

      IElementFilter filter = new ElementTypeFilter(LanguageElementType.Method);
      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, filter))
      {
        // The filter works by element type, so an element that does not expose IMethodElement is
        // skipped here rather than passed to the content service.
        IMethodElement methodElement = element as IMethodElement;
        if (methodElement == null)
          continue;

        if (ParserServices.ContentService.IsAvailable("Redundant constructor", methodElement, false))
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

        // This searcher raises a hint, while the base-call and destructor searchers add dead code.
        ea.AddHint(element.FirstNameRange, "Redundant constructor");
      }
    }
  }
}
