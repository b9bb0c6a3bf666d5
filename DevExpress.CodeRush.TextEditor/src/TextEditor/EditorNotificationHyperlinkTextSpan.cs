using System;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>A link in a notification's text: clicking it runs its action and leaves the notification open.</summary>
	public class EditorNotificationHyperlinkTextSpan : IEditorNotificationTextSpan, IEditorNotificationAction {
		readonly Action action;
		public EditorNotificationHyperlinkTextSpan(string text, Action action) {
			Text = text;
			this.action = action;
		}
		public string Text { get; }
		public bool IsBold => false;
		public void Invoke() {
			action?.Invoke();
		}
	}
}
