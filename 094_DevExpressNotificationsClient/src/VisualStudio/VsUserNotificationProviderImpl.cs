/*
 * Adapts an INotificationProvider to the host's IVsUserNotificationProvider interface and is
 * exported through MEF under that contract. Each host callback wraps the raw notification with
 * VsUserNotification.FromVsUserNotification and passes it to the provider, whose bool result
 * becomes the task's result. ID asks the provider for its GUID on every access.
 */
namespace DevExpress.Notifications.Client.VisualStudio
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.Internal.VisualStudio.UserNotifications;

    [System.ComponentModel.Composition.Export(typeof(IVsUserNotificationProvider))]
    public class VsUserNotificationProviderImpl : IVsUserNotificationProvider
    {
        INotificationProvider provider;

        public VsUserNotificationProviderImpl(INotificationProvider provider)
        {
            this.provider = provider;
        }

        VsUserNotification GetUserNotification(IVsUserNotification vsNotification)
        {
            return VsUserNotification.FromVsUserNotification(vsNotification);
        }

        /// <summary>
        /// Not cached, so RegisterProvider keys its dictionary entry by whatever GetProviderGuid
        /// returns at the moment of registration.
        /// </summary>
        public Guid ID { get { return provider.GetProviderGuid(); } }

        public async Task<bool> OnClickAsync(IVsUserNotification vsNotification)
        {
            VsUserNotification notification = GetUserNotification(vsNotification);
            // The handler runs synchronously on the calling thread; Task.FromResult only wraps its
            // bool so the method can return an awaitable result.
            return await Task.FromResult<bool>(provider.OnNotificationClicked(notification));
        }

        public async Task<bool> OnDismissAsync(IVsUserNotification vsNotification)
        {
            VsUserNotification notification = GetUserNotification(vsNotification);
            return await Task.FromResult<bool>(provider.OnNotificationDismissed(notification));
        }

        public async Task<bool> OnExpireAsync(IVsUserNotification vsNotification)
        {
            VsUserNotification notification = GetUserNotification(vsNotification);
            return await Task.FromResult<bool>(provider.OnNotificationDismissed(notification));
        }

        public async Task RefreshAsync(uint lcid)
        {
        }
    }
}
