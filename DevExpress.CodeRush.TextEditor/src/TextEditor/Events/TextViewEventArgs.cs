using System;

namespace DevExpress.CodeRush.TextEditor.Events {
	public class TextViewEventArgs : EventArgs {
		public TextViewEventArgs(ITextView textView) {
			TextView = textView;
		}
		public ITextView TextView { get; }
	}
}
