using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using HtmlElement = DevExpress.CodeRush.StructuralParser.HtmlElement;

namespace CR_TableSizeUI
{
    /// <summary>
    /// Moves the selection from the cell of an HTML table at the caret to the next or the previous cell of the same
    /// table (row by row, in the order the cells are written) and shows which cell it is in a hint, up until it is
    /// closed. A cell is a td or th element, or a server control's table cell; its content is selected: the value of
    /// its Text attribute where it has one, else what stands between its tags.
    /// </summary>
    public static class CellNavigation
    {
        const string TextAttributeName = "Text";
        static MessageHintBase _CellToolTip;

        static string LocalName(HtmlElement element)
        {
            string name = element.Name ?? string.Empty;
            return name.Substring(name.LastIndexOf(':') + 1);
        }
        static bool NameIs(HtmlElement element, params string[] names)
        {
            string name = LocalName(element);
            foreach (string candidate in names)
                if (string.Equals(name, candidate, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }
        static bool IsCell(HtmlElement element)
        {
            return element != null && NameIs(element, "td", "th", "TableCell", "TableHeaderCell");
        }
        static bool IsRow(HtmlElement element)
        {
            return element != null && NameIs(element, "tr", "TableRow", "TableHeaderRow", "TableFooterRow");
        }
        static bool IsTable(HtmlElement element)
        {
            return element != null && NameIs(element, "table", "Table");
        }
        static HtmlElement GetParent(LanguageElement element, Predicate<HtmlElement> match)
        {
            for (LanguageElement current = element; current != null; current = current.Parent)
            {
                HtmlElement html = current as HtmlElement;
                if (html != null && match(html))
                    return html;
            }
            return null;
        }

        /// <summary>The elements of the table that match, in the order they are written; nested tables are left out.</summary>
        static void Collect(LanguageElement parent, Predicate<HtmlElement> match, List<HtmlElement> result)
        {
            for (int i = 0; i < parent.NodeCount; i++)
            {
                HtmlElement child = parent.Nodes[i] as HtmlElement;
                if (child == null || IsTable(child))
                    continue;
                if (match(child))
                    result.Add(child);
                Collect(child, match, result);
            }
        }
        static List<HtmlElement> GetAll(HtmlElement table, Predicate<HtmlElement> match)
        {
            List<HtmlElement> result = new List<HtmlElement>();
            if (table != null)
                Collect(table, match, result);
            return result;
        }

        /// <summary>The range of the cell's content: its Text attribute's value, else what stands between its tags.</summary>
        static SourceRange GetContentRange(HtmlElement cell)
        {
            HtmlAttribute attribute = cell.Attributes[TextAttributeName];
            if (attribute != null)
                return attribute.ValueRange;
            return cell.InnerRange;
        }

        static void ShowCellToolTip(HtmlElement table, HtmlElement cell)
        {
            CloseCellToolTip();
            HtmlElement row = GetParent(cell, IsRow);
            int rowNumber = GetAll(table, IsRow).IndexOf(row) + 1;
            int columnNumber = row != null ? GetAll(row, IsCell).IndexOf(cell) + 1 : GetAll(table, IsCell).IndexOf(cell) + 1;
            string text = rowNumber > 0 ? string.Format("Row {0}, column {1}", rowNumber, columnNumber) : string.Format("Cell {0}", columnNumber);
            _CellToolTip = CodeRush.BigHint.ShowAtCaret("Cell Navigation", text);
        }

        static void MoveToCell(int step)
        {
            HtmlElement cell = GetActiveCell();
            if (cell == null)
                return;
            HtmlElement table = GetParent(cell.Parent, IsTable);
            List<HtmlElement> cells = GetAll(table, IsCell);
            int index = cells.IndexOf(cell) + step;
            if (index < 0 || index >= cells.Count)
                return;
            HtmlElement target = cells[index];
            SourceRange content = GetContentRange(target);
            if (content.IsEmpty)
                return;
            CodeRush.Selection.SelectRange(content.Start, content.End);
            ShowCellToolTip(table, target);
        }

        /// <summary>The table cell that holds the caret in the active document, or null.</summary>
        public static HtmlElement GetActiveCell()
        {
            return GetParent(CodeRush.Source.Active, IsCell);
        }

        public static void MoveToNextCell()
        {
            MoveToCell(1);
        }

        public static void MoveToPreviousCell()
        {
            MoveToCell(-1);
        }

        /// <summary>Whether the hint of the last cell moved to is shown.</summary>
        public static bool CellToolTipIsUp
        {
            get { return _CellToolTip != null && !_CellToolTip.IsDisposed && _CellToolTip.Visible; }
        }

        public static void CloseCellToolTip()
        {
            if (_CellToolTip == null)
                return;
            if (!_CellToolTip.IsDisposed)
                _CellToolTip.Hide();
            _CellToolTip = null;
        }
    }
}
