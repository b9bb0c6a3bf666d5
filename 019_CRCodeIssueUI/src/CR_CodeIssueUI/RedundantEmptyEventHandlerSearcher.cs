/*
 * Supplies the hooks BaseMethodsCodeIssueSearcher needs to report empty event handlers: a
 * predicate, the range to mark, the issue kind and the message. The predicate passes the scope's
 * resolve result to the content service, unlike the searchers that query it with only an element.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
  public class RedundantEmptyEventHandlerSearcher: BaseMethodsCodeIssueSearcher
  {
    protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
    {
      IMethodElement methodElement = element as IMethodElement;
      if (methodElement == null)
        return false;
      return ParserServices.ContentService.IsAvailable("Empty event handler", resolveResult, methodElement, false);
    }

    protected override TextRange GetIssueRange(IElement element)
    {
      return element.FirstNameRange;
    }

    protected override CodeIssueType IssueType
    {
      get { return CodeIssueType.DeadCode; }
    }

    protected override string IssueMessage
    {
      get { return "Empty event handler"; }
    }
  }
}
