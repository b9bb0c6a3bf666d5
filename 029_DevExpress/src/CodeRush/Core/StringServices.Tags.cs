using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Text;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Marks in generated code around the names, expressions and types that a refactoring links or
    /// resolves once the code is in place: Add*TagsToText marks a text, Remove*Tags takes the marks
    /// out again and tells where each marked text now stands (end exclusive).
    /// </summary>
    public sealed partial class StringServices
    {
        const string STR_NameStartTag = "««name";
        const string STR_NameEndTag = "name»»";
        const string STR_ExpressionStartTag = "««expr";
        const string STR_ExpressionEndTag = "expr»»";

        public string AddNameTagsToText(string text)
        {
            return string.IsNullOrEmpty(text) ? text : STR_NameStartTag + text + STR_NameEndTag;
        }
        public string AddExpressionTagsToText(string text)
        {
            return string.IsNullOrEmpty(text) ? text : STR_ExpressionStartTag + text + STR_ExpressionEndTag;
        }
        public string AddTypeTagsToText(string text)
        {
            return StringUtils.AddTypeTagsToText(text);
        }
        public ArrayList RemoveNameTags(ref string text)
        {
            return RemoveTags(ref text, STR_NameStartTag, STR_NameEndTag);
        }
        public ArrayList RemoveExpressionTags(ref string text)
        {
            return RemoveTags(ref text, STR_ExpressionStartTag, STR_ExpressionEndTag);
        }
        public ArrayList RemoveTypeTags(ref string text)
        {
            return RemoveTags(ref text, StringUtils.TypeStartTag, StringUtils.TypeEndTag);
        }

        /// <summary>Takes each span's marks out of the text (its content stays whole); the list tells where the contents now stand.</summary>
        static ArrayList RemoveTags(ref string text, string startTag, string endTag)
        {
            ArrayList result = new ArrayList();
            if (string.IsNullOrEmpty(text))
                return result;
            int start = text.IndexOf(startTag, StringComparison.Ordinal);
            while (start >= 0)
            {
                int end = text.IndexOf(endTag, start + startTag.Length, StringComparison.Ordinal);
                if (end < 0)
                    break;
                string content = text.Substring(start + startTag.Length, end - start - startTag.Length);
                text = text.Substring(0, start) + content + text.Substring(end + endTag.Length);
                result.Add(new TagText(start, start + content.Length, content));
                start = text.IndexOf(startTag, start + content.Length, StringComparison.Ordinal);
            }
            return result;
        }

        /// <summary>The letters and digits the text starts with ("value2:" gives "value2").</summary>
        public string ExtractStartingWord(string text)
        {
            return StringUtils.ExtractStartingWord(text);
        }

        /// <summary>
        /// The text as a preview shows it: without its name, expression and type marks, and each
        /// text command («Caret», «Link(text)») left out, or replaced by its first argument (the
        /// text it stands for).
        /// </summary>
        public void RemoveTagsForPreview(ref string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            RemoveNameTags(ref text);
            RemoveExpressionTags(ref text);
            RemoveTypeTags(ref text);
            string begin = CodeRush.Constants.TextCommandBegin.ToString();
            string end = CodeRush.Constants.TextCommandEnd.ToString();
            int start = text.IndexOf(begin, StringComparison.Ordinal);
            while (start >= 0)
            {
                int close = text.IndexOf(end, start + begin.Length, StringComparison.Ordinal);
                if (close < 0)
                    break;
                string command = text.Substring(start + begin.Length, close - start - begin.Length);
                string shown = string.Empty;
                int open = command.IndexOf('(');
                if (open >= 0 && command.EndsWith(")"))
                {
                    string arguments = command.Substring(open + 1, command.Length - open - 2);
                    int comma = arguments.IndexOf(',');
                    shown = comma < 0 ? arguments : arguments.Substring(0, comma);
                }
                text = text.Substring(0, start) + shown + text.Substring(close + end.Length);
                start = text.IndexOf(begin, start + shown.Length, StringComparison.Ordinal);
            }
        }

        /// <summary>Index in text where the line (one-based) starts.</summary>
        public int GetLineStartIndex(string text, int line)
        {
            return GetLineStartIndex(GetLineTerminators(text), text, line);
        }

        /// <summary>The lines joined with "\r\n"; with terminateLastLine the last ends with one too.</summary>
        public string JoinLines(IEnumerable lines, bool terminateLastLine)
        {
            return JoinLines(lines, StructuralParser.LineTerminator.CarriageReturnLineFeed, terminateLastLine);
        }
    }
}
