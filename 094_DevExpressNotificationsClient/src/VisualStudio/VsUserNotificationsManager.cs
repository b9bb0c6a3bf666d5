/*
 * Wraps the host's IVsUserNotificationManager, obtained from a service provider, to add, list and
 * remove notifications and to register a provider. GetFromServiceProvider is the only way to build
 * one, and it returns null when the service, its task or the manager is missing. Registration does
 * not go through the manager's interface: it writes into a non-public dictionary field of the
 * manager object, found by reflection.
 */
namespace DevExpress.Notifications.Client.VisualStudio
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Internal.VisualStudio.UserNotifications;
    using Microsoft.VisualStudio.Shell;
    using System.Threading.Tasks;
    using System.Reflection;

    class VsUserNotificationsManager
    {
        /// <summary>
        /// Name of the private field that RegisterProvider reads by reflection; it has to match the
        /// field name in the host's manager implementation exactly.
        /// </summary>
        const string StrNotificationProviders = "_notificationProviders";

        IVsUserNotificationManager manager;

        VsUserNotificationsManager(IVsUserNotificationManager manager)
        {
            this.manager = manager;
        }

        static internal VsUserNotificationsManager GetFromServiceProvider(IServiceProvider serviceProvider)
        {
            IVsUserNotificationService vsNotificationService =
                (IVsUserNotificationService)serviceProvider.GetService(typeof(SVsUserNotificationService));
            if (vsNotificationService == null)
                return null;
            Task<IVsUserNotificationManager> taskNotificationManager = vsNotificationService.GetNotificationManagerAsync();
            if (taskNotificationManager == null)
                return null;
            // Reading Result blocks the calling thread until the manager task completes.
            IVsUserNotificationManager notificationManager = taskNotificationManager.Result;
            if (notificationManager == null)
                return null;
            return new VsUserNotificationsManager(notificationManager);
        }

        public void RegisterProvider(VsUserNotificationProviderImpl vsProvider)
        {
            Type t = manager.GetType();
            FieldInfo fi = t.GetField(StrNotificationProviders, BindingFlags.Instance | BindingFlags.NonPublic);
            IDictionary<Guid, IVsUserNotificationProvider> notificationProviders = (IDictionary<Guid, IVsUserNotificationProvider>)fi.GetValue(manager);
            // Uses indexer assignment rather than Add, so registering the same ID again replaces
            // the earlier provider instead of throwing.
            notificationProviders[vsProvider.ID] = vsProvider;
        }

        public void RemoveUserNotification(VsUserNotification notification)
        {
            // Passes the host object held in VsNotification, not an identifier, to the manager.
            manager.RemoveNotification(notification.VsNotification);
        }

        public void AddUserNotification(Guid providerGuid, string identifier, string title, string description,
            uint severity, object context, DateTime expiration, bool isTransient)
        {
            // An identifier that is already a GUID, as AddNotifications makes it, is used as it
            // is, so the hub entry reads back the same identifier; any other is hashed to one.
            Guid notificationGuid;
            if (!Guid.TryParse(identifier, out notificationGuid))
                notificationGuid = NotificationIdentifierUtil.GetGuidIdentifier(identifier);
            manager.AddNotification(providerGuid, notificationGuid, title, description, context, isTransient);
        }

        public IEnumerable<VsUserNotification> GetUserNotifications(Guid providerGuid)
        {
            // Builds a list so callers get a snapshot, with each notification wrapped by
            // FromVsUserNotification at the moment of the call.
            List<VsUserNotification> result = new List<VsUserNotification>();
            IEnumerable<IVsUserNotification> vsNotifications = manager.GetNotifications(providerGuid, Guid.Empty);
            foreach (IVsUserNotification vsNotification in vsNotifications)
            {
                VsUserNotification notification = VsUserNotification.FromVsUserNotification(vsNotification);
                result.Add(notification);
            }
            return result;
        }
    }
}
