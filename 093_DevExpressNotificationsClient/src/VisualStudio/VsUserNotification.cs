/*
 * Thin wrapper around a shell IVsUserNotification, created only through FromVsUserNotification by
 * the manager and provider adapters. Each property reads the interop object on every access, and
 * the Title, Description and Context setters write straight to it, so a change goes to the shell's
 * notification object and not to a field here. VsNotification returns the wrapped object so that
 * VsUserNotificationsManager can pass it back to RemoveUserNotification.
 */
namespace DevExpress.Notifications.Client.VisualStudio {
    using System;

    public class VsUserNotification {
        Microsoft.VisualStudio.UserNotifications.Interop.IVsUserNotification userNotification;
        VsUserNotification(Microsoft.VisualStudio.UserNotifications.Interop.IVsUserNotification userNotification) {
            this.userNotification = userNotification;
        }
        static internal VsUserNotification FromVsUserNotification(Microsoft.VisualStudio.UserNotifications.Interop.IVsUserNotification vsNotification) {
            return new VsUserNotification(vsNotification);
        }
        internal Microsoft.VisualStudio.UserNotifications.Interop.IVsUserNotification VsNotification {
            get { return userNotification; }
        }
        public Guid ProviderGuid { get { return userNotification.Provider; } }
        public string Identifier { get { return userNotification.Identifier; } }
        public string Title { get { return userNotification.Title; }
            set { userNotification.Title = value; } }
        public string Description { get { return userNotification.Description; }
            set { userNotification.Description = value; } }
        /// <summary>
        /// Severity and State are raw uint values exactly as the interop object reports them.
        /// </summary>
        public uint Severity { get { return userNotification.Severity; } }
        public object Context { get { return userNotification.Context; }
            set { userNotification.Context = value; } }
        public DateTime Creation { get { return userNotification.Creation; } }
        public DateTime Expiration { get { return userNotification.Expiration; } }
        public uint State { get { return userNotification.State; } }
    }
}
