/*
 * Shortens debugger display text for values that represent a type by removing namespace qualifiers
 * inside format parts wrapped in braces. GetDisplayText copies text outside the parts unchanged.
 * Inside each braced part, it keeps only what follows the last dot before each generic or
 * punctuation delimiter. A running offset counts the characters removed so far, so that each
 * part's start and length can be rebuilt for the shorter string. IsAvailable restricts this to
 * non-error values whose evaluation has no side effects.
 */
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.Platform.Debugger.TypeInformation;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.DebugVisualizer.RuntimeValueFormatters {
    [Export(typeof(IRuntimeValueDisplayTextProvider))]
    class StripNamespace : IRuntimeValueDisplayTextProvider {
        public int Order => 10;

        public Task<DisplayText> GetDisplayText(RuntimeContext context, DisplayText displayText) {
            if(displayText == null)
                return Task.FromResult<DisplayText>(displayText);
            if(string.IsNullOrEmpty(displayText.Value))
                return Task.FromResult<DisplayText>(displayText);
            if(displayText.FormatParts == null || displayText.FormatParts.Length == 0)
                return Task.FromResult<DisplayText>(displayText);

            StringBuilder builder = new StringBuilder(displayText.Value.Length);
            int lastAppendedIndex = 0;
            List<Tuple<int, int>> newParts = new List<Tuple<int, int>>();
            int offset = 0;

            // Each part is a (start, length) pair over Value, and lastAppendedIndex only moves
            // forward.
            foreach(Tuple<int, int> part in displayText.FormatParts) {
                if(part.Item1 > lastAppendedIndex) {
                    builder.Append(displayText.Value.Substring(lastAppendedIndex, part.Item1 - lastAppendedIndex));
                    lastAppendedIndex = part.Item1;
                }

                // The start is taken before this part's own removals, because the opening brace is
                // never shortened.
                int partStart = part.Item1 - offset;

                if(displayText.Value[part.Item1] == '{' && displayText.Value[part.Item1 + part.Item2 - 1] == '}') {
                    builder.Append("{");
                    lastAppendedIndex++;

                    while(lastAppendedIndex < part.Item1 + part.Item2 - 1 && lastAppendedIndex < displayText.Value.Length) {
                        // Example: for "{System.Collections.Generic.List`1}", the backtick is
                        // found, the dot just before "List" sets the bound, "List`" is appended
                        // and offset grows by 27; the next pass finds no delimiter and appends
                        // "1", giving "{List`1}".
                        int index = displayText.Value.IndexOfAny(new char[] { '`', ',', '[', '<', '(' }, lastAppendedIndex, part.Item1 + part.Item2 - lastAppendedIndex);
                        int shift = 0;
                        if(index == -1) {
                            index = part.Item1 + part.Item2 - 1;
                        } else {
                            // A shift of 1 keeps the delimiter in the output and resumes after it.
                            shift = 1;
                        }

                        // The bound is one past the last dot in the current segment, or 0 when
                        // there is none, which Math.Max turns into the segment start.
                        int bound = displayText.Value.LastIndexOf('.', index, index - lastAppendedIndex) + 1;

                        builder.Append(displayText.Value.Substring(Math.Max(lastAppendedIndex, bound), index - Math.Max(lastAppendedIndex, bound) + shift));
                        offset += Math.Max(lastAppendedIndex, bound) - lastAppendedIndex;
                        lastAppendedIndex = index + shift;
                    }

                    builder.Append("}");
                } else {
                    builder.Append(displayText.Value.Substring(lastAppendedIndex, part.Item1 + part.Item2 - lastAppendedIndex));
                }

                // The end is computed with the updated offset, so the new length shrinks by
                // exactly the removed qualifiers.
                int offsetOfPartEnd = part.Item1 + part.Item2 - offset;

                newParts.Add(Tuple.Create(partStart, offsetOfPartEnd - partStart));

                // This jumps past the closing brace, which the inner loop never copies.
                lastAppendedIndex = part.Item1 + part.Item2;
            }

            if(displayText.Value.Length > lastAppendedIndex)
                builder.Append(displayText.Value.Substring(lastAppendedIndex));

            return Task.FromResult<DisplayText>(new DisplayText(builder.ToString(), newParts.ToArray()));
        }

        public bool IsAvailable(RuntimeContext context) {
            if(context.EvaluationHasSideEffects || context.RuntimeValue.IsError)
                return false;

            return context.RuntimeValue.ValueRepresentsType(context.RuntimeValue.Value);
        }
    }
}
