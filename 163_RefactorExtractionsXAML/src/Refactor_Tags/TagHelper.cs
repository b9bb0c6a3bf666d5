/*
 * Static helpers for tag refactorings. They pick the XAML attributes to move by a case-insensitive
 * match against the options, compute text ranges to delete including the whitespace before each
 * one, and render a copy of an element as markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using Constants = DevExpress.ZenmeRix.Constants.TextCommands;

namespace Refactor_Tags
{
    public static partial class TagHelper
    {
        /// <summary>
        /// Returns the input ranges sorted, followed by one range per input covering the whitespace
        /// just before it. It steps back a character at a time, crossing line ends, until
        /// non-whitespace or the first line.
        /// </summary>
        public static IEnumerable<SourceRange> GetRangesToRemove(TextDocument document, IEnumerable<SourceRange> ranges)
        {
            List<SourceRange> sortedRanges = new List<SourceRange>(ranges);
            sortedRanges.Sort(new SourceRangeComparer());
            List<SourceRange> additionalRanges = new List<SourceRange>();
            for (int i = 0, range = sortedRanges.Count; i < range; i++)
            {
                SourcePoint start = sortedRanges[i].Start;
                SourcePoint last = start;
                string text = String.Empty;
                do
                {
                    SourceRange searchRange = new SourceRange(start.OffsetPoint(0, -1), last);
                    if (searchRange.Start.Offset < 0)
                    {
                        int line = start.Line - 1;
                        if (line <= 0) break;
                        int offset = document.GetLastCharacterOffset(line);
                        searchRange = new SourceRange(line, offset, last.Line, last.Offset);
                    }
                    text = document.GetText(searchRange);
                    text = text.Trim();
                    if (!String.IsNullOrEmpty(text)) break;
                    start = searchRange.Start;
                }
                while (String.IsNullOrEmpty(text));
                if (last != start) additionalRanges.Add(new SourceRange(start, last));
            }
            if (additionalRanges.Any()) sortedRanges.AddRange(additionalRanges);
            return sortedRanges;
        }

        public static bool IsMovedAttribute(string name, RefactorTagOptions options)
        {
            // False for an empty name, null options or a null property list; otherwise an ordinal
            // case-insensitive match, so "grid.row" matches "Grid.Row".
            if (String.IsNullOrEmpty(name) || options == null || options.XAMLAttachedPropertiesToMove == null) return false;
            return options.XAMLAttachedPropertiesToMove.Any(x => String.Compare(x, name, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public static IEnumerable<HtmlAttribute> GetAttributesToMove(HtmlElement htmlElement, RefactorTagOptions options)
        {
            List<HtmlAttribute> result = new List<HtmlAttribute>();
            // Keeps the element's attribute order.
            foreach (HtmlAttribute attribute in htmlElement.Attributes)
            {
                if (IsMovedAttribute(attribute.Name, options)) result.Add(attribute);
            }
            return result;
        }

        public static string GetNewElementCode(HtmlElement element, bool hasCloseTag)
        {
            if (element == null) return String.Empty;

            // The flags are set on the object returned by Clone, not on element. Without a close
            // tag, the element is rendered self-closing.
            HtmlElement newElement = element.Clone() as HtmlElement;
            newElement.HasCloseTag = hasCloseTag;
            newElement.IsEmptyTag = !hasCloseTag;

            string result = CodeRush.Language.GenerateElement(newElement);
            // Places the caret command between a start tag and a closing tag on the next line,
            // leaving the caret inside the empty element; only "\r\n" line endings match.
            result = result.Replace(">\r\n</", ">" + Constants.Caret + "\r\n</");
            return CodeRush.StrUtil.RemoveLastLineTerminator(result);
        }
    }
}
