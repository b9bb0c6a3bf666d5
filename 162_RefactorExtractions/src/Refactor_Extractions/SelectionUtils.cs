using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Extractions
{
    /// <summary>
    /// Provides utility methods for working with text selections (<see cref="DevExpress.CodeRush.Core.TextViewSelection"/>).
    /// All routines are static.
    /// </summary>
    public sealed class SelectionUtils
    {
        private SelectionUtils() { }

        /// <summary>
        /// Helper method which get the number of lines / columns removed from the text start during Trimming the selection
        /// </summary>
        /// <param name="text"></param>
        /// <param name="lineOffset"></param>
        /// <param name="columnsOffset"></param>
        public static void GetTextStartTrimming(string text, out int lineOffset, out int columnsOffset)
        {
            lineOffset = 0;
            // Overwritten by the loop whenever the text has at least one line.
            columnsOffset = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(text);

            int linesCount = CodeRush.StrUtil.CountLines(text);
            for (int i = 1; i <= linesCount; ++i)
            {
                string curLine = CodeRush.StrUtil.GetLineText(text, i);
                columnsOffset = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(curLine);

                if (columnsOffset != curLine.Length)
                    break; // Found a non-whitespace character: stop!

                if (i < linesCount)
                    lineOffset++;
                
            }
            
        }

        /// <summary>
        /// Helper method which get the number of lines / columns removed from the text end during Trimming the selection
        /// </summary>
        /// <param name="text"></param>
        /// <param name="lineOffset"></param>
        /// <param name="columnsOffset"></param>
        public static void GetTextEndTrimming(string text, out int lineOffset, out int columnsOffset)
        {
            lineOffset = 0;
            columnsOffset = CodeRush.StrUtil.GetClosingWhiteSpaceCharCount(text);

            int linesCount = CodeRush.StrUtil.CountLines(text);
            for (int i = linesCount; i >= 1; --i)
            {
                string curLine = CodeRush.StrUtil.GetLineText(text, i);
                columnsOffset = CodeRush.StrUtil.GetClosingWhiteSpaceCharCount(curLine);

                if (columnsOffset != curLine.Length)
                    break; // Found a non-whitespace character: stop!

                // Always true here because i is at least 1, so, unlike the start trimming, the
                // first line is counted too when every line is whitespace.
                if (i > 0)
                    lineOffset++;

            }
        }

        /// <summary>
        /// Calculates the starting point after the selection has been trimmed using
        /// <see cref="DevExpress.CodeRush.Core.TextViewSelection.TrimSelectionRange"/>, <see cref="DevExpress.CodeRush.Core.TextViewSelection.TrimStartSelectionRange"/>,
        /// or <see cref="DevExpress.CodeRush.Core.TextViewSelection.TrimEndSelectionRange"/>.
        /// </summary>
        /// <param name="selection">The selection instance</param>
        /// <returns>The source point at which the selection would begin if it were trimmed, or <see cref="DevExpress.CodeRush.StructuralParser.SourcePoint.Empty"/>
        /// if called on a selection that was empty.</returns>
        public static SourcePoint GetTrimSelectionStart(TextViewSelection selection)
        {
            if (selection == null ||
                selection.LogicalRange == DevExpress.CodeRush.StructuralParser.SourceRange.Empty)
            {
                return SourcePoint.Empty;
            }
            else
            {
                SourceRange selectionLogicalRange = selection.LogicalRange;

                int lineOffset;
                int columnsOffset;
                string text = CodeRush.Documents.ActiveTextDocument.GetText(selectionLogicalRange);
                GetTextStartTrimming(text, out lineOffset, out columnsOffset);

                // With no lines skipped the column offset is relative to the selection start;
                // after skipped lines the line starts at column 1.
                if (lineOffset == 0)
                    return new SourcePoint(selectionLogicalRange.Start.Line, selectionLogicalRange.Start.Offset + columnsOffset);
                else
                    return new SourcePoint(selectionLogicalRange.Start.Line + lineOffset, 1 + columnsOffset);

            }
        }

        /// <summary>
        /// Calculates the ending point after the selection has been trimmed using
        /// <see cref="DevExpress.CodeRush.Core.TextViewSelection.TrimSelectionRange"/>, <see cref="DevExpress.CodeRush.Core.TextViewSelection.TrimStartSelectionRange"/>,
        /// or <see cref="DevExpress.CodeRush.Core.TextViewSelection.TrimEndSelectionRange"/>.
        /// </summary>
        /// <param name="selection">The selection instance</param>
        /// <returns>The source point at which the selection would end if it were trimmed, or <see cref="DevExpress.CodeRush.StructuralParser.SourcePoint.Empty"/>
        /// if called on a selection that was empty.</returns>
        public static SourcePoint GetTrimSelectionEnd(TextViewSelection selection)
        {
            if (selection == null || selection.LogicalRange == DevExpress.CodeRush.StructuralParser.SourceRange.Empty)
            {
                return SourcePoint.Empty;
            }
            else
            {
                SourceRange selectionRange = selection.LogicalRange;
                TextDocument atd = CodeRush.Documents.ActiveTextDocument;

                int lineOffset;
                int columnsOffset;
                GetTextEndTrimming(atd.GetText(selectionRange), out lineOffset, out columnsOffset);

                // When trailing lines were dropped, the end is measured back from the full length
                // of the new last line, not from the selection end column.
                if (lineOffset == 0)
                    return new SourcePoint(selectionRange.End.Line, selectionRange.End.Offset - columnsOffset);
                else
                {
                    int endingLine = selectionRange.End.Line - lineOffset;
                    // Example: lineOffset 1 and columnsOffset 2 on a line 10 long give column 9 on
                    // the previous line.
                    return new SourcePoint(endingLine, atd.GetLineLength(endingLine) + 1 - columnsOffset);
                    
                }
            }
        }

        /// <summary>
        /// Determines whether the selection contains non-whitespace characters.
        /// </summary>
        /// <param name="selection">The selection to test</param>
        /// <returns><c>true</c> if the selection contains non-whitespace characters, otherwise <c>false</c></returns>
        public static bool HasText(TextViewSelection selection)
        {
            if (selection != null && selection.Exists)
            {
                return selection.Text.Trim().Length > 0;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Calculates the starting and ending points after the selection has been trimmed using
        /// <see cref="DevExpress.CodeRush.Core.TextViewSelection.TrimSelectionRange"/>, <see cref="DevExpress.CodeRush.Core.TextViewSelection.TrimStartSelectionRange"/>,
        /// or <see cref="DevExpress.CodeRush.Core.TextViewSelection.TrimEndSelectionRange"/>.
        /// </summary>
        /// <param name="selection">The selection instance</param>
        /// <returns>A source range representing the selection with whitespace on the start and end removed.</returns>
        public static SourceRange TrimSelectionRange(TextViewSelection selection)
        {
            if (selection == null)
            {
                return SourceRange.Empty;
            }
            else
            {
                // Whitespace-only or empty selections are returned untrimmed.
                if (!HasText(selection))
                    return selection.Range.LogicalRange;

                SourcePoint selectionStart = GetTrimSelectionStart(selection);
                SourcePoint selectionEnd = GetTrimSelectionEnd(selection);

                // Falls back to the untrimmed range when the logical range was empty.
                if (selectionStart.IsEmpty || selectionEnd.IsEmpty)
                    return selection.Range.LogicalRange;
                else
                    return new SourceRange(selectionStart, selectionEnd);
            }
        }
    }
}
