/*
 * Shows a selector over a source range in the editor and turns picker keystrokes into events whose
 * handlers decide the new range. Focus-previous and focus-next raise SelectorChanged. The
 * handler's NewRange and SelectorPosition then become the selector's state. Horizontal move keys
 * only raise BeforeMove, and the real move happens when a caller invokes RefactorTargetMove, which
 * raises SelectorMoved and then AfterMove. Start must supply a view and a non-empty range first,
 * because moves and focus changes return early while the picker is hidden or inactive. Each
 * Refresh passes the current document, range and position to a ReorderSelectorSign, which swaps
 * its document adornment; the sign also offers static Draw overloads that share one appearance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.CodeRush.PlugInCore
{
	[ToolboxItem(true)]
	public class ReorderSelector : PickerBase
	{
		/// <summary>
		/// Set to None in OnInit and recorded by RefactorTargetMove just before the move is handed
		/// to OnMoveSelector.
		/// </summary>
		private MoveDirection _ActiveMoveDirection;
		/// <summary>
		/// Passed by reference as an out argument, so handler results land here directly; it
		/// becomes SourceRange.Empty when the relevant event has no handler.
		/// </summary>
		private SourceRange _SelectedRange;
		private SelectorPosition _SelectorPosition;
		/// <summary>
		/// Created in OnInit and null before it; ShowArrows, SelectorArrowType and
		/// HideSelectorAdornment check for null, but Refresh and ChangeSelector do not.
		/// </summary>
		private ReorderSelectorSign _Sign;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Raised on horizontal move keys with the current range and position; it does not change
		/// either.
		/// </summary>
		public event SelectorMovedEventHandler BeforeMove;
		public event EventHandler AfterMove;
		/// <summary>
		/// Handlers must fill NewRange and SelectorPosition on the event args, because both are
		/// copied back as the selector's new state.
		/// </summary>
		public event SelectorMovedEventHandler SelectorMoved;
		public event SelectorMovedEventHandler SelectorChanged;
		public event EventHandler Checked;
		public event EventHandler Canceled;
		public event EventHandler Commited;

		public ReorderSelector()
		  : base()
		{
			//// This call required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Registers with the container before designer initialization so the container owns this
		/// component.
		/// </summary>
		public ReorderSelector(System.ComponentModel.IContainer container)
		{
			//// Required for Windows.Forms Class Composition Designer support.
			container.Add(this);

			//// This call required by the Windows.Forms Designer.
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			((ISupportInitialize)(this)).BeginInit();
			((ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		/// The previous range is saved before OnChangeSelector overwrites the field through its out
		/// parameter, so the sign's bounds are computed from the range being left, not the new one.
		/// </summary>
		private void ChangeSelector(MoveDirection direction)
		{
			if ((IsActive == false) || (IsVisible == false))
				return;
			SourceRange previous = _SelectedRange;
			OnChangeSelector(direction, out _SelectedRange, out _SelectorPosition);
			_Sign.CalculateBounds(ActiveView, previous);
		}

		/// <summary>
		/// Only notifies; nothing moves until some handler calls RefactorTargetMove.
		/// </summary>
		private void InitiateMove(MoveDirection direction)
		{
			if (IsVisible && IsActive)
				OnBeforeMove(direction);
		}

		/// <summary>
		/// Creates the sign, which must exist before any Refresh because Refresh uses it without a
		/// null check.
		/// </summary>
		protected override void OnInit()
		{
			base.OnInit();
			_Sign = new ReorderSelectorSign();
			_ActiveMoveDirection = MoveDirection.None;
		}

		/// <summary>
		/// Left maps to Back and right maps to Forward; both only raise BeforeMove.
		/// </summary>
		protected override void OnMoveLeft(int steps)
		{
			base.OnMoveLeft(steps);
			InitiateMove(MoveDirection.Back);
		}

		protected override void OnMoveRight(int steps)
		{
			base.OnMoveRight(steps);
			InitiateMove(MoveDirection.Forward);
		}

		/// <summary>
		/// Focus keys change which range is selected instead of moving it.
		/// </summary>
		protected override void OnFocusPrevious(int steps)
		{
			base.OnFocusPrevious(steps);
			ChangeSelector(MoveDirection.Back);
		}

		protected override void OnFocusNext(int steps)
		{
			base.OnFocusNext(steps);
			ChangeSelector(MoveDirection.Forward);
		}

		protected override void OnCheck()
		{
			base.OnCheck();
			// The refresh only runs when a Checked handler is attached.
			if (Checked != null)
			{
				EventArgs ea = new EventArgs();
				Checked(this, ea);
				Refresh();
			}
		}

		protected override void OnAccept()
		{
			base.OnAccept();
			// Stop runs before Commited is raised, so handlers see a deactivated picker with no
			// active view.
			Stop();
			if (Commited != null)
			{
				EventArgs ea = new EventArgs();
				Commited(this, ea);
			}
		}

		protected override void OnCancel()
		{
			base.OnCancel();
			// As in OnAccept, the picker is stopped before Canceled handlers run.
			Stop();
			if (Canceled != null)
			{
				EventArgs ea = new EventArgs();
				Canceled(this, ea);
			}
		}

		protected override void OnStop()
		{
			base.OnStop();
			// The picker is deactivated and its view cleared before Refresh rebuilds the adornment
			// from the stored range.
			Deactivate();
			SetActiveView(null);
			Refresh();
		}

		/// <summary>
		/// Left empty, so this control paints nothing itself; the selector is shown only through
		/// the adornment that Refresh installs.
		/// </summary>
		protected override void OnPaint(EditorPaintEventArgs ea)
		{
		}

		protected void OnBeforeMove(MoveDirection moveDirection)
		{
			if (BeforeMove != null)
			{
				SelectorMovedEventArgs ea =
				  new SelectorMovedEventArgs(moveDirection,
														 _SelectedRange,
														 _SelectorPosition);
				BeforeMove(this, ea);
			}
		}

		protected virtual void OnMoveSelector(MoveDirection direction, out SourceRange newRange, out SelectorPosition newSelectorPosition)
		{
			// Single-step form; it forwards a positionsCount of 1.
			OnMoveSelector(direction, 1, out newRange, out newSelectorPosition);
		}

		/// <summary>
		/// Both before and after start as the current range. Without a SelectorMoved handler, after
		/// stays equal to before, so the finally block does not refresh, while newRange becomes
		/// Empty and the position becomes Middle.
		/// </summary>
		protected virtual void OnMoveSelector(MoveDirection direction, int positionsCount, out SourceRange newRange, out SelectorPosition newSelectorPosition)
		{
			SourceRange before = _SelectedRange;
			SourceRange after = _SelectedRange;
			try
			{
				if (SelectorMoved != null)
				{
					SelectorMovedEventArgs selectorMovedEventArgs =
					  new SelectorMovedEventArgs(direction, _SelectedRange, _SelectorPosition);
					selectorMovedEventArgs.PositionsCount = positionsCount;
					SelectorMoved(this, selectorMovedEventArgs);

					newRange = selectorMovedEventArgs.NewRange;
					newSelectorPosition = selectorMovedEventArgs.SelectorPosition;
					after = newRange;
				}
				else
				{
					newRange = SourceRange.Empty;
					newSelectorPosition = PlugInCore.SelectorPosition.Middle;
				}
			}
			finally
			{
				if (after != SourceRange.Empty)
				{
					if (
						  (after.Start.Line != before.Start.Line) ||
						   (after.Start.Offset != before.Start.Offset))
					{
						Refresh();
					}
				}
			}
		}

		protected void OnAfterMove()
		{
			if (AfterMove != null)
			{
				EventArgs ea = new EventArgs();
				AfterMove(this, ea);
			}
		}

		/// <summary>
		/// Always refreshes, even without a handler. In that case the range becomes Empty, so the
		/// old adornment is removed and none is added, and the selector disappears.
		/// </summary>
		protected virtual void OnChangeSelector(MoveDirection direction, out SourceRange newRange, out SelectorPosition newSelectorPosition)
		{
			if (SelectorChanged != null)
			{
				SelectorMovedEventArgs selectorMovedEventArgs =
				  new SelectorMovedEventArgs(direction,
													 _SelectedRange,
													 _SelectorPosition);
				SelectorChanged(this, selectorMovedEventArgs);
				newRange = selectorMovedEventArgs.NewRange;
				newSelectorPosition = selectorMovedEventArgs.SelectorPosition;
			}
			else
			{
				newRange = SourceRange.Empty;
				newSelectorPosition = PlugInCore.SelectorPosition.Middle;
			}
			// The out parameters already alias the fields, so this Refresh sees the new range and
			// position.
			Refresh();
		}

		protected override bool SupportsHorizontalMoves
		{
			get { return true; }
		}

		protected override bool SupportsChecks
		{
			get { return true; }
		}

		protected override bool SupportsFocusing
		{
			get { return true; }
		}

		/// <summary>
		/// Rebuilds the document adornment from the current document, range and position instead of
		/// repainting the control.
		/// </summary>
		public override void Refresh()
		{
			_Sign.UpdateAdornment(ActiveDocument, _SelectedRange, _SelectorPosition);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void HideSelectorAdornment()
		{
			if (_Sign != null)
				_Sign.RemoveAdornment();
		}

		public void Start(TextView view, SourceRange range, SelectorPosition selectorPosition)
		{
			// An empty range throws even when the view is null; a null view then returns silently
			// without starting anything.
			if (range == SourceRange.Empty)
				throw new ArgumentException("range cannot be empty", "range");
			if (view == null)
				return;
			// The picker is started before the range is stored, and the refresh then draws the new
			// range.
			InternalStart(view);
			_SelectedRange = range;
			_SelectorPosition = selectorPosition;
			Refresh();
		}

		public void SetSelectedRange(SourceRange newRange)
		{
			// Empty ranges are ignored here, unlike the SelectedRange setter, which stores any
			// value and does not refresh.
			if (newRange == SourceRange.Empty)
				return;
			_SelectedRange = newRange;
			Refresh();
		}

		public void RefactorTargetMove(MoveDirection direction)
		{
			RefactorTargetMove(direction, 1);
		}

		public void RefactorTargetMove(MoveDirection direction, int positionsCount)
		{
			// Does nothing unless Start has made the picker visible and active.
			if (IsVisible == false || IsActive == false)
				return;
			_ActiveMoveDirection = direction;
			OnMoveSelector(_ActiveMoveDirection, positionsCount, out _SelectedRange, out _SelectorPosition);
			// Raised after the out parameters have already updated the range and position fields.
			OnAfterMove();
		}

		[Browsable(false)]
		public ReorderSelectorSign Sign
		{
			get { return _Sign; }
		}

		[Browsable(true)]
		public static ReorderSelectorAppearance Appearance
		{
			get { return ReorderSelectorSign.Appearance; }
			set
			{
				if (ReorderSelectorSign.Appearance == value)
					return;
				ReorderSelectorSign.Appearance = value;
			}
		}

		[Browsable(true)]
		public bool ShowArrows
		{
			// Before OnInit this reads true and the setter discards the value.
			get { return _Sign == null || _Sign.ShowArrows; }
			set
			{
				if (_Sign != null)
					_Sign.ShowArrows = value;
			}
		}

		[Browsable(true)]
		public SelectorArrowType SelectorArrowType
		{
			// Before OnInit this reads Direct, although a new sign defaults to Bezier.
			get { return _Sign == null ? SelectorArrowType.Direct : _Sign.SelectorArrowType; }
			set
			{
				if (_Sign == null)
					return;
				_Sign.SelectorArrowType = value;
			}
		}

		[Browsable(false)]
		public SourceRange SelectedRange
		{
			get { return _SelectedRange; }
			set
			{
				_SelectedRange = value;
			}
		}

		[Browsable(false)]
		public SelectorPosition SelectorPosition
		{
			get { return _SelectorPosition; }
			set
			{
				_SelectorPosition = value;
			}
		}
	} // ReorderSelector

	/// <summary>
	/// Holds the state for one document adornment and computes pixel bounds around a range; its
	/// static Draw overloads paint a selector box and arrows onto any Graphics.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ReorderSelectorSign
	{
		private static ReorderSelectorAppearance _Appearance;
		private bool _IsChecked;
		private bool _ShowArrows;
		private SelectorArrowType _SelectorArrowType;
		private SelectorPosition _SelectorPosition;
		private bool _DrawSelectedFrame;
		/// <summary>
		/// Tracks the adornment that was added, so RemoveAdornment takes off exactly that one.
		/// </summary>
		private TextDocumentAdornment _Adornment;
		private TextDocument _TextDocument;
		private SourceRange _SelectedRange;
		// bounds
		private Rectangle _RepaintRect;
		private Point _BoundsStart;
		private Point _BoundsEnd;
		private Point _SelectionBoundsStart;
		private Point _SelectionBoundsEnd;
		// view properties
		private int _ViewLineHeight;

		private void AddAdornment()
		{
			// Nothing is added for a missing document or an empty range, which leaves _Adornment
			// null.
			if (_TextDocument == null || _SelectedRange.IsEmpty == true)
				return;
			DocumentAdornmentsHost adornmentHost = _TextDocument.GetAdornmentsHost();
			if (adornmentHost == null)
				return;
			TextDocumentAdornment adornment = GetReorderSelectorAdornment();
			adornmentHost.AddAdornment("CR_Editor", adornment);
			_Adornment = adornment;
		}

		public void RemoveAdornment()
		{
			// Uses the stored document. UpdateAdornment calls this before replacing _TextDocument,
			// so the old adornment is removed from the document it was added to.
			if (_TextDocument == null || _Adornment == null)
				return;
			DocumentAdornmentsHost adornmentHost = _TextDocument.GetAdornmentsHost();
			if (adornmentHost == null)
				return;
			adornmentHost.RemoveAdornment(_Adornment);
			_Adornment = null;
		}

		private TextDocumentAdornment GetReorderSelectorAdornment()
		{
			// Only line and offset are taken from the range, and both remaining arguments are
			// zero.
			DocPoint startPoint = new DocPoint(_SelectedRange.Start.Line, 0, _SelectedRange.Start.Offset, 0);
			DocPoint endPoint = new DocPoint(_SelectedRange.End.Line, 0, _SelectedRange.End.Offset, 0);
			DocumentReorderSelectorAdornment adornment = new DocumentReorderSelectorAdornment("ReorderSelector", startPoint, endPoint);
			adornment.SelectorPosistion = _SelectorPosition;
			adornment.SelectorArrowType = _SelectorArrowType;
			adornment.ShowArrows = _ShowArrows;
			return adornment;
		}

		static ReorderSelectorSign()
		{
			_Appearance = new ReorderSelectorAppearance();
		}

		public ReorderSelectorSign()
		{
			Initialize();
		}

		/// <summary>
		/// Public, so calling it later resets the flags but leaves the range and the adornment
		/// untouched.
		/// </summary>
		public void Initialize()
		{
			_IsChecked = false;
			_DrawSelectedFrame = true;
			_ShowArrows = true;
			_SelectorArrowType = SelectorArrowType.Bezier;
		}

		public void UpdateAdornment(TextDocument document, SourceRange range, SelectorPosition position)
		{
			// Removal has to come first, while the old document is still stored; the new state is
			// then recorded and a fresh adornment added.
			RemoveAdornment();
			_TextDocument = document;
			_SelectedRange = range;
			_SelectorPosition = position;
			AddAdornment();
		}

		public bool IsChecked
		{
			get { return _IsChecked; }
			set { _IsChecked = value; }
		}

		public bool DrawSelectedFrame
		{
			get { return _DrawSelectedFrame; }
			set { _DrawSelectedFrame = value; }
		}

		static public ReorderSelectorAppearance Appearance
		{
			get { return _Appearance; }
			set { _Appearance = value; }
		}

		public bool ShowArrows
		{
			get { return _ShowArrows; }
			set { _ShowArrows = value; }
		}

		public SelectorArrowType SelectorArrowType
		{
			get { return _SelectorArrowType; }
			set { _SelectorArrowType = value; }
		}

		public int ArrowLength
		{
			get { return TextHighlighter.ArrowLength; }
		}

		public static int GradientBorder
		{
			get { return 5; }
		}

		/// <summary>
		/// Converts the range corners to pixels. The end corner is pushed down one line height so
		/// the box covers the whole last line, and the box is then enlarged for the arrows. For
		/// example, if ArrowHStep is 4 and ArrowHeight is 5, then hStep is 9 and vStep is 15.
		/// </summary>
		public void CalculateBounds(TextView view, SourceRange range)
		{
			if (view == null)
				return;

			SourcePoint startPoint = range.Start;
			_SelectionBoundsStart = view.GetPoint(startPoint.Line, startPoint.Offset);
			SourcePoint endPoint = range.End;
			_SelectionBoundsEnd = view.GetPoint(endPoint.Line, endPoint.Offset);
			_SelectionBoundsEnd.Offset(0, view.LineHeight);

			int hStep = TextHighlighter.ArrowHStep + TextHighlighter.ArrowHeight;
			int hGap = TextHighlighter.ArrowLineLength / 2;
			int vStep = TextHighlighter.ArrowHStep + 6 + TextHighlighter.ArrowHeight;
			int vGap = hGap + TextHighlighter.ArrowLength;

			// Direct arrows widen the bounds only vertically, by hStep. Other arrow types also
			// widen them by vGap on each side, and by vStep above and ArrowHStep plus vStep below.
			if (_SelectorArrowType == SelectorArrowType.Direct)
			{
				_BoundsStart = new Point(_SelectionBoundsStart.X, _SelectionBoundsStart.Y - hStep);
				_BoundsEnd = new Point(_SelectionBoundsEnd.X, _SelectionBoundsEnd.Y + hStep);
			}
			else
			{
				_BoundsStart = new Point(_SelectionBoundsStart.X - vGap, _SelectionBoundsStart.Y - vStep);
				_BoundsEnd = new Point(_SelectionBoundsEnd.X + vGap, _SelectionBoundsEnd.Y + TextHighlighter.ArrowHStep + vStep);
			}


			_ViewLineHeight = view.LineHeight;
			// On a single line the repaint area equals the bounds. Across lines it runs from
			// column 1 of the start line to the line after the end line, and its width uses the
			// longer of the two end lines.
			if (startPoint.Line == endPoint.Line)
			{
				_RepaintRect = new Rectangle(_BoundsStart.X, _BoundsStart.Y, _BoundsEnd.X - _BoundsStart.X, _BoundsEnd.Y - _BoundsStart.Y);
			}
			else
			{
				int length = Math.Max(view.LengthOfLine(startPoint.Line), view.LengthOfLine(endPoint.Line));
				SourcePoint start = new SourcePoint(startPoint.Line, 1);
				SourcePoint end = new SourcePoint(endPoint.Line + 1, length);
				Point repaintStart = view.GetPoint(start);
				Point repaintEnd = view.GetPoint(end);

				if (_SelectorArrowType == SelectorArrowType.Direct)
				{
					repaintStart.Offset(0, -hStep);
					repaintEnd.Offset(0, hStep);
				}
				else
				{
					repaintStart.Offset(-vGap, -vStep);
					// In this multi-line branch the bottom grows by vStep only, without the extra
					// ArrowHStep used for the bounds.
					repaintEnd.Offset(vGap, vStep);
				}
				_RepaintRect = new Rectangle(repaintStart.X, repaintStart.Y, repaintEnd.X - repaintStart.X, repaintEnd.Y - repaintStart.Y);
			}

		}

		public Rectangle RepaintRect
		{
			get { return _RepaintRect; }
		}

		/// <summary>
		/// The overloads chain to the last one, filling in defaults along the way: Bezier arrows,
		/// arrows shown, unchecked, gradient on and a transparent fill.
		/// </summary>
		public static void Draw(Graphics gr, SelectorPosition pos, Point left, Point right)
		{
			Draw(gr, pos, true, left, right);
		}

		public static void Draw(Graphics gr, SelectorPosition pos, bool isCorrectRect, Point left, Point right)
		{
			Draw(gr, pos, SelectorArrowType.Bezier, true, false, isCorrectRect, left, right);
		}

		public static void Draw(Graphics gr, SelectorPosition pos, SelectorArrowType arrowType,
			bool showArrows, bool isChecked, bool isCorrectRect, Point left, Point right)
		{
			Draw(gr, pos, arrowType, true, showArrows, isChecked, isCorrectRect, left, right);
		}

		public static void Draw(Graphics gr, SelectorPosition pos, SelectorArrowType arrowType,
			bool useGradient, bool showArrows, bool isChecked, bool isCorrectRect, Point left, Point right)
		{
			// A checked selector uses the appearance's checked color for its frame.
			Color colorFrame = Appearance.SelectorColor;
			if (isChecked)
				colorFrame = Appearance.CheckedSelectorColor;
			Draw(gr, pos, arrowType, useGradient, showArrows, colorFrame, isCorrectRect, left, right);
		}

		public static void Draw(Graphics gr, SelectorPosition pos, SelectorArrowType arrowType, bool useGradient, bool showArrows, Color borderColor, bool isCorrectRect, Point left, Point right)
		{
			Draw(gr, pos, arrowType, useGradient, showArrows, borderColor, Color.Transparent, isCorrectRect, left, right);
		}

		public static void Draw(Graphics gr, SelectorPosition pos, SelectorArrowType arrowType, bool useGradient, bool showArrows, Color borderColor, Color fillColor, bool isCorrectRect, Point left, Point right)
		{
			// The caller's smoothing mode is restored in finally, so any change the highlighter
			// calls make does not leak, even if they throw.
			SmoothingMode oldSmoothingMode = gr.SmoothingMode;
			try
			{
				GdiTextHighlighter.DrawSelectionBox(gr, borderColor, fillColor, isCorrectRect, useGradient, left, right);
				if (showArrows)
					GdiTextHighlighter.DrawArrows(gr, pos, arrowType, borderColor, isCorrectRect, left, right);
			}
			finally
			{
				gr.SmoothingMode = oldSmoothingMode;
			}
		}
	}
}
