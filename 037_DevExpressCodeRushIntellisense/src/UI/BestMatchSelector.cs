/*
 * Picks the completion that best fits the typed text by trying looser rules in turn: a
 * case-sensitive match at the start of a camel-case part, the same match ignoring case, a
 * case-insensitive prefix of the whole display text, and finally the first item. Each pass scans
 * the whole sequence again, and each of the first three passes succeeds only when its winner
 * carries an OriginalCompletion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace DevExpress.CodeRush.Intellisense.UI {
    class BestMatchSelector {
        /// <summary>
        /// Prefers the earliest part index and, at an equal index, the shorter DisplayText; for
        /// "Str", "StringBuilder" (part 0) beats "ToString" (part 1), and "String" beats
        /// "StringBuilder", while at equal index and length the first one seen is kept.
        /// </summary>
        CompletionModel SelectBestMatchFromParts(IEnumerable completions, string currentText, StringComparison comparison) {
            CompletionModel current = null;
            int lenght = int.MaxValue;
            int firstPositionIndex = int.MaxValue;
            foreach (CompletionModel completion in completions) {
                int completionFirstPartIndex = GetFirstPartIndex(completion, currentText, comparison);
                if (completionFirstPartIndex != -1 && completionFirstPartIndex <= firstPositionIndex) {
                    int itemLenght = completion.DisplayText.Length;
                    // A lower part index replaces the winner even when its text is longer,
                    // resetting the length that later items must beat.
                    if (completionFirstPartIndex < firstPositionIndex || itemLenght < lenght) {
                        firstPositionIndex = completionFirstPartIndex;
                        lenght = itemLenght;
                        current = completion;
                    }
                }
            }
            return current?.OriginalCompletion != null ? current : null;
        }
        CompletionModel SelectBestMatch(IEnumerable completions, string currentText, StringComparison comparison) {
            CompletionModel current = null;
            int lenght = int.MaxValue;
            foreach (CompletionModel completion in completions) {
                string text = completion.DisplayText;
                // Catches typed text that spans several parts: "ToStr" is a prefix of "ToString"
                // but of neither "To" nor "String".
                if (text.StartsWith(currentText, comparison)) {
                    int itemLenght = text.Length;
                    if (itemLenght < lenght) {
                        lenght = itemLenght;
                        current = completion;
                    }
                }
            }
            return current?.OriginalCompletion != null ? current : null;
        }
        int GetFirstPartIndex(CompletionModel item, string currentText, StringComparison comparison) {
            if (item == null)
                return -1;
            List<string> parts = GetCamelCaseParts(item.DisplayText);
            for (int i = 0; i < parts.Count; i++)
                if (parts[i].StartsWith(currentText, comparison))
                    return i;
            return -1;
        }
        internal List<string> GetCamelCaseParts(string text) {
            List<string> result = new List<string>();
            if (string.IsNullOrEmpty(text))
                return result;
            int startIndex = 0;
            int i;
            for (i = 0; i < text.Length; i++) {
                // Starts a new part before each uppercase letter other than the part's first
                // character, so a leading capital yields no empty part and each letter in a run of
                // capitals becomes its own part: "getHTTP" gives "get", "H", "T", "T", "P".
                if (char.IsUpper(text[i]) && i > startIndex) {
                    result.Add(text.Substring(startIndex, i - startIndex));
                    startIndex = i;
                }
            }
            result.Add(text.Substring(startIndex, i - startIndex));
            return result;
        }
        public CompletionModel SelectBestMatch(IEnumerable completions, string currentText) {
            if (completions == null)
                return null;
            if (currentText == null)
                return null;
            CompletionModel result = SelectBestMatchFromParts(completions, currentText, StringComparison.Ordinal);
            if (result != null)
                return result;
            result = SelectBestMatchFromParts(completions, currentText, StringComparison.OrdinalIgnoreCase);
            if (result != null)
                return result;
            result = SelectBestMatch(completions, currentText, StringComparison.OrdinalIgnoreCase);
            if (result != null)
                return result;
            // Last resort when no pass matched: the first item in the sequence, or null when the
            // sequence is empty.
            foreach (var item in completions)
                return (CompletionModel)item;
            return null;
        }
    }
}
