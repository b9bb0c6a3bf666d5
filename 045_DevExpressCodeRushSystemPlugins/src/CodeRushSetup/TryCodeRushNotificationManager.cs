/*
 * Drives the editor notification that invites users to try the setup wizard. It may appear only
 * while the state is ShouldBeShown. Each of its three buttons sends a usage event and moves the
 * state to Shown, Postponed or Canceled, persisting it through the reader/writer. Try also runs
 * the wizard action. WizardUsageStats prefixes event names and forwards them to the event tracker.
 */
using System;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
	class TryCodeRushNotificationManager : BaseNotificationManager {
		/// <summary>
		/// Set by every button handler, so OnClosed does not also report a plain close.
		/// </summary>
		private bool eventAlreadySend;
		private TryCodeRushNotificationState currentState;
		internal TryCodeRushNotificationManager(IDispatcherService dispatcher, IEditorNotificationService notification, ITryCodeRushNotificationDataReaderWriter notificationReaderWriter, Action runWizardAction) : base(dispatcher, notification) {
			RunWizardAction = runWizardAction;
			ReaderWriter = notificationReaderWriter;
		}
		ITryCodeRushNotificationDataReaderWriter ReaderWriter { get; set; }
		Action RunWizardAction { get; set; }
		private void CancelWizard() {
			eventAlreadySend = true;
			WizardUsageStats.Send("Notification_Canceled");
			UpdateState(TryCodeRushNotificationState.Canceled);
		}
		private void PostponeWizard() {
			eventAlreadySend = true;
			WizardUsageStats.Send("Notification_Postponed");
			UpdateState(TryCodeRushNotificationState.Postponed);
		}
		private TryCodeRushNotificationState ReadState() {
			if (ReaderWriter != null) {
				return ReaderWriter.ReadState();
			}
			return TryCodeRushNotificationState.Unknown;
		}
		private void TryWizard() {
			eventAlreadySend = true;
			WizardUsageStats.Send("Notification_Try");
			UpdateState(TryCodeRushNotificationState.Shown);
			Invoke(RunWizardAction);
		}
		private void WriteState(TryCodeRushNotificationState state) {
			if (ReaderWriter != null) {
				ReaderWriter.WriteState(state);
			}
		}
		protected override void AfterShowNotification() {
			WizardUsageStats.Send("Notification_Shown");
		}
		protected override bool CanShowNotification() {
			// With no reader/writer, ReadState yields Unknown, so the notification never shows.
			return CurrentState == TryCodeRushNotificationState.ShouldBeShown;
		}
		protected override EditorNotificationAction[] GetNotificationActions() {
			return new EditorNotificationAction[] {
				new EditorNotificationAction("Try it!", TryWizard),
				new EditorNotificationAction("Later", PostponeWizard),
				new EditorNotificationAction("No thanks", CancelWizard),
			};
		}
		protected override EditorNotificationText GetNotificationText() {
			return new EditorNotificationText(new IEditorNotificationTextSpan[] {
				new EditorNotificationTextSpan("New to CodeRush? Try our ", false),
				new EditorNotificationTextSpan("Setup Wizard", true),
				new EditorNotificationTextSpan(".", false),
			});
		}
		protected override void OnClosed() {
			// Closing without a button reports Closed and stores Postponed. After a button, the
			// state has already left ShouldBeShown, so this Postponed update is ignored.
			if (!eventAlreadySend) {
				WizardUsageStats.Send("Notification_Closed");
			}
			UpdateState(TryCodeRushNotificationState.Postponed);
		}
		protected override Guid ImageGuid { get { return new Guid("16107EB9-58F0-4864-8B79-0D132398F786"); } }
		/// <summary>
		/// Only an Unknown or ShouldBeShown state may change, so the first decision sticks for this
		/// manager's lifetime. After Canceled, a later Postponed neither changes nor rewrites the
		/// stored state. The test uses the field, not CurrentState, so a stored state that was
		/// never read counts as Unknown.
		/// </summary>
		internal void UpdateState(TryCodeRushNotificationState newState) {
			switch (currentState) {
				case TryCodeRushNotificationState.Unknown:
				case TryCodeRushNotificationState.ShouldBeShown:
					currentState = newState;
					WriteState(currentState);
					break;
			}
		}
		internal TryCodeRushNotificationState CurrentState {
			get {
				// Unknown triggers a lazy read from storage. If storage also returns Unknown,
				// every access reads again.
				if (currentState == TryCodeRushNotificationState.Unknown) {
					currentState = ReadState();
				}
				return currentState;
			}
			private set { currentState = value; }
		}
	}
	/// <summary>
	/// Each sender drops null or empty names and prefixes "SetupWizard_", so "Notification_Try" is
	/// sent as "SetupWizard_Notification_Try". The three methods differ only in the EventTracker
	/// method they call.
	/// </summary>
	static class WizardUsageStats {
		public static void Send(string eventName)
		 {
			if (string.IsNullOrEmpty(eventName))
				return;
			EventTracker.Send(string.Format("SetupWizard_{0}",eventName));
		}
		public static void SendWindows(string eventName)
		{
			if (string.IsNullOrEmpty(eventName))
				return;
			EventTracker.SendWindows(string.Format("SetupWizard_{0}",eventName));
		}
		public static void SendMenus(string eventName)
		{
			if (string.IsNullOrEmpty(eventName))
				return;
			EventTracker.SendMenus(string.Format("SetupWizard_{0}",eventName));
		}
	}
}
