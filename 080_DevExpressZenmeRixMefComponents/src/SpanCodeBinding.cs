/*
 * Binds an adornment to a span of text so its on-screen geometry follows edits. The span is
 * captured once, against the snapshot current at construction. Later reads translate it to the
 * view's current snapshot. CalculateGeometry turns the span's start and end into character
 * rectangles and anchor points, shifted by the text view host offset. After CleanUp, geometry is
 * Zero and the span properties return empty defaults.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Wpf;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using System;

namespace DevExpress.ZenmeRix.MefComponents {
	using EditorRect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
	public class SpanCodeBinding : IElementFrame, IElementFrameWithRange {
		TextView _View;
		IWpfTextView _WpfView;
		VirtualSnapshotSpan? _VirtualSpan;
		/// <summary>
		/// Defaults to true, so layers test the range against the visible lines unless a caller
		/// turns this off.
		/// </summary>
		bool _NeedChecksInView;
		public SpanCodeBinding(TextView view, SourceRange range) {
			_View = view;
			_WpfView = TextViewServices.GetTextView(view);
			_VirtualSpan = SourceRangeConverter.GetVirtualSnapshotSpan(GetCurrentSnapshot(), range);
			_NeedChecksInView = true;
		}
		protected ITextSnapshot GetCurrentSnapshot() {
			return TextViewServices.GetCurrentSnapshot(_WpfView);
		}
		/// <summary>
		/// Maps the buffer position to a source point, then asks the view for that point's visual
		/// element coordinates.
		/// </summary>
		protected virtual Point GetPoint(VirtualSnapshotPoint snapshotPoint) {
			SourcePoint sourcePoint = SourceRangeConverter.GetSourcePoint(snapshotPoint);
			System.Drawing.Point location = View.GetVisualElementPoint(sourcePoint);
			return new Point(location.X, location.Y);
		}
		/// <summary>
		/// The rectangle takes the character's width and its text height plus 1.4. For example, a
		/// start point of (100, 40), width 7 and text height 15 give a 7 by 16.4 rectangle at (100,
		/// 40). When the line does not report containing the position, the bounds of the line's
		/// first character are used instead.
		/// </summary>
		protected virtual EditorRect GetCharRect(VirtualSnapshotPoint snapshotPoint) {
			Point startPoint = GetPoint(snapshotPoint);
			ITextViewLine line = WpfView.GetTextViewLineContainingBufferPosition(snapshotPoint.Position);
			TextBounds textBounds;
			if(line.ContainsBufferPosition(snapshotPoint.Position))
				textBounds = line.GetCharacterBounds(snapshotPoint);
			else
				textBounds = line.GetCharacterBounds(line.Start);
			Point endPoint = new Point(startPoint.X + textBounds.Width, startPoint.Y + textBounds.TextHeight + 1.4);
			return new EditorRect(startPoint.X, startPoint.Y, Math.Abs(endPoint.X - startPoint.X), Math.Abs(endPoint.Y - startPoint.Y));
		}
		/// <summary>
		/// The fractions choose a point inside the rectangle: with X 10, width 8 and xFraction 0.5,
		/// the resulting X is 14.
		/// </summary>
		protected virtual Point GetCharPoint(EditorRect rect, double xFraction, double yFraction) {
			var x = rect.X + xFraction * rect.Width;
			var y = rect.Y + yFraction * rect.Height;
			return new Point(x, y);
		}
		/// <summary>
		/// Returns Zero when there is no view, the range is empty or no span was captured.
		/// Exceptions are swallowed, and whatever geometry has been built by then, usually Zero, is
		/// returned.
		/// </summary>
		protected virtual ElementFrameGeometry CalculateGeometry(Point startFraction, Point endFraction) {
			ElementFrameGeometry result = ElementFrameGeometry.Zero;
			if(View == null) {
				return result;
			}
			SourceRange range = Range.LogicalRange;
			if(range.IsEmpty || !_VirtualSpan.HasValue)
				return result;
			try {
				ITextSnapshot snapshot = GetCurrentSnapshot();
				VirtualSnapshotSpan virtualSpan = _VirtualSpan.Value;
				// EdgeInclusive lets the span grow when text is inserted at either of its edges.
				VirtualSnapshotSpan currentSpan = virtualSpan.TranslateTo(snapshot, SpanTrackingMode.EdgeInclusive);
				VirtualSnapshotPoint startSnapshotPoint = currentSpan.Start;
				VirtualSnapshotPoint endSnapshotPoint = currentSpan.End;
				EditorRect startRect = GetCharRect(startSnapshotPoint);
				var startPoint = GetCharPoint(startRect, startFraction.X, startFraction.Y);
				// A zero-length span reuses the start rectangle instead of measuring the same
				// position twice.
				EditorRect endRect = startRect;
				if(startSnapshotPoint != endSnapshotPoint)
					endRect = GetCharRect(endSnapshotPoint);
				var endPoint = GetCharPoint(endRect, endFraction.X, endFraction.Y);
				result = new ElementFrameGeometry(startPoint, startRect, endPoint, endRect);
				var documentOffset = View.GetTextViewHostOffset();
				// The host offset is stored negated, so a host offset of (20, 5) becomes (-20,
				// -5).
				result.Offset = new Point(-documentOffset.X, -documentOffset.Y);
				return result;
			} catch(Exception) {
				return result;
			}
		}
		#region IElementFrame Members
		public virtual void CleanUp() {
			_View = null;
			_WpfView = null;
			_VirtualSpan = null;
		}
		public virtual ElementFrameGeometry CalculateGeometry() {
			// Zero fractions anchor both points at the top-left corner of their character
			// rectangles.
			return CalculateGeometry(Point.Zero, Point.Zero);
		}
		public IElementFrame GetBaseFrame() {
			// There is no wrapped frame, so layers treat this binding itself as the span binding.
			return null;
		}
		#endregion
		public TextView View { get { return _View; } }
		public IWpfTextView WpfView { get { return _WpfView; } }
		/// <summary>
		/// Translates the stored span to the current snapshot with the overload that takes no
		/// tracking mode, unlike CalculateGeometry. With no stored span it returns an empty span.
		/// </summary>
		public SnapshotSpan SnapshotSpan {
			get {
				if(!_VirtualSpan.HasValue) {
					return new SnapshotSpan();
				}
				var snapshot = GetCurrentSnapshot();
				var virtualSpan = _VirtualSpan.Value;
				VirtualSnapshotSpan newSpan = virtualSpan.TranslateTo(snapshot);
				return newSpan.SnapshotSpan;				
			}
		}
		public VirtualSnapshotSpan VirtualSnapshotSpan {
			get {
				if(!_VirtualSpan.HasValue) {
					return new VirtualSnapshotSpan();
				}
				var snapshot = GetCurrentSnapshot();
				var virtualSpan = _VirtualSpan.Value;
				return virtualSpan.TranslateTo(snapshot);
			}
		}
		#region IElementFrameWithRange Members
		/// <summary>
		/// Recomputed from the translated span on each read, so it reflects edits made since
		/// construction.
		/// </summary>
		public virtual SourceRange Range { get { return SourceRangeConverter.GetSourceRange(VirtualSnapshotSpan); } }
		public virtual bool NeedChecksInView {
			get { return _NeedChecksInView; }
			set { _NeedChecksInView = value; }
		}
		#endregion 
	}
}
