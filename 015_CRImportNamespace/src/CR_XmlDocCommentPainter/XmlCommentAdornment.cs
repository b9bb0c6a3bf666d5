/*
 * Paints a text-view adornment that covers a range of XML doc comment lines with a table of rows
 * on a solid background. Render computes the frame geometry and fills a rectangle that reaches
 * left into the gutter. It then lays the rows out in a rectangle that starts at the frame's
 * top-left and is as wide as the view width. Rows get heights in proportion to their text length,
 * are shrunk if they overflow and are bottom-aligned if they fall short, and an icon column and
 * border lines frame them. SetClipRegions reports the same fill rectangle that the background
 * uses.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Platform;

namespace CR_XmlDocCommentPainter
{
    public class XmlCommentAdornment : VisualObjectAdornment
    {
        /// <summary>
        /// Delegates to the full constructor with an empty feature name.
        /// </summary>
        public XmlCommentAdornment(IElementFrame binding, DocCommentRowCollection rows, double gutterWidth,
                                   double displayWidth, double viewWidth)
            : this("", binding, rows, gutterWidth, displayWidth, viewWidth)
        {
        }

        public XmlCommentAdornment(string feature, IElementFrame binding, DocCommentRowCollection rows,
                                   double gutterWidth, double displayWidth, double viewWidth)
            : base(feature, binding)
        {
            _Rows = rows;
            _GutterWidth = gutterWidth;
            _DisplayWidth = displayWidth;
            _ViewWidth = viewWidth;
            // Every row gets a fixed weight of 10 characters on top of its text length when the
            // available height is shared out, so short rows still get some height.
            _BaseDetailCharCount = 10;
            // Right edge up to which leftover space beside the table is blanked with the
            // background color.
            _VisibleDisplayWidth = 1000;
            _BackgroundColor = (Color)PlatformEngine.Convert<System.Drawing.Color>(CodeRush.VSSettings.BackgroundColor);
        }

        /// <summary>
        /// Lays out and paints the rows inside rect, and does nothing for a null surface, a null
        /// collection or an empty rect. Each row's Paint moves the shared top down through its ref
        /// parameter, which stacks the rows.
        /// </summary>
        public void DrawRows(IDrawingSurface context, Rect rect, DocCommentRowCollection rows)
        {
            if ((context == null) || (rect.IsEmpty) || (rows == null))
                return;

            double totalHeight = 0;
            double nameWidth = 0;
            double detailWidth = 0;
            double totalLength = 0;
            // First pass: measures every name to find the widest one, and sums each row's weight
            // (base count plus text length) for sharing out height.
            foreach (DocCommentRow row in rows)
            {
                row.GetNameDimensions(context);
                totalLength += _BaseDetailCharCount + row.FullText.Length;
                double rowNameWidth = row.NameWidth;
                if (rowNameWidth > nameWidth)
                    nameWidth = rowNameWidth;
            }
            // The name column gets its margin on both sides, and detail text starts after the icon
            // column, a one-unit separator and the name column.
            nameWidth = nameWidth + 2 * rows.Setting.NameLeftRightMargin;
            double detailLeft = rows.Setting.IconColumnWidth + 1 + nameWidth;
            double rectWidth = rect.Width;
            double rectHeight = rect.Height - rows.Setting.TopTextMargin - rows.Setting.BottomTextMargin;

            foreach (DocCommentRow row in rows)
            {
                // Each row's target detail height is its weighted share of the height left after
                // the text margins. For example, text lengths 10 and 30 give weights 20 and 40 out
                // of 60, so a usable height of 90 gives targets 30 and 60.
                row.TargetDetailHeight = (int)Math.Round(((float)(_BaseDetailCharCount + row.FullText.Length) * rectHeight / totalLength));
                row.GetDetailDimensions(context, rectWidth);
                totalHeight += row.IdealHeight;
                int rowDetailWidth = row.DetailWidth;
                if (rowDetailWidth > detailWidth)
                    detailWidth = rowDetailWidth;
            }

            // If the measured ideal heights overflow the full rect, every target is shrunk by the
            // same ratio, rounded down, and the rows are measured again.
            if (totalHeight > rect.Height)
            {
                double factor = (float)rect.Height/totalHeight;
                totalHeight = 0;
                detailWidth = 0;
                foreach (DocCommentRow row in rows)
                {
                    row.TargetDetailHeight = (int)Math.Floor(row.TargetDetailHeight * factor);
                    row.GetDetailDimensions(context, rectWidth);
                    totalHeight += row.IdealHeight;
                    int rowDetailWidth = row.DetailWidth;
                    if (rowDetailWidth > detailWidth)
                        detailWidth = rowDetailWidth;
                }
            }

            // If the rows still overflow after remeasuring, each row is scaled down to fit and the
            // same ratio is passed to Paint. Otherwise yFactor is 0 and rows keep their ideal
            // heights.
            float yFactor = (totalHeight > rect.Height && totalHeight != 0) ? (float)(rect.Height / totalHeight) : 0;
            if (yFactor > 0)
            {
                foreach (DocCommentRow row in rows)
                    row.ScaleHeight(yFactor);
            }
            
            double left = rect.Left;
            double top = rect.Top;
            double detailLeftMargin = left + detailLeft;
            double detailRight = detailLeftMargin + detailWidth;
            bool topRow = true;
            double bottomVertical = top + rect.Height;
            double topVertical = top;
            // Rows shorter than the rect are bottom-aligned: top moves down by the spare height,
            // and that spare height becomes the empty band above the table.
            if (totalHeight < rect.Height)
                top += (rect.Height - totalHeight);
            double bottomHorizontal = top;
            double topHorizontal = bottomHorizontal;
            double verticalHeight = topHorizontal - topVertical;
            double bottomVert = bottomVertical - topHorizontal;
            // The icon column runs from the table's top to the rect bottom, with a separator line
            // drawn at its right edge.
            Rect rcIconColumn = new Rect(rect.Left, topHorizontal, rows.Setting.IconColumnWidth, bottomVert + 1);
            Color iconColor = (Color)PlatformEngine.Convert<System.Drawing.Color>(rows.Setting.IconGradientStartColor);
            context.DrawRectangle(_BackgroundColor, iconColor, null, rcIconColumn);

            double iconLeft = rect.Left + rows.Setting.IconColumnWidth;
            context.DrawLine(_BackgroundColor, new Point(iconLeft, topHorizontal), new Point(iconLeft, bottomVertical + 1));

            // Each row is told whether it is first, middle, last or the only row, and topRow
            // alternates from row to row.
            RowPosition rowPosition = RowPosition.First;
            for (int i = 0; i < rows.Count; i++)
            {
                if (i == rows.Count - 1)
                {
                    if (rowPosition == RowPosition.First)
                        rowPosition = RowPosition.Only;
                    else
                        rowPosition = RowPosition.Last;
                }
                rows[i].Paint(context, _BackgroundColor, left, ref top, detailRight, bottomVertical, nameWidth, topRow, rowPosition, yFactor);
                topRow = !topRow;
                rowPosition = RowPosition.Middle;
            }
            Color detailLineColor = (Color)PlatformEngine.Convert<System.Drawing.Color>(rows.Setting.DetailLineColor);
            // Draws border lines along the top and bottom of the detail area and down its right
            // edge.
            context.DrawLine(detailLineColor, new Point(detailLeftMargin, topHorizontal + 1), new Point(detailRight, topHorizontal + 1));
            context.DrawLine(detailLineColor, new Point(detailLeftMargin, bottomVertical), new Point(detailRight, bottomVertical));
            context.DrawLine(detailLineColor, new Point(detailRight, topHorizontal), new Point(detailRight, bottomVertical));
            // Fills with the background color the strip right of the detail area up to the visible
            // width, and the band above bottom-aligned rows.
            if ((detailRight < _VisibleDisplayWidth) || (topHorizontal > topVertical))
            {
                if (detailRight < _VisibleDisplayWidth)
                    context.DrawRectangle(_BackgroundColor, _BackgroundColor, new Rect(detailRight + 1, topVertical, _VisibleDisplayWidth - detailRight, rect.Height + 1));
                if (topHorizontal > topVertical)
                    context.DrawRectangle(_BackgroundColor, _BackgroundColor, new Rect(left, topVertical, _VisibleDisplayWidth - left, verticalHeight));
            }
        }

        private void DrawRows(IDrawingSurface context, ElementFrameGeometry geometry)
        {
            Rect start = geometry.StartRect;
            Rect end = geometry.EndRect;
            // The row area starts at the frame's top-left, spans the view width given at
            // construction and runs from the first line's top to the last line's bottom.
            Rect rect = new Rect(start.Left, start.Top, _ViewWidth, (end.Bottom - start.Top));
            DrawRows(context, rect, _Rows);
        }

        private void DrawBackground(IDrawingSurface context, ElementFrameGeometry geometry)
        {
            if (context == null || geometry == null)
                return;
            Rect rect = CalculateFillRect(geometry);
            context.DrawRectangle(_BackgroundColor, _BackgroundColor, rect);
        }
        
        private Rect CalculateFillRect(ElementFrameGeometry geometry)
        {
            Rect start = geometry.StartRect;
            Rect end = geometry.EndRect;
            // Extends left by the gutter width and spans the display width plus the gutter, so the
            // fill also covers the indentation before the comment.
            Rect rect = new Rect(start.Left - _GutterWidth, start.Top, _DisplayWidth + _GutterWidth, end.Bottom - start.Top);
            return rect;
        }

        public override void Render(IDrawingSurface context)
        {
            ElementFrameGeometry geometry = CalculateGeometry();
            geometry = geometry.ToLocation();
            DrawBackground(context, geometry);
            DrawRows(context, geometry);
        }

        public override void SetClipRegions(IClipRegionValidator validator)
        {
            // Uses the same fill rectangle as the background, but computed from the geometry
            // without the ToLocation conversion that Render applies.
            ElementFrameGeometry geometry = CalculateGeometry();
            Rect rect = CalculateFillRect(geometry);
            validator.ValidateRectangle(rect);
        }
        
        private DocCommentRowCollection _Rows;
        private double _GutterWidth;
        private double _DisplayWidth;
        private double _ViewWidth;
        private Color _BackgroundColor;
        private int _BaseDetailCharCount;
        private int _VisibleDisplayWidth;
    }
}
