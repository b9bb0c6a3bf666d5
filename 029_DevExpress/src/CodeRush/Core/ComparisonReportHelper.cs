/*
 * Builds an HTML report that compares two code texts, labelling the source Expected and the
 * destination But was. The public GetHTMLReport computes changes with a CodeComparer set to
 * consider spaces and splits both texts into lines. It colors each changed line through ColorLine:
 * deleted lines on the source side, added lines on the destination side, and modified lines on
 * both sides with per-character highlighting from their symbol changes. The other lines have their
 * angle brackets escaped, and numbered columns are assembled into one side-by-side table or two
 * stacked tables. When there are no changes, the report is an empty string.
 */
namespace DevExpress.CodeRush.Core
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Text;
    using StringHelper = DevExpress.CodeRush.StructuralParser.StringHelper;

    public sealed class ComparisonReportHelper
    {
        /// <summary>
        /// Selects the side a report is built for, which decides the line number taken from a
        /// change record and the kind of symbol change highlighted.
        /// </summary>
        private enum ReportKind
        {
            Source,
            Destination
        }

        /// <summary>
        /// Threshold for the sum of the longest source line and the longest destination line; above
        /// it the two sides are stacked instead of placed side by side.
        /// </summary>
        private const int INT_MaxLineLength = 120;

        private static Color _ModifyColor;
        private static Color _AddColor;
        private static Color _DeleteColor;
        private static Color _ModifyBgColor;
        private static Color _AddBgColor;
        private static Color _DeleteBgColor;
        private static Color _NumbersColor;
        private static Color _WhitespaceColor;

        /// <summary>
        /// Private constructor: the class is used only through its static members.
        /// </summary>
        private ComparisonReportHelper()
        {}

        /// <summary>
        /// Fixes the text and background colors for modified, added and deleted lines and the gray
        /// used for line numbers.
        /// </summary>
        static ComparisonReportHelper()
        {
            _ModifyColor = Color.FromArgb(11, 159, 33);
            _AddColor = Color.FromArgb(128, 64, 64);
            _DeleteColor = Color.Red;
            _ModifyBgColor = Color.FromArgb(200, 251, 206);
            _AddBgColor = Color.FromArgb(247, 121, 243);
            _DeleteBgColor = Color.FromArgb(249, 153, 172);
            _NumbersColor = Color.Gray;
            _WhitespaceColor = Color.LightGray;
        }   

        #region Private methods

        private static bool IsNullOrEmpty(ICollection collection)
        {
            return collection == null || collection.Count == 0;
        }
        
        /// <summary>
        /// Escapes only the &lt; and &gt; characters so code can sit inside HTML; null or empty
        /// input gives an empty string.
        /// </summary>
        private static string FormatHtmlText(string text)
        {
            if (text == null || text.Length == 0) return String.Empty;

            text = text.Replace("<", "&lt;");
            text = text.Replace(">", "&gt;");
            return text;
        }

        /// <summary>
        /// Appends a CRLF after each line, including the last.
        /// </summary>
        private static string GetReport(string[] code)
        {
            if (IsNullOrEmpty(code))
                return String.Empty;

            StringBuilder builder = new StringBuilder();

            foreach(string text in code)
            {
                builder.Append(text);
                builder.Append("\r\n");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Emits one gray number per line counting from 0, matching the zero-based indexes that
        /// ColorLine uses for SourceLine and ModifiedLine.
        /// </summary>
        private static string GetLineNumbers(string[] code)
        {
            if (IsNullOrEmpty(code))
                return String.Empty;
            
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < code.Length; i++)
            {
                builder.Append(Html.Font(_NumbersColor, i.ToString()));
                builder.Append("\r\n");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Linear search for the first change of the given kind at the given position: deletions
        /// are matched on SourceLine, other kinds on ModifiedLine. Here the position is a character
        /// index within one line, as ColorModifiedLine passes it.
        /// </summary>
        private static ChangeRec FindSymbolChange(CodeChangeCollection symbolChanges, CodeChangeKind changeKind, int line)
        {
            foreach (ChangeRec change in symbolChanges)
            {
                if (change.ChangeKind == changeKind)
                {
                    int modLine = (changeKind == CodeChangeKind.Delete ? change.SourceLine : change.ModifiedLine);
                    if (modLine == line)
                        return change;
                }
            }

            return null;
        }
        
        /// <summary>
        /// The source side highlights only symbol deletions and the destination side only symbol
        /// additions, each such character bold in the matching color, and every character is
        /// escaped on its own. Without symbol changes the whole line gets the modify color. The
        /// search runs once per character, so the cost is the line length times the number of
        /// symbol changes.
        /// </summary>
        private static string ColorModifiedLine(string text, CodeChangeCollection symbolChanges, ReportKind reportKind)
        {
            if (String.IsNullOrEmpty(text)) 
                return String.Empty;
        
            if (IsNullOrEmpty(symbolChanges))
                return Html.Font(_ModifyColor, text);

            StringBuilder builder = new StringBuilder();
            CodeChangeKind kind = CodeChangeKind.Modify;
            
            switch(reportKind)
            { 
                case ReportKind.Source:
                    kind = CodeChangeKind.Delete;
                    
                    break;
                case ReportKind.Destination:
                    kind = CodeChangeKind.Add;
                    
                    break;
                default:
                    break;
            }
            
            for (int i = 0; i < text.Length; i++)
            {
                ChangeRec change = FindSymbolChange(symbolChanges, kind, i);
                string formattedText = FormatHtmlText(text[i].ToString());

                if (change != null)
                {
                    switch(kind)
                    {
                        case CodeChangeKind.Add:
                            builder.Append(Html.BoldFont(_AddColor, formattedText));
                            break;
                        case CodeChangeKind.Delete:
                            builder.Append(Html.BoldFont(_DeleteColor, formattedText));
                            break;
                        default:
                            builder.Append(formattedText);
                            break;
                    }
                }
                else
                    builder.Append(formattedText);
            }

            return builder.ToString();
        }
        
        /// <summary>
        /// Colors code[line] in place, using SourceLine on the source side and ModifiedLine on the
        /// destination side; out-of-range lines are ignored. A deletion colors only the source side
        /// and an addition only the destination side, while a modification colors both.
        /// Hashtable.Add throws when a line is already recorded, so two records coloring the same
        /// line of one side raise an exception.
        /// </summary>
        private static void ColorLine(string[] code, ChangeRec rec, ReportKind kind, Hashtable handledLines)
        {
            if (IsNullOrEmpty(code))
                return;
            
            int line = kind == ReportKind.Source ? rec.SourceLine : rec.ModifiedLine;
            
            if (line < 0 || line >= code.Length)
                return;
                
            string text = FormatHtmlText(code[line]);

            switch (rec.ChangeKind)
            {
                case CodeChangeKind.Delete:
                    if (kind == ReportKind.Source)
                    {
                        code[line] = Html.Span(_DeleteColor, _DeleteBgColor, text);
                        handledLines.Add(line, line);
                    }
                    break;
                case CodeChangeKind.Add:
                    if (kind == ReportKind.Destination)
                    {
                        code[line] = Html.Span(_AddColor, _AddBgColor, text);
                        handledLines.Add(line, line);
                    }
                    break;
                case CodeChangeKind.Modify:
                    // The raw line is passed on rather than the escaped text because
                    // ColorModifiedLine escapes each character itself.
                    code[line] = Html.Span(_ModifyBgColor, ColorModifiedLine(code[line], GetSymbolChanges(rec), kind));
                    handledLines.Add(line, line);
                    break;
                default:
                    break;
            };
        }

        /// <summary>
        /// Reads SymbolChanges from the record cast as a ModifyRec; a null record gives null.
        /// </summary>
        private static CodeChangeCollection GetSymbolChanges(ChangeRec rec)
        {
            ModifyRec modifyRec = rec as ModifyRec;

            if (rec == null) return null;
            
            return modifyRec.SymbolChanges;
        }

        /// <summary>
        /// Changes the passed array: changed lines become colored markup and every other line is
        /// escaped, then all lines are joined. handledLines keeps a colored line from being escaped
        /// a second time.
        /// </summary>
        private static string GetReport(string[] code, CodeChangeCollection changes, ReportKind reportKind)
        {
            if (IsNullOrEmpty(code))
                return String.Empty;
            
            Hashtable handledLines = new Hashtable();

            foreach(ChangeRec rec in changes)
                    ColorLine(code, rec, reportKind, handledLines); 
            
            for (int i = 0; i < code.Length; i ++)
                if (!handledLines.ContainsKey(i)) code[i] = FormatHtmlText(code[i]);
                
            return GetReport(code);
        }
        
        private static string GetSrcReport(string[] code, CodeChangeCollection changes)
        {
            return GetReport(code, changes, ReportKind.Source);
        }
        
        private static string GetDestReport(string[] code, CodeChangeCollection changes)
        {
            return GetReport(code, changes, ReportKind.Destination);
        }
        
        private static int GetMaxLineLength(string[] lines)
        {
            if (IsNullOrEmpty(lines))
                return 0;
            
            int result = 0;

            foreach(string line in lines)
            {
                if (line != null && line.Length > result)
                    result = line.Length;
            }   
                
            
            return result;
        }
        
        private static string FormatWhitespace(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            System.Text.StringBuilder sb = new System.Text.StringBuilder(text);
            
            sb.Replace("\u00b7", "&middot;"); 
            sb.Replace("\u2192", "&rarr;");
            
            return sb.ToString();
        }
        
        private static string GetHTMLReport(string src, string dest, CodeChangeCollection changes)
        {
            if (IsNullOrEmpty(changes)) 
                return String.Empty;
            
            string[] srcLines = StringHelper.SplitLines(src, true);
            string[] destLines = StringHelper.SplitLines(dest, true);

            int maxLineLength = GetMaxLineLength(srcLines) + GetMaxLineLength(destLines);
            string leftLineNumbers = Html.Pre(GetLineNumbers(srcLines));
            // After wrapping, FormatWhitespace turns middle-dot and right-arrow characters into
            // the named HTML entities.
            string leftCode = FormatWhitespace(Html.Pre(GetSrcReport(srcLines, changes)));
            string rightLineNumbers = Html.Pre(GetLineNumbers(destLines));
            string rightCode = FormatWhitespace(Html.Pre(GetDestReport(destLines, changes)));
            int rowIndex = 0;
            StringBuilder builder = new StringBuilder();
            
            if (maxLineLength > INT_MaxLineLength)
            {
                builder.Append(Html.TableStart());
                builder.Append(Html.HeaderRow("N", "Expected:"));
                builder.Append(Html.Row(ref rowIndex, leftLineNumbers, leftCode));
                builder.Append(Html.TableEnd());
                builder.Append(Html.br());
                builder.Append(Html.br());

                rowIndex = 0;

                builder.Append(Html.TableStart());
                builder.Append(Html.HeaderRow("N", "But was:"));
                builder.Append(Html.Row(ref rowIndex, rightLineNumbers, rightCode));
                builder.Append(Html.TableEnd());
            }
            else
            {
                builder.Append(Html.TableStart());
                builder.Append(Html.HeaderRow("N", "Expected:", "", "N", "But was:"));
                builder.Append(Html.Row(ref rowIndex, leftLineNumbers, leftCode, "*", rightLineNumbers, rightCode));
                builder.Append(Html.TableEnd());
            }
            
            return builder.ToString();
        }
        
        /// <summary>
        /// The comparer is set to SpaceConsideringMode.ConsiderSpaces before the changes are
        /// computed, and processModifiedChanges is passed straight to GetChanges.
        /// </summary>
        private static CodeChangeCollection GetChanges(string src, string dest, bool processModifiedChanges)
        {
            CodeComparer comparer = new CodeComparer();
            comparer.SpaceConsideringMode = SpaceConsideringMode.ConsiderSpaces;
            CodeChangeCollection changes = comparer.GetChanges(src, dest, processModifiedChanges);

            return changes;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Computes the changes with processModifiedChanges set to false.
        /// </summary>
        public static string GetHTMLReport(string srcCode, string destCode)
        {
            return ComparisonReportHelper.GetHTMLReport(srcCode, destCode, false);
        }
        
        public static string GetHTMLReport(string srcCode, string destCode, bool processModifiedChanges)
        {
            CodeChangeCollection changes = ComparisonReportHelper.GetChanges(srcCode, destCode, processModifiedChanges);
            
            return ComparisonReportHelper.GetHTMLReport(srcCode, destCode, changes);
        }
        
        #endregion
    }
}
