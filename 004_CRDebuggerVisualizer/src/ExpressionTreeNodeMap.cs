/*
 * Shows an expression tree as a borderless, non-activating topmost popup beside the expression in
 * a CodeRush text view, and keeps it placed there as the editor scrolls, the IDE moves and focus
 * changes. Show binds the tree, sizes the window with the painter, places it, records the
 * character it sits over, and displays it without stealing focus. After that, UpdateLocation moves
 * the window back over that character, using the pixel offset saved with it. The IDE event
 * handlers hide, re-show or close the window. UnbindExpressionTree clears the tree and the view,
 * which turns later handlers into no-ops.
 */
using DebugMode = DevExpress.CodeRush.Diagnostics.DebugMode;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace CR_DebuggerVisualizer
{
	// Prevent Visual Studio activation when click on the form
	internal class ExpressionTreeNodeMap : Form
	{
		/// <summary>
		/// Text view the window is attached to; null whenever no tree is bound, and every handler
		/// checks this first.
		/// </summary>
		private TextView _ActiveView;
		/// <summary>
		/// Pixel offset from the anchored character's position to the window's top-left corner,
		/// reapplied by UpdateLocation.
		/// </summary>
		private Size _DeltaSize;
		private ExpressionTreeNodeMapPainter _Painter;
		/// <summary>
		/// Line and column of the character under the window's top-left corner; the window follows
		/// this character when the view scrolls.
		/// </summary>
		private SourcePoint _StickSourcePoint;
		private const int WS_EX_NOACTIVATE = 0x08000000;
		private const int WS_EX_TOOLWINDOW = 0x00000080;
		private const int CS_DROPSHADOW = 0x00020000;
		/// <summary>
		/// Negated cursor position inside the form at mouse-down, so dragging keeps the grabbed
		/// point under the cursor.
		/// </summary>
		private Point _MouseOffset;
		private ExpressionTree _ExpressionTree;
		private System.ComponentModel.IContainer components;

		public ExpressionTreeNodeMap()
		{
			InitializeComponent();

			_Painter = new ExpressionTreeNodeMapPainter(false);
			_Painter.ReloadColors(this, CR_DebuggerVisualizer.Options.ColorOptions.Current);

			// Each subscription here is removed in Dispose; a handler left attached would keep
			// calling into the disposed form.
			CodeRush.VSSettings.VSThemeChanged += VSSettings_VSThemeChanged;

			EventNexus.VisualStudioDeactivated += EventNexus_VisualStudioDeactivated;
			EventNexus.VisualStudioActivated += EventNexus_VisualStudioActivated;
			EventNexus.ZenmeRixUnloading += EventNexus_ZenmeRixUnloading;
			EventNexus.OptionsChanged += EventNexus_OptionsChanged;
			EventNexus.EditorScrolled += EventNexus_EditorScrolled;
			EventNexus.WindowMoved += EventNexus_WindowMoved;
			EventNexus.WindowActivated += EventNexus_WindowActivated;
			EventNexus.DocumentClosing += EventNexus_DocumentClosing;
			EventNexus.BeginShutdown += EventNexus_BeginShutdown;
			EventNexus.TextViewActivated += EventNexus_TextViewActivated;
			EventNexus.TextViewDeactivated += EventNexus_TextViewDeactivated;
			EventNexus.OptionsActivated += EventNexus_OptionsActivated;
			EventNexus.OptionsDeactivated += EventNexus_OptionsDeactivated;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaches tree and node handlers before the IDE handlers are removed.
				UnbindExpressionTree();

                CodeRush.VSSettings.VSThemeChanged -= VSSettings_VSThemeChanged;

				EventNexus.VisualStudioActivated -= EventNexus_VisualStudioActivated;
				EventNexus.VisualStudioDeactivated -= EventNexus_VisualStudioDeactivated;
				EventNexus.ZenmeRixUnloading -= EventNexus_ZenmeRixUnloading;
				EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
				EventNexus.EditorScrolled -= EventNexus_EditorScrolled;
				EventNexus.WindowMoved -= EventNexus_WindowMoved;
				EventNexus.WindowActivated -= EventNexus_WindowActivated;
				EventNexus.DocumentClosing -= EventNexus_DocumentClosing;
				EventNexus.BeginShutdown -= EventNexus_BeginShutdown;
				EventNexus.TextViewActivated -= EventNexus_TextViewActivated;
				EventNexus.TextViewDeactivated -= EventNexus_TextViewDeactivated;
				EventNexus.OptionsActivated -= EventNexus_OptionsActivated;
				EventNexus.OptionsDeactivated -= EventNexus_OptionsDeactivated;

				_Painter.ClearColors();

				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		public void Show(TextView textView, ExpressionTree expressionTree)
		{
			if (textView == null || expressionTree == null)
				return;


			// Must run before _ActiveView is assigned, because unbinding also sets _ActiveView to
			// null; it also detaches handlers from any previously shown tree.
			UnbindExpressionTree();

			_ActiveView = textView;

			// Binding comes before sizing and placement, since both read _ExpressionTree.
			BindExpressionTree(expressionTree);

			var bounds = CalculateSize();
			Size = bounds;
			var location = CalculateLocation(textView, bounds);
			Location = location;
			// Anchors the window to the character under its new top-left corner so that later
			// scrolls move it with the code.
			CalculateStickPoint(location);

			ShowWindow(this, Location);
		}

		private void ShowWindow(IWin32Window window, Point position)
		{
			//Show window but do not activate
			NativeMethods.SetWindowPos(window, DevExpress.CodeRush.Win32.Constants.HWND_TOPMOST, position.X, position.Y, 0, 0, WindowPosFlags.SWP_NOSIZE | WindowPosFlags.SWP_NOACTIVATE | WindowPosFlags.SWP_SHOWWINDOW);
		}

        public void HideWindow()
        {           
            // Unbinding before hiding leaves the handlers with nothing to act on, so they cannot
            // show the window again.
            UnbindExpressionTree();
			Hide();
        }

        private void CalculateStickPoint(Point screenLocation)
		{
			if (_ActiveView == null)
				return;
			int line, col;
			// Maps the window's screen corner to a line and column in the view.
			var viewLocation = _ActiveView.ToClientPoint(screenLocation);
			_ActiveView.GetLineAndColumn(viewLocation, out line, out col);
			_StickSourcePoint = new SourcePoint(line, col);
			// The offset stays zero if the character's position cannot be resolved.
			_DeltaSize = Size.Empty;
			var adjacentScreenLocation = Point.Empty;
			if (_ActiveView.GetPoint(_StickSourcePoint, out adjacentScreenLocation))
			{
				adjacentScreenLocation = _ActiveView.ToScreenPoint(adjacentScreenLocation);
				// Example: window at screen (500,300) over a character drawn at (480,290) gives a
				// delta of (20,10).
				_DeltaSize.Width = screenLocation.X - adjacentScreenLocation.X;
				_DeltaSize.Height = screenLocation.Y - adjacentScreenLocation.Y;
			}
		}

		private Size CalculateSize()
		{
			return _Painter.CalculateSize(_ExpressionTree);
		}

		/// <summary>
		/// Gets window's location. Aligns right and stays under all code elements on last line (longest line in a value map),
		/// up to bottom.
		/// </summary>
		/// <param name="textView">Active text view</param>
		/// <param name="bounds">Size of value visualizer window</param>
		private Point CalculateLocation(TextView textView, Size bounds)
		{
			if (textView == null || _ExpressionTree == null)
				return Point.Empty;

			var height = bounds.Height;
			var width = bounds.Width;

			var viewBounds = textView.Bounds;

			// Uses the top parent of the first node, so the whole outer expression decides the
			// placement.
			var varNode = _ExpressionTree.Nodes.First().TopParent;
			int lastLine;
			var locationAtEndOfLongestLine = textView.GetPointAtEndOfLongestLine(varNode.Range, out lastLine);
			// Leaves a 30-pixel gap to the right of the longest line.
			locationAtEndOfLongestLine.Offset(30, 0);

			int lengthOfLeadingEdgeOfExpression = textView.LengthOfLine(lastLine);
			//Fix location of longest line when expression wraps
			var fixedLocation = locationAtEndOfLongestLine;
			if (lastLine != varNode.Range.Start.Line)
			{
				// For a wrapped expression, keeps the X of the longest line but takes Y from the
				// expression's first line; the column only matters for that Y.
				fixedLocation = new Point(fixedLocation.X, textView.GetPoint(varNode.Range.Start.Line, lengthOfLeadingEdgeOfExpression).Y);
				fixedLocation.Offset(30, 0);
			}


			// First choice: the window fits right of the code. Example: view right 1000, width
			// 200, line end at 850 is not below 800, so the else branch is used.
			if (locationAtEndOfLongestLine.X < viewBounds.Right - width)
			{
				// Drops the window to the bottom edge when it would run past it.
				if (fixedLocation.Y < viewBounds.Bottom - height)
					return textView.ToScreenPoint(fixedLocation);
				// else expression is near bottom of view, adjust vertically in this case
				return textView.ToScreenPoint(new Point(fixedLocation.X, viewBounds.Bottom - height));
			}
			else
			{ //If VV goes wider than view or if expression goes near right side - adjust vertically to keep code uncovered
				// Second choice: right-aligned and directly above the expression's first line,
				// when there is room above it.
				if (fixedLocation.Y > viewBounds.Top + height)
					return textView.ToScreenPoint(new Point(viewBounds.Right - width, fixedLocation.Y - height));
				
				var locationOfEndOfLastLine = locationAtEndOfLongestLine;

				//Fix location of longest line when expression wraps
				if (lastLine != varNode.Range.End.Line)
				{
					// Third choice needs the expression's last line, so a wrapped expression takes
					// its Y from its end line.
					locationOfEndOfLastLine = new Point(locationOfEndOfLastLine.X, textView.GetPoint(varNode.Range.End.Line, lengthOfLeadingEdgeOfExpression).Y); //here we are definitely below top
					locationOfEndOfLastLine.Offset(30, 0);
				}

				// Places the window one line height below the expression, right-aligned, if it
				// fits above the bottom edge.
				if (locationOfEndOfLastLine.Y + textView.LineHeight < viewBounds.Bottom - height)
					return textView.ToScreenPoint(new Point(viewBounds.Right - width, locationOfEndOfLastLine.Y + textView.LineHeight));
				// else in last resort, move the window to narrow and at the bottom of the view
				return textView.ToScreenPoint(new Point(viewBounds.Right - width, viewBounds.Bottom - height));
			}
		}

		void UpdateLocation()
		{
			Point location;

			// GetPoint fails when the anchored character cannot be placed in the view, for example
			// after it scrolls away, and the window is then hidden.
			if (_ActiveView.GetPoint(_StickSourcePoint, out location))
			{
				location.Offset(_DeltaSize.Width, _DeltaSize.Height);
				// Hides the window rather than drawing it partly over the gutter or past the
				// view's edges.
				if (!IsNodeMapWithinView(location))
				{
					Hide();
					return;
				}
				var newLocation = _ActiveView.GetScreenPoint(location);
				ShowWindow(this, newLocation);
			}
            else
			{
				Hide();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Stores the negated click offset so OnMouseMove can subtract it from the cursor
			// position.
			_MouseOffset = new Point(-e.X, -e.Y);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button != MouseButtons.Left)
				return;

			try
			{
				var mousePosition = Control.MousePosition;
				mousePosition.Offset(_MouseOffset.X, _MouseOffset.Y);
				// Keeps the grabbed point under the cursor, then re-anchors so that scrolling
				// follows the new spot.
				Location = mousePosition;
				CalculateStickPoint(mousePosition);
			}
			catch (Exception ex)
			{
				// Exceptions during a drag are logged and not rethrown.
				LogBase<DebugMode.Log>.SendException(ex);
			}
		}


		#region EventNexus handlers
		private void EventNexus_EditorScrolled(EditorScrolledEventArgs ea)
		{
			if (_ExpressionTree == null || _ActiveView == null)
				return;
			// Scrolls in other views do not move this window.
			if (_ActiveView != ea.TextView)
				return;

			UpdateLocation();
		}

		private void EventNexus_WindowMoved(EnvDTE.Window window, int left, int top, int width, int height)
		{
			if (_ExpressionTree == null || _ActiveView == null)
				return;

			// Reacts only when the moved window is the IDE main window.
			if (window.HWnd.ToInt32() == CodeRush.IDE.Handle.ToInt32())
			{
				UpdateLocation();
			}
		}

		private void EventNexus_WindowActivated(EnvDTE.Window gotFocusWindow, EnvDTE.Window lostFocusWindow)
		{
			if (_ActiveView == null)
				return;

			// Ignores activations with no previous window or no document; it re-places the window
			// for its own document and hides it for any other.
			if (gotFocusWindow != null &&
				lostFocusWindow != null)
			{
				if (gotFocusWindow.Document != null)
				{
					if (gotFocusWindow.Document.FullName == _ActiveView.TextDocument.FullName)
					{
						UpdateLocation();
					}
					else
						Hide();
				}
			}
		}

		private void EventNexus_DocumentClosing(DocumentEventArgs ea)
		{
			if (_ActiveView == null)
				return;

			if (_ActiveView.TextDocument == ea.Document)
			{
				// HideWindow also unbinds, so the closed document's view is no longer referenced.
				HideWindow();
			}
		}

        private void EventNexus_BeginShutdown()
        {            
            UnbindExpressionTree();
            Close();
        }

        private void EventNexus_TextViewActivated(TextViewEventArgs ea)
		{
			if (_ActiveView == null)
				return;

			if (ea.TextView != _ActiveView)
				return;

			UpdateLocation();
		}

		void EventNexus_TextViewDeactivated(TextViewEventArgs ea)
		{
			if (_ActiveView == null)
				return;

			if (ea.TextView != _ActiveView)
				return;

			// Stays visible while the popup itself, the shortcuts hint, or the still-active view
			// in a non-modal IDE has focus.
			if (Focused)
				return;

			if (CodeRush.Hints.ShortcutsHintIsFocused)
				return;

			if (CodeRush.IDE.IsActive && !CodeRush.IDE.IsModal &&
				_ActiveView.IsActive)
				return;

			Hide();
		}

		void EventNexus_OptionsDeactivated(EventArgs ea)
		{
			if (_ActiveView == null)
				return;
			if (CodeRush.IDE.IsActive && !CodeRush.IDE.IsModal &&
				_ActiveView.IsActive)
				ShowWindow(this, Location);
		}

		void EventNexus_OptionsActivated(EventArgs ea)
		{
			if (_ActiveView == null)
				return;

			Hide();
		}

		void EventNexus_VisualStudioDeactivated()
		{
			if (_ActiveView == null)
				return;
			Hide();
		}

		void EventNexus_VisualStudioActivated()
		{
			if (_ExpressionTree == null)
				return;
			if (_ActiveView == null)
				return;
			if (CodeRush.IDE.IsActive && !CodeRush.IDE.IsModal &&
				_ActiveView.IsActive)
				ShowWindow(this, Location);
		}

		private void EventNexus_ZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea)
		{
            UnbindExpressionTree();
			Close();
		}

        private void VSSettings_VSThemeChanged(object sender, EventArgs e)
        {
            BackColor = CodeRush.VSSettings.BackgroundColor;
        }

		private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
		{
			// A painting options change reloads the colors before repainting; other visualizer
			// options only repaint.
			if (ea.OptionsPages.Contains(typeof (CR_DebuggerVisualizer.Options.OptDebuggerVisualizerPainting)))
			{
				_Painter.ReloadColors(this, CR_DebuggerVisualizer.Options.ColorOptions.Current);
				Invalidate();
			}
			if (ea.OptionsPages.Contains(typeof (CR_DebuggerVisualizer.Options.OptDebuggerVisualizer)))
			{
				Invalidate();
			}
        }

        #endregion

        private bool IsNodeMapWithinView(Point location)
		{
			// X must lie between the gutter and the view width plus the gutter, and Y between 0
			// and the view height, for the window's full size.
			return location.X >= _ActiveView.GutterWidth && location.X + Width <= _ActiveView.Width + _ActiveView.GutterWidth && location.Y >= 0 && location.Y + Height <= _ActiveView.Height;
		}

		#region ExpressionTree
		private void BindExpressionTree(ExpressionTree expressionTree)
		{
			if (expressionTree == null)
				return;

			_ExpressionTree = expressionTree;

			expressionTree.VisualInfoChanged += NodeFocusChanged;
			foreach (ExpressionTreeNode treeNode in expressionTree.Nodes)
			{
				// Focus handlers are attached only to nodes that can be visualized; unbinding
				// removes them from all nodes, which is harmless in .NET for nodes never
				// subscribed.
				if (treeNode.CanBeVisualized)
					treeNode.FocusChanged += NodeFocusChanged;
			}
		}

		private void UnbindExpressionTree()
		{
			if (_ExpressionTree == null)
				return;

			_ExpressionTree.VisualInfoChanged -= NodeFocusChanged;
			foreach (ExpressionTreeNode treeNode in _ExpressionTree.Nodes)
			{
				treeNode.FocusChanged -= NodeFocusChanged;
			}
			_ExpressionTree = null;
			_ActiveView = null;
			_StickSourcePoint = SourcePoint.Empty;
		}


		private void NodeFocusChanged(object sender, EventArgs e)
		{
			// Any focus or visual change repaints the whole map.
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if (_ExpressionTree == null)
				return;

			_Painter.DrawNodeMap(_ExpressionTree, this, e);
		}
		#endregion

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams createParams = base.CreateParams;
				// Sets exactly these two extended styles: clicks do not activate the window, and
				// it stays out of the taskbar.
				createParams.ExStyle = WS_EX_NOACTIVATE | WS_EX_TOOLWINDOW;
				createParams.ClassStyle = createParams.ClassStyle | CS_DROPSHADOW;
				return createParams;
			}
		}		
			 

		#region windows components

		private void InitializeComponent()
        {
            SuspendLayout();
			//
            // ExpressionTreeNodeMap
			//
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.PaleGreen;
            ClientSize = new Size(284, 262);
            FormBorderStyle = FormBorderStyle.None;
            Name = "ExpressionTreeNodeMap";
            Text = "ExpressionTreeNodeMap";
            ResumeLayout(false);
        }
        #endregion
	}
}
