/*
 * Flags for NotificationService.AddNotifications: RemoveAllOldNotifications clears the provider's
 * current notifications first, and CheckExistingNotifications drops incoming ones whose Identifier
 * is already present. GetDefault returns both off.
 */
namespace DevExpress.Notifications.Client.VisualStudio {
    public class NotificationOptions {
        public NotificationOptions() {
            CheckExistingNotifications = false;
            RemoveAllOldNotifications = false;
        }

        public static NotificationOptions GetDefault() {
            return new NotificationOptions();
        }

        public bool CheckExistingNotifications { get; set; }
        public bool RemoveAllOldNotifications { get; set; }
    }
}
