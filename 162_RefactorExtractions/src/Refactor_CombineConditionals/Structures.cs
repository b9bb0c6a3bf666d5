/*
 * Rebuilds the text of part of a code element with recorded renames undone. Positions are kept
 * relative to the element's own text: ChangeParameter.CreateTextRange turns parser SourceRanges
 * into TextRange line/position pairs, and each ChangeParameter holds one renamed occurrence.
 * ChangeParameterCollection.ApplyChanges keeps the occurrences that lie inside the part and whose
 * text still equals the changed name. It writes the initial name back, from the last occurrence to
 * the first, and shifts the part's end after each write so it can finally cut the part out of the
 * edited text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_CombineConditionals
{
    /// <summary>
    /// A line and a zero-based column, with lines counted from the start of the element text and
    /// its first line numbered 1; TextRange adds one to the column when turning a point into a
    /// string index.
    /// </summary>
    class TextPoint
    {
        private int _Line;
        private int _Position;

        public TextPoint(int line, int position)
        {
            _Line = line;
            _Position = position;
        }

        public int Line
        {
            get { return _Line; }
            set { _Line = value; }
        }
        public int Position
        {
            get { return _Position; }
            set { _Position = value; }
        }
    }

    class TextRange
    {
        private TextPoint _Start;
        private TextPoint _End;

        public TextRange(int startLine, int startPosition, int endLine, int endPosition)
        {
            _Start = new TextPoint(startLine, startPosition);
            _End = new TextPoint(endLine, endPosition);
        }

        public TextRange(TextPoint start, TextPoint end)
        {
            _Start = start;
            _End = end;
        }

        /// <summary>
        /// The range's text, line breaks included.
        /// </summary>
        public string GetText(string fullText)
        {
            // Both ends are mapped to indices in fullText, so the length is the end index minus
            // the start index; fullText must be the text the points were measured in.
            int start = ToIndex(fullText, _Start);
            return fullText.Substring(start, ToIndex(fullText, _End) - start);
        }

        static int ToIndex(string text, TextPoint point)
        {
            // The stored position is one less than the SourcePoint offset that CreateTextPoint
            // started from, so 1 is added back before StrUtil.ToIndex maps it into the string.
            return CodeRush.StrUtil.ToIndex(text, new SourcePoint(point.Line, point.Position + 1));
        }

        /// <summary>
        /// The text before the start and after the end is copied unchanged, and the range's text is
        /// replaced by insertionString.
        /// </summary>
        public string ReplaceText(string text, string insertionString)
        {
            return text.Substring(0, ToIndex(text, _Start)) + insertionString + text.Substring(ToIndex(text, _End));
        }

        /// <summary>
        /// True when this range starts at or before range and ends at or after it; equal ranges
        /// count as contained.
        /// </summary>
        public bool Contains(TextRange range)
        {
            if (_Start.Line < range.Start.Line || (_Start.Line == range.Start.Line && _Start.Position <= range._Start.Position))
                if (_End.Line > range._End.Line || (_End.Line == range._End.Line && _End.Position >= range._End.Position))
                {
                    return true;
                }
            return false;
        }

        public TextRange CutRange(TextRange cutRange)
        {
            int newEndLine = _End.Line - (cutRange._End.Line - cutRange.Start.Line);
            int newEndPosition = _End.Position;

            if (_End.Line == cutRange._End.Line)
            {
                newEndPosition -= cutRange.End.Position;
                if (cutRange.Start.Line == cutRange.End.Line)
                    newEndPosition += cutRange.Start.Position;
            }
            return new TextRange(_Start.Line, _Start.Position,
                newEndLine, newEndPosition);
        }

        /// <summary>
        /// Moves this range's end for addString inserted at range's start: the end line grows by
        /// the StrUtil.CountLines count minus one, and when the end lies on range's start line its
        /// column grows by the length of line addLineCount of addString. Example: if CountLines
        /// reports 1 for "count", the line stays and the column grows by 5.
        /// </summary>
        public TextRange AddText(string addString, TextRange range)
        {
            int addLineCount = CodeRush.StrUtil.CountLines(addString);
            int elementTextLength = CodeRush.StrUtil.GetLineText(addString, addLineCount).Length;

            int newEndLine = _End.Line + addLineCount -1;
            int newEndPosition = _End.Position;

            if (_End.Line == range.Start.Line)
            {
                newEndPosition += elementTextLength;
            }

            return new TextRange(_Start.Line, _Start.Position, newEndLine, newEndPosition);
        }

        /// <summary>
        /// True only when this range starts strictly before range; Partition uses it as its
        /// less-than test, so sorting puts earlier ranges first and equal starts compare as not
        /// greater.
        /// </summary>
        public bool IsGreat(TextRange range)
        {
            if (_Start.Line < range._Start.Line)
                return true;

            if ((_Start.Line == range._Start.Line) && (_Start.Position < range._Start.Position))
                return true;

            return false;
        }

        public TextPoint Start
        {
            get { return _Start; }
            set { _Start = value; }
        }
        public TextPoint End
        {
            get { return _End; }
            set { _End = value; }
        }
    }

    /// <summary>
    /// One renamed occurrence: the name before and after the rename plus, once AddRange has run,
    /// the occurrence's range inside the element text. Apply, GetText and IsValid read that range,
    /// so AddRange must be called before them.
    /// </summary>
    class ChangeParameter
    {
        private string _InitialName;
        private string _ChangedName;
        private TextRange _Range;

        public ChangeParameter(string initialName, string changedName)
        {
            _InitialName = initialName;
            _ChangedName = changedName;
            _Range = null;
        }

        private static TextPoint CreateTextPoint(SourcePoint start, SourcePoint end)
        {
            int line = end.Line - start.Line + 1;
            int position = line == 1 ? end.Offset - start.Offset : end.Offset - 1;
            return new TextPoint(line, position);
        }

        /// <summary>
        /// The removal of rangeReference is accounted for before the insertion of newText at its
        /// start, so range's end moves by the net change in length.
        /// </summary>
        private TextRange CorrectTextRange(TextRange range, TextRange rangeReference, string newText)
        {
            return range.CutRange(rangeReference).AddText(newText, rangeReference);
        }

        public static TextRange CreateTextRange(SourceRange element, SourceRange part)
        {
            SourcePoint elementStart = element.Start;

            SourcePoint partStart = part.Start;
            SourcePoint partEnd = part.End;

            TextPoint begin = CreateTextPoint(elementStart, partStart);
            TextPoint end = CreateTextPoint(elementStart, partEnd);

            TextRange resultRange = new TextRange(begin, end);

            return resultRange;
        }

        /// <summary>
        /// Replaces any earlier range; rangeFor is the element the text is measured from and
        /// rangeReference the occurrence itself.
        /// </summary>
        public void AddRange(SourceRange rangeFor, SourceRange rangeReference)
        {
            TextRange result = CreateTextRange(rangeFor, rangeReference);
            _Range = result;
        }


        /// <summary>
        /// Writes the initial name over the stored range and returns partRange with its end shifted
        /// to match, so the next change and the final GetText see positions that fit the new text.
        /// </summary>
        public string Apply(string text, TextRange partRange, out TextRange resultRange)
        {
            string result = _Range.ReplaceText(text, _InitialName);
            resultRange = CorrectTextRange(partRange, _Range, _InitialName);
            return result;
        }

        public string GetText(string text)
        {
            return  _Range.GetText(text);
        }

        public bool IsValid(string text)
        {
            // A mismatch means the stored range no longer holds the changed name, and ApplyChanges
            // then leaves this change out.
            return (_Range.GetText(text) == _ChangedName);
        }

        public string InitialName
        {
            get { return _InitialName; }
            set { _InitialName = value; }
        }
        public string ChangeName
        {
            get { return _ChangedName; }
            set { _ChangedName = value; }
        }
        public TextRange Range
        {
            get { return _Range; }
        }
    }

    class ChangeParameterCollection
    {
        private List<ChangeParameter> _Changes;

        public ChangeParameterCollection()
        {
            _Changes = new List<ChangeParameter>();
        }

        private void SortChanges(List<ChangeParameter> changes)
        {
            // Sorts in place by range start, earliest first; an empty list gives end -1 and
            // QuickSort returns at once.
            QuickSort(changes, 0, changes.Count - 1);
        }

        /// <summary>
        /// Lomuto partition with changes[end] as pivot: each entry starting before the pivot is
        /// swapped into the growing left block, and the j == end pass swaps the pivot right after
        /// that block, so i - 1 is its final index. Example: starts 5, 1, 3 become 1, 3, 5 and 1 is
        /// returned.
        /// </summary>
        private int Partition(List<ChangeParameter> changes, int start, int end)
        {
            int i = start;
            for (int j = start; j <= end; j++)
            {
                TextRange elementLeftRange = changes[j].Range;
                TextRange elementRightRange = changes[end].Range;
                if (j == end || elementLeftRange.IsGreat(elementRightRange))
                {
                    ChangeParameter temp = changes[i];
                    changes[i] = changes[j];
                    changes[j] = temp;

                    i++;
                }
            }
            return i - 1;
        }

        private void QuickSort(List<ChangeParameter> changes, int start, int end)
        {
            if (start >= end)
                return;

            int p = Partition(changes, start, end);
            QuickSort(changes, start, p - 1);
            QuickSort(changes, p + 1, end);
        }

        /// <summary>
        /// Keeps renames inside the part that still hold their changed name, applies them back to
        /// front and adjusts the part's range after each one. Returns only the text of the part.
        /// </summary>
        public string ApplyChanges(string text, SourceRange fullRange, SourceRange partRange)
        {
            // The part's range measured from the start of fullRange, the same origin the changes'
            // ranges use, so Contains compares like with like.
            TextRange textFullRange = ChangeParameter.CreateTextRange(fullRange, partRange);
            List<ChangeParameter> actualChanges = new List<ChangeParameter>();

            foreach (ChangeParameter change in _Changes)
            {
                TextRange changeRange = change.Range;
                if (textFullRange.Contains(changeRange))
                    if(change.IsValid(text))
                        actualChanges.Add(change);                
            }
            
            // After reversing, the change nearest the end of the text comes first; replacing it
            // cannot move the start of any earlier change, so their stored ranges stay valid in
            // the edited text.
            SortChanges(actualChanges);
            actualChanges.Reverse();

            string result = text;
            // Every applied change lies inside the part by the filter above, so each Apply only
            // has to move the part's end.
            TextRange newRange = textFullRange;
            foreach (ChangeParameter change in actualChanges)
            {
                TextRange resultRange;
                result = change.Apply(result, newRange, out resultRange);
                newRange = resultRange;
            }

            return newRange.GetText(result);
        }

        public void Add(ChangeParameter change)
        {
            _Changes.Add(change);
        }

        /// <summary>
        /// Cuts part out of text, which must begin where element begins, with no changes applied.
        /// </summary>
        public string GetTextForRange(string text, SourceRange element, SourceRange part)
        {
            return ChangeParameter.CreateTextRange(element, part).GetText(text);
        }
    }
}
