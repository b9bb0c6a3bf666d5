/*
 * Default IRaiseKeyboardEvents that passes each key-down, key-pressed and key-up argument object
 * as-is to the matching IVSEvents raise method. Handled flags set by subscribers therefore stay
 * visible to the caller.
 */
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.VisualStudio {
    class VSRaiseKeyboardEvents : IRaiseKeyboardEvents {
        readonly IVSEvents vsEvents;
        public VSRaiseKeyboardEvents(IVSEvents vsEvents) {
            this.vsEvents = vsEvents;
        }
        public void RaiseKeyDown(KeyDownEventArgs args) {
            vsEvents.RaiseKeyDown(args);
        }
        public void RaiseKeyPressed(KeyPressedEventArgs args) {
            vsEvents.RaiseKeyPressed(args);
        }
        public void RaiseKeyUp(KeyUpEventArgs args) {
            vsEvents.RaiseKeyUp(args);
        }
    }
}
