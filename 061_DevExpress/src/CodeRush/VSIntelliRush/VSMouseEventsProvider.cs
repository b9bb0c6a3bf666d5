/*
 * Watches mouse input through a CodeRush mouse hook and lets subscribers see and claim mouse wheel
 * movement. Start installs the hook and Stop detaches and disposes it. The hook callback turns
 * WM_MOUSEWHEEL messages into IRMouseWheelEventArgs carrying the wheel delta and raises
 * PreprocessMouseWheel. When a subscriber marks the event handled, it sets ReturnValue to 1 on the
 * hook args. Other messages are ignored, and exceptions in the callback are logged, not thrown.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Intellisense;
using DevExpress.CodeRush.Intellisense.IntelliRush;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Win32.Hooks;
using DevExpress.CodeRush.Win32.Messages;

namespace DevExpress.CodeRush.VSIntelliRush {
    [Export(typeof(IMouseEventsProvider)), Export(typeof(IStartable))]
    public class VSMouseEventsProvider : IMouseEventsProvider, IStartable {
        MouseHook mouseHook;
        void InstallMouseHook() {
            mouseHook = new MouseHook(true);
            mouseHook.Hook += ehHook;
        }
        /// <summary>
        /// Returns at once when no hook exists. Otherwise it clears the field after disposing, so
        /// IsHookInstalled reports false.
        /// </summary>
        void UnInstallMouseHook() {
            if(mouseHook == null)
                return;
            mouseHook.Hook -= ehHook;
            mouseHook.Dispose();
            mouseHook = null;
        }
        void ehHook(WindowsHook<MouseHookEventArgs> aHook, MouseHookEventArgs ea) {
            try {
                if((MouseMessages)ea.Message == MouseMessages.WM_MOUSEWHEEL) {
                    // The delegate is copied to a local so it cannot become null between the check
                    // and the call.
                    var preprocessMouseWheel = PreprocessMouseWheel;
                    if(preprocessMouseWheel == null)
                        return;
                  
                    // The high word of mouseData holds the wheel delta. Reading it as a signed
                    // 16-bit value keeps a downward (negative) delta negative.
                    int delta = unchecked((short)((uint)ea.HookStruct.mouseData >> 16));
                    // A positive delta is negated when dwExtraInfo reads as a negative 32-bit
                    // value; for example, 120 becomes -120. Negative deltas are never changed.
                    if (delta > 0) {
                        var hs = ea.HookStruct;
                        if(hs.dwExtraInfo.ToInt32() < 0)
                            delta = -delta;
                    }
                    IRMouseWheelEventArgs ri = new IRMouseWheelEventArgs(delta);
                    preprocessMouseWheel(this, ri);
                    // ReturnValue is set only for a handled event; otherwise the hook's value is
                    // left alone.
                    if(ri.Handled)
                        ea.ReturnValue = 1;
                }
            }
            catch(Exception ex) {
                Log.SendException(ex);
            }
        }
        internal bool IsHookInstalled { get { return mouseHook != null; } }
        internal DevExpress.CodeRush.Win32.Hooks.MouseHook MouseHook { get { return mouseHook; } }
        #region IStartable
        public void Start() {
            InstallMouseHook();
        }
        public void Stop() {
            UnInstallMouseHook();
        }
        #endregion
        #region IMouseEventsProvider
        public event EventHandler<IRMouseWheelEventArgs> PreprocessMouseWheel;
        #endregion
        #region IHasOrder
        public int Order {
            get { return 1010; }
        }
        #endregion
    }
}
