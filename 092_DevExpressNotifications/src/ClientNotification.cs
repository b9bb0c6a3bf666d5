/*
 * A plain notification holding an identifier, title, description, action link and transient flag.
 * The shorter constructors all chain to the four-argument one and fill missing text with empty
 * strings, and IsTransient starts false.
 */
namespace DevExpress.Notifications {
    public class ClientNotification : IClientNotification {
        public ClientNotification()
            : this(string.Empty) {
        }
        public ClientNotification(string title)
            : this(title, string.Empty, string.Empty) {
        }
        public ClientNotification(string title, string description)
            : this(title, description, string.Empty) {
        }
        public ClientNotification(string title, string description, string actionUrl)
            : this(string.Empty, title, description, actionUrl) {
        }
        public ClientNotification(string identifier, string title, string description, string actionUrl) {
            Identifier = identifier;
            Title = title;
            Description = description;
            ActionUrl = actionUrl;
        }
        /// <summary>
        /// Copies each field of any IClientNotification into a new instance, so the result does not
        /// track later changes to the source object; a null source throws NullReferenceException.
        /// </summary>
        public static ClientNotification Load(IClientNotification clientNote) {
            ClientNotification noteModel = new ClientNotification() {
                Identifier = clientNote.Identifier,
                Title = clientNote.Title,
                Description = clientNote.Description,
                ActionUrl = clientNote.ActionUrl,
                IsTransient = clientNote.IsTransient
            };
            return noteModel;
        }
        #region IClientNotification Members
        public string Identifier { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ActionUrl { get; set; }
        public bool IsTransient { get; set; }
        #endregion
    }
}
