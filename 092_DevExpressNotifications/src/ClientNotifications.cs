/*
 * An ordered, growable collection of ClientNotification backed by an inner List, which
 * enumeration, indexing and Count read directly. Load builds one from a web-service array by
 * copying each element in order.
 */
namespace DevExpress.Notifications {
    using System.Collections.Generic;

    public class ClientNotifications : IEnumerable<ClientNotification> {
        List<ClientNotification> notifications;
        public ClientNotifications() {
            notifications = new List<ClientNotification>();
        }
        #region IEnumerable<ClientNotification> Members
        public IEnumerator<ClientNotification> GetEnumerator() {
            return notifications.GetEnumerator();
        }
        #endregion
        #region  IEnumerable Members
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        #endregion
        public void Add(ClientNotification note) {
            notifications.Add(note);
        }
        public static ClientNotifications Load(IClientNotification[] webNotifications) {
            ClientNotifications notes = new ClientNotifications();
            // A null array throws NullReferenceException; duplicate entries are kept.
            foreach(IClientNotification item in webNotifications) {
                ClientNotification noteModel = ClientNotification.Load(item);
                notes.Add(noteModel);
            }
            return notes;
        }
        /// <summary>
        /// An out-of-range index throws ArgumentOutOfRangeException from the inner list.
        /// </summary>
        public ClientNotification this[int index] { get { return notifications[index]; } }
        public int Count { get { return notifications.Count; } }
    }
}
