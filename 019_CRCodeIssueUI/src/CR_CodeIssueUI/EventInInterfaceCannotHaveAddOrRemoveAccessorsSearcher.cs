/*
 * Flags an event declared in an interface when it has an add or a remove accessor, through
 * overrides of BaseEventsCodeIssueSearcher.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class EventInInterfaceCannotHaveAddOrRemoveAccessorsSearcher : BaseEventsCodeIssueSearcher
    {
        protected override bool EventIsAppropriate(IEventElement ev)
        {
            return ev.ParentType is IInterfaceElement;
        }

        protected override bool EventHasIssue(IEventElement ev)
        {
            // Either accessor alone is enough to report the event.
            return ev.AddMethod != null || ev.RemoveMethod != null;
        }

        protected override string IssueMessage
        {
            get { return "Interface events cannot have add or remove accessors"; }
        }
    }
}
