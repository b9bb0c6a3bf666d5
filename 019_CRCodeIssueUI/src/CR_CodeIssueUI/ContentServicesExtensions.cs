/*
 * Looks up the fixes CodeRush offers for a code issue's message and keeps only the available ones.
 * If a prepare context is given, it is first prepared with the issue and then supplies the
 * SmartTagContext that each provider's availability is judged against. Available providers become
 * CodeIssueFixItems, and the reason from the last unavailable one is returned with them.
 */
using DevExpress.CodeRush.Core;
using System.Collections.Generic;

namespace CR_CodeIssueUI
{
    public class ContentServicesExtensions
    {
        public CodeIssueAvailableFixesResult GetAvailableCodeIssueFixItems(CodeIssue issue, IPrepareCodeIssueFixContext prepareContext)
        {
            IEnumerable<ContentProvider> availableContentProviders = CodeRush.Content.GetFixesForIssue(issue.Message);

            // A null provider list returns null rather than an empty result, so callers must check
            // for null.
            if (availableContentProviders == null)
                return null;

            // Stays null without a prepare context, and GetAvailability then receives null.
            SmartTagContext context = null;

            if (prepareContext != null)
            {
                prepareContext.PrepareContext(issue);
                context = prepareContext.GetContext();
            }

            List<CodeIssueFixItem> result = new List<CodeIssueFixItem>();
            object lastUnavailableReason = null;
            foreach (ContentProvider availableContentProvider in availableContentProviders)
            {
                CodeIssueFixItem item = new CodeIssueFixItem(availableContentProvider);

                // Each unavailable provider overwrites the reason, so with three unavailable
                // providers only the third one's reason is kept.
                if (availableContentProvider.GetAvailability(context) == RefactoringAvailability.Available)
                    result.Add(item);
                else
                    lastUnavailableReason = availableContentProvider.UnavailableReason;
            }

            return new CodeIssueAvailableFixesResult (result, lastUnavailableReason);
        }
    }
}
