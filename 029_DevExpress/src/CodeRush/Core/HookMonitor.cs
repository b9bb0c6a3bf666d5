/*
 * Turns Windows hook callbacks inside the Visual Studio process into EventNexus events. A keyboard
 * hook and a CBT hook are installed on every initialization and forward key up, down and press,
 * plus window create, destroy, activate and focus notifications. WinEvent show, hide and focus
 * hooks are installed only when Visual Studio is older than 2010, and report command-bar menus,
 * completion panes and tip windows, identified by window class name. Those WinEvent hooks are
 * added and removed as Visual Studio gains or loses activation (and, on VS2005, as text and
 * non-text windows activate), while the completion-pane and tip-window handles they collect are
 * pruned and returned on request. InitializeMonitor must run before any callback, and
 * FinalizeMonitor undoes it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.CodeRush.Diagnostics.WindowsHooks;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Win32.Hooks;
using DevExpress.CodeRush.Win32.Interfaces;
using DevExpress.ZenmeRix.Win32;
using HResult = DevExpress.ZenmeRix.Win32.HResult;
namespace DevExpress.CodeRush.Core {
    internal class HookMonitor : Monitor {
        /// <summary>
        /// Window class names matched exactly against GetClassName of the event's window; windows
        /// of any other class are ignored by ehWinEventsProc.
        /// </summary>
        private const string MsoCommandBarPopup = "MsoCommandBarPopup";
        private const string VsCompletorPane = "VsCompletorPane";
        private const string VsTipWindow = "VsTipWindow";
        /// <summary>
        /// Held in a field so the delegate passed to SetWinEventHook stays reachable for as long as
        /// the native hooks can call it; FinalizeMonitor clears it only after
        /// RemoveObjectEventsHooks has run.
        /// </summary>
        private DevExpress.CodeRush.Win32.WinEventProc _WinEventsProc;

        /// <summary>
        /// WinEvent hook handles; IntPtr.Zero means not installed, which lets HookObjectEvents add
        /// only the missing hooks and lets RemoveObjectEventsHooks run any number of times.
        /// </summary>
        private IntPtr _ObjectShowHook;
        private IntPtr _ObjectHideHook;
        private IntPtr _ObjectFocusHook;
        /// <summary>
        /// Thread that ran InitializeMonitor; WinEvent callbacks reporting any other thread are
        /// dropped.
        /// </summary>
        private uint _UIThreadId;

        private KeyboardHook _KeyboardHook;
        private CBTHook _CBTHook;

        /// <summary>
        /// Reused event-argument objects, one per CBT notification kind, created lazily by the
        /// matching properties below.
        /// </summary>
        private HookWindowEventArgs _WindowActivateArgs;
        private HookWindowEventArgs _WindowCreateArgs;
        private HookWindowEventArgs _WindowDestroyArgs;
        private HookWindowEventArgs _WindowSetFocusArgs;

        /// <summary>
        /// Window handles recorded on show events; entries leave on hide or are pruned once their
        /// window is no longer visible.
        /// </summary>
        private List<IntPtr> _VisibleCompletorPanes;
        private List<IntPtr> _VisibleTipWindows;

        /// <summary>
        /// True only for Visual Studio versions before 2010; when false no WinEvent hooks are ever
        /// installed, so menu, completion and tip events are never raised here and both visible
        /// lists stay empty.
        /// </summary>
        private bool _CanHookObjectEvents;
        /// <summary>
        /// Records whether WindowActivated was subscribed (VS2005 only) so FinalizeMonitor
        /// unsubscribes only in that case.
        /// </summary>
        private bool _WindowActivatedHandled;

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentProcessId();

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        /// <summary>
        /// The lists, UI thread id and callback delegate are set before HookObjectEventsIfEnabled
        /// because the hooks it installs call ehWinEventsProc, which reads all three.
        /// </summary>
        protected internal override void InitializeMonitor(InitializeCause cause) {
            _VisibleCompletorPanes = new List<IntPtr>();
            _VisibleTipWindows = new List<IntPtr>();
            _UIThreadId = GetCurrentThreadId();
            _WinEventsProc = new DevExpress.CodeRush.Win32.WinEventProc(ehWinEventsProc);
            _CanHookObjectEvents = false;
            if (CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2010))
                _CanHookObjectEvents = true;
            HookObjectEventsIfEnabled();

            // Keyboard and CBT hooks are installed regardless of Visual Studio version.
            _KeyboardHook = new KeyboardHook();
            _KeyboardHook.Hook += new DevExpress.CodeRush.Win32.Hooks.KeyboardHookEventHandler(ehKeyboardHook_Hook);
            _KeyboardHook.Install();

            _CBTHook = new CBTHook();
            _CBTHook.Hook += new DevExpress.CodeRush.Win32.Hooks.CBTHookEventHandler(ehCBTHook_Hook);
            _CBTHook.Install();

            KeyStateEventsManager.Initialize();

            EventNexus.VisualStudioActivated += new DefaultHandler(EventNexus_VisualStudioActivated);
            EventNexus.VisualStudioDeactivated += new DefaultHandler(EventNexus_VisualStudioDeactivated);
            if (CodeRush.VSSettings.VersionIs(VisualStudioVersion.VS2005)) {
                EventNexus.WindowActivated += new WindowActivatedHandler(EventNexus_WindowActivated);
                _WindowActivatedHandled = true;
            }
        }

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegates compare equal by
        /// target and method. The WinEvent hooks are removed before _WinEventsProc is released, and
        /// once the lists are nulled the GetVisible methods return empty arrays.
        /// </summary>
        protected internal override void FinalizeMonitor(FinalizeCause cause) {
            EventNexus.VisualStudioActivated -= new DefaultHandler(EventNexus_VisualStudioActivated);
            EventNexus.VisualStudioDeactivated -= new DefaultHandler(EventNexus_VisualStudioDeactivated);
            if (_WindowActivatedHandled)
                EventNexus.WindowActivated -= new WindowActivatedHandler(EventNexus_WindowActivated);

            if (_CBTHook != null)
                _CBTHook.Dispose();
            _CBTHook = null;

            if (_KeyboardHook != null)
                _KeyboardHook.Dispose();
            _KeyboardHook = null;

            RemoveObjectEventsHooks();

            _WinEventsProc = null;
            _WindowActivateArgs = null;
            _WindowCreateArgs = null;
            _WindowDestroyArgs = null;
            _WindowSetFocusArgs = null;
            _VisibleCompletorPanes = null;
            _VisibleTipWindows = null;
        }

        /// <summary>
        /// A window counts as text only when its Object is not a designer host and it has a
        /// Document; any exception while reading these properties yields false.
        /// </summary>
        private bool IsTextWindow(EnvDTE.Window gotFocusWindow) {
            try {
                if (gotFocusWindow != null && gotFocusWindow.Object != null && !gotFocusWindow.Object.ToString().EndsWith("Design.DesignerHost") && gotFocusWindow.Document != null)
                    return true;
            } catch {
            }
            return false;
        }

        protected internal override string Name {
            get { return "HookMonitor"; }
        }

        /// <summary>
        /// Subscribed only on VS2005: the WinEvent hooks stay installed while a text window is
        /// active and are removed when any other window activates.
        /// </summary>
        private void EventNexus_WindowActivated(EnvDTE.Window gotFocusWindow, EnvDTE.Window lostFocusWindow) {
            if (IsTextWindow(gotFocusWindow))
                HookObjectEventsIfEnabled();
            else
                RemoveObjectEventsHooks();
        }
        private void EventNexus_VisualStudioActivated() {
            HookObjectEventsIfEnabled();
        }

        private void EventNexus_VisualStudioDeactivated() {
            RemoveObjectEventsHooks();
        }

        /// <summary>
        /// Each kind reuses one argument object: SetValues loads the window handle from WParam, the
        /// event is raised, and ClearValues drops the handle so it is not held between
        /// notifications. Activation also reports the handle to IDEMonitor.SetModalWindow before
        /// its event. Other CBT codes are ignored.
        /// </summary>
        private void ehCBTHook_Hook(CBTHook hook, CBTHookEventArgs e) {
            switch (e.Code) {
                case CBTHookCode.CreateWindow:
                    WindowCreateArgs.SetValues(e.WParam);
                    EventNexus.OnHookWindowCreate(WindowCreateArgs);
                    WindowCreateArgs.ClearValues();
                    break;
                case CBTHookCode.DestroyWindow:
                    WindowDestroyArgs.SetValues(e.WParam);
                    EventNexus.OnHookWindowDestroy(WindowDestroyArgs);
                    WindowDestroyArgs.ClearValues();
                    break;
                case CBTHookCode.ActivateWindow:
                    CodeRush.IDEMonitor.SetModalWindow(e.WParam);
                    WindowActivateArgs.SetValues(e.WParam);
                    EventNexus.OnHookWindowActivate(WindowActivateArgs);
                    WindowActivateArgs.ClearValues();
                    break;
                case CBTHookCode.SetFocus:
                    WindowSetFocusArgs.SetValues(e.WParam);
                    EventNexus.OnHookWindowSetFocus(WindowSetFocusArgs);
                    WindowSetFocusArgs.ClearValues();
                    break;
            }
        }

        /// <summary>
        /// Codes other than HC_ACTION return at once, skipping even KeyStateEventsManager. A
        /// release raises KeyUp and, for the Applications key with an active text view,
        /// EditorContextMenuShowing; a press raises KeyDown and, for keys with substance,
        /// KeyPressed, setting ReturnValue to 1 when a handler marked it handled. Key-state
        /// handlers then run for both directions.
        /// </summary>
        private void ehKeyboardHook_Hook(KeyboardHook hook, KeyboardHookEventArgs e) {
            if (e.Code != HookCode.HC_ACTION)
                return;
            KeyPressedEventArgs eArgs = new KeyPressedEventArgs(e.KeyCode, e.KeyState);
            if (eArgs.KeyIsBeingReleased) {     // WM_KEYUP || WM_SYSKEYUP
                EventNexus.OnKeyUp(new KeyUpEventArgs(e.KeyCode, e.KeyState));
                if (e.KeyCode == (int) VirtualKeys.App) {
                    TextView view = CodeRush.TextViews.Active;
                    if (view != null)
                        EventNexus.OnEditorContextMenuShowing(new EditorContextMenuShowingEventArgs(view));
                }
            }
            else {                              // WM_KEYDOWN || WM_SYSKEYDOWN
                EventNexus.OnKeyDown(new KeyDownEventArgs(e.KeyCode, e.KeyState));
                if (eArgs.KeyHasSubstance) {
                    EventNexus.OnKeyPressed(eArgs);
                    if (eArgs.AlreadyHandled())
                        e.ReturnValue = 1;
                }
            }
            KeyStateEventsManager.FireHandlersIfApplicable(e.KeyCode, e.KeyState);
        }

        /// <summary>
        /// Drops callbacks from threads other than the UI thread and any arriving before CodeRush
        /// is initialized, then dispatches on the window's class name and event kind.
        /// </summary>
        private void ehWinEventsProc(IntPtr hWinEventHook, uint @event, IntPtr hwnd, uint idObject, uint idChild, uint dwEventThread, uint dwmsEventTime) {
            if (_UIThreadId != dwEventThread)
                return;
            if (!CodeRush.Initialized)
                return;
            string szClassName = NativeMethods.GetClassName(hwnd);
            if (szClassName == MsoCommandBarPopup) {
                switch (@event) {
                    case NativeMethods.EVENT_OBJECT_SHOW:
                        EventNexus.OnMenuShown(GetAccessibleFromWindow(hwnd, idObject));
                        break;
                    case NativeMethods.EVENT_OBJECT_HIDE:
                        EventNexus.OnMenuHidden(GetAccessibleFromWindow(hwnd, idObject));
                        break;
                    case NativeMethods.EVENT_OBJECT_FOCUS:
                        // Focus events pass both the popup's accessible object and the focused
                        // child resolved from the event ids.
                        EventNexus.OnMenuItemFocused(GetAccessibleFromWindow(hwnd, idObject), GetAccessibleChildFromEvent(hwnd, idObject, idChild));
                        break;
                }
            }
            else if (szClassName == VsCompletorPane) {
                switch (@event) {
                    case NativeMethods.EVENT_OBJECT_SHOW:
                        Log.SendMsg("VsCompletorPane show: {0:x8}", hwnd);
                        // A pane shown twice is added twice; each hide below removes one
                        // occurrence.
                        _VisibleCompletorPanes.Add(hwnd);
                        EventNexus.OnIntellisenseActivated();
                        break;
                    case NativeMethods.EVENT_OBJECT_HIDE:
                        Log.SendMsg("VsCompletorPane hide: {0:x8}", hwnd);
                        // Deactivation is raised on every completion-pane hide, even for a handle
                        // never recorded as shown.
                        EventNexus.OnIntellisenseDeactivated();
                        _VisibleCompletorPanes.Remove(hwnd);
                        break;
                }
            }
            else if (szClassName == VsTipWindow) {
                switch (@event) {
                    case NativeMethods.EVENT_OBJECT_SHOW:
                        Log.SendMsg("VsTipWindow show: {0:x8}", hwnd);
                        _VisibleTipWindows.Add(hwnd);
                        EventNexus.OnTipWindowActivated();
                        break;
                    case NativeMethods.EVENT_OBJECT_HIDE:
                        Log.SendMsg("VsTipWindow hide: {0:x8}", hwnd);
                        // Unlike completion panes, a tip-window hide raises deactivation only for
                        // a handle that was recorded on show.
                        if (_VisibleTipWindows.Contains(hwnd)) {
                            EventNexus.OnTipWindowDeactivated();
                            _VisibleTipWindows.Remove(hwnd);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Requests the IAccessible of the given object id in the window; a failed HRESULT yields
        /// null.
        /// </summary>
        private IAccessible GetAccessibleFromWindow(IntPtr hwnd, uint idObject) {
            Guid iid = Guids.IID_IAccessible;
            object oAccessible;
            int hResult = NativeMethods.AccessibleObjectFromWindow(hwnd, (uint)idObject, ref iid, out oAccessible);
            if (HResult.Failed(hResult))
                return null;
            return (IAccessible) oAccessible;
        }

        /// <summary>
        /// Returns the accessible child for the event's object and child ids, or null on a failed
        /// HRESULT; the returned child-id object is discarded.
        /// </summary>
        private IAccessible GetAccessibleChildFromEvent(IntPtr hwnd, uint idObject, uint idChild) {
            IAccessible child;
            object oChildWin;
            int hResult = NativeMethods.AccessibleObjectFromEvent(hwnd, (uint)idObject, (uint)idChild, out child, out oChildWin);
            if (HResult.Failed(hResult))
                return null;
            return child;
        }

        private void HookObjectEventsIfEnabled() {
            if (!_CanHookObjectEvents)
                return;
            HookObjectEvents();
        }

        /// <summary>
        /// Installs three single-event, out-of-context hooks limited to this process and the
        /// calling thread, skipping any already present, so repeated activation does not stack
        /// hooks.
        /// </summary>
        private void HookObjectEvents() {
            if (_ObjectShowHook == IntPtr.Zero)
                _ObjectShowHook = NativeMethods.SetWinEventHook(NativeMethods.EVENT_OBJECT_SHOW, NativeMethods.EVENT_OBJECT_SHOW, IntPtr.Zero, _WinEventsProc, GetCurrentProcessId(), GetCurrentThreadId(), NativeMethods.WINEVENT_OUTOFCONTEXT);

            if (_ObjectHideHook == IntPtr.Zero)
                _ObjectHideHook = NativeMethods.SetWinEventHook(NativeMethods.EVENT_OBJECT_HIDE, NativeMethods.EVENT_OBJECT_HIDE, IntPtr.Zero, _WinEventsProc, GetCurrentProcessId(), GetCurrentThreadId(), NativeMethods.WINEVENT_OUTOFCONTEXT);

            if (_ObjectFocusHook == IntPtr.Zero)
                _ObjectFocusHook = NativeMethods.SetWinEventHook(NativeMethods.EVENT_OBJECT_FOCUS, NativeMethods.EVENT_OBJECT_FOCUS, IntPtr.Zero, _WinEventsProc, GetCurrentProcessId(), GetCurrentThreadId(), NativeMethods.WINEVENT_OUTOFCONTEXT);
        }

        /// <summary>
        /// Unhooks each installed handle and resets it to IntPtr.Zero; handles already at
        /// IntPtr.Zero are skipped, so calling this with nothing installed does nothing.
        /// </summary>
        private void RemoveObjectEventsHooks() {
            if (_ObjectShowHook != IntPtr.Zero) {
                NativeMethods.UnhookWinEvent(_ObjectShowHook);
                _ObjectShowHook = IntPtr.Zero;
            }
            if (_ObjectHideHook != IntPtr.Zero) {
                NativeMethods.UnhookWinEvent(_ObjectHideHook);
                _ObjectHideHook = IntPtr.Zero;
            }
            if (_ObjectFocusHook != IntPtr.Zero) {
                NativeMethods.UnhookWinEvent(_ObjectFocusHook);
                _ObjectFocusHook = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Created on first use; FinalizeMonitor nulls the field, so any later use creates a fresh
        /// object.
        /// </summary>
        private HookWindowEventArgs WindowActivateArgs {
            get {
                if (_WindowActivateArgs == null)
                    _WindowActivateArgs = new HookWindowEventArgs();
                return _WindowActivateArgs;
            }
        }
        private HookWindowEventArgs WindowCreateArgs {
            get {
                if (_WindowCreateArgs == null)
                    _WindowCreateArgs = new HookWindowEventArgs();
                return _WindowCreateArgs;
            }
        }
        private HookWindowEventArgs WindowDestroyArgs {
            get {
                if (_WindowDestroyArgs == null)
                    _WindowDestroyArgs = new HookWindowEventArgs();
                return _WindowDestroyArgs;
            }
        }
        private HookWindowEventArgs WindowSetFocusArgs {
            get {
                if (_WindowSetFocusArgs == null)
                    _WindowSetFocusArgs = new HookWindowEventArgs();
                return _WindowSetFocusArgs;
            }
        }
        /// <summary>
        /// Removes handles whose windows are no longer visible from the stored list itself, then
        /// returns a copy; returns an empty array before InitializeMonitor or after
        /// FinalizeMonitor.
        /// </summary>
        public IntPtr[] GetVisibleCompletorPanes() {
            if (_VisibleCompletorPanes != null) {
                _VisibleCompletorPanes.RemoveAll(delegate(IntPtr handle) { return !NativeMethods.IsWindowVisible(handle); });
                return _VisibleCompletorPanes.ToArray();
            }
            else
                return new IntPtr[] { };
        }

        /// <summary>
        /// Same pruning and copy as GetVisibleCompletorPanes, applied to tip windows.
        /// </summary>
        public IntPtr[] GetVisibleTipWindows() {
            if (_VisibleTipWindows != null) {
                _VisibleTipWindows.RemoveAll(delegate(IntPtr handle) { return !NativeMethods.IsWindowVisible(handle); });
                return _VisibleTipWindows.ToArray();
            }
            else
                return new IntPtr[]{};
        }
    }
}
