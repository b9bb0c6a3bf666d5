/*
 * Keeps a text string together with a list of text references (plain, link and edit-point
 * references) and keeps those references aligned as text is appended, pasted, replaced, cut or
 * moved. Public edit methods first shift or trim the references against the old text, then call
 * the internal Add/Paste/Cut/Set routines, which rebuild Text from Left, Center and Right slices.
 * Line terminators are cached and rebuilt on the first read after Text changes. When
 * HandleTextChanges is on, edits raise per-line TextChanged events: remove events are captured
 * from the old text before the change and fired after it, followed by paste events for the new
 * lines.
 */
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public class SmartTextBuffer
    {
        /// <summary>
        /// Events start switched off; callers must set HandleTextChanges to get TextChanged
        /// notifications.
        /// </summary>
        public SmartTextBuffer(string text)
        {
            Text = text;
            _TextReferences = new TextReferenceCollection();
            _HandleTextChanges = false;
        }

        #region Delegates and Events
        public event SmartTextBufferChangedEventHandler TextChanged;
        protected virtual void OnTextChanged(SmartTextBufferChangedEventArgs ea)
        {
            if (TextChanged != null)
                TextChanged(this, ea);
        }
        #endregion

        #region Line terminator processing
        /// <summary>
        /// Rebuilt only through the LineTerminators property, which caches the result until Text is
        /// assigned a different value.
        /// </summary>
        ArrayList GetLineTerminators()
        {
            return CodeRush.StrUtil.GetLineTerminators(Text);
        }
        string GetLineText(int line)
        {
            return GetLineText(LineTerminators, Text, line);
        }
        string GetLineText(string text, int line)
        {
            return CodeRush.StrUtil.GetLineText(text, line);
        }
        string GetLineText(ArrayList terminators, string text, int line)
        {
            return CodeRush.StrUtil.GetLineText(terminators, text, line);
        }
        bool EndsWithLineTerminator(string text)
        {
            return CodeRush.StrUtil.EndsWithLineTerminator(text);
        }
        bool StartsWithLineTerminator(string text)
        {
            return CodeRush.StrUtil.StartsWithLineTerminator(text);
        }

        DevExpress.CodeRush.StructuralParser.LineTerminator GuessLineTerminator(string text)
        {
            return CodeRush.StrUtil.GuessLineTerminator(text);
        }
        string GetLineTerminatorText(DevExpress.CodeRush.StructuralParser.LineTerminator terminator)
        {
            return CodeRush.StrUtil.GetLineTerminatorText(terminator);
        }
        /// <summary>
        /// Returns the lines from pastedLine through pastedLine + pasteLineNumber of the current
        /// text, so a pasteLineNumber of 0 gives one line.
        /// </summary>
        string GetPastedText(int pastedLine, int pasteLineNumber)
        {
            return CodeRush.StrUtil.GetText(LineTerminators, Text, pastedLine, pastedLine + pasteLineNumber);
        }
        int GetLengthOfLine(int line)
        {
            return CodeRush.StrUtil.GetLineLength(LineTerminators, Text, line);
        }
        #endregion

        #region Peek and Set text
        string GetLeftString(int index)
        {
            return CodeRush.StrUtil.LeftString(Text, index);
        }
        string GetCenterString(int start, int end)
        {
            return CodeRush.StrUtil.GetSubstring(Text, start, end);
        }

        int GetStartIndexOfLine(int line)
        {
            return CodeRush.StrUtil.GetLineStartIndex(LineTerminators, Text, line);
        }
        /// <summary>
        /// The line count is the terminator count plus one. Text equal to the buffer's own Text
        /// reuses the cached terminator list, and null text counts as one line. For example, a
        /// terminator list of two entries gives 3.
        /// </summary>
        int GetLineCount(string text)
        {
            var lineTerminators = (text == Text) ? LineTerminators : (text == null ? null : CodeRush.StrUtil.GetLineTerminators(text));
            if (lineTerminators != null)
                return lineTerminators.Count + 1;
            return 1;
        }
        int GetIndex(DevExpress.CodeRush.StructuralParser.SourcePoint p)
        {
            return CodeRush.StrUtil.ToIndex(LineTerminators, Text, p);
        }
        DevExpress.CodeRush.StructuralParser.SourcePoint GetSourcePoint(int index)
        {
            return CodeRush.StrUtil.ToSourcePoint(LineTerminators, Text, index);
        }
        DevExpress.CodeRush.StructuralParser.SourceRange GetSourceRange(int start, int end)
        {
            return CodeRush.StrUtil.ToSourceRange(LineTerminators, Text, start, end);
        }
        #endregion

        #region Line operations
        int GetLineLength(int line)
        {
            return GetLengthOfLine(line);
        }

        #endregion

        #region InitiateEvents
        void InitiatePasteEvents(int pasteLine, string text)
        {
            text = TrimEndTerminators(text);
            int lineCount = CountLines(text);
            int pastedLine = 1;
            for (int i = pasteLine; i < pasteLine + lineCount; i++)
            {
                SmartTextBufferChangedEventArgs e = new SmartTextBufferChangedEventArgs();
                e.Operation = SmartTextBufferOperation.PasteText;
                e.Line = i;
                e.Text = TrimEndTerminators(GetLineText(text, pastedLine));
                pastedLine++;
                OnTextChanged(e);
            }
        }
        /// <summary>
        /// Builds RemoveText events without firing them. This must run before Text changes, because
        /// GetLineText reads the current buffer and the old line contents would be lost afterwards.
        /// </summary>
        ArrayList SaveRemoveEvents(int fromLine, int toLine)
        {
            ArrayList eventsList = new ArrayList();
            for (int i = fromLine; i <= toLine; i++)
            {
                SmartTextBufferChangedEventArgs e = new SmartTextBufferChangedEventArgs();
                e.Operation = SmartTextBufferOperation.RemoveText;
                e.Line = i;
                e.Text = TrimEndTerminators(GetLineText(i));
                eventsList.Add(e);
            }
            return eventsList;
        }
        /// <summary>
        /// Fires events saved by SaveRemoveEvents in list order and skips entries of any other
        /// type. A null or empty list does nothing.
        /// </summary>
        void InitiateRemoveEvents(ArrayList eventsList)
        {
            if ((eventsList == null) || (eventsList.Count == 0))
                return;
            for (int i = 0; i < eventsList.Count; i++)
            {
                if (eventsList[i] is SmartTextBufferChangedEventArgs)
                    OnTextChanged(eventsList[i] as SmartTextBufferChangedEventArgs);
            }
        }
        /// <summary>
        /// Reads the line text at the moment of the call, so it reports the current contents of
        /// those lines.
        /// </summary>
        void InitiateRemoveEvents(int fromLine, int toLine)
        {
            for (int i = fromLine; i <= toLine; i++)
            {
                SmartTextBufferChangedEventArgs e = new SmartTextBufferChangedEventArgs();
                e.Operation = SmartTextBufferOperation.RemoveText;
                e.Line = i;
                e.Text = TrimEndTerminators(GetLineText(i));
                OnTextChanged(e);
            }
        }
        #endregion

        #region PasteText internal supports
        /// <summary>
        /// Decides whether pasted text at a 1-based column joins the existing line content (true)
        /// or starts on a line boundary (false). lineNumber comes out as the line where paste
        /// events should begin: line itself, or the next line when the left part ends with a
        /// terminator, or when the right part starts with one and the pasted text starts with a
        /// terminator.
        /// </summary>
        bool IsPastingIntoLine(int line, int offset, string text, out int lineNumber)
        {
            lineNumber = line;
            // The first flag holds whether the pasted text ends with a terminator, and the second
            // holds whether it starts with one. The branches below use them under these names.
            bool startsWithLinefeed = EndsWithLineTerminator(text);
            bool endsWithLinefeed = StartsWithLineTerminator(text);
            if (offset <= 1 & startsWithLinefeed)
                return false;

            string currentLineText = GetLineText(line);
            string leftText = string.Empty;
            // offset is 1-based, so column 1 leaves leftText empty and column 4 takes the first
            // three characters.
            if (offset > 1)
                leftText = currentLineText.Substring(0, offset-1);

            string rightText = string.Empty;
            if (offset <= currentLineText.Length)
                rightText = currentLineText.Substring((offset - 1));

            if (EndsWithLineTerminator(leftText))
            {
                lineNumber++;
                if (startsWithLinefeed)
                    return false;
                else
                    return true;
            }
            else if (StartsWithLineTerminator(rightText))
            {
                if (endsWithLinefeed)
                {
                    lineNumber++;
                    return false;
                }
                else
                    return true;
            }
            else if (leftText.Trim().Length == 0 && startsWithLinefeed)
                return false;

            return true;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Valid indexes run from 0 to Text.Length - 1. Because UpperBound is 0 for an empty
        /// buffer, index 0 counts as valid even then, which is why the internal edit methods test
        /// IsEmpty first.
        /// </summary>
        protected bool IsValidIndex(int index)
        {
            return ((index >= LowerBound) && (index <= UpperBound));
        }
        protected bool AreValidIndexes(int start, int end)
        {
            return (IsValidIndex(start) && IsValidIndex(end) && (start <= end));
        }
        protected string Left(int index)
        {
            return GetLeftString(index);
        }
        /// <summary>
        /// Returns everything after index. With a 5-character text, Right(1) gives characters 2 to
        /// 4, and Right(4) or any larger index gives an empty string.
        /// </summary>
        protected string Right(int index)
        {
            string right = string.Empty;
            if (index < UpperBound)
                right = Text.Substring(index + 1);
            return right;
        }
        protected string Center(int start, int end)
        {
            return GetCenterString(start, end);
        }
        protected int GetLineStartIndex(int line)
        {
            return GetStartIndexOfLine(line);
        }
        protected int CountLines(string text)
        {
            return GetLineCount(text);
        }
        protected int CountLines()
        {
            return CountLines(Text);
        }
        /// <summary>
        /// Shifts every listed reference by length, backward when it is negative. A zero length
        /// leaves them unmoved.
        /// </summary>
        protected void OffsetReferencesList(ArrayList refs, int length)
        {
            if (length == 0)
                return;
            for (int i = 0; i < refs.Count; i++)
                (refs[i] as TextReference).Offset(length);
        }
        /// <summary>
        /// Adjusts every reference except r around a change in r's length. References enclosing r
        /// grow at the end, references starting at or after r's start shift whole, and references
        /// starting earlier that do not enclose r stay put. Skipping uses Equals, not identity.
        /// </summary>
        protected void OffsetReferencesFrom(TextReference r, int length)
        {
            for (int i = 0; i < _TextReferences.Count; i++)
            {
                TextReference item = (TextReference)_TextReferences[i];
                if (!item.Equals(r))
                {
                    if (item.StartPos <= r.StartPos && item.EndPos >= r.EndPos)
                        item.EndPos += length;
                    else if (item.StartPos >= r.StartPos)
                        item.Offset(length);
                }
            }

        }
        protected void OffsetReferencesFrom(int textPos, int length)
        {
            OffsetReferencesFrom(textPos, length, true);
        }
        /// <summary>
        /// Shifts references for an insertion of length characters at textPos. A reference
        /// straddling textPos grows. One starting exactly at textPos moves whole when the flag is
        /// set and OffsetStartPos is set, otherwise it grows if OffsetEndPos is set or it is
        /// non-empty; without the flag only non-empty ones grow. One ending exactly at textPos
        /// grows only with the flag and OffsetEndPos. References after textPos shift, and earlier
        /// ones are untouched.
        /// </summary>
        protected void OffsetReferencesFrom(int textPos, int length, bool flOffsetIntersectReference)
        {
            for (int i = 0; i < _TextReferences.Count; i++)
            {
                TextReference item = (TextReference)_TextReferences[i];
                if (item.StartPos < textPos && item.EndPos > textPos)
                    item.EndPos += length;
                else if (item.StartPos == textPos)
                {
                    if (flOffsetIntersectReference)
                    {
                        if (item.OffsetStartPos)
                            item.Offset(length);
                        else if (item.OffsetEndPos || item.StartPos < item.EndPos)
                            item.EndPos += length;
                    }
                    else if ((item.StartPos < item.EndPos) || (flOffsetIntersectReference && item.OffsetEndPos))
                        item.EndPos += length;
                }
                else if (item.EndPos == textPos)
                {
                    if (flOffsetIntersectReference && item.OffsetEndPos)
                        item.EndPos += length;
                }
                else if (item.StartPos > textPos)
                {
                    item.Offset(length);
                }
            }
        }
        /// <summary>
        /// An alternative to the method above: here a reference ending at textPos also grows, and
        /// one starting at textPos grows or moves regardless of whether it is empty.
        /// </summary>
        protected void OffsetReferencesFrom_Old(int textPos, int length, bool flOffsetIntersectReference)
        {
            for (int i = 0; i < _TextReferences.Count; i++)
            {
                TextReference item = (TextReference)_TextReferences[i];
                if (item.StartPos < textPos && item.EndPos >= textPos)
                    item.EndPos += length;
                else if (item.StartPos == textPos && item.EndPos >= textPos)
                {
                    if (flOffsetIntersectReference)
                    {
                        if (item.OffsetStartPos)
                            item.Offset(length);
                        else
                            item.EndPos += length;
                    }
                    else
                        item.EndPos += length;
                }
                else if (item.StartPos >= textPos)
                    item.Offset(length);
            }
        }
        protected bool Contains(DevExpress.CodeRush.StructuralParser.SourceRange r)
        {
            return Range.Contains(r);
        }
        /// <summary>
        /// Matches by object identity and returns the collection position, or -1 when r is not in
        /// the collection.
        /// </summary>
        protected int FindRerence(TextReference r)
        {
            int index = -1;

            for (int i = 0; i < _TextReferences.Count; i++)
				if(object.ReferenceEquals(r, _TextReferences[i]))
                {
                    return i;
                }
            return index;
        }
        /// <summary>
        /// Sorts the shared collection in place, which changes the neighbours returned by
        /// GetLeftReference and GetRightReference.
        /// </summary>
        protected void SortReferences(IComparer comparer)
        {
            _TextReferences.Sort(comparer);
        }
        /// <summary>
        /// Returns the union span of two ranges in index space. For example, indexes 10..20 and
        /// 15..30 give 10..30.
        /// </summary>
        protected DevExpress.CodeRush.StructuralParser.SourceRange GetMaxRange(DevExpress.CodeRush.StructuralParser.SourceRange a, DevExpress.CodeRush.StructuralParser.SourceRange b)
        {
            int start = ToIndex(a.Start);
            int end = ToIndex(a.End);
            int start1 = ToIndex(b.Start);
            int end1 = ToIndex(b.End);

            if (start > start1)
                start = start1;

            if (end < end1)
                end = end1;

            return ToSourceRange(start, end);
        }
        protected void AdjustReferences(int start, int end, string text)
        {
            AdjustReferences(ToSourceRange(start, end), text);
        }
        /// <summary>
        /// Updates references for replacing range with text, using the old text, so it must run
        /// before Text changes. The loop runs backward because references can be removed. For
        /// example, replacing indexes 5..9 (length 5) with 2 characters gives a disparity of -3: an
        /// enclosing reference shrinks by 3, and a later reference moves back by 3.
        /// </summary>
        protected void AdjustReferences(DevExpress.CodeRush.StructuralParser.SourceRange range, string text)
        {
            if (range == DevExpress.CodeRush.StructuralParser.SourceRange.Empty)
            {
                return;
            }
            int start = ToIndex(range.Start);
            // SourceRange ends are exclusive, so 1 is subtracted to get the inclusive last index.
            int end = ToIndex(range.End) - 1;
            if (AreValidIndexes(start, end))
            {
                int length = end - start + 1;
                int textLengthDisparity = text.Length - length;
                for (int i = _TextReferences.Count - 1; i >= 0; i--)
                {
                    TextReference refItem = _TextReferences[i] as TextReference;
                    if (refItem != null)
                    {
                        if (refItem.Range.Contains(range))
                            refItem.EndPos += textLengthDisparity;
                        else if (range.Contains(refItem.Range) && (refItem.StartPos != refItem.EndPos || start != refItem.StartPos))
                        {
                            _TextReferences.Remove(refItem);
                            refItem.Buffer = null;
                            continue;
                        }
                        else if (range.End <= refItem.Range.Start)
                            refItem.Offset(textLengthDisparity);
                        else if (start <= refItem.StartPos && end >= refItem.StartPos)
                        {
                            int newStart = end - refItem.StartPos + 1;
                            refItem.Offset(textLengthDisparity);
                            refItem.StartPos += newStart;
                        }
                        else if (start <= refItem.EndPos && end >= refItem.EndPos)
                            refItem.EndPos = start - 1;
                    }
                }
            }
        }
        /// <summary>
        /// Removes every trailing copy of the text's guessed terminator. When the guess is empty or
        /// the text does not end with it, CRLF is trimmed instead. For example, "x\r\n\r\n" becomes
        /// "x".
        /// </summary>
        protected string TrimEndTerminators(string text)
        {
            string trimedText = text;
            LineTerminator lt = GuessLineTerminator(text);
            string lineTerminator = GetLineTerminatorText(lt);
            if ((lineTerminator == null) || (lineTerminator.Length == 0) || !text.EndsWith(lineTerminator))
                lineTerminator = STR_LineFeed;
            bool done = false;
            while (!done)
            {
                if (trimedText.EndsWith(lineTerminator))
                {
                    int pos = trimedText.LastIndexOf(lineTerminator);
                    trimedText = trimedText.Remove(pos, trimedText.Length - pos);
                }
                else
                    done = true;
            }
            return trimedText;
        }
        #endregion

        #region Add/Paste/Cut text internal
        /// <summary>
        /// Appends text. Paste events start at line 1 when the buffer was empty, otherwise at the
        /// line count measured before appending.
        /// </summary>
        protected void AddTextInternal(string text)
        {
            int lineCount;
            if (IsEmpty)
            {
                Text = text;
                lineCount = 1;
            }
            else
            {
                lineCount = CountLines();
                Text += text;
            }
            // Paste events for appended text are raised only when HandleTextChanges is on.
            if (_HandleTextChanges)
                InitiatePasteEvents(lineCount, text);
        }
        /// <summary>
        /// Inserts text before the character at index: it goes between Left(index) and the single
        /// character Center(index, index). An empty buffer appends instead, and an invalid index
        /// does nothing. References are not touched here; PasteText shifts them first.
        /// </summary>
        protected void PasteTextInternal(int index, string text)
        {
            if (IsEmpty)
            {
                AddTextInternal(text);
                return;
            }
            if (IsValidIndex(index))
            {
                DevExpress.CodeRush.StructuralParser.SourcePoint sp = ToSourcePoint(index);
                int lineNumber;

                bool connectLeftWithLineEnd = IsPastingIntoLine(sp.Line, sp.Offset, text, out lineNumber);

                // When the paste joins an existing line, that line is reported as removed and then
                // as pasted again, so it is subtracted from the old count before the comparison
                // below.
                int lcount = CountLines();
                if (connectLeftWithLineEnd)
                    lcount--;
                ArrayList removeEvents = null;
                if (connectLeftWithLineEnd)
                     removeEvents = SaveRemoveEvents(sp.Line, sp.Line);

                Text = Left(index) + text + Center(index, index) + Right(index);

                int lcount2 = CountLines();
                if (_HandleTextChanges)
                {
                    if (removeEvents != null)
                        InitiateRemoveEvents(removeEvents);
                    if (lcount2 > lcount)
                    {
                        // pasteAmount is the number of new lines beyond the first. GetPastedText
                        // then reads lineNumber through lineNumber + pasteAmount from the new
                        // text.
                        int pasteAmount = lcount2 - lcount - 1;
                        string pastedText = GetPastedText(lineNumber, pasteAmount);
                        InitiatePasteEvents(lineNumber, pastedText);
                    }
                }
            }
        }
        /// <summary>
        /// Removes and returns characters start through end, both inclusive. An empty buffer or
        /// invalid indexes return an empty string and change nothing. References are not adjusted
        /// here.
        /// </summary>
        protected string CutTextInternal(int start, int end)
        {
            if (IsEmpty)
                return string.Empty;

            string answer = string.Empty;
            if (!AreValidIndexes(start, end))
                return answer;

            DevExpress.CodeRush.StructuralParser.SourcePoint s = ToSourcePoint(start);
            DevExpress.CodeRush.StructuralParser.SourcePoint e = ToSourcePoint(end);
            // True when the cut leaves part of a line behind (the start is mid-line, or the end
            // lies before the end of its line). The merged line is then reported as pasted again.
            bool bottomInCutLine = (s.Offset > 1) || (GetLineLength(e.Line) > e.Offset);
            // The removed lines are captured before Text is rebuilt; afterwards those line numbers
            // hold different text.
            ArrayList saveEvents = SaveRemoveEvents(s.Line, e.Line);
            answer = Center(start, end);
            Text = Left(start) + Right(end);
            if (_HandleTextChanges)
            {
                InitiateRemoveEvents(saveEvents);
                if (bottomInCutLine)
                    InitiatePasteEvents(s.Line, GetLineText(s.Line));
            }
            return answer;
        }
        #endregion

        #region Set text internal
        protected void SetTextInternal(int start, int end, string text)
        {
            DevExpress.CodeRush.StructuralParser.SourcePoint s = ToSourcePoint(start);
            DevExpress.CodeRush.StructuralParser.SourcePoint e = ToSourcePoint(end);
            int lineAmountCut = e.Line - s.Line + 1;

            int lcount = CountLines() - lineAmountCut;
            ArrayList eventsList = SaveRemoveEvents(s.Line, e.Line);

            Text = Left(start) + text + Right(end);
            if (_HandleTextChanges)
            {
                int lcount2 = CountLines();
                InitiateRemoveEvents(eventsList);
                if (lcount2 > lcount)
                {
                    int pasteAmount = lcount2 - lcount - 1;
                    string pastedText = GetPastedText(s.Line, pasteAmount);
                    InitiatePasteEvents(s.Line, pastedText);
                }
            }
        }
        #endregion

        #region Methods
        #region Reference creation
        /// <summary>
        /// Every created reference is registered in the buffer's collection, so later edits keep it
        /// aligned.
        /// </summary>
        public TextReference CreateReference(DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            TextReference r = new TextReference(this, range);
            _TextReferences.Add(r);
            return r;
        }
        public LinkReference CreateLink(int startIndex, int endIndex, ILinkedIdentifierList list)
        {
            DevExpress.CodeRush.StructuralParser.SourceRange range = ToSourceRange(startIndex, endIndex);
            return CreateLink(range, list);
        }
        public LinkReference CreateLink(int startLine, int startOffset, int endLine, int endOffset, ILinkedIdentifierList list)
        {
            DevExpress.CodeRush.StructuralParser.SourceRange range = new DevExpress.CodeRush.StructuralParser.SourceRange(startLine, startOffset, endLine, endOffset);
            return CreateLink(range, list);
        }
        public LinkReference CreateLink(DevExpress.CodeRush.StructuralParser.SourcePoint startPoint, DevExpress.CodeRush.StructuralParser.SourcePoint endPoint, ILinkedIdentifierList list)
        {
            DevExpress.CodeRush.StructuralParser.SourceRange range = new DevExpress.CodeRush.StructuralParser.SourceRange(startPoint, endPoint);
            return CreateLink(range, list);
        }
        /// <summary>
        /// A range with an empty start or end gives null and registers nothing.
        /// </summary>
        public LinkReference CreateLink(DevExpress.CodeRush.StructuralParser.SourceRange range, ILinkedIdentifierList list)
        {
            if (range.Start.IsEmpty || range.End.IsEmpty)
                return null;
            LinkReference l = new LinkReference(this, range, list);
            AddLink(l);
            return l;
        }
        /// <summary>
        /// An empty point or a null editPoint gives null and registers nothing.
        /// </summary>
        public EditPointReference CreateEditPointReference(DevExpress.CodeRush.StructuralParser.SourcePoint point, EditPoint editPoint)
        {
            if ((point == DevExpress.CodeRush.StructuralParser.SourcePoint.Empty) || (editPoint == null))
                return null;
            EditPointReference r = new EditPointReference(this, point, editPoint);
            _TextReferences.Add(r);
            return r;
        }

        #endregion

        #region Remove References
        /// <summary>
        /// Removes only the reference from the collection; the text it covers stays in place.
        /// </summary>
        public void RemoveReference(TextReference reference)
        {
            if (_TextReferences.Contains(reference))
                _TextReferences.Remove(reference);
        }
        public void RemoveLinks()
        {
            if (_TextReferences == null)
                return;
            // Runs backward because entries are removed during the loop.
            for (int i = _TextReferences.Count - 1; i >= 0; i--)
            {
                LinkReference item = _TextReferences[i] as LinkReference;
                if (item != null)
                    RemoveReference(item);
            }
        }
        /// <summary>
        /// The reference is removed before SetText, so AdjustReferences does not process it while
        /// its text is deleted.
        /// </summary>
        public void DestroyReference(TextReference reference) // Removes the reference and the text which it represents.
        {
            if (_TextReferences.Contains(reference))
            {
                _TextReferences.Remove(reference);
                SetText(reference, string.Empty);
            }
        }
        /// <summary>
        /// GetReferencesInRange sorts the collection and widens its local copy of range. Both
        /// contained and intersecting references are removed.
        /// </summary>
        public void RemoveReferencesFromRange(DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            if (range == DevExpress.CodeRush.StructuralParser.SourceRange.Empty)
                return;
            ArrayList refList = GetReferencesInRange(ref range);
            if ((refList == null) || (refList.Count == 0))
                return;
            for (int i = 0; i < refList.Count; i++)
                RemoveReference(refList[i] as TextReference);
        }
        /// <summary>
        /// Removes link references that lie within or intersect range. Other reference types are
        /// left alone.
        /// </summary>
        public void RemoveLinksReferencesFromRange(DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            if (range == DevExpress.CodeRush.StructuralParser.SourceRange.Empty)
                return;
            for (int i = _TextReferences.Count - 1; i >= 0; i--)
            {
                LinkReference item = _TextReferences[i] as LinkReference;
                if (item != null)
                {
                    if (range.Contains(item.Range) || range.IntersectsWith(item.Range))
                        RemoveReference(item);
                }
            }
        }
        public void RemoveEditPointReferencesFromRange(DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            if (range == DevExpress.CodeRush.StructuralParser.SourceRange.Empty)
                return;
            for (int i = _TextReferences.Count - 1; i >= 0; i--)
            {
                EditPointReference item = _TextReferences[i] as EditPointReference;
                if (item != null)
                {
                    if (range.Contains(item.Range) || range.IntersectsWith(item.Range))
                        RemoveReference(item);
                }
            }
        }
        /// <summary>
        /// A null link is ignored.
        /// </summary>
        public void AddLink(LinkReference linkReference)
        {
            if (linkReference == null)
                return;
            _TextReferences.Add(linkReference);
        }
        public void AddLinks(ArrayList linkRanges)
        {
            if ((linkRanges == null) || (linkRanges.Count == 0))
                return;
            for (int i = 0; i < linkRanges.Count; i++)
            {
                LinkReference item = linkRanges[i] as LinkReference;
                AddLink(item);
            }
        }
        /// <summary>
        /// Entries are added after an "as" cast, so an entry of another type is added as null.
        /// </summary>
        public void AddEditPointReferences(ArrayList editPoints)
        {
            if ((editPoints == null) || (editPoints.Count == 0))
                return;
            for (int i = 0; i < editPoints.Count; i++)
            {
                EditPointReference item = editPoints[i] as EditPointReference;
                _TextReferences.Add(item);
            }
        }
        #endregion

        #region Cloning
        /// <summary>
        /// Builds a new list of link clones and skips entries that are not links. The input list is
        /// not modified.
        /// </summary>
        public static ArrayList CloneLinks(ArrayList linkReferences)
        {
            ArrayList result = new ArrayList();
            if ((linkReferences == null) || (linkReferences.Count == 0))
                return result;
            for (int i = 0; i < linkReferences.Count; i++)
            {
                LinkReference refItem = linkReferences[i] as LinkReference;
                if (refItem != null)
                {
                    LinkReference linkRefItem = (LinkReference)refItem.Clone();
                    result.Add(linkRefItem);
                }
            }
            return result;
        }
        /// <summary>
        /// Uses the same selection as GetReferencesInRange, so references that only intersect range
        /// are cloned too. The widened range is discarded.
        /// </summary>
        public ArrayList CloneReferences(DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            if (range == DevExpress.CodeRush.StructuralParser.SourceRange.Empty)
                return new ArrayList();
            ArrayList refList = GetReferencesInRange(ref range);
            return CloneReferences(refList);
        }
        /// <summary>
        /// Clones each TextReference in the list and skips other entries. Null or empty input gives
        /// an empty list.
        /// </summary>
        public static ArrayList CloneReferences(ArrayList references)
        {
            ArrayList result = new ArrayList();
            if ((references == null) || (references.Count == 0))
                return result;
            for (int i = 0; i < references.Count; i++)
            {
                TextReference r = references[i] as TextReference;
                if (r != null)
                {
                    TextReference r2 = r.Clone();
                    result.Add(r2);
                }
            }
            return result;
        }
        /// <summary>
        /// Only links lying wholly inside range are cloned, because GetLinksInRange tests
        /// containment only.
        /// </summary>
        public ArrayList CloneLinks(DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            if (range == DevExpress.CodeRush.StructuralParser.SourceRange.Empty)
                return new ArrayList();
            ArrayList linkRefList = GetLinksInRange(range);
            return CloneLinks(linkRefList);
        }
        /// <summary>
        /// Unlike CloneLinks, this also includes edit-point references that only intersect range.
        /// </summary>
        public ArrayList CloneEditPointReferences(DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            ArrayList result = new ArrayList();
            if (range.IsEmpty)
                return result;
            for (int i = 0; i < _TextReferences.Count; i++)
            {
                EditPointReference refItem = _TextReferences[i] as EditPointReference;
                if (refItem != null)
                {
                    if (range.Contains(refItem.Range) || range.IntersectsWith(refItem.Range))
                    {
                        EditPointReference editPointRef = refItem.Clone() as EditPointReference;
                        if (editPointRef != null)
                            result.Add(editPointRef);
                    }
                }
            }
            return result;
        }
        #endregion

        #region Find References
        /// <summary>
        /// Returns the first link whose range equals range in collection order, or null.
        /// </summary>
        public LinkReference FindLinkByRange(DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            for (int i = 0; i < TextReferences.Count; i++)
            {
                if ((TextReferences[i] is LinkReference) && (TextReferences[i] as LinkReference).Range == range)
                    return TextReferences[i] as LinkReference;
            }
            return null;
        }
        public LinkReference FindReferenceByRange(DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            for (int i = 0; i < TextReferences.Count; i++)
            {
                if ((TextReferences[i] is TextReference) && (TextReferences[i] as TextReference).Range == range)
                    return TextReferences[i] as LinkReference;
            }
            return null;
        }
        #endregion

        #region Move Text Operations
        /// <summary>
        /// Sorts the given list in place by position. The earliest start becomes the origin passed
        /// to ExtractFromDocument, and point is passed to RestoreToDocument for every reference.
        /// Only the references' ranges change; the buffer's text and collection are not touched.
        /// </summary>
        public static void MoveReferencesToPoint(ArrayList references, DevExpress.CodeRush.StructuralParser.SourcePoint point)
        {
            if ((references == null) || (references.Count == 0))
                return;
            references.Sort(new TextReferenceComparer()); // Sort references by text position.
            DevExpress.CodeRush.StructuralParser.SourcePoint offset = (references[0] as TextReference).Range.Start;
            for (int i = 0; i < references.Count; i++)
            {
                TextReference refItem = (TextReference)references[i];
                refItem.Range = refItem.Range.ExtractFromDocument(offset);
                refItem.Range = refItem.Range.RestoreToDocument(point);
            }
        }
        /// <summary>
        /// Unlike MoveReferencesToPoint, this does not test for a null list.
        /// </summary>
        public void MoveReferencesToIndex(ArrayList references, int index)
        {
            if (references.Count == 0)
                return;
            MoveReferencesToPoint(references, ToSourcePoint(index));
        }
        #endregion

        #region Set/Get Text
        /// <summary>
        /// Replaces r's span with text and then changes r's end by the length difference. For
        /// example, a 4-character reference set to 6 characters has EndPos increased by 2.
        /// </summary>
        public void SetText(TextReference r, string text)
        {
            if (r == null)
                return;
            SetText(r.StartPos, r.EndPos, text);
            int textLengthDisparity = text.Length - r.Length;
            r.EndPos += textLengthDisparity;
        }
        public void SetText(DevExpress.CodeRush.StructuralParser.SourceRange range, string text)
        {
            if (range == DevExpress.CodeRush.StructuralParser.SourceRange.Empty)
                return;
            int start = ToIndex(range.Start);
            int end = ToIndex(range.End) - 1;
            SetText(start, end, text);
        }
        /// <summary>
        /// On an empty buffer the indexes are ignored and text is appended. Otherwise references
        /// are adjusted first because AdjustReferences converts the indexes against the old text.
        /// Invalid indexes change nothing.
        /// </summary>
        public void SetText(int start, int end, string text)
        {
            if (IsEmpty)
            {
                AddTextInternal(text);
                return;
            }
            if (AreValidIndexes(start, end))
            {
                AdjustReferences(start, end, text);
                SetTextInternal(start, end, text);
            }
        }
        public string GetText(TextReference r)
        {
            if (r == null)
                return string.Empty;
            return GetText(r.StartPos, r.EndPos);
        }
        /// <summary>
        /// Converts the exclusive range end to an inclusive index before reading.
        /// </summary>
        public string GetText(DevExpress.CodeRush.StructuralParser.SourceRange r)
        {
            if (DevExpress.CodeRush.StructuralParser.SourceRange.Empty == r)
                return string.Empty;
            return GetText(ToIndex(r.Start), ToIndex(r.End) - 1);
        }
        public string GetText(int start, int end)
        {
            if (IsEmpty)
                return string.Empty;
            if (AreValidIndexes(start, end))
                return Center(start, end);
            else
                return string.Empty;
        }
        #endregion

        #region Add/Paste/Cut text
        /// <summary>
        /// Appends at the end without shifting any references.
        /// </summary>
        public void AddText(string text)
        {
            AddTextInternal(text);
        }
        /// <summary>
        /// References are shifted before the paste so that positions are read from the unchanged
        /// text. An index outside the text appends without shifting references.
        /// </summary>
        public void PasteText(string text, int index)
        {
            if (IsValidIndex(index))
            {
                OffsetReferencesFrom(index, text.Length);
                PasteTextInternal(index, text);
            }
            else
                AddText(text);
        }
        public void PasteText(string text, DevExpress.CodeRush.StructuralParser.SourcePoint point)
        {
            PasteText(text, ToIndex(point));
        }
        /// <summary>
        /// With the flag set, this behaves the same as PasteText(text, index). Without it,
        /// OffsetReferencesFrom uses the flag-off rules, and references are shifted even when the
        /// text is appended.
        /// </summary>
        public void PasteText(string text, int index, bool flOffsetIntersectReference)
        {
            if (flOffsetIntersectReference)
                PasteText(text, index);
            else
            {
                if (IsValidIndex(index))
                {
                    OffsetReferencesFrom(index, text.Length, flOffsetIntersectReference);
                    PasteTextInternal(index, text);
                }
                else
                {
                    OffsetReferencesFrom(index, text.Length, flOffsetIntersectReference);
                    AddText(text);
                }
            }
        }
        public void PasteText(string text, DevExpress.CodeRush.StructuralParser.SourcePoint point, bool flOffsetIntersectReference)
        {
            PasteText(text, ToIndex(point), flOffsetIntersectReference);
        }
        /// <summary>
        /// Pastes text plus CRLF at column 1 of line, so it becomes a new line in front of that
        /// line.
        /// </summary>
        public void AddLine(int line, string text)
        {
            string s = text + STR_LineFeed;
            PasteText(s, new DevExpress.CodeRush.StructuralParser.SourcePoint(line, 1));
        }
        /// <summary>
        /// Indents with offset spaces; an offset of 4 prefixes four spaces. It is then inserted
        /// like the two-argument overload.
        /// </summary>
        public void AddLine(int line, int offset, string text)
        {
            string tab = string.Empty;
            for (int i = 0; i < offset; i++)
                tab += " ";
            string s = tab + text + STR_LineFeed;
            PasteText(s, new DevExpress.CodeRush.StructuralParser.SourcePoint(line, 1));
        }
        /// <summary>
        /// The order matters. References inside the old range are shifted by the move distance and
        /// detached, so the delete and the paste below do not adjust them a second time. Then the
        /// old text is deleted through a temporary reference, the text is pasted at newTextPos, and
        /// the detached references are added back. newTextPosIndex is computed before the deletion.
        /// </summary>
        public void MoveText(DevExpress.CodeRush.StructuralParser.SourceRange oldTextRange, DevExpress.CodeRush.StructuralParser.SourcePoint newTextPos)
        {
            ArrayList refList = GetReferencesInRange(ref oldTextRange);
            string text = GetText(oldTextRange);
            int newTextPosIndex = ToIndex(newTextPos);
            int oldTextPosIndex = ToIndex(oldTextRange.Start);
            // The shift is computed in old-text indexes. When the text moves toward the start,
            // diff is negative and the references shift backward.
            int diff = newTextPosIndex - oldTextPosIndex;
            OffsetReferencesList(refList, diff);
            for (int i = 0; i < refList.Count; i++)
                _TextReferences.Remove(refList[i]); // Remove references from the buffer.

            TextReference tr = CreateReference(oldTextRange);
            DestroyReference(tr);
            PasteText(text, ToIndex(newTextPos));

            for (int i = 0; i < refList.Count; i++)
                _TextReferences.Add(refList[i]); // Restore references to the buffer.
        }
        /// <summary>
        /// Same approach as MoveText, but the range comes from r, and r is removed from the
        /// collection and not added back. Only the references found in the range are restored.
        /// </summary>
        public void MoveReference(TextReference r, DevExpress.CodeRush.StructuralParser.SourcePoint newTextPos)
        {
            DevExpress.CodeRush.StructuralParser.SourceRange oldTextRange = r.Range;
            ArrayList refList = GetReferencesInRange(ref oldTextRange);
            string text = GetText(oldTextRange);
            int newTextPosIndex = ToIndex(newTextPos);
            int oldTextPosIndex = ToIndex(oldTextRange.Start);
            int diff = newTextPosIndex - oldTextPosIndex;
            OffsetReferencesList(refList, diff);
            for (int i = 0; i < refList.Count; i++)
                _TextReferences.Remove(refList[i]); // Remove references from the buffer.

            _TextReferences.Remove(r); // Need to remove the reference itself.
            TextReference tr = new TextReference(this, oldTextRange);
            tr.Text = string.Empty;
            PasteText(text, ToIndex(newTextPos));

            for (int i = 0; i < refList.Count; i++)
                _TextReferences.Add(refList[i]); // Restore references to the buffer.
        }
        /// <summary>
        /// A line number above the line count does nothing. The terminator is guessed from the
        /// whole buffer instead of always using CRLF, and it is added only when text lacks one. The
        /// text is pasted at the first character of line, so it lands before the existing line.
        /// </summary>
        public void InsertLine(int line, string text)
        {
            int lineCount = CountLines();
            if (line > lineCount)
                return;
            LineTerminator lt = GuessLineTerminator(Text);
            string lineTerminator = GetLineTerminatorText(lt);
            if (!EndsWithLineTerminator(text))
                text += lineTerminator;
            int firstCharIndex = GetLineStartIndex(line);
            PasteText(text, firstCharIndex);
        }
        /// <summary>
        /// Moves r's end to the end of the current line plus 2, the length of CRLF, whatever lies
        /// before that line break. If no CRLF follows, r is left unchanged.
        /// </summary>
        public void ExtendToEndOfLine(TextReference r)
        {
            string rightOfEdit = Right(r.EndPos);
            if ((rightOfEdit != null) && (rightOfEdit != string.Empty))
            {
                int linePos = rightOfEdit.IndexOf(STR_LineFeed);
                if (linePos != -1)
                    r.EndPos += linePos + 2;
            }
        }
        /// <summary>
        /// Like ExtendToEndOfLine, but it extends only when the rest of the line up to the CRLF is
        /// whitespace.
        /// </summary>
        public void ExtendToEndOfLineIfNeeded(TextReference r)
        {
            string rightOfEdit = Right(r.EndPos);
            if (rightOfEdit != null && rightOfEdit.Length > 0)
            {
                int linePos = rightOfEdit.IndexOf(STR_LineFeed);
                if (linePos != -1)
                {
                    string restOfLine = rightOfEdit.Substring(0, linePos).Trim();
                    if (restOfLine == null || restOfLine.Length == 0)
                        r.EndPos += linePos + 2;
                }
            }
        }
        /// <summary>
        /// Returns the previous entry in collection order, which is position order only after a
        /// sort such as the one in GetReferencesInRange. The first entry or a reference that is not
        /// found gives null.
        /// </summary>
        public TextReference GetLeftReference(TextReference r)
        {
            TextReference result = null;
            int index = FindRerence(r);
            if (index > 0)
                result = (TextReference)_TextReferences[(index - 1)];
            return result;
        }
        public TextReference GetRightReference(TextReference r)
        {
            TextReference result = null;
            int index = FindRerence(r);
            // A reference that is not found gives index -1 here, which gives null.
            if (index >= 0 && index < _TextReferences.Count - 1)
                result = (TextReference)_TextReferences[(index + 1)];
            return result;
        }
        /// <summary>
        /// Sorts the collection by position, then collects references contained in or intersecting
        /// r. rangeEnlarged is a copy taken at the start, so membership is tested against the
        /// original range. Through ref, r itself grows to cover each intersecting reference. For
        /// example, r 10..20 with a reference at 15..30 comes back as 10..30.
        /// </summary>
        public ArrayList GetReferencesInRange(ref DevExpress.CodeRush.StructuralParser.SourceRange r)
        {
            SortReferences(SortByPosition);
            ArrayList result = new ArrayList();
            DevExpress.CodeRush.StructuralParser.SourceRange rangeEnlarged = new DevExpress.CodeRush.StructuralParser.SourceRange(r);
            for (int i = 0; i < _TextReferences.Count; i++)
            {
                TextReference tr = (TextReference)_TextReferences[i];
                if (rangeEnlarged.Contains(tr.Range))
                    result.Add(tr);
                else if (rangeEnlarged.IntersectsWith(tr.Range))
                {
                    r = GetMaxRange(r, tr.Range);
                    result.Add(tr);
                }
            }
            return result;
        }
        /// <summary>
        /// Collects only links lying wholly inside r, in collection order; intersecting links are
        /// left out.
        /// </summary>
        public ArrayList GetLinksInRange(DevExpress.CodeRush.StructuralParser.SourceRange r)
        {
            ArrayList refList = new ArrayList();
            for (int i = 0; i < _TextReferences.Count; i++)
            {
                LinkReference refItem = _TextReferences[i] as LinkReference;
                if (refItem != null && r.Contains(refItem.Range))
                    refList.Add(refItem);
            }
            return refList;
        }
        #endregion

        #region To Index/Sourcepoint, etc.
        public int ToIndex(DevExpress.CodeRush.StructuralParser.SourcePoint p)
        {
            return GetIndex(p);
        }
        public DevExpress.CodeRush.StructuralParser.SourcePoint ToSourcePoint(int index)
        {
            return GetSourcePoint(index);
        }
        public DevExpress.CodeRush.StructuralParser.SourceRange ToSourceRange(int start, int end)
        {
            return GetSourceRange(start, end);
        }
        #endregion
        #endregion

        #region Properties
        int LowerBound { get { return 0; } }
        /// <summary>
        /// Last valid index. It is 0 both for an empty or null text and for a one-character text.
        /// </summary>
        int UpperBound
        {
            get
            {
                if (Text != null && Text.Length > 0)
                    return Text.Length - 1;
                return 0;
            }
        }
        /// <summary>
        /// Computes terminators lazily. The Text setter clears the valid flag, so the next read
        /// rebuilds the list.
        /// </summary>
        ArrayList LineTerminators
        {
            get
            {
                if (_LineTerminatorsAreValid)
                    return _LineTerminators;

                _LineTerminators = GetLineTerminators();
                _LineTerminatorsAreValid = true;
                return _LineTerminators;
            }
        }
        public TextReferenceCollection TextReferences
        {
            get
            {
                return _TextReferences;
            }
        }
        public string Text 
        { 
            get
            {
                return _Text;
            }        
            // Assigning the current value returns early and keeps the cached terminators.
            set
            {
                if (_Text == value)
                    return;
                _Text = value;
                _LineTerminatorsAreValid = false;
            }
        }
        public bool IsEmpty { get { return ((Text == null) || (Text.Length == 0)); } }
        /// <summary>
        /// Covers index 0 through UpperBound of the current text.
        /// </summary>
        public DevExpress.CodeRush.StructuralParser.SourceRange Range
        {
            get
            {
                return ToSourceRange(LowerBound, UpperBound);
            }
        }
        public bool HandleTextChanges { get { return _HandleTextChanges; } set { _HandleTextChanges = value; } }
        #endregion

        /// <summary>
        /// Shared comparer used by GetReferencesInRange to sort references by position.
        /// </summary>
        public static TextReferenceComparer SortByPosition = new TextReferenceComparer();

        /// <summary>
        /// Carriage return plus line feed. AddLine and ExtendToEndOfLine use it, and
        /// TrimEndTerminators falls back to it.
        /// </summary>
        const string STR_LineFeed = "\r\n";
        string _Text;
        private TextReferenceCollection _TextReferences;
        private ArrayList _LineTerminators;
        /// <summary>
        /// False until LineTerminators first builds the cache, and reset whenever Text gets a new
        /// value.
        /// </summary>
        private bool _LineTerminatorsAreValid;
        protected bool _HandleTextChanges;
    }
}
