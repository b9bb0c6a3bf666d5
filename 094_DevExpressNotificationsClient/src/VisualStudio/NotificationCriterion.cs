/*
 * The state members of NotificationFilter are single bits that can be combined, as in Active |
 * Read = 17; All (2147483647) sets every bit except the sign bit, which Identifier alone holds.
 * NotificationState reuses the matching bit values.
 */
namespace DevExpress.Notifications.Client.VisualStudio
{
    public enum NotificationFilter
    {
        Identifier = -2147483648,
        Transient = 64,
        Persisted = 128,
        Active = 1,
        Dismissed = 2,
        Clicked = 8,
        Expired = 4,
        Read = 16,
        Unread = 32,
        All = 2147483647
    }
    public enum NotificationSeverity
    {
        Informative,
        Important,
        Critical
    }
    public enum NotificationState
    {
        Active = 1,
        Transient = 64,
    
        Dismissed = 2,

        Clicked = 8,
        Expired = 4,

        Read = 16
    
    }
}
