/*
 * Shows the Extract Method preview legend as a small table: a header on top, then four rows whose
 * name and count columns share one width each. Layout sizes the columns from the rows whose Count
 * is positive, and widens the name column when the header needs more room. It then runs the base
 * layout and stacks the header and those rows from top to bottom with a fixed gap, skipping rows
 * with nothing to show. The background is a white rectangle with a light border. Callers fill the
 * rows through the four read-only properties before layout.
 */
using System;
using System.Drawing;

using DevExpress.CodeRush.Core;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_Extractions
{
    /// <summary>
    /// HintSurface for the Extract Method preview hints
    /// </summary>
    public class ExtractMethodHintLegend : HintSurface
    {
        /// <summary>
        /// Vertical gap in pixels added after each stacked object.
        /// </summary>
        private const int INT_RowMargin = 4;

        private Color _BorderColor = Color.FromArgb(233, 232, 215);
        private HintHeaderText _Header;
        private ExtractMethodHintRow _Input;
        private ExtractMethodHintRow _Reference;
        private ExtractMethodHintRow _Output;
        private ExtractMethodHintRow _Return;

        public ExtractMethodHintLegend()
        {
            InitializeRows();
        }

        private void InitializeRows()
        {
            _Header = new HintHeaderText(ExtractMethod.Parameter, ExtractMethod.Count);
            _Input = new ExtractMethodHintRow();
            _Reference = new ExtractMethodHintRow();
            _Output = new ExtractMethodHintRow();
            _Return = new ExtractMethodHintRow();


            // Header always goes first
            Add(_Header);

            // The order of these Add calls is the top-to-bottom order of the rows.
            Add(_Input);
            Add(_Reference);
            Add(_Output);
            Add(_Return);
        }

        /// <summary>
        /// Returns the object at index i only when it is an ExtractMethodHintRow with a positive
        /// Count; the header and empty rows give null, so column sizing and row stacking pass over
        /// them.
        /// </summary>
        private ExtractMethodHintRow GetValidRow(int i)
        {
            if (Objects[i] is ExtractMethodHintRow)
            {
                ExtractMethodHintRow row = (ExtractMethodHintRow) Objects[i];
                if (row.Count > 0)
                    return row;
                return null;
            }
            else
            {
                return null;
                
            }
        }


        private void SetColumnWidths(int nameWidth, int countWidth)
        {
            // The header spans both columns; rows with no entries keep whatever widths they had
            // before.
            _Header.Width = nameWidth + countWidth;
            for (int i = 0; i < ObjectCount; ++i)
            {
                ExtractMethodHintRow row = GetValidRow(i);
                if (row != null)
                {
                    row.NameWidth = nameWidth;
                    row.CountWidth = countWidth;
                }
            }
        }

        private void GetMaxWidths(System.Drawing.Graphics g, out int maxNameWidth, out int maxCountWidth)
        {
            maxNameWidth = 0;
            maxCountWidth = 0;
            for (int i = 0; i < ObjectCount; ++i)
            {
                ExtractMethodHintRow row = GetValidRow(i);
                if (row != null)
                {
                    int curNameWidth = row.GetDefaultNameColSize(g).Width;
                    int curCountWidth = row.GetDefaultCountColSize(g).Width;
                    maxNameWidth =   Math.Max(maxNameWidth,   curNameWidth);
                    maxCountWidth = Math.Max(maxCountWidth, curCountWidth);
                }
            }

            // If the header is wider than both columns together, the difference goes to the name
            // column: names 50, counts 20 and a header of 90 give a name width of 70, so the table
            // is exactly as wide as the header.
            int maxTotalWidth = maxNameWidth + maxCountWidth;
            Size desiredHeaderSize = _Header.GetDefaultSize(g);
            if (desiredHeaderSize.Width > maxTotalWidth)
                maxNameWidth = maxNameWidth + (desiredHeaderSize.Width - maxTotalWidth);
        }

        private void LayoutColumns(System.Drawing.Graphics g)
        {
            int nameColWidth;
            int countColWidth;
            GetMaxWidths(g, out nameColWidth, out countColWidth);

            SetColumnWidths(nameColWidth, countColWidth);
        }

        private void LayoutRows()
        {
            Point startLocation = new Point(0, 0);
            for (int i = 0; i < ObjectCount; ++i)
            {
                HintObject obj = Objects[i];

                int curHeight;

                if (obj is ExtractMethodHintRow)
                {

                    ExtractMethodHintRow row = GetValidRow(i);
                    if (row == null)
                        continue;

                    row.Location = startLocation;

                    curHeight = row.Height;
                }
                else
                {
                    obj.Location = startLocation;
                    curHeight = obj.Height;
                }

                // Each placed object's height plus the margin moves the next one down, so skipped
                // empty rows leave no gap.
                startLocation.Offset(0, curHeight);
                startLocation.Offset(0, INT_RowMargin);
            }

            // Fix extra margin on last row
            if (ObjectCount > 0)
                Objects[ObjectCount - 1].Height += INT_RowMargin;
        }

        public override void Layout(System.Drawing.Graphics g)
        {
            // Columns are sized before base.Layout because HintHeaderText.Layout sets its Width
            // only when it is not positive, so the width set here is kept.
            LayoutColumns(g);
            base.Layout(g);
            // Rows are placed after the base layout so the heights used for stacking are the ones
            // it produced.
            LayoutRows();

            Rectangle bounds = GetMaxBounds();
            bounds.Height += 1;
            Bounds = bounds;

        }

        protected override void RenderBackground(System.Drawing.Graphics g)
        {
            base.RenderBackground(g);

            // DrawRectangle paints its outline out to x + width and y + height, so the rectangle
            // is two pixels smaller than the surface to keep the border inside it.
            Rectangle rctBounds = new Rectangle(0, 0, Width - 2, Height - 2);
            g.FillRectangle(Brushes.White, rctBounds);

            Pen borderPen = new Pen(_BorderColor);
            g.DrawRectangle(borderPen, rctBounds);

            borderPen.Dispose();
        }

        /// <summary>
        /// Each property returns the same row instance added in InitializeRows, so whatever a
        /// caller puts in it shows up in the legend.
        /// </summary>
        public ExtractMethodHintRow Input
        {
            get { return _Input; }
        }

        public ExtractMethodHintRow Reference
        {
            get { return _Reference; }
        }

        public ExtractMethodHintRow Output
        {
            get { return _Output; }
        }

        public ExtractMethodHintRow Return
        {
            get { return _Return; }
        }

    }
}
