using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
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
    public sealed partial class StringServices : Service
    {
        const string STR_DefaultLineTerminator = "\r\n";

        /// <summary>
        /// Where one line terminator of a text starts and how many characters it has; callers read
        /// it as a TagText (StartIndex and EndIndex are its first and last character).
        /// </summary>
        internal sealed class TerminatorPosition : DevExpress.CodeRush.Text.TagText
        {
            public readonly int Index;
            public readonly int Length;
            public TerminatorPosition(string text, int index, int length)
                : base(index, index + length - 1, text.Substring(index, length))
            {
                Index = index;
                Length = length;
            }
        }

        static readonly SharedStringBuilderManager _SharedStringBuilders = new SharedStringBuilderManager();

        internal StringServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.StrUtils; }
        }

        /// <summary>The structural parser's string service (ParserServices.StringService) is this one while the core runs.</summary>
        protected internal override void InitializeService(InitializeCause cause)
        {
            ParserServices.RegisterStringService(this);
        }

        protected internal override void FinalizeService(FinalizeCause cause)
        {
            ParserServices.UnregisterStringService();
        }

        public bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// An empty builder from the shared pool; disposing it (a using block) hands it back.
        /// </summary>
        public SharedStringBuilder GetSharedStringBuilder()
        {
            return _SharedStringBuilders.Request();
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
                    result.Add(new TerminatorPosition(text, index, length));
                    index += length;
                }
                else
                    index++;
            }
            return result;
        }

        /// <summary>
        /// The terminator the text uses first; text without one is taken to use CR LF.
        /// </summary>
        public LineTerminator GuessLineTerminator(string text)
        {
            ArrayList terminators = string.IsNullOrEmpty(text) ? null : GetLineTerminators(text);
            if (terminators == null || terminators.Count == 0)
                return StructuralParser.LineTerminator.CarriageReturnLineFeed;
            TerminatorPosition first = (TerminatorPosition)terminators[0];
            if (first.Length == 2)
                return StructuralParser.LineTerminator.CarriageReturnLineFeed;
            return text[first.Index] == '\n' ? StructuralParser.LineTerminator.LineFeed : StructuralParser.LineTerminator.CarriageReturn;
        }

        /// <summary>
        /// The line terminator text of the active document (the first terminator in its text), or
        /// "\r\n" when there is no active document or it has no line break yet.
        /// </summary>
        public string LineTerminator
        {
            get
            {
                TextDocument document = CodeRush.Documents.ActiveTextDocument;
                string text = document == null ? null : document.Text;
                return string.IsNullOrEmpty(text) ? STR_DefaultLineTerminator : GetLineTerminatorText(GuessLineTerminator(text));
            }
        }

        public string GetLineTerminatorText(LineTerminator terminator)
        {
            switch (terminator)
            {
                case StructuralParser.LineTerminator.LineFeed:
                    return "\n";
                case StructuralParser.LineTerminator.CarriageReturn:
                    return "\r";
                default:
                    return STR_DefaultLineTerminator;
            }
        }

        /// <summary>
        /// The text as a MultiLink text command, the text first and then the link's attributes
        /// (propagation, group), so that on expansion all its copies are linked.
        /// </summary>
        public string AddMultiLinkTagsToText(string text, params string[] attributes)
        {
            string[] args = new string[(attributes == null ? 0 : attributes.Length) + 1];
            args[0] = text;
            if (attributes != null)
                attributes.CopyTo(args, 1);
            return CodeRush.TextCommands.Format("MultiLink", args);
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
            return JoinLines(lines, StructuralParser.LineTerminator.CarriageReturnLineFeed, false);
        }

        /// <summary>
        /// The lines joined by the terminator; with terminateLastLine the last line ends with one
        /// too, so the text can be inserted in front of a line.
        /// </summary>
        public string JoinLines(IEnumerable lines, LineTerminator terminator, bool terminateLastLine)
        {
            if (lines == null)
                return string.Empty;
            string terminatorText = GetLineTerminatorText(terminator);
            StringBuilder result = new StringBuilder();
            bool first = true;
            foreach (object line in lines)
            {
                if (!first)
                    result.Append(terminatorText);
                first = false;
                if (line != null)
                    result.Append(line.ToString());
            }
            if (terminateLastLine && !first)
                result.Append(terminatorText);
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

        public SourcePoint ToSourcePoint(string text, int index)
        {
            return ToSourcePoint(GetLineTerminators(text), text, index);
        }

        /// <summary>
        /// The range of the characters from start to end, both included, as the text buffer's
        /// references hold them: the range ends after the character at end.
        /// </summary>
        public SourceRange ToSourceRange(ArrayList terminators, string text, int start, int end)
        {
            return new SourceRange(ToSourcePoint(terminators, text, start), ToSourcePoint(terminators, text, end + 1));
        }

        public string LeftString(string text, int index)
        {
            return text.Substring(0, index);
        }

        /// <summary>The last count characters of the text.</summary>
        public string RightString(string text, int count)
        {
            return text.Substring(text.Length - count);
        }

        /// <summary>
        /// The characters from start to end, both included (as the line readers and the text
        /// buffer's Center ask: a line ends one character before its terminator); an end before
        /// start gives an empty string.
        /// </summary>
        public string GetSubstring(string text, int start, int end)
        {
            return end < start ? string.Empty : text.Substring(start, end - start + 1);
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

        public bool IsStartLineTerminatorNeeded(DevExpress.ZenmeRix.TextBuffers.ITextBuffer buffer, SourcePoint point)
        {
            if (buffer == null)
                return false;
            return IsStartLineTerminatorNeeded(buffer.GetLine(point.Line) ?? string.Empty, new SourcePoint(1, point.Offset));
        }

        /// <summary>
        /// Whether text placed at point needs a line terminator after it: the line has something
        /// other than white space after point.
        /// </summary>
        public bool IsEndLineTerminatorNeeded(TextDocument document, SourcePoint point)
        {
            if (document == null)
                return false;
            return IsEndLineTerminatorNeededInLine(document.GetText(point.Line), point);
        }

        public bool IsEndLineTerminatorNeeded(DevExpress.ZenmeRix.TextBuffers.ITextBuffer buffer, SourcePoint point)
        {
            if (buffer == null)
                return false;
            return IsEndLineTerminatorNeededInLine(buffer.GetLine(point.Line), point);
        }

        bool IsEndLineTerminatorNeededInLine(string lineText, SourcePoint point)
        {
            string line = RemoveTrailingLineTerminator(lineText ?? string.Empty);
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

        #region Lists and values
        /// <summary>
        /// The values joined with the separator ("a and b and c").
        /// </summary>
        public string SeparateValues(IEnumerable values, string separator)
        {
            StringBuilder result = new StringBuilder();
            if (values == null)
                return string.Empty;
            bool first = true;
            foreach (object value in values)
            {
                if (!first)
                    result.Append(separator);
                first = false;
                result.Append(value);
            }
            return result.ToString();
        }

        /// <summary>
        /// Splits "Name(parameters)" into the name (left in text) and the parameters; parameters is
        /// empty when text has no parenthesized part.
        /// </summary>
        public void SeparateParams(ref string text, out string parameters)
        {
            parameters = string.Empty;
            if (string.IsNullOrEmpty(text))
                return;
            int open = text.IndexOf('(');
            if (open < 0)
                return;
            int close = text.LastIndexOf(')');
            parameters = close > open ? text.Substring(open + 1, close - open - 1) : text.Substring(open + 1);
            text = text.Substring(0, open);
        }

        public string RemoveTrailingDigits(string text)
        {
            if (text == null)
                return null;
            int end = text.Length;
            while (end > 0 && char.IsDigit(text[end - 1]))
                end--;
            return text.Substring(0, end);
        }

        /// <summary>
        /// The lines of text as a collection.
        /// </summary>
        public StringCollection CollectionFromString(string text)
        {
            StringCollection result = new StringCollection();
            result.AddRange(SplitLines(text));
            return result;
        }

        /// <summary>
        /// baseName when no item of list has that name (compared without case), else baseName
        /// followed by the lowest number from 1 that no item has.
        /// </summary>
        public string GetUniqueName(string baseName, IList list)
        {
            if (!ContainsName(list, baseName))
                return baseName;
            int number = 1;
            while (ContainsName(list, baseName + number))
                number++;
            return baseName + number;
        }

        static bool ContainsName(IList list, string name)
        {
            if (list == null)
                return false;
            foreach (object item in list)
                if (item != null && string.Compare(item.ToString(), name, true) == 0)
                    return true;
            return false;
        }

        /// <summary>
        /// Splits comma-separated values; a value in double quotes may hold commas and quotes
        /// (doubled), and spaces around unquoted values are dropped. The inverse of ConvertToCSV.
        /// </summary>
        public string[] ParseCSV(string text)
        {
            return ParseCSV(text, false);
        }

        /// <summary>
        /// As ParseCSV(text); with lookForCmdQuote, a text command in an unquoted value (from
        /// TextCommandBegin to its TextCommandEnd, nested ones included) keeps its commas and brackets.
        /// </summary>
        public string[] ParseCSV(string text, bool lookForCmdQuote)
        {
            List<string> values = new List<string>();
            if (string.IsNullOrEmpty(text))
                return values.ToArray();
            int i = 0;
            while (true)
            {
                while (i < text.Length && text[i] == ' ')
                    i++;
                StringBuilder value = new StringBuilder();
                if (i < text.Length && text[i] == '"')
                {
                    i++;
                    while (i < text.Length)
                    {
                        if (text[i] == '"')
                        {
                            if (i + 1 < text.Length && text[i + 1] == '"')
                            {
                                value.Append('"');
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        value.Append(text[i++]);
                    }
                    while (i < text.Length && text[i] != ',')
                        i++;
                    values.Add(value.ToString());
                }
                else
                {
                    int start = i;
                    int commandDepth = 0;
                    while (i < text.Length && (text[i] != ',' || commandDepth > 0))
                    {
                        if (lookForCmdQuote && text[i] == CodeRush.Constants.TextCommandBegin)
                            commandDepth++;
                        else if (lookForCmdQuote && text[i] == CodeRush.Constants.TextCommandEnd && commandDepth > 0)
                            commandDepth--;
                        i++;
                    }
                    values.Add(text.Substring(start, i - start).Trim());
                }
                if (i >= text.Length)
                    break;
                i++;
            }
            return values.ToArray();
        }

        /// <summary>
        /// The values separated by commas; a value holding a comma, a quote or outer spaces is put
        /// in double quotes with its quotes doubled.
        /// </summary>
        public string ConvertToCSV(string[] values)
        {
            if (values == null)
                return string.Empty;
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0)
                    result.Append(',');
                string value = values[i] ?? string.Empty;
                if (value.IndexOf(',') >= 0 || value.IndexOf('"') >= 0 || value.Trim().Length != value.Length)
                    result.Append('"').Append(value.Replace("\"", "\"\"")).Append('"');
                else
                    result.Append(value);
            }
            return result.ToString();
        }
        #endregion

        #region Tabs
        static int NextTabColumn(int column, int tabSize)
        {
            if (tabSize <= 0)
                return column + 1;
            return ((column - 1) / tabSize + 1) * tabSize + 1;
        }

        /// <summary>
        /// The column (from 1, tabs expanded to tabSize) at which the character at offset (from 1)
        /// shows.
        /// </summary>
        public int OffsetToTabColumn(string lineText, int tabSize, int offset)
        {
            int column = 1;
            if (lineText == null)
                return offset;
            for (int i = 0; i < offset - 1; i++)
                column = (i < lineText.Length && lineText[i] == '\t') ? NextTabColumn(column, tabSize) : column + 1;
            return column;
        }

        /// <summary>
        /// The offset (from 1) of the character shown at column (tabs expanded to tabSize); a column
        /// inside a tab gives the tab's offset, one past the line's end counts on as plain columns.
        /// </summary>
        public int TabColumnToOffset(string lineText, int tabSize, int column)
        {
            if (lineText == null)
                return column;
            int current = 1;
            for (int i = 0; i < lineText.Length; i++)
            {
                int next = lineText[i] == '\t' ? NextTabColumn(current, tabSize) : current + 1;
                if (column < next)
                    return i + 1;
                current = next;
            }
            return lineText.Length + 1 + (column - current);
        }

        /// <summary>
        /// Replaces tabs by the spaces that reach the same columns, in the lines between startOffset
        /// of the first line and endOffset of the last (offsets from 0).
        /// </summary>
        public void UntabifyLines(string[] lines, int tabSize, int startOffset, int endOffset)
        {
            ConvertLines(lines, tabSize, startOffset, endOffset, false);
        }

        /// <summary>
        /// Rewrites each run of white space, in the lines between startOffset of the first line and
        /// endOffset of the last (offsets from 0), as tabs up to the last tab stop it passes and
        /// spaces after it.
        /// </summary>
        public void TabifyLines(string[] lines, int tabSize, int startOffset, int endOffset)
        {
            ConvertLines(lines, tabSize, startOffset, endOffset, true);
        }

        void ConvertLines(string[] lines, int tabSize, int startOffset, int endOffset, bool useTabs)
        {
            if (lines == null)
                return;
            for (int index = 0; index < lines.Length; index++)
            {
                string line = lines[index] ?? string.Empty;
                int start = index == 0 ? Math.Max(0, Math.Min(startOffset, line.Length)) : 0;
                int end = index == lines.Length - 1 ? Math.Max(start, Math.Min(endOffset, line.Length)) : line.Length;
                StringBuilder result = new StringBuilder(line.Substring(0, start));
                int column = OffsetToTabColumn(line, tabSize, start + 1);
                int i = start;
                while (i < end)
                {
                    if (line[i] != ' ' && line[i] != '\t')
                    {
                        result.Append(line[i++]);
                        column++;
                        continue;
                    }
                    int runStart = column;
                    while (i < end && (line[i] == ' ' || line[i] == '\t'))
                    {
                        column = line[i] == '\t' ? NextTabColumn(column, tabSize) : column + 1;
                        i++;
                    }
                    int current = runStart;
                    if (useTabs && tabSize > 0)
                        while (NextTabColumn(current, tabSize) <= column)
                        {
                            result.Append('\t');
                            current = NextTabColumn(current, tabSize);
                        }
                    result.Append(' ', column - current);
                }
                result.Append(line.Substring(end));
                lines[index] = result.ToString();
            }
        }

        /// <summary>
        /// Shows the white space of the lines: spaces as '·', a tab as '→' followed by the spaces
        /// that reach the next tab stop.
        /// </summary>
        public void ShowWhitespace(string[] lines, int tabStop)
        {
            if (lines == null)
                return;
            for (int index = 0; index < lines.Length; index++)
            {
                string line = lines[index];
                if (line == null)
                    continue;
                StringBuilder result = new StringBuilder();
                int column = 1;
                foreach (char ch in line)
                {
                    if (ch == '\t')
                    {
                        int next = NextTabColumn(column, tabStop);
                        result.Append('\u2192').Append(' ', Math.Max(0, next - column - 1));
                        column = next;
                    }
                    else
                    {
                        result.Append(ch == ' ' ? '\u00B7' : ch);
                        column++;
                    }
                }
                lines[index] = result.ToString();
            }
        }
        #endregion

        /// <summary>
        /// Splits a line at offset (from 1): leftText is what lies before it, rightText the rest.
        /// </summary>
        public void SplitCodeLine(string lineText, int offset, out string leftText, out string rightText)
        {
            if (lineText == null)
                lineText = string.Empty;
            int index = Math.Max(0, Math.Min(offset - 1, lineText.Length));
            leftText = lineText.Substring(0, index);
            rightText = lineText.Substring(index);
        }

        /// <summary>
        /// The text from the start of startLine up to the start of endLine (lines from 1), line
        /// terminators included.
        /// </summary>
        public string GetText(ArrayList terminators, string text, int startLine, int endLine)
        {
            if (text == null)
                return string.Empty;
            int start = GetLineStartIndex(terminators, text, startLine);
            int end = Math.Max(start, GetLineStartIndex(terminators, text, endLine));
            return text.Substring(start, end - start);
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
