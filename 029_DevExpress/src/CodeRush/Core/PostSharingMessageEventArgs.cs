/*
 * Carries a message string as event data; only the constructor sets it, since the setter is
 * private.
 */
using System;

namespace DevExpress.CodeRush.Core {
    public class PostSharingMessageEventArgs : EventArgs {
        public PostSharingMessageEventArgs(string message) {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
