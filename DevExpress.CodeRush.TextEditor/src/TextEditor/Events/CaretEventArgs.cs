using System;

namespace DevExpress.CodeRush.TextEditor.Events {
	/// <summary>The caret of a view moved from one buffer position to another.</summary>
	public class CaretEventArgs : EventArgs {
		public CaretEventArgs(ITextView textView, int oldPosition, int newPosition) {
			TextView = textView;
			OldPosition = oldPosition;
			NewPosition = newPosition;
		}
		public ITextView TextView { get; }
		public int OldPosition { get; }
		public int NewPosition { get; }
	}
}
