using System;
using System.Collections;
using System.Text;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The string helpers plug-ins reach through CodeRush.StrUtil: line terminators ("\r\n", "\n" or
    /// "\r"), lines (numbered from 1, as SourcePoint lines are; offsets from 1 as well), leading white
    /// space and text between markers. A list of line terminators (GetLineTerminators) holds one
    /// entry per terminator of the text, in order, so it can be computed once and passed back.
    /// </summary>
    public sealed class StringServices : Service
    {
        const string STR_DefaultLineTerminator = "\r\n";

        /// <summary>
        /// Where one line terminator of a text starts and how many characters it has.
        /// </summary>
        internal sealed class TerminatorPosition
        {
            public readonly int Index;
            public readonly int Length;
            public TerminatorPosition(int index, int length)
            {
                Index = index;
                Length = length;
            }
        }

        [ThreadStatic]
        static StringBuilder _SharedStringBuilder;

        internal StringServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.StrUtils; }
        }

        public bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// A builder of this thread, emptied for each caller; don't keep it across calls.
        /// </summary>
        public StringBuilder GetSharedStringBuilder()
        {
            if (_SharedStringBuilder == null)
                _SharedStringBuilder = new StringBuilder();
            _SharedStringBuilder.Length = 0;
            return _SharedStringBuilder;
        }

        #region Line terminators
        /// <summary>
        /// Length of the line terminator at index, or 0 when none starts there.
        /// </summary>
        static int TerminatorLengthAt(string text, int index)
        {
            if (index < 0 || index >= text.Length)
                return 0;
            char c = text[index];
            if (c == '\r')
                return (index + 1 < text.Length && text[index + 1] == '\n') ? 2 : 1;
            return c == '\n' ? 1 : 0;
        }

        public ArrayList GetLineTerminators(string text)
        {
            ArrayList result = new ArrayList();
            if (string.IsNullOrEmpty(text))
                return result;
            int index = 0;
            while (index < text.Length)
            {
                int length = TerminatorLengthAt(text, index);
                if (length > 0)
                {
                    result.Add(new TerminatorPosition(index, length));
                    index += length;
                }
                else
                    index++;
            }
            return result;
        }

        public bool EndsWithLineTerminator(string text)
        {
            return !string.IsNullOrEmpty(text) && (text[text.Length - 1] == '\n' || text[text.Length - 1] == '\r');
        }

        public bool StartsWithLineTerminator(string text)
        {
            return !string.IsNullOrEmpty(text) && TerminatorLengthAt(text, 0) > 0;
        }

        /// <summary>
        /// The text without its last line terminator (one only); text without one comes back as it is.
        /// </summary>
        public string RemoveLastLineTerminator(string text)
        {
            if (!EndsWithLineTerminator(text))
                return text;
            int length = text.EndsWith("\r\n", StringComparison.Ordinal) ? 2 : 1;
            return text.Substring(0, text.Length - length);
        }

        /// <summary>
        /// The text without all the line terminators it ends with.
        /// </summary>
        public string RemoveTrailingLineTerminator(string text)
        {
            while (EndsWithLineTerminator(text))
                text = RemoveLastLineTerminator(text);
            return text;
        }

        public string RemoveLeadingLineTerminator(string text)
        {
            if (!StartsWithLineTerminator(text))
                return text;
            return text.Substring(TerminatorLengthAt(text, 0));
        }

        /// <summary>
        /// The text with a line terminator ("\r\n") added unless it already ends with one.
        /// </summary>
        public string AddLineTerminatorIfNecessery(string text)
        {
            if (text == null)
                text = string.Empty;
            if (EndsWithLineTerminator(text))
                return text;
            return text + STR_DefaultLineTerminator;
        }
        #endregion

        #region Lines
        public int CountLines(string text)
        {
            if (text == null)
                return 0;
            return GetLineTerminators(text).Count + 1;
        }

        public string[] SplitLines(string text)
        {
            if (text == null)
                return new string[0];
            ArrayList terminators = GetLineTerminators(text);
            string[] result = new string[terminators.Count + 1];
            for (int line = 1; line <= result.Length; line++)
                result[line - 1] = GetLineText(terminators, text, line);
            return result;
        }

        /// <summary>
        /// The lines joined with "\r\n"; each item counts by its ToString, null items as empty lines.
        /// </summary>
        public string JoinLines(IEnumerable lines)
        {
            if (lines == null)
                return string.Empty;
            StringBuilder result = new StringBuilder();
            bool first = true;
            foreach (object line in lines)
            {
                if (!first)
                    result.Append(STR_DefaultLineTerminator);
                first = false;
                if (line != null)
                    result.Append(line.ToString());
            }
            return result.ToString();
        }

        /// <summary>
        /// Index in text where the line starts; a line past the last starts at the end of the text.
        /// </summary>
        public int GetLineStartIndex(ArrayList terminators, string text, int line)
        {
            if (text == null || line <= 1)
                return 0;
            if (line - 2 >= terminators.Count)
                return text.Length;
            TerminatorPosition before = (TerminatorPosition)terminators[line - 2];
            return before.Index + before.Length;
        }

        /// <summary>
        /// Length of the line without its terminator.
        /// </summary>
        public int GetLineLength(ArrayList terminators, string text, int line)
        {
            if (text == null)
                return 0;
            int start = GetLineStartIndex(terminators, text, line);
            int end = (line >= 1 && line - 1 < terminators.Count) ? ((TerminatorPosition)terminators[line - 1]).Index : text.Length;
            return Math.Max(0, end - start);
        }

        public string GetLineText(ArrayList terminators, string text, int line)
        {
            if (text == null)
                return string.Empty;
            return text.Substring(GetLineStartIndex(terminators, text, line), GetLineLength(terminators, text, line));
        }

        /// <summary>
        /// The text of a line (from 1), without its terminator; a line before the first is the first.
        /// </summary>
        public string GetLineText(string text, int line)
        {
            return GetLineText(GetLineTerminators(text), text, Math.Max(1, line));
        }
        #endregion

        #region Positions
        public int ToIndex(ArrayList terminators, string text, SourcePoint point)
        {
            int start = GetLineStartIndex(terminators, text, point.Line);
            int offset = Math.Min(Math.Max(point.Offset - 1, 0), GetLineLength(terminators, text, point.Line));
            return start + offset;
        }

        public int ToIndex(string text, SourcePoint point)
        {
            return ToIndex(GetLineTerminators(text), text, point);
        }

        public SourcePoint ToSourcePoint(ArrayList terminators, string text, int index)
        {
            int line = 1;
            int lineStart = 0;
            foreach (TerminatorPosition terminator in terminators)
            {
                if (index <= terminator.Index)
                    break;
                line++;
                lineStart = terminator.Index + terminator.Length;
            }
            return new SourcePoint(line, index - lineStart + 1);
        }

        public SourceRange ToSourceRange(ArrayList terminators, string text, int start, int end)
        {
            return new SourceRange(ToSourcePoint(terminators, text, start), ToSourcePoint(terminators, text, end));
        }

        public string LeftString(string text, int index)
        {
            return text.Substring(0, index);
        }

        /// <summary>
        /// The characters from start up to (not including) end.
        /// </summary>
        public string GetSubstring(string text, int start, int end)
        {
            return text.Substring(start, end - start);
        }

        /// <summary>
        /// Whether text placed at point needs a line terminator before it: the line has something
        /// other than white space before point.
        /// </summary>
        public bool IsStartLineTerminatorNeeded(string text, SourcePoint point)
        {
            string line = GetLineText(text, point.Line);
            int before = Math.Min(Math.Max(point.Offset - 1, 0), line.Length);
            return line.Substring(0, before).Trim().Length > 0;
        }

        public bool IsStartLineTerminatorNeeded(TextDocument document, SourcePoint point)
        {
            if (document == null)
                return false;
            return IsStartLineTerminatorNeeded(document.GetText(point.Line), new SourcePoint(1, point.Offset));
        }

        /// <summary>
        /// Whether text placed at point needs a line terminator after it: the line has something
        /// other than white space after point.
        /// </summary>
        public bool IsEndLineTerminatorNeeded(TextDocument document, SourcePoint point)
        {
            if (document == null)
                return false;
            string line = RemoveTrailingLineTerminator(document.GetText(point.Line) ?? string.Empty);
            int before = Math.Min(Math.Max(point.Offset - 1, 0), line.Length);
            return line.Substring(before).Trim().Length > 0;
        }
        #endregion

        #region White space
        public int GetLeadingWhiteSpaceCharCount(string text)
        {
            if (text == null)
                return 0;
            int count = 0;
            while (count < text.Length && (text[count] == ' ' || text[count] == '\t'))
                count++;
            return count;
        }

        public string GetLeadingWhiteSpace(string text)
        {
            if (text == null)
                return string.Empty;
            return text.Substring(0, GetLeadingWhiteSpaceCharCount(text));
        }

        public string GetLeadingWhiteSpace(string text, int line)
        {
            return GetLeadingWhiteSpace(GetLineText(text, line));
        }
        #endregion

        /// <summary>
        /// Replaces each open-marker, inner text, close-marker run of text by what replace returns
        /// for the inner text; an open marker with no close marker after it stays as it is.
        /// </summary>
        public string ReplaceInnerText(string text, string open, string close, ReplaceTextDelegate replace)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(open) || string.IsNullOrEmpty(close) || replace == null)
                return text;
            StringBuilder result = new StringBuilder();
            int position = 0;
            while (position < text.Length)
            {
                int start = text.IndexOf(open, position, StringComparison.Ordinal);
                if (start < 0)
                    break;
                int end = text.IndexOf(close, start + open.Length, StringComparison.Ordinal);
                if (end < 0)
                    break;
                result.Append(text, position, start - position);
                result.Append(replace(text.Substring(start + open.Length, end - start - open.Length)));
                position = end + close.Length;
            }
            result.Append(text, position, text.Length - position);
            return result.ToString();
        }

        #region Characters
        /// <summary>
        /// Whether ch lies in the range low..high (both included).
        /// </summary>
        public bool CharIn(char ch, char low, char high)
        {
            return ch >= low && ch <= high;
        }

        /// <summary>
        /// Whether ch is one of the characters of chars.
        /// </summary>
        public bool CharIn(char ch, string chars)
        {
            return chars != null && chars.IndexOf(ch) >= 0;
        }

        /// <summary>
        /// The first character of text, or '\0' for a null or empty text.
        /// </summary>
        public char FirstChar(string text)
        {
            return string.IsNullOrEmpty(text) ? '\0' : text[0];
        }

        /// <summary>
        /// The last character of text, or '\0' for a null or empty text.
        /// </summary>
        public char LastChar(string text)
        {
            return string.IsNullOrEmpty(text) ? '\0' : text[text.Length - 1];
        }

        /// <summary>
        /// Whether the caret sits right between an opening and a closing parenthesis: the text left
        /// of it ends with '(' and the text right of it starts with ')'.
        /// </summary>
        public bool InsideParens(string leftText, string rightText)
        {
            return LastChar(leftText) == '(' && FirstChar(rightText) == ')';
        }

        /// <summary>
        /// Number of spaces and tabs text ends with.
        /// </summary>
        public int GetClosingWhiteSpaceCharCount(string text)
        {
            if (text == null)
                return 0;
            int count = 0;
            while (count < text.Length && (text[text.Length - 1 - count] == ' ' || text[text.Length - 1 - count] == '\t'))
                count++;
            return count;
        }

        /// <summary>
        /// A copy of the array (null for null), so that changing one doesn't change the other.
        /// </summary>
        public string[] DuplicateArray(string[] array)
        {
            return array == null ? null : (string[])array.Clone();
        }

        public string AddQuotes(string text)
        {
            return "\"" + text + "\"";
        }
        #endregion
    }
}
