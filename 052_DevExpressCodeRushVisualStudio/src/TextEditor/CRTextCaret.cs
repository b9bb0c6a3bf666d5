using System;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor.Events;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>
	/// The caret of a view: positions are those of the view's buffer, bounds are in the view's coordinates. Each
	/// move is raised here and through the IDE events, with the old and new buffer positions.
	/// </summary>
	class CRTextCaret : DevExpress.CodeRush.TextEditor.ITextCaret {
		readonly CRTextView textView;
		readonly ITextCaret caret;
		readonly IVSEvents vsEvents;

		public CRTextCaret(CRTextView textView, ITextCaret caret, IVSEvents vsEvents) {
			this.textView = textView;
			this.caret = caret;
			this.vsEvents = vsEvents;
			caret.PositionChanged += ehPositionChanged;
		}

		void ehPositionChanged(object sender, CaretPositionChangedEventArgs e) {
			CaretEventArgs args = new CaretEventArgs(textView, e.OldPosition.BufferPosition.Position, e.NewPosition.BufferPosition.Position);
			try {
				CaretPositionChanged?.Invoke(this, args);
				vsEvents?.RaiseCaretPositionChanged(args);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		internal void UnregisterEvents() {
			caret.PositionChanged -= ehPositionChanged;
		}

		public event EventHandler<CaretEventArgs> CaretPositionChanged;

		public int CaretPosition => caret.Position.BufferPosition.Position;
		/// <summary>The caret's line and column, virtual spaces past the line's end included.</summary>
		public LinePosition LinePosition {
			get {
				VirtualSnapshotPoint point = caret.Position.VirtualBufferPosition;
				ITextSnapshotLine line = point.Position.GetContainingLine();
				return new LinePosition(line.LineNumber, point.Position.Position - line.Start.Position + point.VirtualSpaces);
			}
		}
		public double Left => caret.Left;
		public double Top => caret.Top;
		public double Right => caret.Right;
		public double Bottom => caret.Bottom;

		public void MoveTo(int position) {
			caret.MoveTo(new SnapshotPoint(caret.Position.BufferPosition.Snapshot.TextBuffer.CurrentSnapshot, position));
		}
		public void EnsureVisible() {
			caret.EnsureVisible();
		}
		public void Show() {
			caret.IsHidden = false;
		}
		public void Hide() {
			caret.IsHidden = true;
		}
	}
}
