/*
 * Lays out and paints the references tree list and its code preview pane. Each row's height, font
 * and color follow the kind of element held in its NodeInfo tag. Reference rows are drawn as
 * syntax-colored source with a position prefix and a bordered emphasis span. PaintReference must
 * set _StartNormalHighlight, _StopNormalHighlight and _HighlightEmphasisRange before it calls the
 * syntax painter, because the painter calls GetEmphasis for each token and that method reads those
 * fields. The column width is recomputed from the visible rows, either directly after an expand or
 * collapse or through a timer when the tree is resized. The splitter keeps the code preview at a
 * stored fraction of the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
using DevExpress.CodeRush.StaticAnalysisTools;
using Color = System.Drawing.Color;
using Control = System.Windows.Forms.Control;
using Font = System.Drawing.Font;
using Rectangle = System.Drawing.Rectangle;
using DevExpress.CodeRush.Extensions;

namespace CR_References {
	public partial class ReferencesWindow : ToolWindowPlugIn {
	#region Tree List Event Handlers
		#region tlReferences_CalcNodeHeight
		/// <summary>
		/// Sizes each row by what its NodeInfo describes, testing members, types, namespaces,
		/// source files and projects in turn, and falls back to the reference height. The
		/// IsReference test comes first, so a reference node gets the reference height whatever its
		/// Element is. A row without a NodeInfo tag keeps whatever height the tree list already put
		/// in e.NodeHeight.
		/// </summary>
		private void tlReferences_CalcNodeHeight(object sender, CalcNodeHeightEventArgs e) {
			NodeInfo nodeInfo = GetNodeInfo(e.Node as TreeListNode);
			if (nodeInfo == null)
				return;
			if (nodeInfo.IsReference)
				e.NodeHeight = ReferenceLineHeight;
			else if (nodeInfo.Element is IMemberElement)
				e.NodeHeight = MemberHeight;
			else if (nodeInfo.Element is ITypeElement)
				e.NodeHeight = TypeLineHeight;
			else if (nodeInfo.Element is INamespaceElement)
				e.NodeHeight = NamespaceLineHeight;
			else if (nodeInfo.Element is ISourceFile)
				e.NodeHeight = SourceFileHeight;
			else if (nodeInfo.Element is IProjectElement)
				e.NodeHeight = ProjectNodeHeight;
			else
				e.NodeHeight =  ReferenceLineHeight;
		}
		#endregion
		#region GetEmphasis

		public CodeEmphasis GetEmphasis(EmphasisCallbackArgs args) {
			if (!_HighlightEmphasisRange)
				return args.CodeEmphasis = CodeEmphasis.None;
			SourceRange tokenRange = new SourceRange(1, args.StartColumn, 1, args.EndColumn);
			SourceRange emphasisRange = new SourceRange(1, _StartNormalHighlight, 1, _StopNormalHighlight);
			if (tokenRange.IntersectsWith(emphasisRange) && args.StartColumn < _StopNormalHighlight)
				return args.CodeEmphasis = CodeEmphasis.SearchResult;
			return args.CodeEmphasis = CodeEmphasis.None;
		}
		#endregion
	#endregion
		#region ReferencesAreHidden
		/// <summary>
		/// ShowReferenceViews always gives the label the opposite visibility of the tree, so a
		/// visible label means the references are hidden.
		/// </summary>
		private bool ReferencesAreHidden { get => lblMainStatus.Visible; }
		#endregion
		#region ShowReferenceViews
		/// <summary>
		/// Switches between the reference views (tree, status bar item and code preview) and the
		/// main status label, which ReferencesAreHidden reads back.
		/// </summary>
		private void ShowReferenceViews(bool shouldShow) {
			tlReferences.Visible = shouldShow;
			if (shouldShow) {
				stcStatus.Visibility = BarItemVisibility.Always;
				ShowCodeView(shouldShow);
			}
			else {
				stcStatus.Visibility = BarItemVisibility.Never;
				ShowCodeView(shouldShow);
			}
			lblMainStatus.Visible = !shouldShow;
		}
		#endregion
		#region UpdateUI
		private void UpdateUI() {
		}
		#endregion
		#region IsVisible
		/// <summary>
		/// Reads the static _Visible field, so the value belongs to the class and not to one window
		/// instance.
		/// </summary>
		public static bool IsVisible { get => _Visible; }

		#endregion
		#region CalculateColumnWidth
		/// <summary>
		/// Fits the tree column to its widest visible row. The start value is the empty area width
		/// less 12, or less the indicator width when the first row has a visible indicator. Each
		/// tagged row may then raise it to its first cell's left edge plus its measured text width.
		/// Example: an empty area of 300 with a 14-pixel indicator starts at 286, and rows needing
		/// 250 and 320 give 320.
		/// </summary>
		private void CalculateColumnWidth() {
			int maxWidth = tlReferences.ViewInfo.EmptyArea.Width - 12;
			Graphics graphics = null;
			try {
				// Text is measured in GetCellWidth against a Graphics created for the tree's own
				// window handle.
				graphics = Graphics.FromHwnd(tlReferences.Handle);
				ArrayList rows = tlReferences.ViewInfo.RowsInfo.Rows;
				if (rows.Count < 1)
					return;
				RowInfo info = rows[0] as RowInfo;
				if (info is null)
					return;
				if (info.IndicatorInfo != null)
					if (!info.IndicatorInfo.Bounds.IsEmpty)
						maxWidth = tlReferences.ViewInfo.EmptyArea.Width - info.IndicatorInfo.Bounds.Width;
				foreach (RowInfo row in rows) {
					// Only rows tagged with a NodeInfo are measured, so untagged rows never widen
					// the column.
					if (row.Node.Tag is NodeInfo nodeInfo) {
						ArrayList Cells = row.Cells;
						if (Cells is null || Cells.Count == 0)
							Log.SendError("ReferencesWindow - CalculateColumnWidth can't access cells array.");
						else {
							// Adding the cell's left edge counts whatever lies to the left of the
							// text in that row, not just the text itself.
							int actualWidth = (row.Cells[0] as CellInfo).Bounds.Left + this.GetCellWidth(graphics, nodeInfo);
							if (actualWidth > maxWidth)
								maxWidth = actualWidth;
						}
					}
				}
			}
			finally {
				// The width is assigned on every path, including the early returns for no rows, so
				// the column always gets at least the start value.
				trLsReferences.Width = maxWidth;
				if (graphics != null)
					graphics.Dispose();
			}
		}
		#endregion
		#region InLandscapeMode
		/// <summary>
		/// The pressed state of the landscape button decides the docking side and whether
		/// SplitterPercentage works by width or by height.
		/// </summary>
		private bool InLandscapeMode { get => btnLandscape.Down; }
		#endregion
		#region NeedToCalculateColumnWidth
		/// <summary>
		/// Reading reports whether the column-width timer is enabled. Setting turns the timer off
		/// first, so a pending calculation is dropped, and turns it back on only for true.
		/// </summary>
		public bool NeedToCalculateColumnWidth {
			get => tmrCalculateColumnWidth.Enabled;
			set {
				tmrCalculateColumnWidth.Enabled = false;
				if (tmrCalculateColumnWidth.Enabled)
					tmrCalculateColumnWidth = RecreateTimer(new EventHandler(tmrCalculateColumnWidth_Tick), tmrCalculateColumnWidth.Interval);
				if (value)
					tmrCalculateColumnWidth.Enabled = true;
			}
		}
		#endregion
		#region OrientationButton_DownChanged
		/// <summary>
		/// Acts only when the button becomes pressed. Settings are saved first, then the layout is
		/// rebuilt for the new orientation.
		/// </summary>
		private void OrientationButton_DownChanged(object sender, ItemClickEventArgs e) {
			BarButtonItem item = sender as BarButtonItem;
			if (item is null)
				return;
			if(item.Down) { 
				SaveSettings();
				OrientationChanged();
			}
		}
		#endregion
		#region OrientationChanged
		/// <summary>
		/// The code preview is shown only when references exist. The docking side changes before
		/// the stored fraction is reapplied, so the preview keeps its proportion across
		/// orientations: 0.3 of the width becomes 0.3 of the height.
		/// </summary>
		private void OrientationChanged() {
			ShowCodeView(_References != null && _References.Count > 0);
			SetOrientation(_LastSplitterPercentage);
			SplitterPercentage = _LastSplitterPercentage;
		}

		#endregion
		#region ReferencesWindow_Resize
		/// <summary>
		/// Resizing only calls ResetUpdateSplitterTimer and does no layout work here.
		/// </summary>
		private void ReferencesWindow_Resize(object sender, EventArgs e) {
			ResetUpdateSplitterTimer();
		}
		#endregion
		#region SetOrientation
		/// <summary>
		/// Docks the splitter and code preview to the right in landscape mode and to the bottom
		/// otherwise. Callers apply the size afterwards through SplitterPercentage.
		/// </summary>
		public void SetOrientation(double splitterPercentage) {
			if (InLandscapeMode) {
				splitter1.Dock = System.Windows.Forms.DockStyle.Right;
				pnlCodePreview.Dock = System.Windows.Forms.DockStyle.Right;
			}
			else {
				splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
				pnlCodePreview.Dock = System.Windows.Forms.DockStyle.Bottom;
			}
		}
		#endregion
		/// <summary>
		/// Records the fraction so that OrientationChanged can reapply it after the preview is
		/// re-docked, then persists it with the other settings.
		/// </summary>
		private void splitter1_SplitterMoved(object sender, SplitterEventArgs e) {
			_LastSplitterPercentage = SplitterPercentage;
			SaveSettings();
		}
		/// <summary>
		/// Size of the code preview as a fraction of the references panel, by width in landscape
		/// mode and by height otherwise. The setter rounds and never goes below splitter1.MinSize.
		/// For example, 0.35 of a 400-pixel height gives 140, while 0.01 gives 4, which is raised
		/// to MinSize when MinSize is larger.
		/// </summary>
		public double SplitterPercentage {
			get {
				if (InLandscapeMode)
					return (double)pnlCodePreview.Width / pnlReferences.Width;
				return (double)pnlCodePreview.Height / pnlReferences.Height;
			}
			set {
				if (InLandscapeMode)
					pnlCodePreview.Width = Math.Max((int)Math.Round(value * pnlReferences.Width), splitter1.MinSize);
				else
					pnlCodePreview.Height = Math.Max((int)Math.Round(value * pnlReferences.Height), splitter1.MinSize);
			}
		}
		#region tlReferences_AfterCollapseOrExpand
		/// <summary>
		/// Expanding or collapsing changes which rows are visible, so the width is recalculated
		/// immediately instead of through the timer.
		/// </summary>
		private void tlReferences_AfterCollapseOrExpand(object sender, NodeEventArgs e) {
			CalculateColumnWidth();
		}
		#endregion
		#region tlReferences_SizeChanged
		/// <summary>
		/// The layout is refreshed at once, but the width calculation is left to the timer enabled
		/// by NeedToCalculateColumnWidth.
		/// </summary>
		private void tlReferences_SizeChanged(object sender, EventArgs e) {
			tlReferences.LayoutChanged();
			NeedToCalculateColumnWidth = true;
		}
		#endregion
		#region GetChildNodeType
		/// <summary>
		/// Judges the kind of a node's children by the first child alone. It returns Unknown for a
		/// null node, a node without children or an untagged first child.
		/// </summary>
		private NodeType GetChildNodeType(TreeListNode node) {
			if (node is null)
				return NodeType.Unknown;
			NodeInfo nodeInfo = GetNodeInfo(node.FirstNode as TreeListNode);
			if (nodeInfo is null)
				return NodeType.Unknown;
			return nodeInfo.NodeType;
		}
		#endregion
		#region GetNodeInfo
		private NodeInfo GetNodeInfo(TreeListNode node) {
			if (node is null)
				return null;
			return node.Tag as NodeInfo;
		}
		#endregion
		#region GetReferenceNode
		/// <summary>
		/// Follows first children down to a leaf, so a node with no children returns itself and
		/// null returns null.
		/// </summary>
		private TreeListNode GetReferenceNode(TreeListNode node) {
			if (node is null)
				return null;
			TreeListNode referenceNode = node;
			while (referenceNode.FirstNode != null)
				referenceNode = referenceNode.FirstNode;
			return referenceNode;
		}
		#endregion
		#region DrawNode
		/// <summary>
		/// Shared drawing for rows that are not references: the background, then the main text,
		/// then the summary placed after that text when a summary exists.
		/// </summary>
		private void DrawNode(CustomDrawNodeCellEventArgs e, string text, string summary, Font font, Color color) {
			PaintBackground(e);
			DrawString(e.Graphics, e.Bounds, text, font, color, null);
			if (string.IsNullOrEmpty(summary))
				return;
			DrawSummary(e, text, summary, font);
		}

		#endregion
		#region DrawString
		/// <summary>
		/// Text at least as tall as the bounds is drawn into the rectangle and clipped by it.
		/// Shorter text is drawn at a point offset to center it vertically: bounds of height 20 and
		/// text of height 14 give an offset of 3.
		/// </summary>
		private void DrawString(Graphics graphics, Rectangle bounds, string text, Font font, Color color, StringFormat stringFormat) {
			SolidBrush brush = new SolidBrush(color);
			try {
				SizeF stringSize = graphics.MeasureString(text, font);
				if (bounds.Height <= stringSize.Height)
					graphics.DrawString(text, font, brush, bounds, stringFormat);
				else {
					float yOffset = (bounds.Height - stringSize.Height) / 2f;
					graphics.DrawString(text, font, brush, bounds.X, bounds.Y + yOffset, stringFormat);
				}
			}
			finally {
				brush.Dispose();
			}
		}
		#endregion
		#region GetIndicatorColor
		/// <summary>
		/// Focused and unfocused rows blend the indicator color with the tree background at 50 and
		/// 25 respectively, so the two states look different.
		/// </summary>
		private Color GetIndicatorColor(bool isFocused) {
			if (isFocused)
				return ColorServices.BlendColor(_IndicatorColor, tlReferences.BackColor, 50);
			return ColorServices.BlendColor(_IndicatorColor, tlReferences.BackColor, 25);
		}
		#endregion
		#region DrawNodeIndicator
		/// <summary>
		/// Fills the indicator shape with the state-dependent blend and outlines it in the full
		/// indicator color only when the row is not focused. The smoothing mode is switched to
		/// antialiasing for these two calls and then restored.
		/// </summary>
		private void DrawNodeIndicator(CustomDrawNodeIndicatorEventArgs e, bool isFocused) {
			Rectangle bounds = e.Bounds;
			bounds.Width--;
			GraphicsPath path = GetIndicatorGraphicsPath(bounds);
			SolidBrush fillColor = new SolidBrush(GetIndicatorColor(isFocused));
			try {
				SmoothingMode oldSmoothingMode = e.Graphics.SmoothingMode;
				e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
				e.Graphics.FillPath(fillColor, path);
				if (!isFocused) {
					Pen edgeColor = new Pen(_IndicatorColor);
					e.Graphics.DrawPath(edgeColor, path);
					edgeColor.Dispose();
				}
				e.Graphics.SmoothingMode = oldSmoothingMode;
			}
			finally {
				fillColor.Dispose();
				path.Dispose();
			}
		}
		#endregion
		#region DrawNodeIndicatorBackground
		/// <summary>
		/// Paints the indicator column in the editor background color and draws a separator on its
		/// last pixel column, at Right - 1, because Right lies just outside the rectangle.
		/// </summary>
		private void DrawNodeIndicatorBackground(CustomDrawNodeIndicatorEventArgs e) {
			Rectangle bounds = e.Bounds;
			SolidBrush fillBrush = new SolidBrush(CodeRush.VSSettings.BackgroundColor);
			e.Graphics.FillRectangle(fillBrush, bounds);
			fillBrush.Dispose();
			int separatorLinePosition = bounds.Right - 1;
			Pen separatorLinePen = new Pen(_SeparatorLineColor);
			e.Graphics.DrawLine(separatorLinePen, separatorLinePosition, bounds.Top, separatorLinePosition, bounds.Bottom);
			separatorLinePen.Dispose();
		}
		#endregion
		#region DrawSelectionLines
		/// <summary>
		/// Outlines rect in the row highlight color at the given alpha, pushed outward by offset.
		/// The side lines are optional. The top and bottom lines start at the outer left position
		/// only when the left edge is drawn, and extend past the right edge only when the right
		/// edge is drawn.
		/// </summary>
		private void DrawSelectionLines(Graphics graphics, Rectangle rect, int alpha, int offset, bool drawLeftEdge, bool drawRightEdge) {
			Pen selectionPen = new Pen(System.Drawing.Color.FromArgb(alpha, _RowHighlightColor));
			int rightOffset = 0;
			if (drawRightEdge) {
				rightOffset = offset;
				// Draw right-hand side line
				graphics.DrawLine(selectionPen, rect.Right + rightOffset + 1, rect.Y - offset - 1, rect.Right + rightOffset + 1, rect.Bottom + offset);
			}
			int leftPosition;
			if (drawLeftEdge)
				leftPosition = rect.X - offset;
			else
				leftPosition = rect.X;
			// Draw top line
			graphics.DrawLine(selectionPen, leftPosition, rect.Y - offset - 1, rect.Right + rightOffset, rect.Y - offset - 1);

			if (drawLeftEdge)
				// Draw left-hand side line
				graphics.DrawLine(selectionPen, leftPosition - 1, rect.Y - offset - 1, leftPosition - 1, rect.Bottom + offset);

			// Draw bottom line
			graphics.DrawLine(selectionPen, leftPosition, rect.Bottom + offset, rect.Right + rightOffset, rect.Bottom + offset);

			selectionPen.Dispose();
		}
		#endregion
		#region DrawSummary
		/// <summary>
		/// Measuring with Int32.MaxValue as the width keeps the parent text on one line. The
		/// summary starts after that width plus INT_SummarySpacing and gets the remaining width.
		/// For example, a measured width of 80.2 rounds up to 81.
		/// </summary>
		private void DrawSummary(CustomDrawNodeCellEventArgs e, string parentText, string summary, Font parentFont) {

			int parentWidth = (int)Math.Ceiling(e.Graphics.MeasureString(parentText, parentFont, Int32.MaxValue).Width);

			DrawString(e.Graphics, new Rectangle(e.Bounds.X + parentWidth + INT_SummarySpacing, e.Bounds.Y, e.Bounds.Width - parentWidth - INT_SummarySpacing, e.Bounds.Height), summary, SummaryFont, _SummaryColor, null);
		}
		#endregion
		#region DrawTransparentImage
		/// <summary>
		/// Centers an INT_IconSide square in targetRect: a 24 by 20 rectangle with a 16-pixel icon
		/// gives offsets of 4 and 2. It draws that top-left part of the image with
		/// _TransparentImageAttributes. An index outside the list, including a negative one,
		/// returns false without drawing.
		/// </summary>
		private bool DrawTransparentImage(Graphics graphics, int imageIndex, Rectangle targetRect, ImageList imageList) {

			int yPos = targetRect.Y + (targetRect.Height - INT_IconSide) / 2;
			int xPos = targetRect.X + (targetRect.Width - INT_IconSide) / 2;

			Rectangle destinationRect = new Rectangle(xPos, yPos, INT_IconSide, INT_IconSide);

			if (imageIndex < 0 || imageIndex >= imageList.Images.Count)
				return false;

			graphics.DrawImage(imageList.Images[imageIndex], destinationRect, 0, 0, INT_IconSide, INT_IconSide, GraphicsUnit.Pixel, _TransparentImageAttributes);
			return true;
		}
		#endregion
		#region DrawTransparentSourceModelIcon

		private bool DrawTransparentSourceModelIcon(System.Drawing.Graphics graphics, int imageIndex, Rectangle targetRect) {
			return DrawTransparentImage(graphics, imageIndex, targetRect, CodeRush.Resources.SourceModelImages);
		}
		#endregion
		#region GetIndicatorGraphicsPath
		/// <summary>
		/// Builds the indicator outline from fixed design-space points and returns a path that the
		/// caller must dispose. The ten points form three cubic Beziers. The first and third repeat
		/// their end points as control points, so those two segments are straight, and the middle
		/// segment curves through D and E.
		/// </summary>
		private GraphicsPath GetIndicatorGraphicsPath(Rectangle bounds) {
			float rectWidth = (float)bounds.Width;
			float rectHeight = (float)bounds.Height;
			float minX = 00f;
			float maxX = 165.99995f;
			float minY = 00f;
			float maxY = 197f;
			float centerY = 98.59569f;
			PointF pointA = new PointF(maxX, centerY);
			PointF pointB = new PointF(minX, maxY);
			PointF pointC = new PointF(minX, minY);
			PointF pointD = new PointF(50.22157f, 150.3839f);
			PointF pointE = new PointF(52.40054f, 52.00901f);
			PointF[] points = { pointA, pointA, pointB, pointB, pointD, pointE, pointC, pointC, pointA, pointA };
			float originalWidth = maxX - minX;
			float originalHeight = maxY - minY;
			GraphicsPath path = new GraphicsPath();
			Matrix transform = new Matrix();
			float widthScale = (float)rectWidth / originalWidth;
			float heightScale = (float)rectHeight / originalHeight;
			float scaleFactor = Math.Min(widthScale, heightScale);
			// Scaling by the smaller factor keeps the shape's proportions inside the bounds. For
			// 16 by 20 bounds, min(16/166, 20/197) is about 0.0964, giving a height near 19.0 and
			// a vertical shift of about (20 - 19.0) / 2 - 1 = -0.5.
			transform.Scale(scaleFactor, scaleFactor);
			path.AddBeziers(points);
			path.Transform(transform);
			transform.Dispose();
			transform = new Matrix();
			transform.Translate(bounds.Left, (float)bounds.Top + (rectHeight - scaleFactor * originalHeight) / 2f - 1f);
			path.Transform(transform);
			transform.Dispose();
			return path;
		}
		#endregion
		#region PaintBackground
		/// <summary>
		/// Without row indicators, the focused row is marked by filling its cell with the indicator
		/// blend. The focused blend is used only while the tree itself has focus. Every other row
		/// uses the appearance's back brush.
		/// </summary>
		private void PaintBackground(CustomDrawNodeCellEventArgs e) {
			if (e.Node.Focused && !tlReferences.OptionsView.ShowIndicator) {
				SolidBrush brush = new SolidBrush(GetIndicatorColor(tlReferences.Focused));
				e.Graphics.FillRectangle(brush, e.Bounds);
				if (brush != null)
					brush.Dispose();
			}
			else
				e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), e.Bounds);
		}
		private void PaintBackground(Graphics graphics, Rectangle bounds, int emphasisStartX, int emphasisEndX, int leftPixel) {
			return;
		}
		#endregion
		#region PaintMember
		private void PaintMember(CustomDrawNodeCellEventArgs e, NodeInfo nodeInfo) {
			this.DrawNode(e, nodeInfo.Text, nodeInfo.Summary, MemberFont, GetMemberColor());
			return;
		}
		#endregion
		#region PaintNamespaceNode
		private void PaintNamespaceNode(CustomDrawNodeCellEventArgs e, NodeInfo nodeInfo) {
			DrawNode(e, nodeInfo.Text, nodeInfo.Summary, NamespaceFont, GetNamespaceColor());
		}
		#endregion
		#region DrawBorder
		/// <summary>
		/// Emphasis coordinates are relative to the cell's left edge. The height is reduced by one
		/// because DrawRectangle draws one pixel beyond the given height.
		/// </summary>
		private static void DrawBorder(CustomDrawNodeCellEventArgs e, int emphasisStartX, int emphasisEndX) {
			Pen borderPen = SyntaxPainter.GetBorderPen();
			int borderWidth = emphasisEndX - emphasisStartX;
			int borderX = e.Bounds.Left + emphasisStartX;
			int borderY = e.Bounds.Top;
			Rectangle borderRect = new Rectangle(borderX, borderY, borderWidth, e.Bounds.Height - 1);
			e.Graphics.DrawRectangle(borderPen, borderRect);
		}
		#endregion
		#region GetPositionText
		/// <summary>
		/// Gives "(line,offset)", such as "(12,5)". A null NodeInfo gives null, which
		/// PaintReference treats as having no position.
		/// </summary>
		private String GetPositionText(NodeInfo nodeInfo) {
			if (nodeInfo == null)
				return null;
			return string.Format("({0},{1})", nodeInfo.Line, nodeInfo.Offset);
		}
		#endregion
		#region PaintReference
		/// <summary>
		/// Draws a reference row: the background, then the code (syntax-colored with a position
		/// prefix when tokens exist, otherwise plain), then a border around the emphasized span.
		/// Any exception is logged and not passed back into the tree's draw event.
		/// </summary>
		private void PaintReference(CustomDrawNodeCellEventArgs e, NodeInfo nodeInfo) {
			try {
				if (nodeInfo == null)
					return;
				PaintBackground(e);
				string languageID = nodeInfo.LanguageID;
				string lineText = nodeInfo.Text;
				string leftText = nodeInfo.LeftText;
				string rightText = nodeInfo.RightText;
				if (lineText == null || leftText == null || rightText == null)
					return;
				TreeListNode node = e.Node as TreeListNode;
				if (node == null || e.Graphics == null)
					return;
				int lineTextLength = lineText.Length;

				// The width of a space is measured once, with the first Graphics seen, and cached.
				// A value of zero means it has not been measured yet.
				if (_SpaceWidth == 0)
					_SpaceWidth = (int)SyntaxPainter.GetTextWidth(e.Graphics, " ", EditorFont, SyntaxPainter.TabbedFormat);

				TokenCollection tokens = nodeInfo.Tokens;

				// Calculate Emphasis Range
				_StartNormalHighlight = leftText.Length;
				// The span runs from the end of LeftText to the start of RightText, plus one. For
				// "foo(bar);" with left "foo(" and right ");", this gives 4 and 9 - 2 + 1 = 8.
				_StopNormalHighlight = lineTextLength - rightText.Length + 1;   // We need one more starting offset than measured by the text length
				_HighlightEmphasisRange = true;

				int emphasisStartX, emphasisEndX;
				// Converts the character span into pixel offsets within the line. They are used
				// for the border and passed to the token painter.
				SyntaxPainter.GetEmphasisCoordinates(e.Graphics, tokens, lineText, languageID, _StartNormalHighlight, _StopNormalHighlight, EditorFont, EditorBoldFont, SyntaxPainter.TabbedFormat, _SpaceWidth, out emphasisStartX, out emphasisEndX);

				// Disable emphasis range on the focused row if row indicators are turned off
				if (e.Node.Focused && !tlReferences.OptionsView.ShowIndicator && !SyntaxPainter.HasBackgroundHighlightColor(CodeEmphasis.SearchResult))
					_HighlightEmphasisRange = false;

				Rectangle textBounds = e.Bounds;
				int positionWidth = 0;
				string positionText = GetPositionText(nodeInfo);
				// A position shifts the code right by its width plus 2. For example, "(12,5)"
				// measured at 37.3 gives 38 + 2 = 40.
				if (!string.IsNullOrEmpty(positionText)) {
					// Measure the position text
					SizeF stringSize = e.Graphics.MeasureString(positionText, PositionFont, Int32.MaxValue, SyntaxPainter.TabbedFormat);
					positionWidth = (int)(Math.Ceiling(stringSize.Width) + 2);
					textBounds = new Rectangle(textBounds.X, textBounds.Y, textBounds.Width + positionWidth, textBounds.Height);
				}

				// Without tokens the position text itself is not drawn, but the plain code is
				// still shifted by positionWidth.
				if (tokens.Count == 0) {
					// Draw text as plain text
					DrawString(e.Graphics, new Rectangle(e.Bounds.X + positionWidth, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height), lineText, EditorFont, CodeRush.VSSettings.PlainText.ForegroundColor, SyntaxPainter.TabbedFormat);
				}
				else {
					// Draw the position if any
					DrawString(e.Graphics, e.Bounds, positionText, PositionFont, _PositionColor, SyntaxPainter.TabbedFormat);
					// Draw the code
					if (string.IsNullOrEmpty(positionText))
						textBounds = e.Bounds;
					else
						textBounds = new Rectangle(e.Bounds.X + positionWidth, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
					// Control height / measured text height
					SizeF measuredSize = e.Graphics.MeasureString(lineText, EditorFont);
					// Code shorter than the row is centered by moving the bounds down half the
					// difference and shrinking them to the text height. A row of 20 with text of
					// 15 gives 2.5, which is truncated to 2.
					if (measuredSize.Height < textBounds.Height) {
						float halfHeightDifference = (textBounds.Height - measuredSize.Height) / 2f;
						textBounds = new Rectangle(textBounds.X, textBounds.Y + (int)halfHeightDifference, textBounds.Width, (int)measuredSize.Height);
					}
					SyntaxPainter.PaintForegroundTokens(e.Graphics, textBounds, tokens, lineText, languageID,
															EditorFont, EditorBoldFont, _SpaceWidth,
															false, 0, SyntaxPainter.TabbedFormat,
															e.Bounds.X + emphasisStartX + positionWidth,
															e.Bounds.X + emphasisEndX + positionWidth,
															GetEmphasis);
				}
				// The border is drawn in both branches, shifted by the same position width as the
				// code.
				DrawBorder(e, emphasisStartX + positionWidth, emphasisEndX + positionWidth);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		#endregion	
		#region GetMemberColor
		/// <summary>
		/// Members blend at 100, while the project, file, type and namespace colors all use 70, so
		/// member rows differ from the grouping rows.
		/// </summary>
		private static Color GetMemberColor() {
			return CodeRush.Color.Blend(CodeRush.VSSettings.PlainText.ForegroundColor, CodeRush.VSSettings.BackgroundColor, 100);
		}
		#endregion
		#region GetProjectColor
		private static Color GetProjectColor() {
			return CodeRush.Color.Blend(CodeRush.VSSettings.PlainText.ForegroundColor, CodeRush.VSSettings.BackgroundColor, 70);
		}
		#endregion
		#region GetFileColor
		private static Color GetFileColor() {
			return CodeRush.Color.Blend(CodeRush.VSSettings.PlainText.ForegroundColor, CodeRush.VSSettings.BackgroundColor, 70);
		}
		#endregion
		#region GetTypeColor
		private static Color GetTypeColor() {
			return CodeRush.Color.Blend(CodeRush.VSSettings.PlainText.ForegroundColor, CodeRush.VSSettings.BackgroundColor, 70);
		}
		#endregion
		#region GetNamespaceColor
		private static Color GetNamespaceColor() {
			return CodeRush.Color.Blend(CodeRush.VSSettings.PlainText.ForegroundColor, CodeRush.VSSettings.BackgroundColor, 70);
		}
		#endregion
		#region PaintProjectNode
		private void PaintProjectNode(CustomDrawNodeCellEventArgs e, NodeInfo nodeInfo) {
			DrawNode(e, nodeInfo.Text, nodeInfo.Summary, ProjectFont, GetProjectColor());
		}
		#endregion
		#region PaintSourceFile
		/// <summary>
		/// Only the file name part of the stored path is shown.
		/// </summary>
		private void PaintSourceFile(CustomDrawNodeCellEventArgs e, NodeInfo nodeInfo) {
			DrawNode(e, Path.GetFileName(nodeInfo.Text), nodeInfo.Summary, SourceFileFont, GetFileColor());
		}
		#endregion

		#region PaintType
		private void PaintType(CustomDrawNodeCellEventArgs e, NodeInfo nodeInfo) {
			DrawNode(e, nodeInfo.Text, nodeInfo.Summary, TypeFont, GetTypeColor());
		}
		#endregion
		#region pnlIcon_Paint
		/// <summary>
		/// A negative _ParentIconIndex means there is no icon. This panel draws from the highlight
		/// image list, not from SourceModelImages.
		/// </summary>
		private void pnlIcon_Paint(object sender, PaintEventArgs e) {
			if (_ParentIconIndex < 0)
				return;
			DrawTransparentImage(e.Graphics, _ParentIconIndex, pnlIcon.ClientRectangle, CodeRush.Resources.SourceModelHighlightImages);
		}
		#endregion
		#region tlReferences_CustomDrawNodeButton
		/// <summary>
		/// Expand and collapse buttons use the editor background and this window's two button line
		/// colors.
		/// </summary>
		private void tlReferences_CustomDrawNodeButton(object sender, CustomDrawNodeButtonEventArgs e) {
			TreeListVisualizer.DrawNodeButton(e, CodeRush.VSSettings.BackgroundColor, _ExpandCollapseButtonLineColor, _ExpandCollapsePlusMinusLineColor);
		}
		#endregion
	}
}
