/*
 * Adapts client notifications for the Visual Studio notification provider: ShowNotifications
 * copies each IClientNotification into a UserNotificationInfo and hands the whole list to the
 * NotificationProvider given to the constructor. Duplicate checking is switched on, so
 * NotificationService skips any notification whose Identifier the provider already shows instead
 * of adding it again. The provider must already have its NotificationService set, because
 * AddNotifications forwards to that service.
 */
using DevExpress.Notifications.Client.VisualStudio;

namespace DevExpress.Notifications.Client {
    public class VSClientNotificationUIService : IClientNotificationUIService {
        NotificationProvider notificationProvider;

        public VSClientNotificationUIService(NotificationProvider notificationProvider) {
            this.notificationProvider = notificationProvider;
        }

        /// <summary>
        /// ActionUrl becomes Context, which NotificationService passes on as the notification's
        /// context object; Severity and Expiration keep the UserNotificationInfo defaults.
        /// </summary>
        UserNotificationInfo GetUserNotificationInfo(IClientNotification notification) {
            return new UserNotificationInfo() {
                Identifier = notification.Identifier,
                Title = notification.Title,
                Description = notification.Description,
                IsTransient = notification.IsTransient,
                Context = notification.ActionUrl
            };
        }
        System.Collections.Generic.List<UserNotificationInfo> GetUserNotificationsInfo(System.Collections.Generic.IEnumerable<IClientNotification> notifications) {
            System.Collections.Generic.List<UserNotificationInfo> notificationsInfo = new System.Collections.Generic.List<UserNotificationInfo>();
            foreach (IClientNotification notification in notifications) {
                UserNotificationInfo info = GetUserNotificationInfo(notification);
                notificationsInfo.Add(info);
            }
            return notificationsInfo;
        }

        public void ShowNotifications(System.Collections.Generic.IEnumerable<IClientNotification> notifications) {
            // A null sequence is ignored; an empty one still goes through and adds nothing.
            if (notifications == null) return;
            System.Collections.Generic.List<UserNotificationInfo> notificationsInfo = GetUserNotificationsInfo(notifications);
            NotificationOptions options = NotificationOptions.GetDefault();
            options.CheckExistingNotifications = true;
            notificationProvider.AddNotifications(notificationsInfo, options);
        }
    }
}
