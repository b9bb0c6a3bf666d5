/*
 * Base provider that callers use to post notifications and that the shell adapter calls back into.
 * Adding goes through the NotificationService assigned by SetNotificationService, which
 * NotificationService.RegisterProvider calls, so an Add call before registration has no service to
 * forward to. The shell reaches the provider through VsUserNotificationProviderImpl, which
 * forwards callbacks to the On... methods, and these raise the matching events.
 */
namespace DevExpress.Notifications.Client.VisualStudio {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;

    public class NotificationProvider : INotificationProvider {
        NotificationService notificationService;

        internal void SetNotificationService(NotificationService notificationService) {
            this.notificationService = notificationService;
        }

        /// <summary>
        /// The provider's identity is the GUID of its runtime type, so each subclass gets its own
        /// GUID (taken from a GuidAttribute when present) and all instances of one type share it.
        /// </summary>
        public virtual Guid GetProviderGuid() {
            Type providerType = GetType();
            return providerType.GUID;
        }

        public virtual void AddNotification(UserNotificationInfo info) {
            notificationService.AddNotification(this, info);
        }

        public void AddNotifications(IEnumerable<UserNotificationInfo> notifications) {
            NotificationOptions options = NotificationOptions.GetDefault();
            AddNotifications(notifications, options);
        }

        public void AddNotifications(IEnumerable<UserNotificationInfo> notifications, NotificationOptions options) {
            notificationService.AddNotifications(this, notifications, options);
        }

        public event EventHandler<NotificationEventArgs> NotificationClicked;
        public event EventHandler<NotificationEventArgs> NotificationDismissed;
        public event EventHandler<NotificationEventArgs> NotificationExpired;

        /// <summary>
        /// Returns false when nothing is subscribed; otherwise it returns whatever value the
        /// handlers left in Result, which starts true. With several subscribers the last one to set
        /// it wins.
        /// </summary>
        public virtual bool OnNotificationClicked(VsUserNotification notification) {
            EventHandler<NotificationEventArgs> handler = NotificationClicked;
            if (handler == null) return false;
            NotificationEventArgs args = new NotificationEventArgs(notification);
            handler(this, args);
            bool result = args.Result;
            return result;
        }


        public virtual void OnNotificationDismissed(VsUserNotification notification) {
            EventHandler<NotificationEventArgs> handler = NotificationDismissed;
            if (handler == null) return;
            handler(this, new NotificationEventArgs(notification));
        }

        public virtual void OnNotificationExpired(VsUserNotification notification) {
            EventHandler<NotificationEventArgs> handler = NotificationExpired;
            if (handler == null) return;
            handler(this, new NotificationEventArgs(notification));
        }
    }
}
