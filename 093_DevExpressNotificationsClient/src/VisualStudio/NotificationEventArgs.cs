/*
 * Carries one VsUserNotification to provider event handlers; Result starts true, and a click
 * handler can set it to false to change what OnNotificationClicked returns.
 */
namespace DevExpress.Notifications.Client.VisualStudio {
    using System;

    public class NotificationEventArgs : EventArgs {
        VsUserNotification notification;

        public NotificationEventArgs(VsUserNotification notification) {
            Result = true;
            this.notification = notification;
        }
        public VsUserNotification Notification { get { return notification; } }
        public bool Result { get; set; }
    }
}
