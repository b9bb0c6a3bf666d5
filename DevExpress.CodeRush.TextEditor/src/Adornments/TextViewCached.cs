using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Adornments {
	class TextViewCached : ITextViewCached {
		readonly int topLine;
		readonly int bottomLine;
		public TextViewCached(ITextView textView) {
			topLine = textView.TopLine;
			bottomLine = textView.BottomLine;
		}
		public void GetTopAndBottomLines(out int topLine, out int bottomLine) {
			topLine = this.topLine;
			bottomLine = this.bottomLine;
		}
	}
}
