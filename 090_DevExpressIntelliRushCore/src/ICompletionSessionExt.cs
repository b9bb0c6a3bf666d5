/*
 * Decides whether a completion session can be committed by checking each link from the session
 * down to its selected completion. It returns true only when the session is not dismissed and its
 * selected set's selection status holds a completion marked as selected. A null anywhere along
 * that chain gives false instead of an exception.
 */
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core
{
    public static class ICompletionSessionExt
    {
        public static bool CanCommit(this ICompletionSession session)
        {
            if(session == null)
            {
                return false;
            }

            if(session.IsDismissed)
            {
                return false;
            }

            if(session.SelectedCompletionSet == null)
            {
                return false;
            }

            if(session.SelectedCompletionSet.SelectionStatus == null)
            {
                return false;
            }

            if(session.SelectedCompletionSet.SelectionStatus.Completion == null)
            {
                return false;
            }

            if(session.SelectedCompletionSet.SelectionStatus.IsSelected == false)
            {
                return false;
            }

            return true;
        }
    }
}
