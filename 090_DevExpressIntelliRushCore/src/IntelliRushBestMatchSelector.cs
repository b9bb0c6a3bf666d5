/*
 * Picks the completion that best matches the typed text, trying stricter rules first and relaxing
 * them step by step. The public SelectBestMatch first looks for a camel-case part that starts with
 * the text, matching case-sensitively. It then tries the same case-insensitively, then a display
 * text that starts with the text case-insensitively, and finally returns the first item. A pass
 * that finds nothing, or whose winner has no OriginalCompletion, returns null so the next pass
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core
{
    class IntelliRushBestMatchSelector
    {
        /// <summary>
        /// Ties on both part index and length keep the earlier item, because only a strictly
        /// shorter text on the same part replaces the current best.
        /// </summary>
        private CompletionModel SelectBestMatchFromParts(IEnumerable completions, string currentText, StringComparison comparison)
        {
            CompletionModel bestCandidate = null;
            int bestCandidateNameLength = Int32.MaxValue;
            int bestCandidateFirstPartIndex = Int32.MaxValue;

            // The foreach casts every element to CompletionModel, so the sequence must contain
            // only that type.
            foreach (CompletionModel item in completions)
            {
                int firstPartIndex = this.GetFirstPartIndex(item, currentText, comparison);
                if (firstPartIndex == - 1)
                {
                    continue;
                }

                // An item with an earlier part wins whatever its length; on the same part the
                // shorter text wins.
                if(firstPartIndex > bestCandidateFirstPartIndex)
                {
                    continue;
                }

                int displayTextLength = item.DisplayText.Length;
                if(firstPartIndex == bestCandidateFirstPartIndex && displayTextLength >= bestCandidateNameLength)
                {
                    continue;
                }

                bestCandidateFirstPartIndex = firstPartIndex;
                bestCandidateNameLength = displayTextLength;
                bestCandidate = item;           
            }

            if(bestCandidate == null || bestCandidate.OriginalCompletion == null)
            {
                return null;
            }

            return bestCandidate;
        }

        /// <summary>
        /// Prefix match on the whole display text, where the shortest match wins and equal lengths
        /// keep the earlier item. Example: for the text get, GetValue (length 8) beats
        /// GetValueOrDefault (length 17).
        /// </summary>
        private CompletionModel SelectBestMatch(IEnumerable completions, string currentText, StringComparison comparison)
        {
            CompletionModel bestCandidate = null;
            int bestCandidateLength = Int32.MaxValue;
            foreach (CompletionModel item in completions)
            {
                string displayText = item.DisplayText;
                if (displayText.StartsWith(currentText, comparison))
                {
                    int displayTextLength = displayText.Length;
                    if (displayTextLength < bestCandidateLength)
                    {
                        bestCandidateLength = displayTextLength;
                        bestCandidate = item;
                    }
                }
            }

            if (bestCandidate == null || bestCandidate.OriginalCompletion == null)
            {
                return null;
            }

            return bestCandidate;
        }

        /// <summary>
        /// Returns the index of the first camel-case part that starts with the text, or -1 when no
        /// part does or the item is null.
        /// </summary>
        private int GetFirstPartIndex(CompletionModel item, string currentText, StringComparison comparison)
        {
            if(item == null)
            {
                return -1;
            }
            int index = 0;
            foreach (string part in item.CamelCaseParts)
            {
                if (part.StartsWith(currentText, comparison))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// An empty currentText matches the first part of every item that has parts, so the
        /// shortest such item wins the first pass.
        /// </summary>
        public CompletionModel SelectBestMatch(IEnumerable completions, string currentText)
        {
            if (completions == null)
            {
                return null;
            }

            if (currentText == null)
            {
                return null;
            }

            var bestCandidate = this.SelectBestMatchFromParts(completions, currentText, StringComparison.Ordinal);
            if (bestCandidate != null)
            {
                return bestCandidate;
            }

            bestCandidate = this.SelectBestMatchFromParts(completions, currentText, StringComparison.OrdinalIgnoreCase);
            if (bestCandidate != null)
            {
                return bestCandidate;
            }

            bestCandidate = this.SelectBestMatch(completions, currentText, StringComparison.OrdinalIgnoreCase);
            if (bestCandidate != null)
            {
                return bestCandidate;
            }

            // Last resort: the first item in the sequence, or null when the sequence is empty;
            // unlike the other passes, this one does not require OriginalCompletion.
            foreach (var item in completions)
            {
                return (CompletionModel)item;
            }

            return null;
        }

    }
}
