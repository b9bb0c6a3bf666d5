using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Text;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The string service of the structural parser (ParserServices.StringService): texts edited by
    /// ranges and points. A range's end is exclusive, as element ranges are; a range made from
    /// indexes (ToSourceRange) runs from the point of the start index to the point of the end index.
    /// </summary>
    public sealed partial class StringServices : IStringService
    {
        public int GetLastLineTerminatorIndex(string s)
        {
            ArrayList terminators = GetLineTerminators(s);
            return terminators.Count == 0 ? -1 : ((TerminatorPosition)terminators[terminators.Count - 1]).Index;
        }

        /// <summary>The last line terminator of the text with its place, or null when it has none.</summary>
        public TagText GetLastLineTerminator(string s)
        {
            ArrayList terminators = GetLineTerminators(s);
            if (terminators.Count == 0)
                return null;
            TerminatorPosition last = (TerminatorPosition)terminators[terminators.Count - 1];
            return new TagText(last.Index, last.Index + last.Length, s.Substring(last.Index, last.Length));
        }

        /// <summary>The lines of the text; with removeLastIfEmpty, without the empty line a final terminator leaves.</summary>
        public string[] SplitLines(string text, bool removeLastIfEmpty)
        {
            string[] lines = SplitLines(text);
            if (removeLastIfEmpty && lines.Length > 0 && lines[lines.Length - 1].Length == 0)
                Array.Resize(ref lines, lines.Length - 1);
            return lines;
        }

        public int GetLineLength(string text, int line)
        {
            return GetLineLength(GetLineTerminators(text), text, line);
        }

        /// <summary>The characters from the range's start up to (not including) its end.</summary>
        public string GetText(string text, SourceRange r)
        {
            if (string.IsNullOrEmpty(text) || r.IsEmpty)
                return string.Empty;
            ArrayList terminators = GetLineTerminators(text);
            int start = ToIndex(terminators, text, r.Top);
            return text.Substring(start, ToIndex(terminators, text, r.Bottom) - start);
        }

        public string[] FillArray(string text, int length)
        {
            string[] result = new string[Math.Max(0, length)];
            for (int i = 0; i < result.Length; i++)
                result[i] = text;
            return result;
        }

        public string SetText(string fileText, SourceRange[] ranges, string text)
        {
            SourceRange[] newRanges;
            return SetText(fileText, ranges, text, out newRanges);
        }

        /// <summary>
        /// Replaces every range's text by text, the lowest range first so that no change moves a
        /// range still to be changed; newRanges[i] is where the text that replaced ranges[i] lies
        /// once all are replaced.
        /// </summary>
        public string SetText(string fileText, SourceRange[] ranges, string text, out SourceRange[] newRanges)
        {
            newRanges = null;
            if (fileText == null || ranges == null)
                return fileText;
            if (text == null)
                text = string.Empty;
            int[] order = new int[ranges.Length];
            for (int i = 0; i < order.Length; i++)
                order[i] = i;
            Array.Sort(order, (a, b) => ranges[b].Top.CompareTo(ranges[a].Top));
            SourceRange[] inserted = new SourceRange[ranges.Length];
            SourceRange textRange = ToSourceRange(text, 0, text.Length);
            foreach (int i in order)
            {
                if (ranges[i].IsEmpty)
                {
                    inserted[i] = SourceRange.Empty;
                    continue;
                }
                fileText = PasteText(RemoveText(fileText, ranges[i].Top, ranges[i].Bottom), ranges[i].Top, text);
                inserted[i] = textRange.RestoreToDocument(ranges[i].Top);
            }
            newRanges = new DocumentHistory().UpdateRanges(ranges, inserted);
            return fileText;
        }

        /// <summary>The text without the characters from statPoint up to (not including) endPoint.</summary>
        public string RemoveText(string text, SourcePoint statPoint, SourcePoint endPoint)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            ArrayList terminators = GetLineTerminators(text);
            int start = ToIndex(terminators, text, statPoint);
            int end = ToIndex(terminators, text, endPoint);
            if (end < start)
            {
                int swap = start;
                start = end;
                end = swap;
            }
            return text.Remove(start, end - start);
        }

        public string PasteText(string text, int line, int offset, string value)
        {
            return PasteText(text, new SourcePoint(line, offset), value);
        }

        /// <summary>The text with value inserted at the point (past a line's end: at its end).</summary>
        public string PasteText(string text, SourcePoint pastePoint, string value)
        {
            if (string.IsNullOrEmpty(value))
                return text ?? string.Empty;
            if (string.IsNullOrEmpty(text))
                return value;
            return text.Insert(ToIndex(text, pastePoint), value);
        }

        public SourceRange ToSourceRange(string text, int startIndex, int endIndex)
        {
            ArrayList terminators = GetLineTerminators(text);
            return new SourceRange(ToSourcePoint(terminators, text, startIndex), ToSourcePoint(terminators, text, endIndex));
        }

        /// <summary>
        /// Replaces each MultiLink text command («MultiLink(text, propagation, group)») by its text;
        /// gives a TagText for each, where its text now stands, with the propagation and group as
        /// its parameters.
        /// </summary>
        public System.Collections.ArrayList RemoveMultiLinkTags(ref string text)
        {
            string begin = CodeRush.Constants.TextCommandBegin + "MultiLink(";
            string end = ")" + CodeRush.Constants.TextCommandEnd;
            return new System.Collections.ArrayList(RemoveTextTags(ref text, begin, end));
        }

        /// <summary>
        /// Replaces each span from startTag to endTag by the first of the comma-separated values
        /// between them; each entry tells where that text now stands (end exclusive) and holds the
        /// other values as its parameters.
        /// </summary>
        public TagText[] RemoveTextTags(ref string value, string startTag, string endTag)
        {
            List<TagText> tags = new List<TagText>();
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(startTag) || string.IsNullOrEmpty(endTag))
                return tags.ToArray();
            int start = value.IndexOf(startTag, StringComparison.Ordinal);
            while (start >= 0)
            {
                int contentStart = start + startTag.Length;
                int end = value.IndexOf(endTag, contentStart, StringComparison.Ordinal);
                if (end < 0)
                    break;
                string[] values = value.Substring(contentStart, end - contentStart).Split(',');
                string tagText = values[0];
                string[] parameters = new string[values.Length - 1];
                for (int i = 1; i < values.Length; i++)
                    parameters[i - 1] = values[i].Trim();
                value = value.Substring(0, start) + tagText + value.Substring(end + endTag.Length);
                tags.Add(new TagText(start, start + tagText.Length, tagText, parameters));
                start = value.IndexOf(startTag, start + tagText.Length, StringComparison.Ordinal);
            }
            return tags.ToArray();
        }
    }
}
