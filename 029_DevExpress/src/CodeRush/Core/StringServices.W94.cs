using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public sealed partial class StringServices
    {
        /// <summary>
        /// Index of the last character of the line (from 1) with its terminator: the span from GetLineStartIndex to it,
        /// both included, is the whole line; the last line ends with the text.
        /// </summary>
        public int GetLineEndIndex(string text, int line)
        {
            if (text == null)
                return -1;
            System.Collections.ArrayList terminators = GetLineTerminators(text);
            if (line >= 1 && line - 1 < terminators.Count)
            {
                TerminatorPosition terminator = (TerminatorPosition)terminators[line - 1];
                return terminator.Index + terminator.Length - 1;
            }
            return text.Length - 1;
        }

        /// <summary>The range of the first occurrence of value in text at or after the index start; Empty where there is none.</summary>
        public SourceRange RangeOf(string text, int start, string value)
        {
            if (text == null || string.IsNullOrEmpty(value) || start > text.Length)
                return SourceRange.Empty;
            int index = text.IndexOf(value, Math.Max(0, start), StringComparison.Ordinal);
            if (index < 0)
                return SourceRange.Empty;
            return ToSourceRange(text, index, index + value.Length);
        }

        /// <summary>The range of the first occurrence of value in text at or after the point start; Empty where there is none.</summary>
        public SourceRange RangeOf(string text, SourcePoint start, string value)
        {
            if (text == null)
                return SourceRange.Empty;
            return RangeOf(text, ToIndex(text, start), value);
        }
    
        /// <summary>
        /// Whether text placed at point (a line and offset of the whole text) needs a line terminator after it: the line
        /// has something other than white space after point.
        /// </summary>
        public bool IsEndLineTerminatorNeeded(string text, SourcePoint point)
        {
            return IsEndLineTerminatorNeededInLine(GetLineText(text ?? string.Empty, point.Line), point);
        }
    }
}
