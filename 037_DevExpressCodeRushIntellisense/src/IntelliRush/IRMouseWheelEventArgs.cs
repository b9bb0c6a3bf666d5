using System;

namespace DevExpress.CodeRush.Intellisense.IntelliRush {
    /// <summary>
    /// A mouse wheel turn seen by the IDE's mouse hook before the editor: its delta, and Handled when the list
    /// scrolled by it (the hook then swallows the message).
    /// </summary>
    public class IRMouseWheelEventArgs : EventArgs {
        public IRMouseWheelEventArgs(int delta) {
            Delta = delta;
        }
        public int Delta { get; private set; }
        public bool Handled { get; set; }
    }
}
