/*
 * Flags add and remove accessors of an event that carry a visibility other than the default, and
 * reports each such accessor separately. EventHasIssue collects the accessors' first ranges into
 * _IssueRanges, and GetIssueRanges yields that same list. CleanUp then clears it, so
 * GetIssueRanges depends on EventHasIssue having just run for the same event.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class EventAccessorsCannotHaveModifiersSearcher : BaseEventsCodeIssueSearcher
    {
        /// <summary>
        /// This field is shared by EventHasIssue and GetIssueRanges and holds the ranges found for
        /// the event checked last.
        /// </summary>
        private List<TextRange> _IssueRanges;
        protected override bool EventHasIssue(IEventElement ev)
        {
            IMethodElement addMethod = ev.AddMethod;
            IMethodElement removeMethod = ev.RemoveMethod;
            // A new list for each event keeps ranges from an earlier event out of this event's
            // report.
            _IssueRanges = new List<TextRange>();
            if ((addMethod != null) && !addMethod.IsDefaultVisibility)
                _IssueRanges.Add(addMethod.FirstRange);
            if ((removeMethod != null) && !removeMethod.IsDefaultVisibility)
                _IssueRanges.Add(removeMethod.FirstRange);
            return _IssueRanges.Count > 0;
        }

        protected override IEnumerable<TextRange> GetIssueRanges(IElement element)
        {
            foreach (TextRange range in _IssueRanges)
                yield return range;
        }

        protected override string IssueMessage
        {
            get { return "Event accessors cannot have modifiers"; }
        }

        protected override void CleanUp()
        {
            _IssueRanges = null;
        }
    }
}
