/*
 * Reads and writes the stored state of the try-the-wizard notification; the enum lists the
 * possible states.
 */
namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
	public interface ITryCodeRushNotificationDataReaderWriter {
		TryCodeRushNotificationState ReadState();
		void WriteState(TryCodeRushNotificationState state);
	}
	public enum TryCodeRushNotificationState {
		Unknown,
		Shown,
		Postponed,
		Canceled,
		ShouldBeShown,
	}
}
