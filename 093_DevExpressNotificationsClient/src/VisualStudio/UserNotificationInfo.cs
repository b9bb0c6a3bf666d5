/*
 * Plain data for one notification before it is posted. Defaults: a fresh braced GUID as
 * Identifier, empty Title and Description, Informative severity, default(DateTime)
 * (DateTime.MinValue) as Expiration, transient, and a null Context.
 */
namespace DevExpress.Notifications.Client.VisualStudio {
    using System;

    public class UserNotificationInfo {
        public UserNotificationInfo() {
            Identifier = Guid.NewGuid().ToString("B");
            Title = string.Empty;
            Description = string.Empty;
            Severity = NotificationSeverity.Informative;
            Expiration = new DateTime();
            IsTransient = true;
        }

        public string Identifier { get; set; }
        public string Title { get; set;}
        public string Description { get; set; }
        public NotificationSeverity Severity { get; set; }
        public DateTime Expiration { get; set; }
        public bool IsTransient { get; set; }
        public string Context { get; set; }
    }
}
