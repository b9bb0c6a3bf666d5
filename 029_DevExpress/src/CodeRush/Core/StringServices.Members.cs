using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Text;

namespace DevExpress.CodeRush.Core
{
    public sealed partial class StringServices
    {
        /// <summary>The text without the characters from startIndex to endIndex, both included.</summary>
        public string RemoveText(string text, int startIndex, int endIndex)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return text.Remove(startIndex, endIndex - startIndex + 1);
        }

        /// <summary>The text with value inserted at the index.</summary>
        public string PasteText(string text, int index, string value)
        {
            if (string.IsNullOrEmpty(value))
                return text ?? string.Empty;
            return (text ?? string.Empty).Insert(index, value);
        }

        /// <summary>The text as a MultiLink text command, which a file change takes out and links, so that the user can edit it.</summary>
        public string AddLinkTagsToText(string text)
        {
            return AddMultiLinkTagsToText(text);
        }

        /// <summary>
        /// Takes the parenthesized parameters off "Name(parameters)", leaving the name in text; empty when there are none.
        /// </summary>
        public string GetParameters(ref string text)
        {
            string parameters;
            SeparateParams(ref text, out parameters);
            return parameters;
        }

        /// <summary>
        /// Sets the template variables of a parameter list, "name=value,name2=value2" (a comma inside quotes or
        /// parentheses belongs to the value; quotes around a value are dropped). A part with no '=' is skipped.
        /// </summary>
        public void SetVariables(string parameters)
        {
            if (string.IsNullOrEmpty(parameters))
                return;
            foreach (string part in SplitTopLevel(parameters))
            {
                int equals = part.IndexOf('=');
                if (equals <= 0)
                    continue;
                string name = part.Substring(0, equals).Trim();
                string value = part.Substring(equals + 1).Trim();
                if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                    value = value.Substring(1, value.Length - 2);
                if (name.Length > 0)
                    CodeRush.TextExpansions.Variables.Set(name, value);
            }
        }

        static List<string> SplitTopLevel(string text)
        {
            List<string> result = new List<string>();
            int depth = 0, start = 0;
            bool inQuotes = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"')
                    inQuotes = !inQuotes;
                else if (inQuotes)
                    continue;
                else if (c == '(')
                    depth++;
                else if (c == ')' && depth > 0)
                    depth--;
                else if (c == ',' && depth == 0)
                {
                    result.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            result.Add(text.Substring(start));
            return result;
        }

        /// <summary>
        /// The text as XML (or HTML) character data: &amp;, &lt;, &gt; and the double quote written as entities.
        /// </summary>
        public string TextToXML(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char ch in text)
                switch (ch)
                {
                    case '&': result.Append("&amp;"); break;
                    case '<': result.Append("&lt;"); break;
                    case '>': result.Append("&gt;"); break;
                    case '"': result.Append("&quot;"); break;
                    default: result.Append(ch); break;
                }
            return result.ToString();
        }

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

        /// <summary>
        /// The text without the quotes around it (a string literal's value as written): the first and
        /// the last character go where they are both quotes; else the text as it is.
        /// </summary>
        public string RemoveQuotes(string text)
        {
            if (text == null || text.Length < 2)
                return text;
            char first = text[0];
            if ((first == '"' || first == '\'') && text[text.Length - 1] == first)
                return text.Substring(1, text.Length - 2);
            return text;
        }

        const string STR_TextStartTag = "««text";
        const string STR_TextEndTag = "text»»";

        /// <summary>Marks the text so that, once code is generated around it, RemoveTextTags tells where it stands.</summary>
        public string AddTagsToText(string text)
        {
            return string.IsNullOrEmpty(text) ? text : STR_TextStartTag + text + STR_TextEndTag;
        }
        /// <summary>Takes the marks of AddTagsToText out of the text; each entry tells where a marked text now stands.</summary>
        public TagText[] RemoveTextTags(ref string value)
        {
            return RemoveTextTags(ref value, STR_TextStartTag, STR_TextEndTag);
        }
    }
}
