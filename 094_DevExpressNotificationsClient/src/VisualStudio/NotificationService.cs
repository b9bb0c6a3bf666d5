/*
 * Puts provider notifications into the Visual Studio user-notification manager, which is fetched
 * from the service provider on every call. RegisterProvider wraps the provider for the manager and
 * links the provider back to this service, so its Add calls route here. A batch add runs in a
 * fixed order: it can first clear all of the provider's notifications, then rewrites each
 * identifier into a GUID hashed from it. It can then drop any notification whose identifier
 * already exists, and adds the rest one by one through AddNotification.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.Notifications.Client.VisualStudio {
    public class NotificationService {
        IServiceProvider serviceProvider;
        public NotificationService(IServiceProvider serviceProvider) {
            this.serviceProvider = serviceProvider;
        }
        void RegisterProvider(VsUserNotificationsManager manager, NotificationProvider provider) {
            VsUserNotificationProviderImpl providerImpl = new VsUserNotificationProviderImpl(provider);
            manager.RegisterProvider(providerImpl);
            provider.SetNotificationService(this);
        }
        VsUserNotificationsManager GetNotificationsManager() {
            return VsUserNotificationsManager.GetFromServiceProvider(serviceProvider);
        }
        void CheckNotificationInfo(UserNotificationInfo info) {
            // Fills an empty identifier with a fresh braced GUID. In the batch path the
            // identifiers are already hashed and non-empty, so this only acts on single adds.
            if(String.IsNullOrEmpty(info.Identifier))
                info.Identifier = Guid.NewGuid().ToString("B");
        }
        IEnumerable<VsUserNotification> GetAllNotifications(NotificationProvider provider) {
            VsUserNotificationsManager manager = GetNotificationsManager();
            Guid providerGuid = provider.GetProviderGuid();
            return manager.GetUserNotifications(providerGuid);
        }
        void RemoveAllNotifications(NotificationProvider provider) {
            IEnumerable<VsUserNotification> notifications = GetAllNotifications(provider);
            RemoveUserNotifications(notifications);
        }
        void RemoveUserNotifications(IEnumerable<VsUserNotification> notifications) {
            VsUserNotificationsManager manager = GetNotificationsManager();
            foreach(var notification in notifications)
                manager.RemoveUserNotification(notification);
        }
        IEnumerable<UserNotificationInfo> RemoveExistingNotifications(NotificationProvider notificationProvider, IEnumerable<UserNotificationInfo> notifications) {
            IEnumerable<VsUserNotification> existingNotifications = GetAllNotifications(notificationProvider);
            Dictionary<string, string> notificationsSet = GetNotificationsHashSet(existingNotifications);
            return GetNewNotifications(notificationsSet, notifications);
        }
        void AddVsNotifications(NotificationProvider notificationProvider, IEnumerable<UserNotificationInfo> notifications) {
            foreach(var notificationInfo in notifications)
                AddNotification(notificationProvider, notificationInfo);
        }
        static Dictionary<string, string> GetNotificationsHashSet(IEnumerable<VsUserNotification> existingNotifications) {
            Dictionary<string, string> notificationsSet = new Dictionary<string, string>();
            // The dictionary serves as a set keyed by identifier, and the ContainsKey guard stops
            // a repeated identifier from making Add throw.
            foreach(var existingNotification in existingNotifications)
                if(!notificationsSet.ContainsKey(existingNotification.Identifier))
                    notificationsSet.Add(existingNotification.Identifier, existingNotification.Identifier);
            return notificationsSet;
        }
        static IEnumerable<UserNotificationInfo> GetNewNotifications(Dictionary<string, string> notificationsSet, IEnumerable<UserNotificationInfo> notifications) {
            List<UserNotificationInfo> notificationsCollection = new List<UserNotificationInfo>();
            // Identifiers repeated inside the new batch are not compared with each other, so both
            // copies are kept.
            foreach(UserNotificationInfo userNotificationInfo in notifications)
                if(!notificationsSet.ContainsKey(userNotificationInfo.Identifier))
                    notificationsCollection.Add(userNotificationInfo);
            return notificationsCollection;
        }
        public void AddNotification(NotificationProvider provider, UserNotificationInfo info) {
            CheckNotificationInfo(info);
            VsUserNotificationsManager manager = GetNotificationsManager();
            Guid notificationProvider = provider.GetProviderGuid();
            // Severity is passed as its numeric value, and Context is passed as a plain string.
            manager.AddUserNotification(notificationProvider, info.Identifier, info.Title, info.Description,
                (uint)info.Severity, info.Context, info.Expiration, info.IsTransient);
        }
        public void AddNotifications(NotificationProvider notificationProvider, IEnumerable<UserNotificationInfo> notifications) {
            NotificationOptions options = NotificationOptions.GetDefault();
            AddNotifications(notificationProvider, notifications, options);
        }
        public void AddNotifications(NotificationProvider notificationProvider, IEnumerable<UserNotificationInfo> notifications, NotificationOptions options) {
            // Removal runs before the existence check, so that check sees only the notifications
            // left after removal.
            if(options.RemoveAllOldNotifications)
                RemoveAllNotifications(notificationProvider);
            // Hashing changes the caller's objects, and the sequence is walked again below, so it
            // must yield the same instances each time. Hashed identifiers are in Guid.ToString()
            // form, which matches VsUserNotification.Identifier. A given source text therefore
            // maps to the same identifier on every run and can be found as existing.
            foreach(var notificationInfo in notifications)
                notificationInfo.IdentifierToGuid();
            if(options.CheckExistingNotifications)
                notifications = RemoveExistingNotifications(notificationProvider, notifications);
            AddVsNotifications(notificationProvider, notifications);
        }
        public void RegisterProvider(NotificationProvider provider) {
            VsUserNotificationsManager manager = GetNotificationsManager();
            RegisterProvider(manager, provider);
        }
    }
}
