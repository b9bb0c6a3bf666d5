using System;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>
	/// A notification a feature shows over the editor when it may (CanShowNotification): the derived
	/// manager gives its text, buttons and image, and hears when it closes. The actions the buttons run
	/// go through Invoke, on the IDE's UI thread.
	/// </summary>
	public abstract class BaseNotificationManager : IEditorNotificationInfo {
		readonly IDispatcherService dispatcher;
		readonly IEditorNotificationService notificationService;

		protected BaseNotificationManager(IDispatcherService dispatcher, IEditorNotificationService notificationService) {
			this.dispatcher = dispatcher;
			this.notificationService = notificationService;
		}

		protected abstract bool CanShowNotification();
		protected abstract EditorNotificationText GetNotificationText();
		protected abstract EditorNotificationAction[] GetNotificationActions();
		protected virtual void AfterShowNotification() {
		}
		protected virtual void OnClosed() {
		}
		protected virtual Guid ImageGuid => Guid.Empty;

		/// <summary>Shows the notification when it may be shown; true when it was.</summary>
		public bool ShowNotification(Guid windowGuid) {
			if (notificationService == null || !CanShowNotification())
				return false;
			notificationService.ShowNotification(this, windowGuid);
			AfterShowNotification();
			return true;
		}
		protected void Invoke(Action action) {
			if (action == null)
				return;
			try {
				if (dispatcher != null)
					dispatcher.InvokeInMainThreadIfNeeded(action);
				else
					action();
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		EditorNotificationText IEditorNotificationInfo.Text => GetNotificationText();
		IEditorNotificationAction[] IEditorNotificationInfo.Actions => GetNotificationActions();
		Guid IEditorNotificationInfo.ImageGuid => ImageGuid;
		void IEditorNotificationInfo.OnClosed() {
			OnClosed();
		}
	}
}
