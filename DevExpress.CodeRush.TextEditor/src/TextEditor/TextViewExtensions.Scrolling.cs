namespace DevExpress.CodeRush.TextEditor {
	public static partial class TextViewExtensions {
		/// <summary>Scrolls so that the text from <paramref name="start"/> to <paramref name="end"/> is in view (its start, where both don't fit).</summary>
		public static void MakeVisiblePosition(this ITextView textView, int start, int end) {
			if (textView == null)
				return;
			textView.MakeVisiblePosition(end);
			textView.MakeVisiblePosition(start);
		}
	}
}
