/*
 * Contract a notification source implements so that VsUserNotificationProviderImpl can read its
 * GUID and forward the host's click, dismiss and expire events to it.
 */
namespace DevExpress.Notifications.Client.VisualStudio
{
    using System;

    public interface INotificationProvider
    {
        Guid GetProviderGuid();
        bool OnNotificationClicked(VsUserNotification notification);
        bool OnNotificationDismissed(VsUserNotification notification);
        bool OnNotificationExpired(VsUserNotification notification);
        string GetStringContext(object context);
    }
}
