/*
 * Adapter that the user notifications manager calls for one provider. ID returns the wrapped
 * provider's GUID, and each callback wraps the incoming IVsUserNotification in a new
 * VsUserNotification before forwarding it to the provider. OnClick returns the result of the
 * provider's OnNotificationClicked.
 */
namespace DevExpress.Notifications.Client.VisualStudio {
    using System;
    using Microsoft.VisualStudio.UserNotifications.Interop;
    using System.ComponentModel.Composition;

    [Export(typeof(IVsUserNotificationsProvider))]
    public class VsUserNotificationProviderImpl : IVsUserNotificationsProvider {
        INotificationProvider provider;

        public VsUserNotificationProviderImpl(INotificationProvider provider) {
            this.provider = provider;
        }

        VsUserNotification GetUserNotification(IVsUserNotification vsNotification) {
            return VsUserNotification.FromVsUserNotification(vsNotification);
        }

        #region  IVsUserNotificationsProvider Members

        /// <summary>
        /// VsUserNotificationsManager.RegisterProvider keys the manager's provider dictionary by
        /// this value, and NotificationService posts notifications under the same provider GUID, so
        /// the adapter and the provider's notifications share one GUID.
        /// </summary>
        public Guid ID {
            get { return provider.GetProviderGuid(); }
        }

        /// <summary>
        /// Each callback builds a fresh wrapper, so two calls for the same notification hand
        /// handlers different VsUserNotification instances.
        /// </summary>
        public bool OnClick(IVsUserNotification vsNotification) {
            VsUserNotification notification = GetUserNotification(vsNotification);
            return provider.OnNotificationClicked(notification);
        }

        public void OnDismiss(IVsUserNotification vsNotification) {
            VsUserNotification notification = GetUserNotification(vsNotification);
            provider.OnNotificationDismissed(notification);
        }

        public void OnExpire(IVsUserNotification vsNotification) {
            VsUserNotification notification = GetUserNotification(vsNotification);
            provider.OnNotificationDismissed(notification);
        }

        public void Refresh(uint lcid) {
        }

        #endregion
    }
}
