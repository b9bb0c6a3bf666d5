/*
 * Installs a low-level keyboard hook and turns each hooked keystroke into key-down, key-pressed or
 * key-up events. Each event goes first to the global keyboard events service and then to the
 * Visual Studio event subscribers. When a handler marks a down or pressed event as handled,
 * dispatch stops and the hook's return value is set to 1. The monitor is exported through MEF as
 * an IMonitor. InitializeMonitor must run before any keys are seen, and FinalizeMonitor disposes
 * the hook.
 */
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Win32.Hooks;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VisualStudio {
    [Export(typeof(IMonitor))]
    public class HookMonitor : Monitor {
        IRaiseKeyboardEvents raiseKeyboardEvents;
        KeyboardHook keyboardHook;

        [Import]
        public IGlobalKeyboardEventsService GlobalKeyboardEventsService { get; set; }
        [Import]
        public IVSEvents VSEvents { get; set; }

        /// <summary>
        /// Created lazily from VSEvents on first use. If RegisterRaiseKeyboardEvents has already
        /// supplied a dispatcher, that one takes precedence.
        /// </summary>
        IRaiseKeyboardEvents RaiseKeyboardEvents {
            get {
                if (raiseKeyboardEvents == null) {
                    raiseKeyboardEvents = new VSRaiseKeyboardEvents(this.VSEvents);
                }
                return raiseKeyboardEvents;
            }
        }
        void ehKeyboardHookHandler(KeyboardHook hook, KeyboardHookEventArgs e) {
            // Only events whose Code is HookCode.None are dispatched. The key-state handlers still
            // run after dispatch, even when a handler marked the key as handled.
            if (e.Code != HookCode.None) return;
            ProcessKeyboardEvents(e);
            KeyStateEventsManager.FireHandlersIfApplicable(e.KeyCode, e.KeyState);
        }
        void ProcessKeyboardEvents(KeyboardHookEventArgs e) {
            KeyPressedEventArgs keyPressedEventArg = new KeyPressedEventArgs(e.KeyCode, e.KeyState);
            // Down path: key-down goes to the global service and then to the VS events. Only keys
            // with substance also raise key-pressed, again global first. Any stage that reports
            // handled ends the chain.
            if (!keyPressedEventArg.KeyIsBeingReleased) {
                KeyDownEventArgs keyDownEventArg = new KeyDownEventArgs(e.KeyCode, e.KeyState);
                if (GlobalKeyboardEventsService != null) {
                    GlobalKeyboardEventsService.RaiseKeyDown(keyDownEventArg);
                    if (keyDownEventArg.AlreadyHandled()) {
                        e.ReturnValue = 1;
                        return;
                    }
                }
                RaiseKeyboardEvents.RaiseKeyDown(keyDownEventArg);
                if (keyDownEventArg.AlreadyHandled()) {
                    e.ReturnValue = 1;
                    return;
                }
                if (keyPressedEventArg.KeyHasSubstance) {
                    if (GlobalKeyboardEventsService != null) {
                        GlobalKeyboardEventsService.RaiseKeyPressed(keyPressedEventArg);
                        if (keyPressedEventArg.AlreadyHandled()) {
                            e.ReturnValue = 1;
                            return;
                        }
                    }
                    RaiseKeyboardEvents.RaiseKeyPressed(keyPressedEventArg);
                    if (keyPressedEventArg.AlreadyHandled()) {
                        e.ReturnValue = 1;
                        return;
                    }
                }
                return;
            }
            // Release path: key-up is raised on both targets with no handled check, and
            // e.ReturnValue is left unchanged.
            KeyUpEventArgs keyUpEventArg = new KeyUpEventArgs(e.KeyCode, e.KeyState);
            if (GlobalKeyboardEventsService != null) {
                GlobalKeyboardEventsService.RaiseKeyUp(keyUpEventArg);
            }
            RaiseKeyboardEvents.RaiseKeyUp(keyUpEventArg);
        }
        /// <summary>
        /// Replaces the dispatcher used by RaiseKeyboardEvents. A null argument makes the getter
        /// rebuild the default VSEvents dispatcher on its next use.
        /// </summary>
        internal void RegisterRaiseKeyboardEvents(IRaiseKeyboardEvents events) {
            raiseKeyboardEvents = events;
        }
        #region IMonitor interface 
        public override void InitializeMonitor() {
            keyboardHook = new KeyboardHook();
            keyboardHook.Hook += new KeyboardHookEventHandler(ehKeyboardHookHandler);
            keyboardHook.Install();
        }
        /// <summary>
        /// Works even if InitializeMonitor never ran or if it is called twice, because the hook is
        /// checked for null and then cleared.
        /// </summary>
        public override void FinalizeMonitor() {
            if (keyboardHook != null) {
                keyboardHook.Dispose();
            }
            keyboardHook = null;
        }
        public override string Name {
            get {
                return "HookMonitor";
            }
        }
        #endregion
    }
}
