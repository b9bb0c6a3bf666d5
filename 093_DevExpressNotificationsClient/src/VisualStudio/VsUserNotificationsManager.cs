/*
 * Wraps the shell's IVsUserNotificationsManager. GetFromServiceProvider obtains it from
 * SVsUserNotificationsService through a reflected GetResult call on the manager task.
 * RegisterProvider writes into the manager's non-public NotificationsProviders dictionary by
 * reflection, and GetUserNotifications copies the shell enumerator into a list one item at a time,
 * while adding and removing forward directly.
 */
namespace DevExpress.Notifications.Client.VisualStudio {
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Reflection;
    using Microsoft.VisualStudio.UserNotifications.Interop;
    using Microsoft.VisualStudio.Shell.Interop;

    class VsUserNotificationsManager {
        const string StrNotificationsProviders = "NotificationsProviders";
        IVsUserNotificationsManager manager;
        VsUserNotificationsManager(IVsUserNotificationsManager manager) {
            this.manager = manager;
        }

        /// <summary>
        /// The object returned by GetUserNotificationsManagerAsync is held only as object, so
        /// GetResult is invoked by name through ReflectionUtils.CallMethod and its result is typed
        /// as IVsUserNotificationsManager.
        /// </summary>
        internal static VsUserNotificationsManager GetFromServiceProvider(IServiceProvider serviceProvider) {
            IVsUserNotificationsService service = (IVsUserNotificationsService)serviceProvider.GetService(typeof(SVsUserNotificationsService));
            object asyncTask = service.GetUserNotificationsManagerAsync();
            IVsUserNotificationsManager vsManager = ReflectionUtils.CallMethod<IVsUserNotificationsManager>(asyncTask, "GetResult");
            return new VsUserNotificationsManager(vsManager);
        }
        
        /// <summary>
        /// Relies on the manager's concrete type having a non-public instance field named
        /// NotificationsProviders that holds an IDictionary&lt;Guid,
        /// IVsUserNotificationsProvider&gt;. If no such field exists, GetField returns null and the
        /// GetValue call throws a NullReferenceException. Assigning by ID replaces any adapter
        /// already stored under the same GUID, so registering twice keeps only the latest.
        /// </summary>
        public void RegisterProvider(VsUserNotificationProviderImpl vsProvider) {
            Type type = manager.GetType();
            FieldInfo dictionaryInfo = type.GetField(StrNotificationsProviders, BindingFlags.NonPublic|BindingFlags.Instance);
            IDictionary<Guid, IVsUserNotificationsProvider> dictionary = (IDictionary<Guid, IVsUserNotificationsProvider>)dictionaryInfo.GetValue(manager);
            dictionary[vsProvider.ID] = vsProvider;
        }

        public void RemoveUserNotification(VsUserNotification notification) {
            manager.RemoveUserNotification(notification.VsNotification);
        }

        public void AddUserNotification(Guid providerGuid, string identifier, string title, string description, uint severity, object context, DateTime expiration, bool isTransient) {
            manager.AddUserNotification(providerGuid, identifier, title, description, severity, context, expiration, isTransient);
        }

        /// <summary>
        /// Fetches one item per Next call into a single-slot array and stops when Next reports zero
        /// items fetched. Example: with two notifications, Next reports 1, 1 and then 0, giving a
        /// list of two. The list is filled completely before it is returned, so callers can remove
        /// its items without touching the enumerator.
        /// </summary>
        public IEnumerable<VsUserNotification> GetUserNotifications(Guid providerGuid) {
            List<VsUserNotification> notifications = new List<VsUserNotification>();
            Microsoft.VisualStudio.UserNotifications.Interop.IVsEnumUserNotifications vsNotifications = manager.GetUserNotifications(providerGuid, 0, null);
            uint count;
            IVsUserNotification[] notificationHolder = new IVsUserNotification[] { null };
            vsNotifications.Next(1, notificationHolder, out count);
            while (count > 0) {
                VsUserNotification notification = VsUserNotification.FromVsUserNotification(notificationHolder[0]);
                notifications.Add(notification);
                vsNotifications.Next(1, notificationHolder, out count);
            }
            return notifications; 
        }
    }
}
