/*
 * Posts notifications to the Visual Studio user notifications manager on behalf of
 * NotificationProvider instances, keyed by each provider's GUID. RegisterProvider wraps a provider
 * in VsUserNotificationProviderImpl, registers it with the manager and gives the provider a back
 * reference to this service, which the provider's own Add methods need. AddNotifications applies
 * NotificationOptions in a fixed order: optional removal of everything the provider already has,
 * then optional filtering by Identifier, then one AddUserNotification call per remaining item.
 * Each operation fetches the manager again from the service provider.
 */
namespace DevExpress.Notifications.Client.VisualStudio {
    using System;
    using System.Collections.Generic;
    using Microsoft.VisualStudio.UserNotifications.Interop;
    using Microsoft.VisualStudio.Shell.Interop;

    public class NotificationService {
        IServiceProvider serviceProvider;

        public NotificationService(IServiceProvider serviceProvider) {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// The adapter is registered with the manager before the back reference is set on the
        /// provider.
        /// </summary>
        void RegisterProvider(VsUserNotificationsManager manager, NotificationProvider provider) {
            VsUserNotificationProviderImpl impl = new VsUserNotificationProviderImpl(provider);
            manager.RegisterProvider(impl);
            provider.SetNotificationService(this);
        }

        /// <summary>
        /// Called by every operation, so each one resolves the shell service and its manager anew.
        /// </summary>
        VsUserNotificationsManager GetNotificationsManager() {
            return VsUserNotificationsManager.GetFromServiceProvider(serviceProvider);
        }

        /// <summary>
        /// Fills a null or empty Identifier with a braced GUID string. The info object is changed
        /// in place, so the caller sees the new Identifier afterwards.
        /// </summary>
        void CheckNotificationInfo(UserNotificationInfo info) {
            if (string.IsNullOrEmpty(info.Identifier)) {
                info.Identifier = Guid.NewGuid().ToString("B");
            }
        }

        /// <summary>
        /// Returns only the notifications listed under this provider's GUID, so removal and
        /// duplicate matching never touch other providers' notifications.
        /// </summary>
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
            foreach (VsUserNotification notification in notifications) {
                manager.RemoveUserNotification(notification);
            }
        }

        /// <summary>
        /// Example: if the provider currently shows identifiers A and B, and the incoming list
        /// holds A, C and one item with a blank Identifier, the result holds C and the blank one,
        /// in incoming order.
        /// </summary>
        IEnumerable<UserNotificationInfo> RemoveExistingNotifications(NotificationProvider notificationProvider, IEnumerable<UserNotificationInfo> notifications) {
            IEnumerable<VsUserNotification> existingNotifications = GetAllNotifications(notificationProvider);
            Dictionary<string, string> notificationsHashSet = GetNotificationsHashSet(existingNotifications);
            return GetNewNotifications(notificationsHashSet, notifications);
        }

        void AddVsNotifications(NotificationProvider notificationProvider, IEnumerable<UserNotificationInfo> notifications) {
            foreach (UserNotificationInfo info in notifications) {
                AddNotification(notificationProvider, info);
            }
        }

        /// <summary>
        /// Only the keys are used, and each value repeats its key. The ContainsKey check keeps
        /// repeated identifiers among existing notifications from making Add throw.
        /// </summary>
        static Dictionary<string, string> GetNotificationsHashSet(IEnumerable<VsUserNotification> existingNotifications) {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (VsUserNotification notification in existingNotifications) {
                if (!dictionary.ContainsKey(notification.Identifier)) {
                    dictionary.Add(notification.Identifier, notification.Identifier);
                }
            }
            return dictionary;
        }

        static IEnumerable<UserNotificationInfo> GetNewNotifications(Dictionary<string, string> notificationsSet, IEnumerable<UserNotificationInfo> notifications) {
            List<UserNotificationInfo> newNotifications = new List<UserNotificationInfo>();
            foreach (UserNotificationInfo info in notifications) {
                // A blank Identifier counts as new, because this filter runs before
                // CheckNotificationInfo fills blank ones with a fresh GUID.
                if (string.IsNullOrEmpty(info.Identifier) || !notificationsSet.ContainsKey(info.Identifier))
                    newNotifications.Add(info);
            }
            return newNotifications;
        }

        #region public
        /// <summary>
        /// Severity is cast to uint for the interop call; Context, Expiration and IsTransient are
        /// passed through as they are.
        /// </summary>
        public void AddNotification(NotificationProvider provider, UserNotificationInfo info) {
            CheckNotificationInfo(info);
            VsUserNotificationsManager manager = GetNotificationsManager();
            Guid providerGuid = provider.GetProviderGuid();
            manager.AddUserNotification(providerGuid, info.Identifier, info.Title, info.Description, (uint)info.Severity, info.Context, info.Expiration, info.IsTransient);
        }

        public void AddNotifications(NotificationProvider notificationProvider, IEnumerable<UserNotificationInfo> notifications) {
            NotificationOptions options = NotificationOptions.GetDefault();
            AddNotifications(notificationProvider, notifications, options);
        }

        /// <summary>
        /// With both options on, the provider is emptied first, so the duplicate check that follows
        /// finds nothing to filter. Items repeated within the incoming list itself are all kept,
        /// since only identifiers already in the manager are compared.
        /// </summary>
        public void AddNotifications(NotificationProvider notificationProvider, IEnumerable<UserNotificationInfo> notifications, NotificationOptions options) {
            if (options.RemoveAllOldNotifications) {
                RemoveAllNotifications(notificationProvider);
            }
            if (options.CheckExistingNotifications) {
                notifications = RemoveExistingNotifications(notificationProvider, notifications);
            }
            AddVsNotifications(notificationProvider, notifications);
        }

        /// <summary>
        /// Must run before the provider's AddNotification or AddNotifications, because those
        /// forward to the service set here.
        /// </summary>
        public void RegisterProvider(NotificationProvider provider) {
            VsUserNotificationsManager manager = GetNotificationsManager();
            RegisterProvider(manager, provider);
        }
        #endregion
    }
}
