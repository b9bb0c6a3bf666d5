/*
 * Turns client notifications into UserNotificationInfo records and hands them in one batch to the
 * NotificationProvider given at construction, asking it to check for notifications it already has.
 * ShowNotifications drives the path: each item goes through GetUserNotificationsInfo and
 * GetUserNotificationInfo, and AddNotifications is then called once for the whole list.
 */
namespace DevExpress.Notifications.Client
{
    using DevExpress.Notifications.Client.VisualStudio;
    using System.Collections.Generic;

    public class VSClientNotificationUIService : IClientNotificationUIService
    {
        NotificationProvider notificationProvider;

        public VSClientNotificationUIService(NotificationProvider notificationProvider)
        {
            this.notificationProvider = notificationProvider;
        }

        /// <summary>
        /// Copies the fields one to one, except that the notification's ActionUrl becomes Context,
        /// so whatever reads Context later gets that URL.
        /// </summary>
        UserNotificationInfo GetUserNotificationInfo(IClientNotification notification)
        {
            UserNotificationInfo result = new UserNotificationInfo();
            result.Identifier = notification.Identifier;
            result.Title = notification.Title;
            result.Description = notification.Description;
            result.IsTransient = notification.IsTransient;
            result.Context = notification.ActionUrl;
            return result;
        }

        /// <summary>
        /// Keeps the input order; an empty sequence yields an empty list, which ShowNotifications
        /// still passes on.
        /// </summary>
        List<UserNotificationInfo> GetUserNotificationsInfo(IEnumerable<IClientNotification> notifications)
        {
            List<UserNotificationInfo> result = new List<UserNotificationInfo>();
            foreach (IClientNotification notification in notifications)
            {
                UserNotificationInfo notificationInfo = GetUserNotificationInfo(notification);
                result.Add(notificationInfo);
            }
            return result;
        }

        public void ShowNotifications(IEnumerable<IClientNotification> notifications)
        {
            if (notifications == null)
                return;
            List<UserNotificationInfo> notificationsData = GetUserNotificationsInfo(notifications);
            NotificationOptions options = NotificationOptions.GetDefault();
            // Starts from the default options and changes only this flag, so every other option
            // stays as GetDefault returns it.
            options.CheckExistingNotifications = true;
            notificationProvider.AddNotifications(notificationsData, options);
        }
    }
}
