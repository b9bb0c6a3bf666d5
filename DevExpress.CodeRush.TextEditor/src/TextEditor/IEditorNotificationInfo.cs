using System;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>A notification: its text, its buttons, its image (an image moniker's guid, or empty) and what runs when it closes.</summary>
	public interface IEditorNotificationInfo {
		EditorNotificationText Text { get; }
		IEditorNotificationAction[] Actions { get; }
		Guid ImageGuid { get; }
		void OnClosed();
	}
}
