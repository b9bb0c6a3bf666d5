/*
 * Scans a scope for event declarations and runs EventIsAppropriate, then EventHasIssue, on each
 * one to decide whether it is reported. By default every event passes the first check and none has
 * an issue, so a subclass overrides EventHasIssue to report anything.
 */
using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
  public abstract class BaseEventsCodeIssueSearcher : BaseEnumerableCodeIssueSearcher {
    protected override ElementTypeFilter GetElementTypeFilter() {
      return new ElementTypeFilter(LanguageElementType.Event);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override bool ElementIsAppropriate(IElement element) {
      IEventElement ev = element as IEventElement;
      if (ev == null)
        return false;
      return EventIsAppropriate(ev);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element) {
      return EventHasIssue(element as IEventElement);
    }

    protected virtual bool EventIsAppropriate(IEventElement ev) {
      return true;
    }
    protected virtual bool EventHasIssue(IEventElement ev) {
      return false;
    }
  }
}
