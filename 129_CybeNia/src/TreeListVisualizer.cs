/*
 * Custom-paints a tree list whose nodes carry INodeInfo data (projects, namespaces, source files,
 * types, members, issue types and issues), and keeps a three-state check per node in its
 * StateImageIndex. Start attaches handlers to a TreeList and column. The draw handlers then send
 * each cell, expand button, image and indicator to painting helpers that share one
 * TreeListDrawingSettings, and CalcNodeHeight picks a row height by node type. Column width is
 * recomputed from the visible rows, either at once on expand or collapse or through a 900 ms timer
 * after resizing and scrolling. Checking a node by Space or by a click on its state image spreads
 * to descendants and ancestors and enables or disables the matching change through ConfirmChanges;
 * ReplacementStateChanged events feed back into the same path.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;

namespace CybeNia
{
	public class TreeListVisualizer
	{
		#region Constants
        /// <summary>
        /// Horizontal gap in pixels between a node's text and its parenthesized summary.
        /// </summary>
        private const int INT_SummarySpacing = 5;
        /// <summary>
        /// Pixel side of the square that icons and state images are centered into; DrawNodeCell
        /// also uses it to widen the selection rectangle leftward.
        /// </summary>
        private const int INT_IconSide = 16;
        /// <summary>
        /// Pixel size of each image held in the state image list.
        /// </summary>
        private const int INT_IconSize = 16;
		#endregion

		#region Static Fields
		/// <summary>
		/// Cached pixel width of one space in the editor font, where 0 means not yet measured.
		/// Being static, it is shared by every instance, and Start resets it to 0 so the next issue
		/// paint measures it again.
		/// </summary>
		static int _SpaceWidth = 0;
		/// <summary>
		/// Bounds of the selected cell widened left by one icon side, written by DrawNodeCell;
		/// static, so shared across instances.
		/// </summary>
		private static Rectangle _SelectionRect = Rectangle.Empty;
        /// <summary>
        /// Built once for all instances. DrawNodeImages indexes it by a node's StateImageIndex,
        /// which GetNodeCheck also reads as the CheckOption, so the image shown is the one at the
        /// index equal to the node's check value.
        /// </summary>
        private static ImageList _StateImages = CreateImageList();
		#endregion

		#region Instance Fields
		IFontSettingsProvider _FontSettings;
		/// <summary>
		/// Created lazily by the NeedToCalculateColumnWidth setter, not in the constructor.
		/// </summary>
		Timer _TmrCalculateColumnWidth;
		TreeListDrawingSettings _DrawingSettings;
		TreeList _List;
		TreeListColumn _Column;
        /// <summary>
        /// When true, issue rows get a "(line,offset)" prefix and all later drawing on the row
        /// shifts right by its width.
        /// </summary>
        bool _PaintChangesPosition;
		#endregion

		public TreeListVisualizer() : this(new DefaultFontSettingsProvider())
		{
        }

		/// <summary>
		/// Drawing settings are derived from the font settings once here and kept for the life of
		/// the instance.
		/// </summary>
		public TreeListVisualizer(IFontSettingsProvider fontSettings)
		{
			_FontSettings = fontSettings;
			_DrawingSettings = new TreeListDrawingSettings(_FontSettings);
        }

		#region Helper Methods
		/// <summary>
		/// AfterExpand and AfterCollapse share one handler. The static EventNexus subscription is
		/// made only when list is non-null and stays until UnsubscribeEvents runs, so an instance
		/// that is never stopped keeps receiving replacement events.
		/// </summary>
		void SubscribeEvents(TreeList list)
		{
			if (list == null)
				return;

			list.TopVisibleNodeIndexChanged += new EventHandler(list_TopVisibleNodeIndexChanged);
			list.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(list_CustomDrawNodeCell);
			list.AfterCollapse += list_AfterCollapse;
			list.AfterExpand += list_AfterCollapse;
			list.CustomDrawNodeImages += new CustomDrawNodeImagesEventHandler(list_CustomDrawNodeImages);
			list.CustomDrawNodeIndicator += new CustomDrawNodeIndicatorEventHandler(list_CustomDrawNodeIndicator);
			list.CustomDrawNodeButton += new CustomDrawNodeButtonEventHandler(list_CustomDrawNodeButton);
			list.CalcNodeHeight += new CalcNodeHeightEventHandler(list_CalcNodeHeight);
			list.SizeChanged += new EventHandler(list_SizeChanged);
			list.KeyDown += new KeyEventHandler(list_KeyDown);
			list.MouseDown += new MouseEventHandler(list_MouseDown);
			EventNexus.ReplacementStateChanged += ehReplacementStateChanged;
		}

		/// <summary>
		/// Removing through fresh delegate instances works because delegate equality compares
		/// target and method, so these undo exactly what SubscribeEvents added.
		/// </summary>
		void UnsubscribeEvents(TreeList list)
		{
			if (list == null)
				return;

			list.TopVisibleNodeIndexChanged -= new EventHandler(list_TopVisibleNodeIndexChanged);
			list.CustomDrawNodeCell -= new CustomDrawNodeCellEventHandler(list_CustomDrawNodeCell);
			list.AfterCollapse -= list_AfterCollapse;
			list.AfterExpand -= list_AfterCollapse;
			list.CustomDrawNodeImages -= new CustomDrawNodeImagesEventHandler(list_CustomDrawNodeImages);
			list.CustomDrawNodeIndicator -= new CustomDrawNodeIndicatorEventHandler(list_CustomDrawNodeIndicator);
			list.CustomDrawNodeButton -= new CustomDrawNodeButtonEventHandler(list_CustomDrawNodeButton);
			list.CalcNodeHeight -= new CalcNodeHeightEventHandler(list_CalcNodeHeight);
			list.SizeChanged -= new EventHandler(list_SizeChanged);
			list.KeyDown -= new KeyEventHandler(list_KeyDown);
			list.MouseDown -= new MouseEventHandler(list_MouseDown);
			EventNexus.ReplacementStateChanged -= ehReplacementStateChanged;
		}

		/// <summary>
		/// Width recalculation runs 900 ms after the timer is enabled, so a burst of resize or
		/// scroll events yields one recalculation.
		/// </summary>
		Timer RecreateCalculateColumnWidthTimer()
		{
			return RecreateTimer(new EventHandler(tmrCalculateColumnWidth_Tick), 900);
		}

		Timer RecreateTimer(EventHandler tickHandler, int interval)
		{
			// Returned disabled; the caller decides when it starts.
			Timer timer = new Timer { Enabled = false, Interval = interval };
			timer.Tick += tickHandler;
		    return timer;
		}

        /// <summary>
        /// Each image is cloned from the shared 16x16 set, so this list holds its own Image
        /// objects.
        /// </summary>
        private static ImageList CreateImageList()
        {
            ImageList list =  
                new ImageList()
                {  
                    ColorDepth = ColorDepth.Depth24Bit,
                    ImageSize = new Size(INT_IconSize, INT_IconSize),
                    Images =  
                    {  
                        SharedImages.Images16x16.Images[166].Clone() as Image,
                        SharedImages.Images16x16.Images[168].Clone() as Image,
                        SharedImages.Images16x16.Images[165].Clone() as Image,
                        SharedImages.Images16x16.Images[167].Clone() as Image
                    }
                };
            
            list.Images.SetKeyName(0, "");
            list.Images.SetKeyName(1, "");
            list.Images.SetKeyName(2, "");
            list.Images.SetKeyName(3, "");

            return list;
        }

        /// <summary>
        /// Uses blend amount 50 when the list has keyboard focus and 25 otherwise, giving the
        /// focused row two distinct looks.
        /// </summary>
        private Color GetBackgroundColor()
        {
            if (_List.Focused)
                return ColorServices.BlendColor(_DrawingSettings.IndicatorColor, FontSettings.BackgroundColor, 50);

            return ColorServices.BlendColor(_DrawingSettings.IndicatorColor, FontSettings.BackgroundColor, 25);
        }

		/// <summary>
		/// The focused node gets the blended indicator color; every other node fills with the brush
		/// from its appearance.
		/// </summary>
		private void PaintBackground(CustomDrawNodeCellEventArgs e)
		{
			if (e.Node.Focused)
			{ 
				Color backColor = GetBackgroundColor();

				using (SolidBrush brush = new SolidBrush(backColor))
				{
					e.Graphics.FillRectangle(brush, e.Bounds);
				}
				return;
			}
			
			e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), e.Bounds);
		}

		/// <summary>
		/// Line-background variant for issue rows: the emphasis span is passed to SyntaxPainter,
		/// with a fill brush only for the focused node and a null brush otherwise.
		/// </summary>
		void PaintBackground(Graphics gr, Rectangle bounds, 
			int emphasisStartX, int emphasisEndX, int leftPixel, bool focused)
		{
			if (focused)
			{
				Color backColor = GetBackgroundColor();

				using (SolidBrush brush = new SolidBrush(backColor))
				{
					SyntaxPainter.PaintLineBackground(gr, bounds, leftPixel, LineEmphasis.StartToFinish, emphasisStartX, emphasisEndX, brush, null, false, 0);
				}
				return;
			}

			SyntaxPainter.PaintLineBackground(gr, bounds, leftPixel, LineEmphasis.StartToFinish, emphasisStartX, emphasisEndX, null, null, false, 0);
		}

		/// <summary>
		/// Places "(summary)" just past the measured width of parentText, shifted by offsetX plus
		/// INT_SummarySpacing, and bottom-aligns it in the cell. Example: Bounds.X 20, offsetX 0,
		/// text width 87 puts the summary at x 112. A null or empty summary draws nothing.
		/// </summary>
		void DrawSummary(CustomDrawNodeCellEventArgs e, string parentText, string summary, Font parentFont, DrawingSettings settings, int offsetX = 0)
		{
			if (string.IsNullOrEmpty(summary))
				return;

			summary = string.Format("({0})", summary);
			// int.MaxValue as layout width keeps the text from wrapping, so the width is that of
			// one line.
			int width = (int)Math.Ceiling(e.Graphics.MeasureString(parentText, parentFont, int.MaxValue).Width);
			int height = (int)Math.Ceiling(e.Graphics.MeasureString(summary, settings.SummaryFont, int.MaxValue).Height);
			using (SolidBrush brush = new SolidBrush(settings.SummaryColor))
			{
				e.Graphics.DrawString(summary, settings.SummaryFont, brush, e.Bounds.X + offsetX + width + INT_SummarySpacing, e.Bounds.Bottom - height);
			}
		}
		
		/// <summary>
		/// The background is filled before the null check, so a node with no text still gets a
		/// painted row. Text is trimmed before it is drawn, and the summary is placed after the
		/// trimmed text.
		/// </summary>
		void DrawNode(CustomDrawNodeCellEventArgs e, string text, string summary, Font font, Color color, DrawingSettings settings)
		{
			PaintBackground(e);
			if (text == null)
				return;

			text = text.Trim();
			using (SolidBrush brush = new SolidBrush(color))
			{
				e.Graphics.DrawString(text, font, brush, e.Bounds);
			}

			if (string.IsNullOrEmpty(summary))
				return;

			DrawSummary(e, text, summary, font, settings);
		}

		void PaintProjectNode(CustomDrawNodeCellEventArgs e, TreeListDrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
		{
			DrawNode(e, nodeInfo.Text, nodeInfo.GetSummary(node), settings.ProjectFont, settings.ProjectNodeColor, settings);
		}

		void PaintSourceFile(CustomDrawNodeCellEventArgs e, TreeListDrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
		{
			// Only the file-name part of the path is shown; GetSourceFileNodeWidth measures the
			// same string.
			DrawNode(e, System.IO.Path.GetFileName(nodeInfo.Text), nodeInfo.GetSummary(node), settings.SourceFileFont, settings.SourceFileNodeColor, settings);
		}

		void PaintType(CustomDrawNodeCellEventArgs e, TreeListDrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
		{
			DrawNode(e, nodeInfo.Text, nodeInfo.GetSummary(node), settings.TypeFont, settings.TypeNodeColor, settings);
		}

		void PaintMember(CustomDrawNodeCellEventArgs e, TreeListDrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
		{
			DrawNode(e, nodeInfo.Text, nodeInfo.GetSummary(node), settings.MemberFont, settings.MemberNodeColor, settings);
		}

		void PaintNamespaceNode(CustomDrawNodeCellEventArgs e, TreeListDrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
		{
			DrawNode(e, nodeInfo.Text, nodeInfo.GetSummary(node), settings.NamespaceFont, settings.NamespaceNodeColor, settings);
		}

		void PaintReferenceType(CustomDrawNodeCellEventArgs e, TreeListDrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
		{
			DrawNode(e, nodeInfo.Text, nodeInfo.GetSummary(node), settings.ReferenceTypeFont, settings.NamespaceNodeColor, settings);
		}

		/// <summary>
		/// A summary is drawn for every node type except issue nodes that have a parent; a
		/// root-level issue still shows one. Null arguments give false.
		/// </summary>
		bool NeedDrawSummary(TreeListNode node, INodeInfo nodeInfo)
		{
			if (node == null || nodeInfo == null)
				return false;

			if (nodeInfo.NodeType != NodeType.Issue)
				return true;

			if (node.ParentNode == null)
				return true;

			return false;
		}

		/// <summary>
		/// Draws the position text at the cell's left edge and returns the cell bounds moved right
		/// by positionWidth with the width unchanged. With nothing to draw it returns the bounds
		/// unmoved; a null e gives Rectangle.Empty.
		/// </summary>
		Rectangle DrawReferencePosition(CustomDrawNodeCellEventArgs e, string positionText, int positionWidth, int positionY, TreeListDrawingSettings settings)
		{
			if (e == null)
				return Rectangle.Empty;

			if (settings == null || positionWidth == 0 || string.IsNullOrEmpty(positionText))
				return e.Bounds;

			using (SolidBrush brush = new SolidBrush(settings.PositionColor))
			{
				e.Graphics.DrawString(positionText, settings.PositionFont, brush, e.Bounds.X, positionY, SyntaxPainter.TabbedFormat);
			}

			int refLeftX = e.Bounds.X + positionWidth;
			return new Rectangle(refLeftX, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
		}

		/// <summary>
		/// Paints an issue row as code: it measures the space width, works out the emphasis span,
		/// optionally draws the position prefix, then draws the text. Multi-line ranges use
		/// measured LeftText and CenterText widths and one foreground color, while single-line
		/// ranges use token coordinates and token painting.
		/// </summary>
		void PaintReference(CustomDrawNodeCellEventArgs e, TreeListDrawingSettings settings, TreeListNode node, INodeInfo nodeInfo)
		{
			if (nodeInfo == null)
				return;

			string languageID = nodeInfo.LanguageID;
			string text = nodeInfo.Text;
			string leftText = nodeInfo.LeftText;
			int textLength = text.Length;

			// Measured once on first use and then reused until Start resets it.
			if (_SpaceWidth == 0)
				_SpaceWidth = (int)SyntaxPainter.GetTextWidth(e.Graphics, " ", settings.EditorFont, SyntaxPainter.TabbedFormat);

			TokenCollection tokens = nodeInfo.Tokens;
			int leftLength = leftText.Length;
			// Example: text of 20 characters with a RightText of 5 gives 16; together with
			// leftLength it bounds the part passed to GetEmphasisCoordinates.
			int rightLength = textLength - nodeInfo.RightText.Length + 1;
			string positionText = GetPositionText(nodeInfo);
			int emphasisStartX, emphasisEndX;

			SyntaxPainter.GetEmphasisCoordinates(e.Graphics, tokens, text, languageID, 
				leftLength, rightLength, 
				settings.EditorFont, settings.EditorBoldFont, 
				SyntaxPainter.TabbedFormat, _SpaceWidth, out emphasisStartX, out emphasisEndX);

			// The row height comes from ReferenceLineHeight, not from the cell bounds, matching
			// the height CalcNodeHeight gives issue nodes.
			Rectangle selectRect = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, settings.ReferenceLineHeight);
			int refLeftX = 0;
            int refTopY = 0;
			if (!string.IsNullOrEmpty(positionText))
			{
				SizeF layoutSize = e.Graphics.MeasureString(positionText, settings.PositionFont, int.MaxValue, SyntaxPainter.TabbedFormat);

				// 2 pixels of gap after the prefix. refTopY centers the prefix vertically: cell Y
				// 100, height 20 and text height 14 give 103.
				refLeftX = 2 + (int)Math.Ceiling(layoutSize.Width);
				refTopY = (int)Math.Ceiling(layoutSize.Height);
				refTopY = e.Bounds.Y + (e.Bounds.Height - refTopY) / 2;

				// The background is widened by the prefix width so the prefix area is covered too.
				selectRect = new Rectangle(selectRect.X, selectRect.Y, selectRect.Width + refLeftX, selectRect.Height);
			}

			if (nodeInfo.Range.LineCount > 1)
			{
				// Emphasis starts after LeftText and spans CenterText, both shifted right by the
				// prefix width.
				int leftTextPos = (int)Math.Ceiling(e.Graphics.MeasureString(nodeInfo.LeftText, settings.EditorFont, int.MaxValue, SyntaxPainter.TabbedFormat).Width) + refLeftX;
				int centerTextWidth = (int)Math.Ceiling(e.Graphics.MeasureString(nodeInfo.CenterText, settings.EditorFont, int.MaxValue, SyntaxPainter.TabbedFormat).Width);

				PaintBackground(e.Graphics, selectRect, leftTextPos, leftTextPos + centerTextWidth, 0, node.Focused);

				DrawReferencePosition(e, positionText, refLeftX, refTopY, settings);
				using (SolidBrush brushFore = new SolidBrush(FontSettings.ForegroundColor))
				{
					e.Graphics.DrawString(text, settings.EditorFont, brushFore, e.Bounds.X + refLeftX, e.Bounds.Y, SyntaxPainter.TabbedFormat);
				}
			}
			else
			{
				// Emphasis coordinates are shifted by refLeftX to line up with tokens painted in
				// the shifted rectangle below.
				PaintBackground(e.Graphics, selectRect, emphasisStartX + refLeftX, emphasisEndX + refLeftX, 0, node.Focused);

				selectRect = DrawReferencePosition(e, positionText, refLeftX, refTopY, settings);
				// The lambda gives every token Normal emphasis.
				SyntaxPainter.PaintForegroundTokens(e.Graphics, selectRect, 
					tokens, text, languageID, 
					settings.EditorFont, settings.EditorBoldFont, 
					_SpaceWidth, false, 0, SyntaxPainter.TabbedFormat, (args) => { return CodeEmphasis.Normal; });
			}

			// refLeftX is passed as the offset so the summary follows the prefixed text rather
			// than overlapping it.
			if (NeedDrawSummary(node, nodeInfo))
				DrawSummary(e, text, nodeInfo.GetSummary(node), settings.EditorFont, settings, refLeftX);
		}

		/// <summary>
		/// Returns null when the option is off, so DrawReferencePosition draws nothing and refLeftX
		/// stays 0.
		/// </summary>
		string GetPositionText(INodeInfo nodeInfo)
		{
			if ((nodeInfo == null) || !_PaintChangesPosition)
				return null;

			const string positionFormatting = "({0},{1})";
			return string.Format(positionFormatting, nodeInfo.Range.Start.Line, nodeInfo.Range.Start.Offset);
		}

		/// <summary>
		/// The rectangle is shrunk by one pixel so DrawRectangle stays inside the bounds. A blended
		/// outline is drawn first, then solid edges that skip the four corner pixels, so the
		/// corners show the softer color.
		/// </summary>
		void DrawButtonBackground(CustomDrawNodeButtonEventArgs e, DrawingSettings setting)
		{
			Rectangle rect = e.Bounds;
			rect.Width--;
			rect.Height--;
			Color defaultColor = FontSettings.BackgroundColor;
			using (SolidBrush brush = new SolidBrush(defaultColor))
			{
				e.Graphics.FillRectangle(brush, rect);
			}

			using (Pen shadow = new Pen(ColorServices.BlendColor(setting.ExpandCollapseButtonLineColor, defaultColor, 33)))
			{
				e.Graphics.DrawRectangle(shadow, rect);
			}

			using (Pen border = new Pen(setting.ExpandCollapseButtonLineColor))
			{
				e.Graphics.DrawLine(border, rect.Left + 1, rect.Top, rect.Right - 1, rect.Top);
				e.Graphics.DrawLine(border, rect.Left + 1, rect.Bottom, rect.Right - 1, rect.Bottom);
				e.Graphics.DrawLine(border, rect.Left, rect.Top + 1, rect.Left, rect.Bottom - 1);
				e.Graphics.DrawLine(border, rect.Right, rect.Top + 1, rect.Right, rect.Bottom - 1);
			}
		}

		/// <summary>
		/// Insets 2 pixels and always draws the horizontal stroke; the vertical stroke is added
		/// only when collapsed, giving a plus for collapsed and a minus for expanded.
		/// </summary>
		void DrawButtonPlusOrMinus(CustomDrawNodeButtonEventArgs e, DrawingSettings setting)
		{
			Rectangle rect = e.Bounds;
			rect.Inflate(-2, -2);
			int centerY = rect.Top + rect.Height / 2;
			using (Pen pen = new Pen(setting.ExpandCollapsePlusMinusLineColor))
			{
				e.Graphics.DrawLine(pen, rect.Left, centerY, rect.Right - 1, centerY);
				if (!e.Expanded)
				{
					int centerX = rect.Left + rect.Width / 2;
					e.Graphics.DrawLine(pen, centerX, rect.Top, centerX, rect.Bottom - 1);
				}
				pen.Dispose();
			}
		}

		/// <summary>
		/// Centers a 16x16 area in targetRect and draws the image's top-left 16x16 pixels with the
		/// transparency attributes. Returns false only for a null image.
		/// </summary>
		bool DrawTransparentImage(Graphics graphics, Image image, Rectangle targetRect, DrawingSettings settings)
		{
			if (image == null)
				return false;

			int newIconY = targetRect.Y + (targetRect.Height - INT_IconSide) / 2;
			int newIconX = targetRect.X + (targetRect.Width - INT_IconSide) / 2;

			Rectangle newIconRect = new Rectangle(newIconX, newIconY, INT_IconSide, INT_IconSide);
			graphics.DrawImage(image, newIconRect, 0, 0, INT_IconSide, INT_IconSide, GraphicsUnit.Pixel, settings.TransparentImageAttributes); // Side = 16

			return true;
		}

		bool DrawTransparentSourceModelIcon(Graphics graphics, Image image, Rectangle targetRect, DrawingSettings settings)
		{
			return DrawTransparentImage(graphics, image, targetRect, settings);
		}

		/// <summary>
		/// Fills the indicator cell with the editor background and draws a vertical separator in
		/// its rightmost pixel column.
		/// </summary>
		void DrawNodeIndicatorBackground(CustomDrawNodeIndicatorEventArgs e, DrawingSettings settings)
		{
			Rectangle interestedRect = e.Bounds;
			using (SolidBrush brush = new SolidBrush(FontSettings.BackgroundColor))
			{
				e.Graphics.FillRectangle(brush, interestedRect);
			}

			int yRight = interestedRect.Right - 1;
			using (Pen separatorPen = new Pen(settings.SeparatorLineColor))
			{
				e.Graphics.DrawLine(separatorPen, yRight, interestedRect.Top, yRight, interestedRect.Bottom);
			}
		}

		/// <summary>
		/// Builds the indicator shape from fixed Bezier points in a design space of about 166 by
		/// 197, scales it by the smaller of the two ratios to keep its proportions, then moves it
		/// to the bounds' left edge, centered vertically and 1 pixel up. Example: bounds 14x20 give
		/// a scale of about 0.084, a height near 16.6 and a vertical offset near 0.7. The caller
		/// owns and disposes the path.
		/// </summary>
		GraphicsPath GetIndicatorGraphicsPath(Rectangle bounds)
		{
			float newWidth = bounds.Width;
			float newHeight = bounds.Height;
			const float pathMinX = 0, pathMinY = 0, pathMaxX = 165.99995F, pathMaxY = 197, pathMidX = 52.40054F, pathMidY = 98.59569F;

			PointF midPoint = new PointF(pathMaxX, pathMidY);
			PointF maxYPoint = new PointF(pathMinX, pathMaxY);
			PointF minPoint = new PointF(pathMinX, pathMinY);
			PointF midPointClose = new PointF(50.22157F, 150.3839F);
			PointF midPointOpen = new PointF(pathMidX, 52.00901F);

			// Ten points form one start point plus three cubic segments, as AddBeziers requires 1
			// + 3n points.
			PointF[] shape = new PointF[] { midPoint, midPoint, maxYPoint, maxYPoint, midPointClose, midPointOpen, minPoint, minPoint, midPoint, midPoint };

			float pathWidth = pathMaxX - pathMinX;
			float pathHeight = pathMaxY - pathMinY;

            GraphicsPath path = new GraphicsPath();

			float scaleX = newWidth / pathWidth;
			float scaleY = newHeight / pathHeight;
			float scale = Math.Min(scaleX, scaleY);

            using (Matrix scaleMatrix = new Matrix())
            {
                scaleMatrix.Scale(scale, scale);
                path.AddBeziers(shape);
                path.Transform(scaleMatrix);

                scaleMatrix.Dispose();
            }

            using (Matrix translateMatrix = new Matrix())
            {
                translateMatrix.Translate(bounds.Left, bounds.Top + (newHeight - scale * pathHeight) / 2 - 1);
                path.Transform(translateMatrix);
            }

			return path;
		}

		/// <summary>
		/// With focus the shape gets a solid indicator fill; without it the fill is blended and
		/// outlined in the full color. The smoothing mode is restored so later drawing is not
		/// affected.
		/// </summary>
		void DrawNodeIndicatorIcon(CustomDrawNodeIndicatorEventArgs e, bool isFocused, DrawingSettings settings)
		{
			Rectangle bounds = e.Bounds;
			bounds.Width--;

			GraphicsPath indicators = GetIndicatorGraphicsPath(bounds);
			Color color;

			if (isFocused)
				color = settings.IndicatorColor;
			else
				color = ColorServices.BlendColor(settings.IndicatorColor, FontSettings.BackgroundColor, 25);

			using (SolidBrush brush = new SolidBrush(color))
			{
				SmoothingMode saveMode = e.Graphics.SmoothingMode;
				e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
				e.Graphics.FillPath(brush, indicators);

				if (!isFocused)
				{
					using (Pen pen = new Pen(settings.IndicatorColor))
					{
						e.Graphics.DrawPath(pen, indicators);
					}
				}

				e.Graphics.SmoothingMode = saveMode;
			}
			indicators.Dispose();
		}

		/// <summary>
		/// Node data comes from the Tag, with the cell value as fallback. Unknown node types return
		/// without setting Handled, so the tree list draws those cells itself; painted types set
		/// Handled so default drawing is skipped.
		/// </summary>
		void DrawNodeCell(CustomDrawNodeCellEventArgs e, TreeListDrawingSettings settings)
		{
			TreeListNode node = e.Node;
			if (node == null)
				return;

			INodeInfo nodeInfo = node.Tag as INodeInfo;
			if (nodeInfo == null)
			{
				nodeInfo = e.CellValue as INodeInfo;
			}

			if (nodeInfo == null)
				return;

			switch (nodeInfo.NodeType)
			{
				case NodeType.Issue:
					PaintReference(e, settings, node, nodeInfo);
					break;
				case NodeType.IssueType:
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
				case NodeType.SourceFile:
					PaintSourceFile(e, settings, node, nodeInfo);
					break;
				case NodeType.Project:
					PaintProjectNode(e, settings, node, nodeInfo);
					break;
				default:
					return;
			}

			if (node.Selected)
			{
				_SelectionRect = new Rectangle(e.Bounds.X - INT_IconSide, e.Bounds.Y - 1, e.Bounds.Width + INT_IconSide - 1, e.Bounds.Height + 1);
			}
			e.Handled = true;
		}

		void DrawNodeButton(CustomDrawNodeButtonEventArgs e, TreeListDrawingSettings settings)
		{
			DrawButtonBackground(e, settings);
			DrawButtonPlusOrMinus(e, settings);
			e.Handled = true;
		}

		/// <summary>
		/// Handled is set as soon as the node has INodeInfo, so default images are suppressed even
		/// when nothing is drawn. The icon goes into SelectRect and the state image into StateRect;
		/// an index outside the list, such as -1, draws no state image.
		/// </summary>
		void DrawNodeImages(CustomDrawNodeImagesEventArgs e, TreeListDrawingSettings settings)
		{
			if (e.Node == null)
				return;

			INodeInfo nodeInfo = e.Node.Tag as INodeInfo;
			if (nodeInfo == null)
				return;

			e.Handled = true;

			if (nodeInfo.Icon != null)
                DrawTransparentSourceModelIcon(e.Graphics, nodeInfo.Icon, e.SelectRect, settings);

			int stateImageIndex = e.Node.StateImageIndex;
			if (stateImageIndex < 0 || stateImageIndex >= _StateImages.Images.Count)
				return;

			Image stateImage = _StateImages.Images[stateImageIndex];
            if (stateImage != null)
                DrawTransparentSourceModelIcon(e.Graphics, stateImage, e.StateRect, settings);
		}

		/// <summary>
		/// The indicator icon is drawn only for the selected node; isFocused is the list's focus,
		/// which picks solid or outlined style.
		/// </summary>
		void DrawNodeIndicator(CustomDrawNodeIndicatorEventArgs e, bool isFocused, TreeListDrawingSettings settings)
		{
            DrawNodeIndicatorBackground(e, settings);

			if (e.Node.Selected)
			{
                DrawNodeIndicatorIcon(e, isFocused, settings);
			}

			e.Handled = true;
		}

		int GetProjectNodeWidth(Graphics graphics, INodeInfo nodeInfo, TreeListDrawingSettings settings)
		{
			return GetTextWidth(graphics, nodeInfo.Text, settings.ProjectFont);
		}

		int GetNamespaceNodeWidth(Graphics graphics, INodeInfo nodeInfo, TreeListDrawingSettings settings)
		{
			return GetTextWidth(graphics, nodeInfo.Text, settings.NamespaceFont);
		}

		int GetSourceFileNodeWidth(Graphics graphics, INodeInfo nodeInfo, TreeListDrawingSettings settings)
		{
			return GetTextWidth(graphics, System.IO.Path.GetFileName(nodeInfo.Text), settings.SourceFileFont);
		}

		int GetTypeNodeWidth(Graphics graphics, INodeInfo nodeInfo, TreeListDrawingSettings settings)
		{
			return GetTextWidth(graphics, nodeInfo.Text, settings.TypeFont);
		}

		int GetMemberNodeWidth(Graphics graphics, INodeInfo nodeInfo, TreeListDrawingSettings settings)
		{
			return GetTextWidth(graphics, nodeInfo.Text, settings.MemberFont);
		}

		int GetIssueNodeWidth(Graphics graphics, INodeInfo nodeInfo, TreeListDrawingSettings settings)
		{
			return (int)SyntaxPainter.GetTextWidth(graphics, nodeInfo.Text, settings.EditorFont, SyntaxPainter.TabbedFormat);
		}

		int GetIssueTypeNodeWidth(Graphics graphics, INodeInfo nodeInfo, TreeListDrawingSettings settings)
		{
			return (int)SyntaxPainter.GetTextWidth(graphics, nodeInfo.Text, settings.ReferenceTypeFont, SyntaxPainter.TabbedFormat);
		}

		/// <summary>
		/// Measures without a layout width and rounds up to whole pixels.
		/// </summary>
		int GetTextWidth(Graphics graphics, string text, Font font)
		{
			SizeF layoutSize = graphics.MeasureString(text, font);
			return (int)Math.Ceiling(layoutSize.Width);
		}

		/// <summary>
		/// Measures node text with the same font and string each paint method uses for that type,
		/// with SyntaxPainter's tabbed format for issues and issue types. Null input or an unknown
		/// type gives 0.
		/// </summary>
		int GetCellWidth(Graphics graphics, INodeInfo nodeInfo, TreeListDrawingSettings settings)
		{
			if (graphics == null || nodeInfo == null)
				return 0;

			if(nodeInfo.NodeType == NodeType.Project)
				return GetProjectNodeWidth(graphics, nodeInfo, settings);

			if(nodeInfo.NodeType == NodeType.Namespace)
				return GetNamespaceNodeWidth(graphics, nodeInfo, settings);

			if (nodeInfo.NodeType == NodeType.SourceFile)
                return GetSourceFileNodeWidth(graphics, nodeInfo, settings);

			if (nodeInfo.NodeType == NodeType.Type)
                return GetTypeNodeWidth(graphics, nodeInfo, settings);

			if (nodeInfo.NodeType == NodeType.Member)
                return GetMemberNodeWidth(graphics, nodeInfo, settings);

			if (nodeInfo.NodeType == NodeType.IssueType)
				return GetIssueTypeNodeWidth(graphics, nodeInfo, settings);

			if (nodeInfo.NodeType == NodeType.Issue)
                return GetIssueNodeWidth(graphics, nodeInfo, settings);

			return 0;
		}

		/// <summary>
		/// Starts from the empty-area width minus 12 and widens to the furthest right edge of
		/// visible row text, where an edge is the first cell's left plus the text width. Example:
		/// base 300 and a row at left 40 with text 310 wide give 350. The finally block assigns the
		/// width even on early return, so with no rows the column gets the base width.
		/// </summary>
		void CalculateColumnWidth(TreeList list, TreeListColumn column, TreeListDrawingSettings settings)
		{
            if (list == null)
				return;

			int width = list.ViewInfo.EmptyArea.Width - 12;

			Graphics graphics = Graphics.FromHwnd(list.Handle);
            try
            {
            	ArrayList rows = list.ViewInfo.RowsInfo.Rows;
                if (rows.Count < 1)
                    return;

                // Only the first row's type is checked; the foreach casts each row to RowInfo.
                if (!(rows[0] is RowInfo))
                    return;

                foreach (RowInfo rowInfo in rows)
                {
                	INodeInfo nodeInfo = rowInfo.Node.Tag as INodeInfo;
                	if (nodeInfo == null) 
						continue;

                	ArrayList cells = rowInfo.Cells;
                	if (cells == null || cells.Count == 0)
                	    continue;

                	int newWidth = (rowInfo.Cells[0] as CellInfo).Bounds.Left + GetCellWidth(graphics, nodeInfo, settings);
                	if (newWidth > width)
                	    width = newWidth;
                }
            	return;
            }
            finally
            {
            	if(column != null)
                    column.Width = width;
                graphics.Dispose();
			}
		}

		/// <summary>
		/// Does nothing until Start has supplied a list.
		/// </summary>
		void CalculateColumnWidth()
		{
			if (_List == null)
				return;

			CalculateColumnWidth(_List, _Column, _DrawingSettings);
		}

		/// <summary>
		/// Every row state gets the same background, so focus and selection show only through the
		/// custom painting; tree lines use the dotted line color.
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
		/// Detaches from any previous list first, so calling Start again leaves no handlers on the
		/// old list. Resets the static space width so it is measured again.
		/// </summary>
		public void Start(TreeList list, TreeListColumn column)
		{
			UnsubscribeEvents(_List);

			_List = list;
			_Column = column;
			_SpaceWidth = 0;

			SetTreeListBackColor(_List);
			SubscribeEvents(_List);
		}

		/// <summary>
		/// After this, handlers that check _List return early, and Update does nothing.
		/// </summary>
		public void Stop()
		{
			UnsubscribeEvents(_List);

			_List = null;
			_Column = null;
		}

		/// <summary>
		/// Recalculates at once, without going through the timer.
		/// </summary>
		public void Update()
		{
			CalculateColumnWidth();
        }
		#endregion

		#region Instance Properties
		IFontSettingsProvider FontSettings
		{
			get { return _FontSettings; }
		}

		/// <summary>
		/// The getter reports whether a recalculation is pending. The setter creates the timer on
		/// first use and disables it, which restarts the interval; when value is true it re-enables
		/// it, so each true pushes the recalculation 900 ms later.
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

		#region handling the node check
		/// <summary>
		/// StateImageIndex doubles as the check state, so the cast relies on the index holding a
		/// CheckOption value.
		/// </summary>
		static CheckOption GetNodeCheck(TreeListNode aTreeListNode)
		{
			return (CheckOption)aTreeListNode.StateImageIndex;
		}
		
		/// <summary>
		/// BeginUpdate and EndUpdate batch the repaint of every node touched by propagation;
		/// finally ensures EndUpdate runs even if propagation throws.
		/// </summary>
		void SetNodeCheck(TreeList aTreeList, TreeListNode aTreeListNode, CheckOption lNewCheckOption)
		{
			if (aTreeList == null || aTreeListNode == null)
				return;

			aTreeList.BeginUpdate();
			
			try
			{
				SetFamilyCheck(aTreeListNode, lNewCheckOption);
			}
			finally
			{
				aTreeList.EndUpdate();
			}						
		}

		/// <summary>
		/// Mixed and Ignored become Selected; Selected or any other value becomes Ignored.
		/// </summary>
		void ToggleNodeCheck(TreeList aTreeList, TreeListNode aTreeListNode)
		{
			// from Unchecked and Mixed to Checked!
			// from Checked to Unchecked.
			CheckOption GetNoteCheck = GetNodeCheck(aTreeListNode);

			CheckOption lNewCheckOption;
			if (GetNoteCheck == CheckOption.Mixed || GetNoteCheck == CheckOption.Ignored)
				lNewCheckOption = CheckOption.Selected;
			else
				lNewCheckOption = CheckOption.Ignored;
  			this.SetNodeCheck(aTreeList, aTreeListNode, lNewCheckOption);
		}

		/// <summary>
		/// Depth-first recursion that gives every descendant the same option.
		/// </summary>
		void SetChildNodeCheck(TreeListNode aTreeListNode, CheckOption aCheckOption)
		{
			int lChildNodeCount = aTreeListNode.Nodes.Count;			
			for (int i = 0; i < lChildNodeCount; i++)
			{
				SetNodeCheck(aTreeListNode.Nodes[i], aCheckOption);
				SetChildNodeCheck(aTreeListNode.Nodes[i], aCheckOption);
			}
		}

		/// <summary>
		/// Recomputes the parent from all its children: all Ignored gives Ignored, all Selected
		/// gives Selected, anything else gives Mixed. The loop stops once both flags are false. It
		/// then recurses to the root; aCheckOption is only passed along and never used in the
		/// result. Example: children Selected and Ignored make the parent Mixed.
		/// </summary>
		internal static void SetParentNodeCheck(TreeListNode aTreeListNode, CheckOption aCheckOption)
		{
			TreeListNode lTreeListNode = aTreeListNode.ParentNode;

			if (lTreeListNode == null)
				return;

			bool lAllNodesUnchecked = true;
			bool lAllNodesChecked = true;

			int lCount = lTreeListNode.Nodes.Count;
			for (int i = 0; i < lCount; i++)
			{
				CheckOption lInd = TreeListVisualizer.GetNodeCheck(lTreeListNode.Nodes[i]);

				if (lInd != CheckOption.Ignored)
						lAllNodesUnchecked = false;

				if (lInd != CheckOption.Selected)
					lAllNodesChecked = false;
				if ((!lAllNodesChecked)
					&& (!lAllNodesUnchecked))
					break;
			}
						
			CheckOption lNewCheckOption = lAllNodesUnchecked ? 
				CheckOption.Ignored : 
				( lAllNodesChecked ? 
				CheckOption.Selected : 
				CheckOption.Mixed);
  
			TreeListVisualizer.SetNodeCheck(lTreeListNode, lNewCheckOption);
			TreeListVisualizer.SetParentNodeCheck(lTreeListNode, aCheckOption);		
		}

		/// <summary>
		/// Order matters: the node and its descendants are set first, so ancestors are recomputed
		/// from children that already hold the new value.
		/// </summary>
		void SetFamilyCheck(TreeListNode aTreeListNode, CheckOption aCheckOption)
		{
			SetNodeCheck(aTreeListNode, aCheckOption);
			SetChildNodeCheck(aTreeListNode, aCheckOption);
			SetParentNodeCheck(aTreeListNode, aCheckOption);
		}

		/// <summary>
		/// Sets the state image, then for NodeInfo tags with a file, Ignored disables and Selected
		/// enables the change for that file and range. Mixed updates only the image.
		/// </summary>
		static void SetNodeCheck(TreeListNode aTreeListNode, CheckOption aCheckOption)
		{
			aTreeListNode.StateImageIndex = (int)aCheckOption;
			NodeInfo info = aTreeListNode.Tag as NodeInfo;

			if (info == null)
				return;

			FileSourceRange fileRange = info.FileRange;
			if (fileRange.File == null)
				return;

			string fileName = fileRange.File.FilePath;
			SourceRange range = fileRange.Range;

			switch (aCheckOption)
			{
				case CheckOption.Ignored:
					CodeRush.ConfirmChanges.DisableChange(fileName, range);
					break;

				case CheckOption.Selected:
					CodeRush.ConfirmChanges.EnableChange(fileName, range);
					break;
			}
		}

		/// <summary>
		/// True only when the hit lands on the state image area, the area used as the check box.
		/// </summary>
		internal bool HitInCheckbox(TreeListHitInfo aHitInfo)
		{
			return aHitInfo.HitInfoType == HitInfoType.StateImage;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The setter is ignored before Start; otherwise it stores the scale and refreshes the list
		/// so it repaints with it.
		/// </summary>
		public float FontScale
		{
			get
			{
				return _DrawingSettings.FontScale;
			}
			set
			{
				if (_DrawingSettings == null || _List == null)
					return;

				_DrawingSettings.FontScale = value;

				_List.Refresh();
			}
		}

        /// <summary>
        /// Refreshes only on a real change and only while a list is attached.
        /// </summary>
        public bool PaintChangesPosition
        {
            get { return _PaintChangesPosition; }
            set
            {
                if (_PaintChangesPosition == value)
                    return;

                _PaintChangesPosition = value;
                if (_List != null)
                    _List.Refresh();
            }
        }
		#endregion

		#region Treelist event handling
		/// <summary>
		/// The timer stops itself first, so each request gives one tick. Invalid row info is
		/// rebuilt because CalculateColumnWidth reads RowsInfo.
		/// </summary>
		private void tmrCalculateColumnWidth_Tick(object sender, EventArgs e)
		{
			NeedToCalculateColumnWidth = false;

            if (_List == null)
				return;

			if (!_List.ViewInfo.IsValid)
				_List.ViewInfo.CalcRowsInfo();

			CalculateColumnWidth();
        }

		private void list_CustomDrawNodeButton(object sender, CustomDrawNodeButtonEventArgs e)
		{
			DrawNodeButton(e, _DrawingSettings);
		}

		private void list_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
		{
			DrawNodeCell(e, _DrawingSettings);
		}

		private void list_CustomDrawNodeImages(object sender, CustomDrawNodeImagesEventArgs e)
		{
			DrawNodeImages(e, _DrawingSettings);
		}

		private void list_CustomDrawNodeIndicator(object sender, CustomDrawNodeIndicatorEventArgs e)
		{
			if (_List == null)
				return;

			DrawNodeIndicator(e, _List.Focused, _DrawingSettings);
		}

		/// <summary>
		/// Row height by node type; unknown types use the issue line height, and nodes without
		/// INodeInfo keep the tree list's default.
		/// </summary>
		private void list_CalcNodeHeight(object sender, CalcNodeHeightEventArgs e)
        {
			INodeInfo nodeInfo = e.Node.Tag as INodeInfo;
			if (nodeInfo == null)
				return;

			switch (nodeInfo.NodeType)
			{
				case NodeType.Issue:
					e.NodeHeight = _DrawingSettings.ReferenceLineHeight;
					break;
				case NodeType.IssueType:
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
				case NodeType.SourceFile:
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

		/// <summary>
		/// Serves both AfterExpand and AfterCollapse and recalculates at once, since the visible
		/// rows have changed.
		/// </summary>
		private void list_AfterCollapse(object sender, NodeEventArgs e)
		{
			CalculateColumnWidth();
		}

		void list_SizeChanged(object sender, EventArgs e)
		{
			NeedToCalculateColumnWidth = true;
		}

		void list_TopVisibleNodeIndexChanged(object sender, EventArgs e)
		{
			NeedToCalculateColumnWidth = true;
		}

        /// <summary>
        /// Left collapses and Right expands a node with children; Space toggles the focused node's
        /// check. Other keys are left alone.
        /// </summary>
        void list_KeyDown(object sender, KeyEventArgs e)
        {
            TreeListNode node = _List.FocusedNode;

            if (node == null)
                return;

            Keys keyData = e.KeyCode;
            switch (keyData)
            {
                case Keys.Left:
                    if (node.Nodes.Count > 0 && node.Expanded)
                        node.Expanded = false;
                    return;
                case Keys.Right:
                    if (node.Nodes.Count > 0 && !node.Expanded)
                        node.Expanded = true;
                    return;
            }
			
			if(keyData != Keys.Space)
				return;

			ToggleNodeCheck(_List, node);
        }

        /// <summary>
        /// Depth-first search of the whole tree for a NodeInfo whose file name and range equal the
        /// arguments; the first match wins, and null means none.
        /// </summary>
        internal TreeListNode GetNode(TreeListNodes nodes, string fileName, SourceRange range)
        {
            foreach (TreeListNode node in nodes)
            {
                NodeInfo info = node.Tag as NodeInfo;
                if (info != null && info.File != null && info.File.Name == fileName && info.Range == range)
                    return node;

                TreeListNode result = GetNode(node.Nodes, fileName, range);
                if (result != null)
                    return result;
            }
            return null;
        }

		/// <summary>
		/// Brings the check box in line with a replacement state change. It returns when the node
		/// already agrees, otherwise it toggles through SetNodeCheck, which also propagates and
		/// calls ConfirmChanges. Example: a Selected node receiving Disabled becomes Ignored.
		/// </summary>
		private void ehReplacementStateChanged(object sender, ReplacementStateChangedEventArgs e)
		{
			if (e.Range == null ||  e.Range.File == null)
				return;

			TreeListNode node = GetNode(_List.Nodes, e.Range.File.Name, e.Range.Range);
			if (node == null)
				return;

			if (!(node.Tag is NodeInfo))
				return;

			CheckOption check = GetNodeCheck(node);
			if (check == CheckOption.Selected && e.NewState == ReplacementState.Enabled)
				return;

			if (check == CheckOption.Ignored && e.NewState == ReplacementState.Disabled)
				return;
			
			CheckOption newCheckOption;
			if (check == CheckOption.Mixed || check == CheckOption.Ignored)
				newCheckOption = CheckOption.Selected;
			else
				newCheckOption = CheckOption.Ignored;

			this.SetNodeCheck(_List, node, newCheckOption);
		}

		/// <summary>
		/// Only a left click on the state image of a node with a Tag toggles its check.
		/// </summary>
		private void list_MouseDown(object sender, MouseEventArgs ea)
		{
			if (ea.Button != MouseButtons.Left)
				return;

			TreeListHitInfo hitInfo = _List.CalcHitInfo(new Point(ea.X, ea.Y));
			if (hitInfo.Node != null && hitInfo.Node.Tag != null && HitInCheckbox(hitInfo))
			{
				ToggleNodeCheck(_List, hitInfo.Node);
			}
		}
		#endregion
	}
}
