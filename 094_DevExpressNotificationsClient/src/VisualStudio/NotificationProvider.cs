/*
 * Connects one source of user notifications to the notification service. Adds go to the service
 * set at registration, and clicks, dismissals and expirations coming back are raised as events.
 * NotificationService.RegisterProvider must run before any Add call, because until then the
 * service field is null. The GUID taken from the provider's runtime type is the key under which
 * its notifications are stored and looked up.
 */
using System;
using System.Collections.Generic;
using Microsoft.Internal.VisualStudio.UserNotifications;

namespace DevExpress.Notifications.Client.VisualStudio {
    public class NotificationProvider : INotificationProvider {
        NotificationService notificationService;
        internal void SetNotificationService(NotificationService notificationService) {
            this.notificationService = notificationService;
        }
        /// <summary>
        /// Uses the runtime type, so each subclass gets its own GUID and its own set of
        /// notifications.
        /// </summary>
        public virtual Guid GetProviderGuid() {
            var type = GetType();
            return type.GUID;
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
        public virtual bool OnNotificationClicked(VsUserNotification notification) {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invoke.
            var notificationClicked = NotificationClicked;
            if(notificationClicked == null)
                return false;
            var eventArgs = new NotificationEventArgs(notification);
            notificationClicked(this, eventArgs);
            // With no handlers the click counts as unhandled. Otherwise the result is whatever
            // Result the handlers left on the shared args, so the last handler to write it wins.
            return eventArgs.Result;
        }
        public virtual bool OnNotificationDismissed(VsUserNotification notification) {
            var notificationDismissed = NotificationDismissed;
            if (notificationDismissed == null)
                return false;
            notificationDismissed(this, new NotificationEventArgs(notification));
            // Unlike a click, having any subscribed handler makes this report true, whatever the
            // handler does.
            return true;
        }
        public virtual bool OnNotificationExpired(VsUserNotification notification) {
            var notificationExpired = NotificationExpired;
            if(notificationExpired == null)
                return false;
            notificationExpired(this, new NotificationEventArgs(notification));
            return true;
        }
        public string GetStringContext(object context) {
            if(context == null)
                return String.Empty;
            var vsUserNotificationContext = context as IVsUserNotificationContext;
            if(vsUserNotificationContext == null)
                return String.Empty;
            if(vsUserNotificationContext.Type == UserNotificationContextType.String)
                return vsUserNotificationContext.Data as string;
            return String.Empty;
        }
    }
}
