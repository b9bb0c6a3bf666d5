/*
 * Hands best-match selection to the completion set's own SelectBestMatch, doing nothing when the
 * set is null.
 */
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core
{
    class DefaultBestMatchSelector
    {
        public void SelectBestMatch(CompletionSet completionSet)
        {
            if(completionSet == null)
            {
                return;
            }

            completionSet.SelectBestMatch();
        }

    }

}
