/*
 * Carries the data for one notification before it is handed to the manager, with defaults so a
 * caller only needs to set the fields it cares about.
 */
using System;

namespace DevExpress.Notifications.Client.VisualStudio {
    public class UserNotificationInfo {
        public UserNotificationInfo() {
            // The default identifier is random, so unless the caller sets its own, the hashed
            // value will not match any earlier notification.
            Identifier = Guid.NewGuid().ToString("B");
            Title = String.Empty;
            Description = String.Empty;
            Severity = NotificationSeverity.Informative;
            this.Expiration = new DateTime();
            IsTransient = true;
        }
        public void IdentifierToGuid() {
            // Hashing is not idempotent: a second call hashes the GUID string and yields yet
            // another identifier.
            this.Identifier = NotificationIdentifierUtil.GetGuidIdentifierString(Identifier);
        }
        public string Identifier {
            get;
            set;
        }
        public string Title {
            get;
            set;
        }
        public string Description {
            get;
            set;
        }
        public NotificationSeverity Severity {
            get;
            set;
        }
        public DateTime Expiration {
            get;
            set;
        }
        public bool IsTransient {
            get;
            set;
        }
        public string Context {
            get;
            set;
        }
    }
}
