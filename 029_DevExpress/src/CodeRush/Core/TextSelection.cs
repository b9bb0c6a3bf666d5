/*
 * Wraps a Visual Studio EnvDTE.TextSelection and adds line-oriented helpers on top of many
 * pass-through methods. The wrapped selection is taken from the active document, from a given
 * document, or passed in directly. Most members reach it through TextSelectionObject, which throws
 * ObjectDisposedException if it is null. StartsWith, AddPrefix and RemovePrefix read the selected
 * text through Lines, then edit it line by line with an edit point from the owning TextDocument,
 * which is looked up on first use and cached. Overloads that omit Extend or Count pass false and
 * 1.
 */
using EnvDTE;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.ComponentModel;
using TextPoint = EnvDTE.TextPoint;

namespace DevExpress.CodeRush.Core
{
    [Obsolete("Use TextView.Selection instead.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class TextSelection
    {
        /// <summary>
        /// Null only when the selection passed to a constructor was null; every access through
        /// TextSelectionObject checks it.
        /// </summary>
        EnvDTE.TextSelection _TextSelectionObject;
        /// <summary>
        /// Filled on first use of the TextDocument property.
        /// </summary>
        TextDocument _TextDocument;

        /// <summary>
        /// Uses the active document; the next constructor throws ArgumentNullException if that is
        /// null.
        /// </summary>
        public TextSelection()
            : this(CodeRush.Documents.Active)
        {
        }

        public TextSelection(Document doc)
            : base()
        {
            if (doc == null)
                throw new ArgumentNullException("doc");
            // A plain cast, so a Selection object of another type throws InvalidCastException.
            _TextSelectionObject = (EnvDTE.TextSelection)doc.Selection;
        }

        /// <summary>
        /// No null check here; a null selection only fails later, when a member goes through
        /// TextSelectionObject.
        /// </summary>
        public TextSelection(EnvDTE.TextSelection textSelection) : base()
        {
            _TextSelectionObject = textSelection;
        }

        void ValidateTextSelectionObject()
        {
            if (_TextSelectionObject == null)
                throw new ObjectDisposedException("TextSelectionObject");
        }

        EnvDTE.TextSelection TextSelectionObject
        {
            get
            {
                ValidateTextSelectionObject();
                return _TextSelectionObject;
            }
        }

        /// <summary>
        /// When the caret sits in virtual space past the end of the line, this fills the gap with
        /// real spaces. Example: virtual display column 12 on a line whose real display column is 8
        /// moves to the line end and inserts 4 spaces.
        /// </summary>
        public void PadToVirtualSpace()
        {
            VirtualPoint point = ActivePoint;
            int virtualCol = point.VirtualDisplayColumn;
            int realCol = point.DisplayColumn;
            if (virtualCol > realCol)
            {
                string spaces = new string(' ', virtualCol - realCol);
                EndOfLine();
                Insert(spaces);
            }
        }

        /// <summary>
        /// True when the active point's virtual display column exceeds its real one, meaning the
        /// caret is past the last character of its line.
        /// </summary>
        public bool InsideVirtualSpace()
        {
            VirtualPoint point = ActivePoint;
            return point.VirtualDisplayColumn > point.DisplayColumn;
        }

        /// <summary>
        /// Stretches the selection from column 1 of its top line to the end of its bottom line and
        /// keeps the caret on the same end it started on.
        /// </summary>
        public void ExtendToWholeLines()
        {
            int col;    // Is cursor in column 1?
            int topLine = TopEditLine;
            int botLine = BottomEditLine;
            EnvDTE.EditPoint botEdit = BottomPoint.CreateEditPoint();
            botEdit.EndOfLine();
            int botCol = botEdit.LineCharOffset;
            bool active = IsActiveEndGreater;
            // The bottom end's column comes from the active point when the caret is at the bottom,
            // and otherwise from the anchor, which is then at the bottom.
            if (active)
                col = CurrentOffset; 
            else
                col = AnchorColumn;
            if (col == 1 && botLine > topLine)
            {
                botEdit.LineUp(1);
                botEdit.EndOfLine();
                botLine = botEdit.Line;
                botCol = botEdit.LineCharOffset;
            }
            // The end that is not the caret is placed first without extending, and the caret's end
            // is then reached with extend on. This keeps the caret at the bottom when
            // IsActiveEndGreater is true, and at the top otherwise.
            if (active)
            {
                MoveToLineAndOffset(topLine, 1, false);
                MoveToLineAndOffset(botLine, botCol, true);
            }
            else
            {
                MoveToLineAndOffset(botLine, botCol, false);
                MoveToLineAndOffset(topLine, 1, true);
            }
        }

        public bool StartsWith(string prefix, bool ignoreWhiteSpace)
        {
            return StartsWith(prefix, ignoreWhiteSpace, false);
        }

        /// <summary>
        /// True only if every examined line begins with prefix; the count check makes a selection
        /// with no examined lines return false.
        /// </summary>
        public bool StartsWith(string prefix, bool ignoreWhiteSpace, bool ignoreEmptyLines)
        {
            if (prefix == null)
                throw new ArgumentNullException("prefix");
            string[] lines = Lines;
            int count = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                // Trim strips whitespace from both ends, so a whitespace-only line counts as empty
                // for ignoreEmptyLines only when ignoreWhiteSpace is also true.
                if (ignoreWhiteSpace == true)
                    line = line.Trim();
                if ((ignoreEmptyLines == true) && ((line == null) || (line.Length == 0)))
                    continue;
                if (line.StartsWith(prefix) == false)
                    return false;
                count++;
            }
            return count > 0;
        }

        public bool StartsWith(string prefix)
        {
            return StartsWith(prefix, false);
        }

        /// <summary>
        /// Inserts prefix on each selected line, at offset 1 or just after the line's leading
        /// whitespace; line i of Lines is edited as document line TopEditLine + i.
        /// </summary>
        public void AddPrefix(string prefix, bool ignoreWhiteSpace)
        {
            if (prefix == null)
                throw new ArgumentNullException("prefix");
            int topLine = TopEditLine;
            // Lines is read once before any insertion, so the whitespace counts come from the text
            // as it was before editing.
            string[] lines = Lines;
            EnvDTE.EditPoint point = TextDocument.CreateEditPoint();
            for (int i = 0; i < lines.Length; i++)
            {
                if (ignoreWhiteSpace == false)
                    point.MoveToLineAndOffset(topLine + i, 1);
                else
                {
                    // Offsets are 1-based. Example: a line with four leading spaces gets the
                    // prefix at offset 5.
                    int spaces = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(lines[i]);
                    point.MoveToLineAndOffset(topLine + i, spaces + 1);
                }
                point.Insert(prefix);
            }
        }

        public void AddPrefix(string prefix)
        {
            AddPrefix(prefix, false);
        }

        /// <summary>
        /// Deletes prefix from each selected line that starts with it, at offset 1 or after the
        /// leading whitespace; lines without the prefix are left alone.
        /// </summary>
        public void RemovePrefix(string prefix, bool ignoreWhiteSpace)
        {
            if (prefix == null)
                throw new ArgumentNullException("prefix");
            int topLine = TopEditLine;
            string[] lines = Lines;
            EnvDTE.EditPoint point = TextDocument.CreateEditPoint();
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (ignoreWhiteSpace == false)
                    point.MoveToLineAndOffset(topLine + i, 1);
                else
                {
                    string whiteSpace = CodeRush.StrUtil.GetLeadingWhiteSpace(line);
                    // The whitespace is also removed from the local copy, so the StartsWith test
                    // checks the text at the same place the edit point was moved to.
                    line = line.Remove(0, whiteSpace.Length);
                    point.MoveToLineAndOffset(topLine + i, whiteSpace.Length + 1);
                }
                if (line.StartsWith(prefix))
                    point.Delete(prefix.Length);
            }
        }

        public void RemovePrefix(string prefix)
        {
            RemovePrefix(prefix, false);
        }

        public void Format()
        {
            Format(false);
        }

        public void Format(bool keepSelection)
        {
            // Formats the anchor-to-active range from the Range property.
            TextDocument.Format(this.Range, keepSelection);
        }

        public void Replace(string text)
        {
            Replace(text, false);
        }

        /// <summary>
        /// Inserts text over the selection. With keepSelection the new text stays selected;
        /// otherwise the selection collapses to the side the caret was on: the start if the caret
        /// was before the anchor, and the end otherwise.
        /// </summary>
        public void Replace(string text, bool keepSelection)
        {
            vsInsertFlags flags;
            if (keepSelection == true)
                flags = vsInsertFlags.vsInsertFlagsContainNewText;
            else
            {
                if (CursorIsBeforeAnchor == true)
                    flags = vsInsertFlags.vsInsertFlagsCollapseToStart;
                else
                    flags = vsInsertFlags.vsInsertFlagsCollapseToEnd;
            }
            TextSelectionObject.Insert(text, (int)flags);
        }

        public void Select(int startLine, int stopLine)
        {
            ValidateTextSelectionObject();
            _TextSelectionObject.GotoLine(startLine, true);
            _TextSelectionObject.LineDown(true, stopLine - startLine);
        }

        public void Select(SourceRange range)
        {
            Select(range.Start, range.End);
        }

        public void Select(SourcePoint start, SourcePoint end)
        {
            Select(start.Line, start.Offset, end.Line, end.Offset);
        }


        public void Select(TextPoint anchorPoint, TextPoint activePoint)
        {
            MoveToPoint(anchorPoint);
            MoveToPoint(activePoint, true);
        }

        /// <summary>
        /// The anchor is placed by moving without extending, and the second point is then reached
        /// with extend on. The TextPoint and display-column overloads use the same order.
        /// </summary>
        public void Select(int startLine, int startOffset, int endLine, int endOffset)
        {
            MoveToLineAndOffset(startLine, startOffset);
            MoveToLineAndOffset(endLine, endOffset, true);
        }

        public void SelectDisplayRange(int startLine, int startDisplayColumn, int endLine, int endDisplayColumn)
        {
            MoveToDisplayColumn(startLine, startDisplayColumn);
            MoveToDisplayColumn(endLine, endDisplayColumn, true);
        }

        /// <summary>
        /// Both direction properties read IsActiveEndGreater; when it is true, the caret lies after
        /// the anchor.
        /// </summary>
        public bool AnchorIsBeforeCursor
        {
            get { return TextSelectionObject.IsActiveEndGreater; }
        }

        public bool CursorIsBeforeAnchor
        {
            get { return !TextSelectionObject.IsActiveEndGreater; }
        }

        /// <summary>
        /// Counts the lines spanned, inclusive of both ends: TopLine 3 and BottomLine 5 give 3. An
        /// empty selection gives 0 even though it sits on a line.
        /// </summary>
        public int Height
        {
            get
            {
                ValidateTextSelectionObject();
                if (_TextSelectionObject.IsEmpty == true)
                    return 0;
                return _TextSelectionObject.BottomLine - _TextSelectionObject.TopLine + 1;
            }
        }

        /// <summary>
        /// Reads the text from the top point to the bottom point and splits it into lines. Using
        /// top and bottom instead of anchor and active makes the result independent of which end
        /// holds the caret.
        /// </summary>
        public string[] Lines
        {
            get
            {
                VirtualPoint start = _TextSelectionObject.TopPoint;
                VirtualPoint end = _TextSelectionObject.BottomPoint;
                return CodeRush.StrUtil.SplitLines(TextDocument.GetText(start.Line, start.LineCharOffset, end.Line, end.LineCharOffset));
            }
        }

        /// <summary>
        /// Built from anchor to active, so when the caret is before the anchor, this range's Start
        /// lies after its End.
        /// </summary>
        public SourceRange Range
        {
            get
            {
                ValidateTextSelectionObject();
                TextPoint start = _TextSelectionObject.AnchorPoint;
                TextPoint end = _TextSelectionObject.ActivePoint;
                return new SourceRange(start.Line, start.LineCharOffset, end.Line, end.LineCharOffset);
            }
        }

        public TextDocument TextDocument
        {
            get
            {
                // Looked up from the selection's parent on first access; a null result is not
                // cached, so the lookup is tried again on the next access.
                if (_TextDocument == null)
                    _TextDocument = CodeRush.Documents.FindTextDocument(TextSelectionObject.Parent);
                return _TextDocument;
            }
        }

        public VirtualPoint ActivePoint
        {
            get { return TextSelectionObject.ActivePoint; }
        }

        public int AnchorColumn
        {
            get { return TextSelectionObject.AnchorColumn; }
        }

        public int AnchorOffset
        {
            get { return TextSelectionObject.AnchorPoint.LineCharOffset; }
        }

        public VirtualPoint AnchorPoint
        {
            get { return TextSelectionObject.AnchorPoint; }
        }

        public int BottomLine
        {
            get { return TextSelectionObject.BottomLine; }
        }

        public int BottomEditLine
        {
            get { return TextSelectionObject.BottomPoint.Line; }
        }

        public VirtualPoint BottomPoint
        {
            get { return TextSelectionObject.BottomPoint; }
        }

        public int CurrentColumn
        {
            get { return TextSelectionObject.CurrentColumn; }
        }

        public int CurrentOffset
        {
            get { return TextSelectionObject.ActivePoint.LineCharOffset; }
        }

        public int CurrentLine
        {
            get { return TextSelectionObject.CurrentLine; }
        }

        public bool IsActiveEndGreater
        {
            get { return TextSelectionObject.IsActiveEndGreater; }
        }

        public bool IsEmpty
        {
            get { return TextSelectionObject.IsEmpty; }
        }

        public vsSelectionMode Mode
        {
            get { return TextSelectionObject.Mode; }
            set { TextSelectionObject.Mode = value; }
        }

        public string Text
        {
            get { return TextSelectionObject.Text; }
            set { TextSelectionObject.Text = value; }
        }

        public int TopEditLine
        {
            get { return TextSelectionObject.TopPoint.Line; }
        }

        public int TopLine
        {
            get { return TextSelectionObject.TopLine; }
        }

        public VirtualPoint TopPoint
        {
            get { return TextSelectionObject.TopPoint; }
        }

        /// <summary>
        /// Members from here on forward to the wrapped selection with the same arguments. Each goes
        /// through TextSelectionObject, so each throws ObjectDisposedException when no selection is
        /// wrapped.
        /// </summary>
        public void Backspace(int Count)
        {
            TextSelectionObject.Backspace(Count);
        }

        public void Cancel()
        {
            TextSelectionObject.Cancel();
        }

        public void ChangeCase(vsCaseOptions How)
        {
            TextSelectionObject.ChangeCase(How);
        }

        public void CharLeft(bool Extend, int Count)
        {
            TextSelectionObject.CharLeft(Extend, Count);
        }

        public void CharRight(bool Extend, int Count)
        {
            TextSelectionObject.CharRight(Extend, Count);
        }

        public void ClearBookmark()
        {
            TextSelectionObject.ClearBookmark();
        }

        public void Collapse()
        {
            TextSelectionObject.Collapse();
        }

        public void Copy()
        {
            TextSelectionObject.Copy();
        }

        public void Cut()
        {
            TextSelectionObject.Cut();
        }

        public void Delete(int Count)
        {
            TextSelectionObject.Delete(Count);
        }

        public void DeleteLeft(int Count)
        {
            TextSelectionObject.DeleteLeft(Count);
        }

        public void DeleteWhitespace(vsWhitespaceOptions Direction)
        {
            TextSelectionObject.DeleteWhitespace(Direction);
        }

        public void DestructiveInsert(string Text)
        {
            TextSelectionObject.DestructiveInsert(Text);
        }

        public void EndOfDocument(bool Extend)
        {
            TextSelectionObject.EndOfDocument(Extend);
        }

        public void EndOfLine(bool Extend)
        {
            TextSelectionObject.EndOfLine(Extend);
        }

        /// <summary>
        /// Tags is passed by ref straight through, so whatever the wrapped call assigns to it
        /// reaches the caller.
        /// </summary>
        public bool FindPattern(string Pattern, int Flags, ref TextRanges Tags)
        {
            return TextSelectionObject.FindPattern(Pattern, Flags, ref Tags);
        }

        public bool FindText(string Pattern, int Flags)
        {
            return TextSelectionObject.FindText(Pattern, Flags);
        }

        public void GotoLine(int Line, bool Select)
        {
            TextSelectionObject.GotoLine(Line, Select);
        }

        public void Indent(int Count)
        {
            TextSelectionObject.Indent(Count);
        }

        /// <summary>
        /// Flags is the int form of vsInsertFlags, the same type Replace computes before casting.
        /// </summary>
        public void Insert(string Text, int Flags)
        {
            TextSelectionObject.Insert(Text, Flags);
        }

        public void InsertFromFile(string File)
        {
            TextSelectionObject.InsertFromFile(File);
        }

        public void LineDown(bool Extend, int Count)
        {
            TextSelectionObject.LineDown(Extend, Count);
        }

        public void LineUp(bool Extend, int Count)
        {
            TextSelectionObject.LineUp(Extend, Count);
        }

        public void MoveTo(int Line, int Column, bool Extend)
        {
            TextSelectionObject.MoveTo(Line, Column, Extend);
        }

        public void MoveToAbsoluteOffset(int Offset, bool Extend)
        {
            TextSelectionObject.MoveToAbsoluteOffset(Offset, Extend);
        }

        public void MoveToDisplayColumn(int Line, int Column, bool Extend)
        {
            TextSelectionObject.MoveToDisplayColumn(Line, Column, Extend);
        }

        public void MoveToLineAndOffset(int Line, int Offset, bool Extend)
        {
            TextSelectionObject.MoveToLineAndOffset(Line, Offset, Extend);
        }

        public void MoveToPoint(TextPoint Point, bool Extend)
        {
            TextSelectionObject.MoveToPoint(Point, Extend);
        }

        public void NewLine(int Count)
        {
            TextSelectionObject.NewLine(Count);
        }

        public bool NextBookmark()
        {
            return TextSelectionObject.NextBookmark();
        }

        public void OutlineSection()
        {
            TextSelectionObject.OutlineSection();
        }

        public void PadToColumn(int Column)
        {
            TextSelectionObject.PadToColumn(Column);
        }

        public void PageDown(bool Extend, int Count)
        {
            TextSelectionObject.PageDown(Extend, Count);
        }

        public void PageUp(bool Extend, int Count)
        {
            TextSelectionObject.PageUp(Extend, Count);
        }

        public void Paste()
        {
            TextSelectionObject.Paste();
        }

        public bool PreviousBookmark()
        {
            return TextSelectionObject.PreviousBookmark();
        }

        public bool ReplacePattern(string Pattern, string Replace, int Flags, ref TextRanges Tags)
        {
            return TextSelectionObject.ReplacePattern(Pattern, Replace, Flags, ref Tags);
        }

        public bool ReplaceText(string Pattern, string Replace, int Flags)
        {
            return TextSelectionObject.ReplaceText(Pattern, Replace, Flags);
        }

        public void SelectAll()
        {
            TextSelectionObject.SelectAll();
        }

        public void SelectLine()
        {
            TextSelectionObject.SelectLine();
        }

        public void SetBookmark()
        {
            TextSelectionObject.SetBookmark();
        }

        public void SmartFormat()
        {
            TextSelectionObject.SmartFormat();
        }

        public void StartOfDocument(bool Extend)
        {
            TextSelectionObject.StartOfDocument(Extend);
        }

        public void StartOfLine(vsStartOfLineOptions Where, bool Extend)
        {
            TextSelectionObject.StartOfLine(Where, Extend);
        }

        public void SwapAnchor()
        {
            TextSelectionObject.SwapAnchor();
        }

        public void Tabify()
        {
            TextSelectionObject.Tabify();
        }

        public void Unindent(int Count)
        {
            TextSelectionObject.Unindent(Count);
        }

        public void Untabify()
        {
            TextSelectionObject.Untabify();
        }

        public void WordLeft(bool Extend, int Count)
        {
            TextSelectionObject.WordLeft(Extend, Count);
        }

        public void WordRight(bool Extend, int Count)
        {
            TextSelectionObject.WordRight(Extend, Count);
        }

        /// <summary>
        /// The overloads below fill in the omitted arguments: Extend is false and Count is 1.
        /// </summary>
        public void Backspace()
        {
            TextSelectionObject.Backspace(1);
        }

        public void Delete()
        {
            TextSelectionObject.Delete(1);
        }

        /// <summary>
        /// PadToVirtualSpace calls this to reach the real end of the line before inserting spaces.
        /// </summary>
        public void EndOfLine()
        {
            TextSelectionObject.EndOfLine(false);
        }

        public void GotoLine(int Line)
        {
            TextSelectionObject.GotoLine(Line, false);
        }


        /// <summary>
        /// Unlike the parameterless SelectLine, this goes to the given line with selection on,
        /// which is the same call Select(int, int) makes for its start line.
        /// </summary>
        public void SelectLine(int Line)
        {
            TextSelectionObject.GotoLine(Line, true);
        }

        public void Indent()
        {
            TextSelectionObject.Indent(1);
        }

        /// <summary>
        /// Passes the fixed flags value 1 to the wrapped Insert, unlike Replace, which picks its
        /// flags from keepSelection; PadToVirtualSpace inserts its spaces through this overload.
        /// </summary>
        public void Insert(string Text)
        {
            TextSelectionObject.Insert(Text, 1);
        }

        public void LineDown(bool Extend)
        {
            TextSelectionObject.LineDown(Extend, 1);
        }

        public void LineDown(int Count)
        {
            TextSelectionObject.LineDown(false, Count);
        }

        public void LineDown()
        {
            TextSelectionObject.LineDown(false, 1);
        }

        public void LineUp(bool Extend)
        {
            TextSelectionObject.LineUp(Extend, 1);
        }

        public void LineUp(int Count)
        {
            TextSelectionObject.LineUp(false, Count);
        }

        public void LineUp()
        {
            TextSelectionObject.LineUp(false, 1);
        }

        public void MoveTo(int Line, int Column)
        {
            TextSelectionObject.MoveTo(Line, Column, false);
        }

        public void MoveToAbsoluteOffset(int Offset)
        {
            TextSelectionObject.MoveToAbsoluteOffset(Offset, false);
        }

        public void MoveToDisplayColumn(int Line, int Column)
        {
            TextSelectionObject.MoveToDisplayColumn(Line, Column, false);
        }

        /// <summary>
        /// Select(int, int, int, int) uses this overload to place the anchor without extending.
        /// </summary>
        public void MoveToLineAndOffset(int Line, int Offset)
        {
            TextSelectionObject.MoveToLineAndOffset(Line, Offset, false);
        }

        /// <summary>
        /// Select(TextPoint, TextPoint) uses this overload to place the anchor before extending to
        /// the active point.
        /// </summary>
        public void MoveToPoint(TextPoint Point)
        {
            TextSelectionObject.MoveToPoint(Point, false);
        }

        public void NewLine()
        {
            TextSelectionObject.NewLine(1);
        }

        public void PageDown(bool Extend)
        {
            TextSelectionObject.PageDown(Extend, 1);
        }

        public void PageDown()
        {
            TextSelectionObject.PageDown(false, 1);
        }

        public void PageUp(bool Extend)
        {
            TextSelectionObject.PageUp(Extend, 1);
        }

        public void PageUp()
        {
            TextSelectionObject.PageUp(false, 1);
        }

        public void StartOfDocument()
        {
            TextSelectionObject.StartOfDocument(false);
        }

        public void StartOfLine(vsStartOfLineOptions Where)
        {
            TextSelectionObject.StartOfLine(Where, false);
        }

        public void Unindent()
        {
            TextSelectionObject.Unindent(1);
        }

        public void WordLeft(bool Extend)
        {
            TextSelectionObject.WordLeft(Extend, 1);
        }

        public void WordLeft()
        {
            TextSelectionObject.WordLeft(false, 1);
        }

        public void WordRight(bool Extend)
        {
            TextSelectionObject.WordRight(Extend, 1);
        }

        public void WordRight()
        {
            TextSelectionObject.WordRight(false, 1);
        }

        /// <summary>
        /// The members below are aliases for Height, Lines, Range and the Select overloads, and
        /// they behave the same as those members.
        /// </summary>
        [Obsolete("Use TextSelection.Height"), EditorBrowsable(EditorBrowsableState.Never)]
        public int GetHeight()
        {
            return Height;
        }
        [Obsolete("Use TextSelection.Lines"), EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetLines()
        {
            return Lines;
        }
        [Obsolete("Use TextSelection.Range"), EditorBrowsable(EditorBrowsableState.Never)]
        public SourceRange GetRange()
        {
            return Range;
        }
        /// <summary>
        /// Forwards to Select(int, int), which selects whole lines by count rather than by offsets.
        /// </summary>
        [Obsolete("Use TextSelection.Select"), EditorBrowsable(EditorBrowsableState.Never)]
        public void SelectLines(int startLine, int stopLine)
        {
            Select(startLine, stopLine);
        }
        [Obsolete("Use TextSelection.Select"), EditorBrowsable(EditorBrowsableState.Never)]
        public void SelectRange(SourceRange range)
        {
            Select(range);
        }
        [Obsolete("Use TextSelection.Select"), EditorBrowsable(EditorBrowsableState.Never)]
        public void SelectRange(SourcePoint start, SourcePoint end)
        {
            Select(start, end);
        }
        [Obsolete("Use TextSelection.Select"), EditorBrowsable(EditorBrowsableState.Never)]
        public void SelectRange(TextPoint anchorPoint, TextPoint activePoint)
        {
            Select(anchorPoint, activePoint);
        }
        [Obsolete("Use TextSelection.Select"), EditorBrowsable(EditorBrowsableState.Never)]
        public void SelectRange(int startLine, int startOffset, int endLine, int endOffset)
        {
            Select(startLine, startOffset, endLine, endOffset);
        }
    }
}
