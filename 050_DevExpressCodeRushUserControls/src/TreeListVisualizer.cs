/*
 * Custom-paints a DevExpress TreeList whose nodes carry INodeInfo objects, drawing each node by
 * its NodeType with fonts, colors and heights taken from a shared DrawingSettings. Start attaches
 * draw, height, expand/collapse, scroll and resize handlers to one list; Stop detaches them. Cell
 * painting goes from DrawNodeCell to a per-type painter, then to DrawNode or PaintReference, and
 * finally to DrawSummary. After expand and collapse the first column is widened to fit the widest
 * laid-out row straight away. Resize and scroll events instead restart a 900 ms timer that does
 * the same work later. The cached space width and the selection rectangle are static, so every
 * instance shares them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections;

using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.StructuralParser;

using IO = System.IO;

namespace DevExpress.CodeRush.UserControls
{
    /// <summary>
    /// Custom painter for the TreeList control.
    /// </summary>
    public class TreeListVisualizer
    {
        /// <summary>
        /// Horizontal gap in pixels between a node's text and its parenthesized summary, and the
        /// left offset used by the Graphics-based DrawSummary overload.
        /// </summary>
        const int INT_SummarySpacing = 5;

        const int INT_IconSpace = 2;
        /// <summary>
        /// Side length of node icons: images are drawn as a square of this size, centered in their
        /// target. The selection rectangle is also extended left by this amount.
        /// </summary>
        const int INT_IconSide = 16;

        /// <summary>
        /// Supplies the background and foreground colors used directly here, and is also the source
        /// DrawingSettings is built from.
        /// </summary>
        IFontSettingsProvider _FontSettings;
        /// <summary>
        /// Created lazily by the NeedToCalculateColumnWidth setter; while enabled, a column-width
        /// recalculation is pending.
        /// </summary>
        System.Windows.Forms.Timer _TmrCalculateColumnWidth;
        /// <summary>
        /// Fonts, colors and node heights read by every paint and height handler; built once in the
        /// constructor.
        /// </summary>
        DrawingSettings _DrawingSettings;
        /// <summary>
        /// List currently driven by this visualizer; set by Start and cleared by Stop. Handlers and
        /// the timer tick check it for null.
        /// </summary>
        DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList _List;
        /// <summary>
        /// Column whose Width CalculateColumnWidth assigns; when null the width is computed but not
        /// applied.
        /// </summary>
        TreeListColumn _Column;

        /// <summary>
        /// Pixel width of one space in the editor font, measured on the first reference paint and
        /// reused after that. Start resets it to 0 so it is measured again.
        /// </summary>
        static int _SpaceWidth = 0;
        /// <summary>
        /// Set while painting a selected node's cell to the cell bounds, widened left by the icon
        /// side and expanded by one pixel at the top.
        /// </summary>
        static Rectangle _SelectionRect = Rectangle.Empty;

        /// <summary>
        /// Creates a new <see cref="TreeListVisualizer"/> instance using the default <see cref="DefaultFontSettingsProvider"/> instance.
        /// </summary>
        public TreeListVisualizer() : this(new DefaultFontSettingsProvider())
        { }
        /// <summary>
        /// Creates a new <see cref="TreeListVisualizer"/> instance passing the given <see cref="IFontSettingsProvider"/> to it.
        /// </summary>
        /// <param name="fontSettings">A <see cref="IFontSettingsProvider"/> that is used to get the base font settings from.</param>
        public TreeListVisualizer(IFontSettingsProvider fontSettings)
        {
            _FontSettings = fontSettings;
            // Built from the same provider so fonts and colors follow its settings.
            _DrawingSettings = new DrawingSettings(_FontSettings);
        }
        #region Private methods
        /// <summary>
        /// Attaches all handlers to the list; a null list is ignored. It must stay in step with
        /// UnsubscribeEvents, or handlers stay attached to an old list.
        /// </summary>
        void SubscribeEvents(TreeList list)
        {
            if (list == null)
                return;
            list.CustomDrawNodeIndicator += new CustomDrawNodeIndicatorEventHandler(list_CustomDrawNodeIndicator);
            list.TopVisibleNodeIndexChanged += new EventHandler(list_TopVisibleNodeIndexChanged);
            list.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(list_CustomDrawNodeCell);
            list.AfterCollapse += new NodeEventHandler(list_AfterCollapse);
            // Expanding is routed to the collapse handler because both change which rows are
            // visible and so the needed column width.
            list.AfterExpand += new NodeEventHandler(list_AfterCollapse);
            list.CustomDrawNodeImages += new CustomDrawNodeImagesEventHandler(list_CustomDrawNodeImages);
            list.CustomDrawNodeButton += new CustomDrawNodeButtonEventHandler(list_CustomDrawNodeButton);
            list.CustomDrawEmptyArea += new CustomDrawEmptyAreaEventHandler(list_CustomDrawEmptyArea);
            list.CalcNodeHeight += new CalcNodeHeightEventHandler(list_CalcNodeHeight);
            list.SizeChanged += new EventHandler(list_SizeChanged);
        }
        /// <summary>
        /// Removal with fresh delegate instances works because delegates compare equal when target
        /// and method match. A null list is ignored.
        /// </summary>
        void UnsubscribeEvents(TreeList list)
        {
            if (list == null)
                return;
            list.CustomDrawNodeIndicator -= new CustomDrawNodeIndicatorEventHandler(list_CustomDrawNodeIndicator);
            list.TopVisibleNodeIndexChanged -= new EventHandler(list_TopVisibleNodeIndexChanged);
            list.CustomDrawNodeCell -= new CustomDrawNodeCellEventHandler(list_CustomDrawNodeCell);
            list.AfterCollapse -= new NodeEventHandler(list_AfterCollapse);
            list.AfterExpand -= new NodeEventHandler(list_AfterCollapse);
            list.CustomDrawNodeImages -= new CustomDrawNodeImagesEventHandler(list_CustomDrawNodeImages);
            list.CustomDrawNodeButton -= new CustomDrawNodeButtonEventHandler(list_CustomDrawNodeButton);
            list.CustomDrawEmptyArea -= new CustomDrawEmptyAreaEventHandler(list_CustomDrawEmptyArea);
            list.CalcNodeHeight -= new CalcNodeHeightEventHandler(list_CalcNodeHeight);
            list.SizeChanged -= new EventHandler(list_SizeChanged);
        }
        /// <summary>
        /// Column-width timer with a 900 ms interval, returned disabled; the
        /// NeedToCalculateColumnWidth setter enables it.
        /// </summary>
        System.Windows.Forms.Timer RecreateCalculateColumnWidthTimer()
        {
            return RecreateTimer(new EventHandler(tmrCalculateColumnWidth_Tick), 900);
        }
        /// <summary>
        /// Returns a disabled timer with the handler already attached; the caller decides when to
        /// enable it.
        /// </summary>
        System.Windows.Forms.Timer RecreateTimer(EventHandler tickHandler, int interval)
        {
            System.Windows.Forms.Timer ret = new System.Windows.Forms.Timer();
            ret.Enabled = false;
            ret.Interval = interval;
            ret.Tick += tickHandler;
            return ret;
        }
        /// <summary>
        /// Clears the whole cell with the appearance's back brush, so text is always drawn over a
        /// fresh background.
        /// </summary>
        void PaintBackground(CustomDrawNodeCellEventArgs e)
        {
            e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), e.Bounds);
        }
        /// <summary>
        /// Emphasis coordinates are offsets from the cell's left edge, and the rectangle spans the
        /// full cell height. With Bounds.Left 100, start 10 and end 40, the rectangle is x 110,
        /// width 30.
        /// </summary>
        void DrawBorder(CustomDrawNodeCellEventArgs e, int emphasisStartX, int emphasisEndX)
        {
            Pen pen = SyntaxPainter.GetBorderPen();
            int width = emphasisEndX - emphasisStartX;
            int x = e.Bounds.Left + emphasisStartX;
            int y = e.Bounds.Top;
            Rectangle rect = new Rectangle(x, y, width, e.Bounds.Height);
            e.Graphics.DrawRectangle(pen, rect);
        }
        /// <summary>
        /// Paints a wavy underline beneath the given text.
        /// </summary>
        /// <param name="graphics">A <see cref="System.Drawing.Graphics"/> object that is used to paint.</param>
        /// <param name="rect">The <see cref="System.Drawing.Rectangle"/> to paint the wavy underline inside.</param>
        /// <param name="color">The <see cref="System.Drawing.Color"/> to use for the underline color.</param>
        /// <param name="width">The width of the underline (in pixels).</param>
        void WavyUnderline(Graphics graphics, Rectangle rect, Color color, int width)
        {
            using (Pen aPen = new Pen(color, (float)width))
            {
                int startX = rect.Left;
                int endX = rect.Right;
                int y = rect.Bottom;
                // Spans wider than 4 px get a zigzag with a 4 px period and 2 px amplitude. For
                // startX 0 and endX 10, x takes 0, 4 and 8, giving points at x 0, 2, 4, 6, 8, 10
                // alternating between y-1 and y-3. Narrower spans get a straight line at y-1.
                if (endX - startX > 4)
                {
                    ArrayList list = new ArrayList();
                    for (int x = startX; x <= endX - 2; x += 4)
                    {
                        list.Add(new Point(x, y - 1));
                        list.Add(new Point(x + 2, y - 3));
                    }
                    // DrawLines needs a Point array, so the ArrayList is converted by element
                    // type.
                    Point[] points = (Point[])list.ToArray(typeof(Point));
                    graphics.DrawLines(aPen, points);
                }
                else
                {
                    graphics.DrawLine(aPen, startX, y - 1, endX, y - 1);
                }
            }
        }
        /// <summary>
        /// Builds the emphasis rectangle the same way as DrawBorder, then draws a 1 px wavy line
        /// along the bottom of the cell in the given color.
        /// </summary>
        void DrawWavyUnderline(CustomDrawNodeCellEventArgs e, int emphasisStartX, int emphasisEndX, Color color)
        {
            Pen pen = SyntaxPainter.GetBorderPen();
            int width = emphasisEndX - emphasisStartX;
            int x = e.Bounds.Left + emphasisStartX;
            int y = e.Bounds.Top;
            Rectangle rect = new Rectangle(x, y, width, e.Bounds.Height);
            WavyUnderline(e.Graphics, rect, color, 1);
        }
        /// <summary>
        /// Color.Magenta means "no emphasis color": in that case a null brush is passed to
        /// SyntaxPainter. Any brush created here is disposed once painting is done.
        /// </summary>
        void PaintBackground(Graphics gr, Rectangle bounds, int emphasisStartX, int emphasisEndX, int leftPixel, Color emphasisColor)
        {
            SolidBrush emphasisBrush = null;
            if (emphasisColor != Color.Magenta)
                emphasisBrush = new SolidBrush(emphasisColor);
            SyntaxPainter.PaintLineBackground(gr, bounds, leftPixel, LineEmphasis.Mixed, emphasisStartX, emphasisEndX, null, emphasisBrush, false, 0);
            if (emphasisBrush != null)
                emphasisBrush.Dispose();
        }
        /// <summary>
        /// Places "(summary)" right after the parent text, measured in the parent's font, plus the
        /// spacing, and bottom-aligns it to the cell. For example, parent text 80.2 px wide is
        /// rounded up to 81, so X is Bounds.X + 86 and Y is Bounds.Bottom minus the summary's
        /// height. A null summary draws nothing.
        /// </summary>
        void DrawSummary(CustomDrawNodeCellEventArgs e, string parentText, string summary, Font parentFont, DrawingSettings settings)
        {
            if (summary == null)
                return;
            summary = string.Format("({0})", summary);
            int firstWidth = (int)(Math.Ceiling(e.Graphics.MeasureString(parentText, parentFont, int.MaxValue).Width));
            int lastHeight = (int)(Math.Ceiling(e.Graphics.MeasureString(summary, settings.SummaryFont, int.MaxValue).Height));
            SolidBrush summaryBrush = new SolidBrush(settings.SummaryColor);
            e.Graphics.DrawString(summary, settings.SummaryFont, summaryBrush, e.Bounds.X + firstWidth + INT_SummarySpacing, e.Bounds.Bottom - lastHeight);
            summaryBrush.Dispose();
        }
        /// <summary>
        /// Draws "(summary)" at the top-left of the bounds, shifted right by the spacing, with no
        /// measuring. A null summary draws nothing.
        /// </summary>
        void DrawSummary(Graphics gr, Rectangle bounds, string summary, DrawingSettings settings)
        {
            if (summary == null)
                return;
            summary = string.Format("({0})", summary);
            SolidBrush brush = new SolidBrush(settings.SummaryColor);
            gr.DrawString(summary, settings.SummaryFont, brush, bounds.X + INT_SummarySpacing, bounds.Y);
            brush.Dispose();
        }
        /// <summary>
        /// The background is painted even when the text is null. The text is trimmed before
        /// drawing, so the summary position follows the trimmed width. A null or empty summary is
        /// skipped.
        /// </summary>
        void DrawNode(CustomDrawNodeCellEventArgs e, string text, string summary, Font font, Color color, DrawingSettings settings)
        {
            PaintBackground(e);
            if (text == null)
                return;
            text = text.Trim();
            SolidBrush textBrush = new SolidBrush(color);
            e.Graphics.DrawString(text, font, textBrush, e.Bounds);
            textBrush.Dispose();
            if (string.IsNullOrEmpty(summary))
                return;
            DrawSummary(e, text, summary, font, settings);
        }

        /// <summary>
        /// The painters below differ only in which text, font and color they pass to DrawNode.
        /// </summary>
        void PaintProjectNode(CustomDrawNodeCellEventArgs e, DrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
        {
            DrawNode(e, nodeInfo.Text, nodeInfo.GetSummary(node), settings.ProjectFont, settings.ProjectNodeColor, settings);
        }
        /// <summary>
        /// Shows only the file-name part of the node's path text.
        /// </summary>
        void PaintSourceFile(CustomDrawNodeCellEventArgs e, DrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
        {
            DrawNode(e, IO.Path.GetFileName(nodeInfo.Text), nodeInfo.GetSummary(node), settings.SourceFileFont, settings.SourceFileNodeColor, settings);
        }
        void PaintType(CustomDrawNodeCellEventArgs e, DrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
        {
            DrawNode(e, nodeInfo.Text, nodeInfo.GetSummary(node), settings.TypeFont, settings.TypeNodeColor, settings);
        }
        void PaintMember(CustomDrawNodeCellEventArgs e, DrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
        {
            DrawNode(e, nodeInfo.Text, nodeInfo.GetSummary(node), settings.MemberFont, settings.MemberNodeColor, settings);
        }
        void PaintNamespaceNode(CustomDrawNodeCellEventArgs e, DrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
        {
            DrawNode(e, nodeInfo.Text, nodeInfo.GetSummary(node), settings.NamespaceFont, settings.NamespaceNodeColor, settings);
        }
        /// <summary>
        /// Uses the reference-type font with the namespace node color.
        /// </summary>
        void PaintReferenceType(CustomDrawNodeCellEventArgs e, DrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
        {
            DrawNode(e, nodeInfo.Text, nodeInfo.GetSummary(node), settings.ReferenceTypeFont, settings.NamespaceNodeColor, settings);
        }

        /// <summary>
        /// Null arguments yield false. Non-reference nodes always get a summary. A reference node
        /// gets one only when it has no parent, or when its parent is not tagged as a ReferenceType
        /// node.
        /// </summary>
        bool NeedDrawSummary(TreeListNode node, INodeInfo nodeInfo)
        {
            if (node == null || nodeInfo == null)
                return false;
            if (nodeInfo.NodeType != NodeType.Reference)
                return true;
            if (node.ParentNode == null)
                return true;
            INodeInfo parentNodeInfo = node.ParentNode.Tag as INodeInfo;
            return parentNodeInfo == null || parentNodeInfo.NodeType != NodeType.ReferenceType;
        }
        /// <summary>
        /// Draws a code reference line with syntax coloring and an emphasized center region.
        /// Multi-line ranges instead get a measured emphasis and plain text. A null nodeInfo draws
        /// nothing.
        /// </summary>
        void PaintReference(CustomDrawNodeCellEventArgs e, DrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
        {
            if (nodeInfo == null)
                return;
            string languageID = nodeInfo.LanguageID;
            string text = nodeInfo.Text;
            string txtLeft = nodeInfo.LeftText;

            int rightPixel = text.Length; // isn't exact, but it doesn't matter because there's no text to the right of the emphasized region
            // Measured once and cached in the static field; Start resets it.
            if(_SpaceWidth == 0)
                _SpaceWidth = (int)(SyntaxPainter.GetTextWidth(e.Graphics, " ", settings.EditorFont, SyntaxPainter.TabbedFormat));

            TokenCollection tokens = nodeInfo.Tokens;
            
            // Both bounds come from string lengths. For text "foo(bar)" with LeftText "foo(" and
            // RightText ")", leftPixel is 4 and rightEmphasisPixel is 8 - 1 + 1 = 8.
            // GetEmphasisCoordinates turns them into the pixel bounds used by the single-line
            // branch.
            int leftPixel = txtLeft.Length;
            int rightEmphasisPixel = rightPixel - nodeInfo.RightText.Length + 1;
            int emphasisStartX, emphasisEndX;

            SyntaxPainter.GetEmphasisCoordinates(e.Graphics, tokens, text, languageID, leftPixel, rightEmphasisPixel, settings.EditorFont, settings.EditorBoldFont, SyntaxPainter.TabbedFormat, _SpaceWidth, out emphasisStartX, out emphasisEndX);

            Color centerTextColor = nodeInfo.CenterTextColor;
            // The background height is the reference line height from settings, not the cell's
            // height.
            Rectangle bounds = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, settings.ReferenceLineHeight);
            // Always 0, and passed to PaintBackground as its leftPixel argument.
            int xEMpahsisStart = 0;
            // Text has multiple lines
            if (nodeInfo.Range.LineCount > 1)
            {
                // Here the emphasis is found by measuring LeftText and CenterText in the editor
                // font; the token-based coordinates are not used. The whole text is then drawn
                // once in the foreground color.
                int leftTextWidth = (int)System.Math.Ceiling(e.Graphics.MeasureString(nodeInfo.LeftText, settings.EditorFont, int.MaxValue, SyntaxPainter.TabbedFormat).Width);
                int centerTextWidth = (int)System.Math.Ceiling(e.Graphics.MeasureString(nodeInfo.CenterText, settings.EditorFont, int.MaxValue, SyntaxPainter.TabbedFormat).Width);

                PaintBackground(e.Graphics, bounds, leftTextWidth, leftTextWidth + centerTextWidth, xEMpahsisStart, nodeInfo.CenterTextColor);
                SolidBrush textBrush = new SolidBrush(FontSettings.ForegroundColor);
                e.Graphics.DrawString(text, settings.EditorFont, textBrush, e.Bounds.X, e.Bounds.Y, SyntaxPainter.TabbedFormat);
                textBrush.Dispose();
            }
            else
            {
                // Single-line text is painted token by token. The callback sets bold emphasis for
                // every request it receives.
                PaintBackground(e.Graphics, bounds, emphasisStartX, emphasisEndX, xEMpahsisStart, nodeInfo.CenterTextColor);
                SyntaxPainter.PaintForegroundTokens(e.Graphics, e.Bounds, tokens, text, languageID, settings.EditorFont, settings.EditorBoldFont, _SpaceWidth, false, 0, SyntaxPainter.TabbedFormat, new EmphasisCallback((EmphasisCallbackArgs args) =>
                {
                    args.CodeEmphasis = CodeEmphasis.Bold;
                    return CodeEmphasis.Bold;
                }));
            }
            // Drawn last so the summary sits after the full text, measured in the editor font.
            if (NeedDrawSummary(node, nodeInfo))
                DrawSummary(e, text, nodeInfo.GetSummary(node), settings.EditorFont, settings);
        }
        /// <summary>
        /// The bounds shrink by one pixel so DrawRectangle stays inside them. After the fill, a
        /// blended outline covers the full rectangle, and solid edge lines that skip the corners
        /// are drawn over it, so only the corners keep the blended color.
        /// </summary>
        static void DrawButtonBackground(CustomDrawNodeButtonEventArgs e, Color backColor, Color buttonLineColor, Rectangle bounds)
        {
            bounds.Width--; bounds.Height--;
            using (SolidBrush buttonBrush = new SolidBrush(backColor))
                e.Graphics.FillRectangle(buttonBrush, bounds);
            using (Pen aPen = new Pen(ColorServices.BlendColor(buttonLineColor, backColor, (byte)33)))
                e.Graphics.DrawRectangle(aPen, bounds);
            using (Pen aPen = new Pen(buttonLineColor))
            {
                e.Graphics.DrawLine(aPen, bounds.Left + 1, bounds.Top, bounds.Right - 1, bounds.Top);
                e.Graphics.DrawLine(aPen, bounds.Left + 1, bounds.Bottom, bounds.Right - 1, bounds.Bottom);
                e.Graphics.DrawLine(aPen, bounds.Left, bounds.Top + 1, bounds.Left, bounds.Bottom - 1);
                e.Graphics.DrawLine(aPen, bounds.Right, bounds.Top + 1, bounds.Right, bounds.Bottom - 1);
            }
        }
        /// <summary>
        /// Insets 2 px on each side. The horizontal bar is always drawn; the vertical bar only when
        /// the node is collapsed, giving "+". For 9x9 bounds at the origin, the inset rectangle is
        /// (2,2,5,5), middleY is 4 and the bar runs from x 2 to 6.
        /// </summary>
        static void DrawButtonPlusOrMinus(CustomDrawNodeButtonEventArgs e, Color plusMinusLineColor, Rectangle bounds)
        {
            bounds.Inflate(-2, -2);
            int middleY = bounds.Top + (bounds.Height / 2);
            using (Pen aPen = new Pen(plusMinusLineColor))
            {
                e.Graphics.DrawLine(aPen, bounds.Left, middleY, bounds.Right - 1, middleY);
                if (!e.Expanded)
                {
                    int middleX = bounds.Left + (bounds.Width / 2);
                    e.Graphics.DrawLine(aPen, middleX, bounds.Top, middleX, bounds.Bottom - 1);
                }
                aPen.Dispose();
            }
        }
        /// <summary>
        /// Centers a 16x16 square in the target and copies the image's top-left 16x16 pixels using
        /// the settings' transparency attributes. For a 20x24 target at the origin, the icon lands
        /// at (2,4). A null image returns false, so callers leave default painting in place.
        /// </summary>
        bool DrawTransparentImage(Graphics graphics, Image image, Rectangle targetRect, DrawingSettings settings)
        {
            if (image == null)
                return false;
            int y = targetRect.Y + (targetRect.Height - INT_IconSide) / 2;
            int x = targetRect.X + (targetRect.Width - INT_IconSide) / 2;
            Rectangle rect = new Rectangle(x, y, INT_IconSide, INT_IconSide);
            graphics.DrawImage(image, rect, 0, 0, INT_IconSide, INT_IconSide, GraphicsUnit.Pixel, settings.TransparentImageAttributes);
            return true;
        }
        bool DrawTransparentSourceModelIcon(Graphics graphics, Image image, Rectangle targetRect, DrawingSettings settings)
        {
            return DrawTransparentImage(graphics, image, targetRect, settings);
        }
        /// <summary>
        /// Fills the indicator with the background color and draws a 1 px separator on its last
        /// pixel column (Right - 1).
        /// </summary>
        void DrawNodeIndicatorBackground(CustomDrawNodeIndicatorEventArgs e, DrawingSettings settings)
        {
            Rectangle rect = e.Bounds;
            using (SolidBrush aBrush = new SolidBrush(FontSettings.BackgroundColor))
                e.Graphics.FillRectangle(aBrush, rect);
            int pixel = rect.Right - 1;
            using (Pen aPen = new Pen(settings.SeparatorLineColor))
                e.Graphics.DrawLine(aPen, pixel, rect.Top, pixel, rect.Bottom);
        }
        /// <summary>
        /// The shape is defined by fixed design-space points and added as three Bezier segments
        /// from ten points, as AddBeziers needs 3n+1. Doubled control points make the first and
        /// last segments straight lines, and the middle one curves through p4 and p5. A uniform
        /// scale, min(scaleX, scaleY), keeps the aspect ratio.
        /// </summary>
        GraphicsPath GetIndicatorGraphicsPath(Rectangle bounds)
        {
            float width = bounds.Width;
            float height = bounds.Height;
            float originalMinX = 0;
            float originalMaxX = 165.99995f;
            float originalMinY = 0;
            float originalMaxY = 197;
            PointF p1 = new PointF(originalMaxX, 98.59569f);
            PointF p2 = new PointF(originalMinX, originalMaxY);
            PointF p3 = new PointF(originalMinX, originalMinY);
            PointF p4 = new PointF(50.22157f, 150.3839f);
            PointF p5 = new PointF(52.40054f, 52.00901f);
            PointF[] points = new PointF[] {p1, p1, p2, p2, p4, p5, p3, p3, p1, p1};
            float originalWidth = originalMaxX - originalMinX;
            float originalHeight = originalMaxY - originalMinY;
            GraphicsPath ret = new GraphicsPath();
            float scaleX = width / originalWidth;
            float scaleY = height / originalHeight;
            float scale = Math.Min(scaleX, scaleY);
            using (Matrix matrix = new Matrix())
            {
                // Scaling is applied before translating so the offset itself is not scaled.
                matrix.Scale(scale, scale);
                ret.AddBeziers(points);
                ret.Transform(matrix);
                matrix.Dispose();
            }
            using (Matrix matrix = new Matrix())
            {
                // Aligns to the left edge and centers vertically, one pixel up. For 20x30 bounds,
                // the scale is 20/166 ≈ 0.12, the scaled height ≈ 23.7, and the top offset ≈ 2.15.
                matrix.Translate(bounds.Left, bounds.Top + (height - (scale * originalHeight)) / 2 - 1);
                ret.Transform(matrix);
            }
            return ret;
        }
        /// <summary>
        /// The width is reduced by one so the icon stays left of the separator line. When the list
        /// is unfocused, the fill is blended toward the background and outlined in the full
        /// indicator color.
        /// </summary>
        void DrawNodeIndicatorIcon(CustomDrawNodeIndicatorEventArgs e, bool isFocused, DrawingSettings settings)
        {
            Rectangle rect = e.Bounds;
            rect.Width--;
            GraphicsPath graphicsPath = GetIndicatorGraphicsPath(rect);
            Color iconColor;
            if (isFocused)
                iconColor = settings.IndicatorColor;
            else
                iconColor = ColorServices.BlendColor(settings.IndicatorColor, FontSettings.BackgroundColor, (byte)25);
            using (SolidBrush aBrush = new SolidBrush(iconColor))
            {
                // The smoothing mode is saved and restored so later painting on the same Graphics
                // is not anti-aliased.
                SmoothingMode saveSmoothingMode = e.Graphics.SmoothingMode;
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.FillPath(aBrush, graphicsPath);
                if (!isFocused)
                    using (Pen aPen = new Pen(settings.IndicatorColor))
                        e.Graphics.DrawPath(aPen, graphicsPath);
                e.Graphics.SmoothingMode = saveSmoothingMode;
            }
            graphicsPath.Dispose();
        }
        /// <summary>
        /// Node info comes from the node's Tag, falling back to the cell value. Nodes with neither,
        /// and unknown node types, return without setting Handled, so the TreeList's default
        /// painting applies.
        /// </summary>
        void DrawNodeCell(CustomDrawNodeCellEventArgs e, DrawingSettings settings)
        {
            TreeListNode node = e.Node;
            if (node == null)
                return;
            INodeInfo nodeInfo = node.Tag as INodeInfo;
            if (nodeInfo == null)
            {
                nodeInfo = e.CellValue as INodeInfo;
                if (nodeInfo == null)
                    return;
            }
            string summary = nodeInfo.GetSummary(node);
            switch (nodeInfo.NodeType)
            {
                case NodeType.Reference:
                    PaintReference(e, settings, node, nodeInfo);
                    break;
                case NodeType.ReferenceType:
                    PaintReferenceType(e, settings, node, nodeInfo);
                    break;
                case NodeType.Member:
                    PaintMember(e, settings, node, nodeInfo);
                    break;
                case NodeType.Type:
                    PaintType(e, settings, node, nodeInfo);
                    break;
                case NodeType.Namespace:
                    PaintNamespaceNode(e, settings, node, nodeInfo);
                    break;
                case NodeType.File:
                    PaintSourceFile(e, settings, node, nodeInfo);
                    break;
                case NodeType.Project:
                    PaintProjectNode(e, settings, node, nodeInfo);
                    break;
                default:
                    return;
            }
            // Records the painted bounds of the selected node, widened to cover the icon area.
            if (node.Selected)
                _SelectionRect = new Rectangle(e.Bounds.X - INT_IconSide, e.Bounds.Y - 1, e.Bounds.Width + INT_IconSide - 1, e.Bounds.Height + 1);
            // Suppresses the TreeList's own cell painting for the nodes handled above.
            e.Handled = true;
        }
        void DrawNodeButton(CustomDrawNodeButtonEventArgs e, DrawingSettings settings)
        {
            DrawNodeButton(e, FontSettings.BackgroundColor, settings.ExpandCollapseButtonLineColor, settings.ExpandCollapsePlusMinusLineColor);
        }
        /// <summary>
        /// Static and public, so buttons can be painted with explicit colors without an instance.
        /// It always marks the event handled.
        /// </summary>
        public static void DrawNodeButton(CustomDrawNodeButtonEventArgs e, Color backColor, Color buttonLineColor, Color plusMinusLineColor)
        {
            Rectangle paintingBounds = GetNodeButtonPaintingBounds(e);
            DrawButtonBackground(e, backColor, buttonLineColor, paintingBounds);
            DrawButtonPlusOrMinus(e, plusMinusLineColor, paintingBounds);
            e.Handled = true;
        }
        /// <summary>
        /// Returns the largest square that fits the bounds, centered in them. For 20x12 bounds at
        /// the origin, the size is 12 and the square starts at (4,0).
        /// </summary>
        private static Rectangle GetNodeButtonPaintingBounds(CustomDrawNodeButtonEventArgs e)
        {
            int buttonSize = e.Bounds.Height;
            if (e.Bounds.Width < buttonSize)
                buttonSize = e.Bounds.Width;
            int xOffset = e.Bounds.X + (e.Bounds.Width - buttonSize) / 2;
            int yOffset = e.Bounds.Y + (e.Bounds.Height - buttonSize) / 2;
            return new Rectangle(xOffset, yOffset, buttonSize, buttonSize);
        }
        /// <summary>
        /// Handled is set only when an icon was actually drawn; otherwise default image painting
        /// runs.
        /// </summary>
        void DrawNodeImages(CustomDrawNodeImagesEventArgs e, DrawingSettings settings)
        {
            if (e.Node == null)
                return;
            INodeInfo nodeInfo = e.Node.Tag as INodeInfo;
            if (nodeInfo == null || nodeInfo.Icon == null)
                return;
            e.Handled = DrawTransparentSourceModelIcon(e.Graphics, nodeInfo.Icon, e.Bounds, settings);
        }
        /// <summary>
        /// The background is always painted, but the icon appears only on selected rows.
        /// </summary>
        void DrawNodeIndicator(CustomDrawNodeIndicatorEventArgs e, bool isFocused, DrawingSettings settings)
        {
            DrawNodeIndicatorBackground(e, settings);
            if (e.Node.Selected)
                DrawNodeIndicatorIcon(e, isFocused, settings);
            e.Handled = true;
        }
        int GetProjectNodeWidth(Graphics graphics, INodeInfo nodeInfo, DrawingSettings settings)
        {
            return GetTextWidth(graphics, nodeInfo.Text, settings.ProjectFont);
        }
        int GetNamespaceNodeWidth(Graphics graphics, INodeInfo nodeInfo, DrawingSettings settings)
        {
            return GetTextWidth(graphics, nodeInfo.Text, settings.NamespaceFont);
        }
        int GetSourceFileNodeWidth(Graphics graphics, INodeInfo nodeInfo, DrawingSettings settings)
        {
            return GetTextWidth(graphics, System.IO.Path.GetFileName(nodeInfo.Text), settings.SourceFileFont);
        }
        int GetTypeNodeWidth(Graphics graphics, INodeInfo nodeInfo, DrawingSettings settings)
        {
            return GetTextWidth(graphics, nodeInfo.Text, settings.TypeFont);
        }
        int GetMemberNodeWidth(Graphics graphics, INodeInfo nodeInfo, DrawingSettings settings)
        {
            return GetTextWidth(graphics, nodeInfo.Text, settings.MemberFont);
        }
        /// <summary>
        /// Reference lines are measured with the tabbed format they are painted with, so tab widths
        /// match.
        /// </summary>
        int GetIssueNodeWidth(Graphics graphics, INodeInfo nodeInfo, DrawingSettings settings)
        {
            return (int)SyntaxPainter.GetTextWidth(graphics, nodeInfo.Text, settings.EditorFont, SyntaxPainter.TabbedFormat);
        }
        int GetIssueTypeNodeWidth(Graphics graphics, INodeInfo nodeInfo, DrawingSettings settings)
        {
            return (int)SyntaxPainter.GetTextWidth(graphics, nodeInfo.Text, settings.ReferenceTypeFont, SyntaxPainter.TabbedFormat);
        }
        /// <summary>
        /// Measured without a width limit and rounded up to whole pixels.
        /// </summary>
        int GetTextWidth(Graphics graphics, string text, Font font)
        {
            return (int)Math.Ceiling(graphics.MeasureString(text, font).Width);
        }
        /// <summary>
        /// Picks the same text and font the matching painter uses. Null input and unknown types
        /// give 0, so they never widen the column.
        /// </summary>
        int GetCellWidth(Graphics graphics, INodeInfo nodeInfo, DrawingSettings settings)
        {
            if (graphics == null || nodeInfo == null)
                return 0;
            if (nodeInfo.NodeType == NodeType.Project)
                return GetProjectNodeWidth(graphics, nodeInfo, settings);
            if (nodeInfo.NodeType == NodeType.Namespace)
                return GetNamespaceNodeWidth(graphics, nodeInfo, settings);
            if (nodeInfo.NodeType == NodeType.File)
                return GetSourceFileNodeWidth(graphics, nodeInfo, settings);
            if (nodeInfo.NodeType == NodeType.Type)
                return GetTypeNodeWidth(graphics, nodeInfo, settings);
            if (nodeInfo.NodeType == NodeType.Member)
                return GetMemberNodeWidth(graphics, nodeInfo, settings);
            if (nodeInfo.NodeType == NodeType.ReferenceType)
                return GetIssueTypeNodeWidth(graphics, nodeInfo, settings);
            if (nodeInfo.NodeType == NodeType.Reference)
                return GetIssueNodeWidth(graphics, nodeInfo, settings);
            return 0;
        }
        /// <summary>
        /// The width starts at the empty area's width minus 12, so the column at least spans the
        /// visible area. It then grows to the largest first-cell left edge plus text width among
        /// rows the view has laid out. For example, a baseline of 288 with a row at left 40 and
        /// text 310 wide gives 350.
        /// </summary>
        void CalculateColumnWidth(TreeList list, TreeListColumn column, DrawingSettings settings)
        {
            if (list == null)
                return;
            int columnWidth = list.ViewInfo.EmptyArea.Width - 12;
            Graphics graphics = Graphics.FromHwnd(list.Handle);
            try
            {
                ArrayList rows = list.ViewInfo.RowsInfo.Rows;
                // Early returns still pass through finally, which applies the baseline width and
                // disposes the Graphics.
                if (rows.Count < 1)
                    return;
                RowInfo firstRow = rows[0] as RowInfo;
                if (firstRow == null)
                    return;
                foreach (RowInfo rowInfo in rows)
                {
                    INodeInfo nodeInfo = rowInfo.Node.Tag as INodeInfo;
                    if (nodeInfo == null)
                        continue;
                    ArrayList rowCells = rowInfo.Cells;
                    if (rowCells == null || rowCells.Count == 0)
                        continue;
                    // Only the first cell of each row is measured.
                    CellInfo cellInfo = rowInfo.Cells[0] as CellInfo;
                    int cellRightBound = cellInfo.Bounds.Left + GetCellWidth(graphics, nodeInfo, settings);
                    if (cellRightBound > columnWidth)
                        columnWidth = cellRightBound;
                }
            }
            finally
            {
                if (column != null)
                    column.Width = columnWidth;
                graphics.Dispose();
            }
        }
        /// <summary>
        /// Uses the attached list, column and settings; does nothing before Start or after Stop.
        /// </summary>
        void CalculateColumnWidth()
        {
            if (_List == null)
                return;
            CalculateColumnWidth(_List, _Column, _DrawingSettings);
        }
        /// <summary>
        /// Every row state gets the same background color, so selection and focus do not change the
        /// row fill. The tree lines use the dotted-line color from settings.
        /// </summary>
        void SetTreeListBackColor(TreeList list)
        {
            Color backColor = FontSettings.BackgroundColor;
            list.BackColor = backColor;
            TreeListAppearanceCollection appearance = list.Appearance;
            appearance.Empty.BackColor = backColor;
            appearance.Row.BackColor = backColor;
            appearance.SelectedRow.BackColor = backColor;
            appearance.FocusedCell.BackColor = backColor;
            appearance.FocusedRow.BackColor = backColor;
            list.Appearance.TreeLine.BackColor = _DrawingSettings.DottedLineColor;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Re-set used colors from <see cref="FontSettingsProvider" />
        /// </summary>
        public void ReSetBackColors()
        {
            // Reapplies the list colors, then reloads the drawing settings from the provider.
            if (_List != null)
                SetTreeListBackColor(_List);
            if (_DrawingSettings != null)
                _DrawingSettings.InitializeFields();
        }
        /// <summary>
        /// Enables Custom drawing for the given <see cref="TreeList"/> control.
        /// </summary>
        /// <param name="list">The <see cref="TreeList"/> control to be used for custom drawing.</param>
        public void Start(TreeList list, TreeListColumn column)
        {
            // Detaches from any earlier list first, so one visualizer drives one list at a time.
            // The list must not be null, because SetTreeListBackColor uses it directly.
            UnsubscribeEvents(_List);
            _List = list;
            _Column = column;
            _SpaceWidth = 0;
            SetTreeListBackColor(_List);
            SubscribeEvents(_List);
        }
        /// <summary>
        /// Disables Custom drawing for the TreeList control.
        /// </summary>
        public void Stop()
        {
            // The timer is not stopped; a pending tick finds _List null and returns.
            UnsubscribeEvents(_List);
            _List = null;
            _Column = null;
        }
        /// <summary>
        /// Updates the <see cref="TreeList"/> control.
        /// </summary>
        public void Update()
        {
            // Recalculates at once, instead of waiting for the timer.
            CalculateColumnWidth();
        }
        #endregion
        #region Private Properties
        IFontSettingsProvider FontSettings { get { return _FontSettings; } }
        /// <summary>
        /// Reads true while a recalculation is pending. The setter always disables the timer first,
        /// so setting true restarts the 900 ms countdown. Repeated resize or scroll events
        /// therefore push the calculation back until they stop.
        /// </summary>
        bool NeedToCalculateColumnWidth
        {
            get
            {
                if (_TmrCalculateColumnWidth == null)
                    return false;
                return _TmrCalculateColumnWidth.Enabled;
            }
            set
            {
                if (_TmrCalculateColumnWidth == null)
                    _TmrCalculateColumnWidth = RecreateCalculateColumnWidthTimer();
                _TmrCalculateColumnWidth.Enabled = false;
                if (_TmrCalculateColumnWidth.Enabled)
                    _TmrCalculateColumnWidth = RecreateCalculateColumnWidthTimer();
                if (value)
                    _TmrCalculateColumnWidth.Enabled = true;
            }
        }
        #endregion
        #region Private Event Handlers
        void tmrCalculateColumnWidth_Tick(object sender, EventArgs e)
        {
            try
            {
                // Cleared first so the timer does not fire again.
                NeedToCalculateColumnWidth = false;
                if (_List == null)
                    return;
                // The widths are read from RowsInfo, so the rows are recalculated when the view
                // info is out of date.
                if (!_List.ViewInfo.IsValid)
                    _List.ViewInfo.CalcRowsInfo();
                CalculateColumnWidth();
            }
            catch (Exception exception)
            {
                // Exceptions are logged rather than allowed to escape the timer tick.
                Log.SendException(exception);
            }
        }
        /// <summary>
        /// Leaves Handled unset, so the empty area keeps its default painting.
        /// </summary>
        void list_CustomDrawEmptyArea(object sender, CustomDrawEmptyAreaEventArgs e)
        {
        }
        void list_CustomDrawNodeButton(object sender, CustomDrawNodeButtonEventArgs e)
        {
            DrawNodeButton(e, _DrawingSettings);
        }
        void list_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            DrawNodeCell(e, _DrawingSettings);
        }
        void list_CustomDrawNodeImages(object sender, CustomDrawNodeImagesEventArgs e)
        {
            DrawNodeImages(e, _DrawingSettings);
        }
        void list_CustomDrawNodeIndicator(object sender, CustomDrawNodeIndicatorEventArgs e)
        {
            if (_List == null)
                return;
            // Passes the list's focus state so the indicator icon is dimmed when the list is
            // unfocused.
            DrawNodeIndicator(e, _List.Focused, _DrawingSettings);
        }
        void list_CalcNodeHeight(object sender, CalcNodeHeightEventArgs e)
        {
            // Untagged nodes keep the height the list proposed; unknown types get the reference
            // line height.
            INodeInfo info = e.Node.Tag as INodeInfo;
            if (info == null)
                return;
            switch (info.NodeType)
            {
                case NodeType.Reference:
                    e.NodeHeight = _DrawingSettings.ReferenceLineHeight;
                    break;
                case NodeType.ReferenceType:
                    e.NodeHeight = _DrawingSettings.ReferenceTypeNodeHeight;
                    break;
                case NodeType.Member:
                    e.NodeHeight = _DrawingSettings.MemberLineHeight;
                    break;
                case NodeType.Type:
                    e.NodeHeight = _DrawingSettings.TypeLineHeight;
                    break;
                case NodeType.Namespace:
                    e.NodeHeight = _DrawingSettings.NamespaceLineHeight;
                    break;
                case NodeType.File:
                    e.NodeHeight = _DrawingSettings.SourceFileHeight;
                    break;
                case NodeType.Project:
                    e.NodeHeight = _DrawingSettings.ProjectNodeHeight;
                    break;
                default:
                    e.NodeHeight = _DrawingSettings.ReferenceLineHeight;
                    break;
            }
        }
        void list_AfterCollapse(object sender, NodeEventArgs e)
        {
            // Runs immediately on both collapse and expand, since the visible rows change.
            CalculateColumnWidth();
        }
        void list_SizeChanged(object sender, EventArgs e)
        {
            // Deferred through the timer so bursts of resize events lead to one recalculation.
            NeedToCalculateColumnWidth = true;
        }
        void list_TopVisibleNodeIndexChanged(object sender, EventArgs e)
        {
            // Scrolling changes which rows are laid out, so the width is recomputed after the
            // timer delay.
            NeedToCalculateColumnWidth = true;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Gets or sets the size of the fonts after applying the return value (measured in percents).
        /// </summary>
        public float FontScale
        {
            get
            {
                return _DrawingSettings.FontScale;
            }
            set
            {
                // The setter does nothing while no list is attached. Otherwise it stores the scale
                // in the settings and refreshes the list so it repaints with it.
                float oldFontScale = _DrawingSettings.FontScale;
                if (_DrawingSettings == null || _List == null)
                    return;
                _DrawingSettings.FontScale = value;
                _List.Refresh();
            }
        }
        #endregion
    }
}
