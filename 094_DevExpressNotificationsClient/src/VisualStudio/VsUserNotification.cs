/*
 * Wraps a notification object returned by the manager. Instances are only made through
 * FromVsUserNotification, and VsNotification gives this assembly access to the wrapped object.
 */
using System;
using Microsoft.Internal.VisualStudio.UserNotifications;

namespace DevExpress.Notifications.Client.VisualStudio {
    public class VsUserNotification {
        IVsUserNotification userNotification;
        VsUserNotification(IVsUserNotification userNotification) {
            this.userNotification = userNotification;
        }
        internal static VsUserNotification FromVsUserNotification(IVsUserNotification vsNotification) {
            return new VsUserNotification(vsNotification);
        }
        internal IVsUserNotification VsNotification {
            get { return userNotification; }
        }
        public Guid ProviderGuid { get { return userNotification.Identifier; } }
        /// <summary>
        /// This and ProviderGuid both read the wrapped Identifier. The string is in Guid.ToString()
        /// form, the same form IdentifierToGuid produces, and the service's existence check relies
        /// on that match.
        /// </summary>
        public string Identifier { get { return userNotification.Identifier.ToString(); } }
        public string Title {
            get { return userNotification.Title; }
            // The setters write straight through to the wrapped object.
            set { userNotification.Title = value; }
        }
        public string Description {
            get { return userNotification.Description; }
            set { userNotification.Description = value; }
        }
        public uint Severity { get { return 0; } }
        public object Context { get { return userNotification.Context; } }
        public DateTime Creation {
            get { return userNotification.Creation; }
        }
        public UserNotificationState State {
            get { return userNotification.State; }
        }
    }
}
