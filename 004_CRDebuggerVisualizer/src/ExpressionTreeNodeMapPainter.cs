/*
 * Paints a small map of an expression tree onto a WinForms control. Each focusable node is a
 * circle, or a square when Boolean conclusiveness highlighting applies, and is joined by a line to
 * its parent inside a rounded border that also clips the control. ReloadColors must run before
 * DrawNodeMap because it creates every pen and brush used in drawing, after disposing the previous
 * set. CalculateSize and DrawNode share a 24-unit grid, with columns taken from a shared counter
 * and rows from nesting level.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

using CR_DebuggerVisualizer.Options;
using Point = System.Drawing.Point;
using Region = System.Drawing.Region;
using Color = System.Drawing.Color;

namespace CR_DebuggerVisualizer
	{
	class ExpressionTreeNodeMapPainter
		{
		Brush _FocusedBrush;
		Brush _InvisibleBrush;
		Brush _ParentBrush;
		Brush _RegularBrush;
		Brush _FocusedConclusiveBrush;
		Brush _ParentConclusiveBrush;
		Brush _RegularConclusiveBrush;
		Pen _InvisiblePen;
		Pen _RegularPen;
		Pen _FocusedPen;
		Pen _ParentPen;
		Pen _RegularConclusivePen;
		Pen _FocusedConclusivePen;
		Pen _ParentConclusivePen;
		Pen _LinePen;
		Pen _ParentLinePen;
		Pen _BorderPen;
		Pen _BorderArcPen;
		/// <summary>
		/// Node markers are 7 units across. The border and clip corners use a 10-unit diameter,
		/// which is why the straight edges start 5 units in.
		/// </summary>
		const float CircleDiameter = 7;
		const float CircleRadius = CircleDiameter / 2f;
		const float CornerDiameter = 10;
		const float CornerRadius = CornerDiameter / 2f;

		/// <summary>
		/// When true, conclusive nodes get the square marker and conclusive colors even if the
		/// global option is off.
		/// </summary>
		readonly bool _ForceConclusivePainting;

		public ExpressionTreeNodeMapPainter(bool forceConclusivePainting)
			{
			_ForceConclusivePainting = forceConclusivePainting;
			}

		/// <summary>
		/// The column counter starts at 0 and is passed by reference, so every recursive call
		/// advances the same counter. The top node gets a parent of (0, 0), so it draws no line to
		/// a parent.
		/// </summary>
		public void DrawNodeMap(ExpressionTree tree, Control surface, PaintEventArgs e)
			{
			surface.Region = CalculateRegion(surface.Size);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			int xLevel = 0;
			DrawBorder(e.Graphics, surface.Size);
			ExpressionTreeNode topLevelNode = tree.TopNode;
			DrawNode(e.Graphics, tree, topLevelNode, 0, 0, ref xLevel);
			}
		/// <summary>
		/// The path goes clockwise from the top-left arc through the top-right, bottom-right and
		/// bottom-left arcs, joined by straight edges inset 5 units; the start angles 360 and -270
		/// are the same as 0 and 90. An empty size returns a parameterless Region, which in GDI+ is
		/// infinite.
		/// </summary>
		public Region CalculateRegion(Size size)
		{
			if(size.IsEmpty)
				return new Region();
			int width = size.Width;
			int height = size.Height;
			GraphicsPath backgroundClipPath = new GraphicsPath();
			backgroundClipPath.AddArc(0, 0, CornerDiameter, CornerDiameter, 180, 90);
			backgroundClipPath.AddArc(width - CornerDiameter - 1, 0, CornerDiameter, CornerDiameter, 270, 90);
			backgroundClipPath.AddLine(width, 5, width, height - 5);
			backgroundClipPath.AddArc(width - CornerDiameter - 1, height - CornerDiameter - 1, CornerDiameter, CornerDiameter, 360, 90);
			backgroundClipPath.AddLine(width - 5, height, 5, height);
			backgroundClipPath.AddArc(0, height - CornerDiameter - 1, CornerDiameter, CornerDiameter, -270, 90);
			backgroundClipPath.CloseFigure();
			Region region = new Region(backgroundClipPath);
			backgroundClipPath.Dispose();
			return region;
		}
		/// <summary>
		/// The width allows 24 units for each visualizable node with no focusable children, and the
		/// height allows 24 per nesting level. Three such nodes with a deepest level of 2 give 72
		/// by 48. A null tree gives an empty size.
		/// </summary>
		public Size CalculateSize(ExpressionTree tree)
			{
			if (tree == null)
				return Size.Empty;
			int maxLevel = tree.Nodes.Max(node => node.NestingLevel);
			int maxNodes = tree.Nodes.Count(node => node.CanBeVisualized && !tree.GetDirectFocusableChildren(node).Any());
			return new Size(24*maxNodes, 24*maxLevel);
			}
		/// <summary>
		/// The fields keep pointing at the disposed objects; ReloadColors replaces them right after
		/// calling this.
		/// </summary>
		public void ClearColors()
			{
			if (_LinePen != null) _LinePen.Dispose();
			if (_ParentLinePen != null) _ParentLinePen.Dispose();
			if (_BorderPen != null) _BorderPen.Dispose();
			if (_BorderArcPen != null) _BorderArcPen.Dispose();
			if (_RegularPen != null) _RegularPen.Dispose();
			if (_RegularConclusivePen != null) _RegularConclusivePen.Dispose();
			if (_InvisiblePen != null) _InvisiblePen.Dispose();
			if (_FocusedPen != null) _FocusedPen.Dispose();
			if (_FocusedConclusivePen != null) _FocusedConclusivePen.Dispose();
			if (_ParentPen != null) _ParentPen.Dispose();
			if (_ParentConclusivePen != null) _ParentConclusivePen.Dispose();
			if (_FocusedBrush != null) _FocusedBrush.Dispose();
			if (_InvisibleBrush != null) _InvisibleBrush.Dispose();
			if (_ParentBrush != null) _ParentBrush.Dispose();
			if (_RegularBrush != null) _RegularBrush.Dispose();
			if (_FocusedConclusiveBrush != null) _FocusedConclusiveBrush.Dispose();
			if (_ParentConclusiveBrush != null) _ParentConclusiveBrush.Dispose();
			if (_RegularConclusiveBrush != null) _RegularConclusiveBrush.Dispose();
			}

		/// <summary>
		/// Sets the control's back color and builds a new pen and brush for each state: hidden,
		/// regular, focused and parent, each with a conclusive variant except hidden, plus pens for
		/// lines and the border. Focused borders are 1.8 units wide and hidden ones are 2.
		/// </summary>
		public void ReloadColors(Control surface, IColorOptions options)
			{
			ClearColors();
			surface.BackColor = options.NodeMapBackground;
			_LinePen = new Pen(options.NodeMapLine, 1f);
			_ParentLinePen = new Pen(options.NodeMapParentLine, 1f);
			var borderColor = options.NodeMapBorder;
			_BorderPen = new Pen(borderColor, 1f);
			_BorderArcPen = new Pen(borderColor, 2f);
			_InvisiblePen = new Pen(options.NodeMapHiddenNodeBorder, 2f);
			_RegularPen = new Pen(options.NodeMapNodeBorder, 1f);
			_FocusedPen = new Pen(options.NodeMapActiveNodeBorder, 1.8f);
			_ParentPen = new Pen(options.NodeMapParentNodeBorder, 1f);
			_RegularConclusivePen = new Pen(options.NodeMapConclusiveNodeBorder, 1.0f);
			_FocusedConclusivePen = new Pen(options.NodeMapActiveConclusiveNodeBorder, 1.8f);
			_ParentConclusivePen = new Pen(options.NodeMapParentConclusiveNodeBorder, 1.0f);
			_FocusedBrush = new SolidBrush(options.NodeMapActiveNodeBackground);
			_InvisibleBrush = new SolidBrush(options.NodeMapHiddenNodeBackground);
			_ParentBrush = new SolidBrush(options.NodeMapParentNodeBackground);
			_RegularBrush = new SolidBrush(options.NodeMapNodeBackground);
			_FocusedConclusiveBrush = new SolidBrush(options.NodeMapActiveConclusiveNodeBackground);
			_ParentConclusiveBrush = new SolidBrush(options.NodeMapParentConclusiveNodeBackground);
			_RegularConclusiveBrush = new SolidBrush(options.NodeMapConclusiveNodeBackground);
			}

		/// <summary>
		/// Edges stop 5 units short of each corner, where a 2-unit arc joins them; the right and
		/// bottom arcs are placed 1.5 units in from the far edges.
		/// </summary>
		void DrawBorder(Graphics graphics, Size size)
			{
			int width = size.Width;
			int height = size.Height;

			// Draw the border.
			graphics.DrawLine(_BorderPen, 5, 0, width-5, 0);
			graphics.DrawLine(_BorderPen, 5, height-1, width - 5, height - 1);
			graphics.DrawLine(_BorderPen, 0, 5, 0, height - 5);
			graphics.DrawLine(_BorderPen, width-1, 5, width-1, height - 5);
			graphics.DrawArc(_BorderArcPen, 0, 0, CornerDiameter, CornerDiameter, 180, 90);
			graphics.DrawArc(_BorderArcPen, width - CornerDiameter - 1.5F, 0, CornerDiameter, CornerDiameter, 270, 90);
			graphics.DrawArc(_BorderArcPen, width - CornerDiameter - 1.5F, height - CornerDiameter - 1.5F, CornerDiameter, CornerDiameter, 0, 90);
			graphics.DrawArc(_BorderArcPen, 0, height - CornerDiameter - 1.5F, CornerDiameter, CornerDiameter, 90, 90);
			}
		/// <summary>
		/// A marker's top-left corner is at x = 8 + 24 × column and y = 8 + 24 × (nesting level −
		/// 1). Column 2 at level 3 gives (56, 56), and lines meet the marker at its center (59.5,
		/// 59.5).
		/// </summary>
		void DrawNode(Graphics graphics, ExpressionTree tree, ExpressionTreeNode currentNode, float parentX, float parentY, ref int xLevel)
			{
			int currentLevelForIndent = currentNode.NestingLevel;
			float x = 8 + 24f * xLevel;
			float y = 8 + 24f * (currentNode.NestingLevel - 1);
			// The column advances only when a child's nesting level equals the comparison level.
			// That level starts as this node's nesting level and becomes the previous child's
			// Level after each child, so a child one level deeper stays in the current column.
			foreach (ExpressionTreeNode childNode in tree.GetDirectFocusableChildren(currentNode))
				{
				if (childNode.NestingLevel == currentLevelForIndent) // Child is for the same level, thus is sticking out horizontally
					xLevel += 1;
				// Children are drawn before this node's line and marker, so this marker is painted
				// over the ends of its children's lines.
				DrawNode(graphics, tree, childNode, x + CircleRadius, y + CircleRadius, ref xLevel);
				currentLevelForIndent = childNode.Level;
				}
			// Only the top node is called with (0, 0). Each child gets x = 11.5 + 24 × column and
			// y = 11.5 + 24 × (level − 1), which are never 0 for whole numbers, so every child
			// draws its line.
			if (parentX != 0 && parentY != 0)
				{
				Pen pen = GetLinePen(currentNode);

				// draw a line to the parent
				graphics.DrawLine(pen, parentX, parentY, x + CircleRadius, y + CircleRadius);
				}

			Brush brush = GetNodeBrush(currentNode);
			Pen borderPen = GetNodePen(currentNode);

			// Conclusive nodes get a square in place of the circle and return early. This test
			// ignores visibility, so a hidden conclusive node is still drawn as a square in the
			// hidden colors.
			if (_ForceConclusivePainting || DebuggerVisualizerOptions.Current.HighlightConclusiveBooleanSubexpressions)
				if (currentNode.BooleanConclusive != BooleanConclusiveness.NotConclusive)
					{
					graphics.FillRectangle(brush, x, y, CircleDiameter, CircleDiameter);
					graphics.DrawRectangle(borderPen, x, y, CircleDiameter, CircleDiameter);
					return;
					}
			graphics.FillEllipse(brush, x, y, CircleDiameter, CircleDiameter);
			graphics.DrawEllipse(borderPen, x, y, CircleDiameter, CircleDiameter);
			}

		/// <summary>
		/// Hidden nodes take the hidden pen first. Conclusive nodes, under the same condition
		/// DrawNode uses, then take a conclusive pen chosen by focus, and all other nodes take the
		/// focused, parent or regular pen. GetNodeBrush follows the same order.
		/// </summary>
		Pen GetNodePen(ExpressionTreeNode currentNode)
			{
			if (!currentNode.IsVisible)
				return _InvisiblePen;
			if (_ForceConclusivePainting || DebuggerVisualizerOptions.Current.HighlightConclusiveBooleanSubexpressions)
				if (currentNode.BooleanConclusive != BooleanConclusiveness.NotConclusive)
					{
					if (currentNode.Focus == ExpressionTreeNodeFocus.Focused)
						return _FocusedConclusivePen;
					if (currentNode.Focus == ExpressionTreeNodeFocus.ChildFocused)
						return _ParentConclusivePen;
					return _RegularConclusivePen;
					}
			if (currentNode.Focus == ExpressionTreeNodeFocus.Focused)
				return _FocusedPen;
			if (currentNode.Focus == ExpressionTreeNodeFocus.ChildFocused)
				return _ParentPen;
			return _RegularPen;
			}
		Brush GetNodeBrush(ExpressionTreeNode currentNode)
			{
			if (!currentNode.IsVisible)
				return _InvisibleBrush;
			if (_ForceConclusivePainting || DebuggerVisualizerOptions.Current.HighlightConclusiveBooleanSubexpressions)
				if (currentNode.BooleanConclusive != BooleanConclusiveness.NotConclusive)
					{
					if (currentNode.Focus == ExpressionTreeNodeFocus.Focused)
						return _FocusedConclusiveBrush;
					if (currentNode.Focus == ExpressionTreeNodeFocus.ChildFocused)
						return _ParentConclusiveBrush;
					return _RegularConclusiveBrush;
					}
			if (currentNode.Focus == ExpressionTreeNodeFocus.Focused)
				return _FocusedBrush;
			if (currentNode.Focus == ExpressionTreeNodeFocus.ChildFocused)
				return _ParentBrush;
			return _RegularBrush;
			}
		/// <summary>
		/// Any focus value other than NotFocused uses the parent line pen.
		/// </summary>
		Pen GetLinePen(ExpressionTreeNode currentNode)
			{
			if (currentNode.Focus != ExpressionTreeNodeFocus.NotFocused)
				return _ParentLinePen;
			return _LinePen;
			}
		}
	}
