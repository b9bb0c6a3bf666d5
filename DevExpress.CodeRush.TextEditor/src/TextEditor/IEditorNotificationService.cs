using System;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>Shows a notification bar over the editor (or over the tool window windowGuid names).</summary>
	public interface IEditorNotificationService {
		void ShowNotification(IEditorNotificationInfo info, Guid windowGuid = default(Guid));
	}
}
