namespace DevExpress.CodeRush.TextEditor {
	public class EditorNotificationTextSpan : IEditorNotificationTextSpan {
		public EditorNotificationTextSpan(string text, bool isBold) {
			Text = text;
			IsBold = isBold;
		}
		public string Text { get; }
		public bool IsBold { get; }
	}
}
