/*
 * Turns Windows key codes into readable shortcut names, and answers queries about key bindings
 * through a shared shortcut engine. GetKeyName asks Win32 for a key name from the scan code; when
 * Win32 gives none, it falls back to a fixed table of browser, media and launch keys. The public
 * naming methods then put Ctrl, Shift and Alt prefixes in front of that name. The static Engine is
 * shared by all instances and is demanded through the loader the first time it is read while
 * unset. Once set, the engine's Updated event reaches every action in CodeRush.Actions, and the
 * binding queries return an empty result or null when no engine exists.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using Microsoft.Win32;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using VSLangProj;
using VSLangProj80;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Menus;
using WinFormsMessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using WinFormsMessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using WinFormsMessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton;
using VSDocument = EnvDTE.Document;
using StreamWriter = System.IO.StreamWriter;

namespace DevExpress.CodeRush.Core {
    /// <summary>
    /// Service whose Name is "Key". The instance members are thin wrappers, while the shortcut
    /// engine and the logging switch are static and shared.
    /// </summary>
    public sealed class KeyboardServices : Service {
        #region Construction
        /// <summary>
        /// Identifier handed to the loader when demanding the options page that supplies the
        /// shortcut engine.
        /// </summary>
        const string STR_IDEShortcuts = "IDE\\Shortcuts";
        /// <summary>
        /// Disk log channel that LogShortcutMessage writes to.
        /// </summary>
        const string STR_ShortcutsLog = "ShortcutsLog";

        protected internal override string Name { get { return "Key"; } }
        #endregion
        #region Private Properties
        //PXInternalUse - don't document
        private bool _SendShortcutToIDE = false;
        #endregion
        #region Event Handlers
        //PXInternalUse - don't document
        static void ehUpdated(object sender, EventArgs e) {
            // Runs when the engine raises Updated, and calls ShortcutUpdated on each action in
            // CodeRush.Actions in index order.
            for (int i = 0; i < CodeRush.Actions.Count; i++) {
                CodeRush.Actions[i].ShortcutUpdated();
            }
        }
        #endregion
        #region Private GetKeyName Helpers
        /// <summary>
        /// Builds the modifier prefix in fixed Ctrl, Shift, Alt order, each followed by "+". For
        /// example, Ctrl and Alt down gives "Ctrl+Alt+", and nothing down gives an empty string.
        /// </summary>
        string ShiftPrefix(bool isCtrlKeyDown, bool isShiftKeyDown, bool isAltKeyDown) {
            StringBuilder builder = new StringBuilder();
            if (isCtrlKeyDown)
                builder.Append(CtrlKeyName + "+");
            if (isShiftKeyDown)
                builder.Append(ShiftKeyName + "+");
            if (isAltKeyDown)
                builder.Append(AltKeyName + "+");
            return builder.ToString();
        }
        void GetKeyName(int keyState, int keyCode, out StringBuilder builder, out string keyName) {
            // Mode 0 maps the virtual key to a scan code. A result of 0 means there is no mapping,
            // and the caller's keyState is then used unchanged.
            uint scanCode = NativeMethods.MapVirtualKey((uint)keyCode, 0);
            if (scanCode != 0)
                keyState = (keyState & ~0xff0000) | (int)((scanCode << 16) & 0xff0000);
            builder = new StringBuilder(65);
            // The buffer holds up to 65 characters, and the returned length trims the text; a
            // length of 0 yields an empty name.
            int keyNameLength = NativeMethods.GetKeyNameText(keyState, builder, 65);
            keyName = builder.ToString(0, keyNameLength);
            if (CodeRush.StrUtil.IsNullOrEmpty(keyName))
                keyName = GetAppServicesKeyName(keyState, keyCode);
            // The builder is handed back empty, so the public naming methods can reuse it to build
            // the full shortcut text.
            builder.Length = 0;
        }
        string GetAppServicesKeyName(int keyState, int keyCode) {
            // Only these two exact keyState values are checked. Any other value, or a key code not
            // listed, gives an empty string.
            if ((keyState == 0x1000001) || (keyState == unchecked((int)0xc1000001))) {
                switch (keyCode) {
                    case VirtualKeys.BrowserBack: return "Browse Back";
                    case VirtualKeys.BrowserForward: return "Browse Forward";
                    case VirtualKeys.BrowserRefresh: return "Refresh";
                    case VirtualKeys.BrowserStop: return "Stop Browse";
                    case VirtualKeys.BrowserSearch: return "Search";
                    case VirtualKeys.BrowserFavorites: return "Favorites";
                    case VirtualKeys.BrowserHome: return "Web/Home";
                    case VirtualKeys.VolumeMute: return "Mute";
                    case VirtualKeys.VolumeDown: return "Volume Down";
                    case VirtualKeys.VolumeUp: return "Volume Up";
                    case VirtualKeys.MediaNextTrack: return "Next Track";
                    case VirtualKeys.MediaPreviousTrack: return "Previous Track";
                    case VirtualKeys.MediaStop: return "Stop Media";
                    case VirtualKeys.MediaPlayPause: return "Play/Pause";
                    case VirtualKeys.LaunchMail: return "Mail";
                    case VirtualKeys.LaunchMediaSelector: return "Media";
                    case VirtualKeys.LaunchApplication1: return "My Computer";
                    case VirtualKeys.LaunchApplication2: return "Calculator";
                }
            }
            return string.Empty;
        }
        #endregion
        #region Shortcut Colleciton Helpers
        /// <summary>
        /// Asks the loader for the options page identified by STR_IDEShortcuts. The Engine getter
        /// ignores the returned result.
        /// </summary>
        static DevExpress.CodeRush.Common.DemandResult DemandShortcutsEngine() {
            return CodeRush.LoaderEngine.Demand(DemandType.OptionsPage, KeyboardServices.STR_IDEShortcuts);
        }
        /// <summary>
        /// True for the generic, left and right variants of Control, Shift and Menu (Alt).
        /// </summary>
        static bool IsModifierKey(int keyCode) {
            bool result = (keyCode == VirtualKeys.Control) || (keyCode == VirtualKeys.LeftControl)
                || (keyCode == VirtualKeys.RightControl) || (keyCode == VirtualKeys.Shift) || (keyCode == VirtualKeys.LeftShift) || (keyCode == VirtualKeys.RightShift)
                || (keyCode == VirtualKeys.Menu) || (keyCode == VirtualKeys.LeftMenu) || (keyCode == VirtualKeys.RightMenu);
            return result;
        }
        static IShortcutEngine _Engine;
        internal static IShortcutEngine Engine {
            get {
                // After the demand, whatever _Engine holds is returned, so the result can still be
                // null; every query below checks for that.
                if (KeyboardServices._Engine == null)
                    DemandShortcutsEngine();
                return KeyboardServices._Engine;
            }
            set {
                // A non-null engine cannot be swapped for another directly. It must first be
                // cleared with null, which also detaches the Updated handler.
                if ((KeyboardServices._Engine != null) && (value != null))
                    throw new InvalidOperationException("KeyServices.Engine is already set.");
                if ((value == null) && (KeyboardServices._Engine != null))
                    KeyboardServices._Engine.Updated -= new EventHandler(ehUpdated);
                KeyboardServices._Engine = value;
                // Each non-null engine assigned here gets ehUpdated attached once.
                if (KeyboardServices._Engine != null)
                    KeyboardServices._Engine.Updated += new EventHandler(ehUpdated);
            }
        }
        #endregion
        #region Public Methods
        // Keyboard
        public string GetName(int keyState, int keyCode, bool isCtrlKeyDown, bool isShiftKeyDown, bool isAltKeyDown) {
            // Puts the prefix in front of the key name. When the key itself is a modifier, the
            // trailing "+" is dropped instead of repeating the name: Ctrl down with keyCode
            // Control gives "Ctrl+", then "Ctrl". A modifier key with no flags set leaves the
            // builder empty, so it goes to the else branch and gets its Windows name.
            StringBuilder builder;
            string keyName;
            GetKeyName(keyState, keyCode, out builder, out keyName);
            builder.Append(ShiftPrefix(isCtrlKeyDown, isShiftKeyDown, isAltKeyDown));
            if (IsModifierKey(keyCode) && builder.Length > 0)
                builder.Remove(builder.Length - 1, 1);
            else
                builder.Append(keyName);
            return builder.ToString();
        }
        public string GetName(int keyState, int keyCode) {
            // Same naming with no modifier prefix.
            return GetName(keyState, keyCode, false, false, false); ;
        }

        /// <summary>
        /// Built the same way as GetName, except that the key part goes through
        /// VsBindingKeyTranslator for Visual Studio binding spelling. The modifier prefix is not
        /// translated.
        /// </summary>
        public string GetVisualStudioBindingName(int keyState, int keyCode, bool isCtrlKeyDown, bool isShiftKeyDown, bool isAltKeyDown) {
            StringBuilder builder;
            string keyName;
            GetKeyName(keyState, keyCode, out builder, out keyName);
            builder.Append(ShiftPrefix(isCtrlKeyDown, isShiftKeyDown, isAltKeyDown));
            if (IsModifierKey(keyCode) && builder.Length > 0)
                builder.Remove(builder.Length - 1, 1);
            else
                builder.Append(VsBindingKeyTranslator.ToVSName(keyName));
            return builder.ToString();
        }
        public string GetVisualStudioBindingName(int keyState, int keyCode) {
            return GetVisualStudioBindingName(keyState, keyCode, false, false, false); ;
        }
        public uint MapVirtual(int scanCode) {
            // Maps a scan code to a virtual-key code without telling left and right keys apart.
            return NativeMethods.MapVirtualKey((uint)scanCode, NativeMethods.MAPVK_VSC_TO_VK);
        }
        public uint MapVirtualLeftRight(int scanCode) {
            // The EX mapping returns left- or right-specific codes, such as LeftShift rather than
            // Shift.
            return NativeMethods.MapVirtualKey((uint)scanCode, NativeMethods.MAPVK_VSC_TO_VK_EX);
        }
        public short GetAsyncKeyState(int vKey) {
            // The returned short follows Win32 GetAsyncKeyState: its high bit is set while the key
            // is down.
            return NativeMethods.GetAsyncKeyState((uint)vKey);
        }
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int ToUnicodeEx(uint wVirtKey, uint wScanCode, byte[] lpKeyState, StringBuilder pwszBuff, int cchBuff, uint wFlags, IntPtr dwhkl);
        public string CodeToString(uint virtKey, uint scanCode) {
            uint processId;
            // The layout comes from the thread that owns this process's main window, not from the
            // calling thread.
            uint threadId = NativeMethods.GetWindowThreadProcessId(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, out processId);
            IntPtr hklLayoutHandle = NativeMethods.GetKeyboardLayout((int)threadId);
            // Each failure path returns an empty string rather than throwing.
            if (hklLayoutHandle == IntPtr.Zero)
                return string.Empty;
            // One byte per virtual-key code, as ToUnicodeEx expects. The snapshot carries the
            // current modifier state, so a held Shift yields the shifted character.
            byte[] keyStateBuffer = new byte[256];
            if (!NativeMethods.GetKeyboardState(keyStateBuffer))
                return string.Empty;
            StringBuilder buffer = new StringBuilder(10);
            int retval = ToUnicodeEx(virtKey, scanCode, keyStateBuffer, buffer, buffer.Capacity, 0/*0 = menu is not active!*/, hklLayoutHandle);
            // Zero means the key produces no character, and a negative value means a dead key;
            // both give an empty string.
            if (retval <= 0)
                return string.Empty;
            // Min guards against retval being larger than the number of characters actually in the
            // buffer.
            return buffer.ToString(0, Math.Min(retval, buffer.Length));
        }
        #endregion
        #region Public Properties
        // Keyboard properties
        public string CtrlKeyName { get { return "Ctrl"; } }
        public string ShiftKeyName { get { return "Shift"; } }
        public string AltKeyName { get { return "Alt"; } }

        //PXInternalUse - don't document
        public bool SendShortcutToIDE {
            get { return _SendShortcutToIDE; }
            set { _SendShortcutToIDE = value; }
        }
        public bool WaitingForSecondKeyOfChord {
            get {
                // Detects a pending chord from the IDE status bar: text that starts with "(" and
                // ends with "..." counts as waiting. Null text, or any exception while reading the
                // status bar, becomes an empty string and so yields false.
                string statusbarText;
                try {
                    statusbarText = CodeRush.ApplicationObject.StatusBar.Text;
                    if (statusbarText == null)
                        statusbarText = string.Empty;
                } catch {
                    statusbarText = string.Empty;
                }

                return (statusbarText.StartsWith("(")) && (statusbarText.EndsWith("..."));
            }
        }
        #endregion

        #region Private/Internal Logging
        /// <summary>
        /// Static switch shared by all instances. It is off by default, so LogShortcutMessage does
        /// nothing until it is turned on.
        /// </summary>
        static bool _LogShortcutChecks = false;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool LogShortcutChecks { get { return _LogShortcutChecks; } set { _LogShortcutChecks = value; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void LogShortcutMessage(string msg, params object[] args) {
            if (!LogShortcutChecks)
                return;
            // Each line is flushed straight after it is sent rather than batched.
            DiskLogManager.SendLine(STR_ShortcutsLog, msg, args);
            DiskLogManager.Flush(STR_ShortcutsLog);
        }
        #endregion

        /// <summary>
        /// The query wrappers share one pattern: read Engine once, delegate to it, and return an
        /// empty collection when no engine exists.
        /// </summary>
        public NameValueCollection GetAllBindings(string command) {
            IShortcutEngine engine = Engine;
            if (engine != null)
                return engine.GetAllBindings(command);
            return new NameValueCollection();
        }

        public NameValueCollection GetAllContextMatchBindings(string command) {
            IShortcutEngine engine = Engine;
            if (engine != null)
                return engine.GetAllContextMatchBindings(command);
            return new NameValueCollection();
        }

        /// <summary>
        /// Because this is an iterator, Engine is read only when enumeration starts, not when the
        /// method is called. With no engine the sequence is empty.
        /// </summary>
        public IEnumerable<ICommandKeyBinding> GetAllContextAvailableBindings(string command) {
            IShortcutEngine engine = Engine;
            if (engine != null) {
                foreach (ICommandKeyBinding binding in engine.GetAllContextAvailableBindings(command)) {
                    yield return binding;
                }
            }
        }

        /// <summary>
        /// Also an iterator, so Engine is read only when enumeration begins and the predicate is
        /// passed through unchanged.
        /// </summary>
        public IEnumerable<ICommandKeyBinding> GetAllBindings(Predicate<ICommandKeyBinding> check) {
            IShortcutEngine engine = Engine;
            if (engine != null) {
                foreach (ICommandKeyBinding binding in engine.GetAllBindings(check)) {
                    yield return binding;
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<ICommandKeyBinding> GetByCommandName(string name) {
            // Unlike the other queries, this one and the next two return null rather than an empty
            // list when there is no engine, so callers must check for null.
            IShortcutEngine engine = Engine;
            if (engine == null)
                return null;
            return engine.GetByCommandName(name);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<ICommandKeyBinding> GetByDisplayCommandName(string name) {
            IShortcutEngine engine = Engine;
            if (engine == null)
                return null;
            return engine.GetByDisplayCommandName(name);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<ICommandKeyBinding> GetAllBindingsInContext() {
            IShortcutEngine engine = Engine;
            if (engine == null)
                return null;
            return engine.GetAllBindingsInContext();
        }

        /// <summary>
        /// Returns an empty array, not null, when no engine is available.
        /// </summary>
        public ICommandKeyBinding[] GetAllBindings() {
            IShortcutEngine engine = Engine;
            if (engine != null)
                return engine.GetAllBindings();
            return new ICommandKeyBinding[0];
        }

        public string[] ActionToKeyNames(string actionName) {
            IShortcutEngine engine = Engine;
            // With no engine the result is an empty array, so callers can show "no keys" without a
            // null check.
            if (engine != null)
                return engine.ActionToKeyNames(actionName);
            return new string[0];
        }

        public bool HasEnabledShortcut(string command) {
            // These overloads default parameters to null and ignoreCase to false.
            return HasEnabledShortcut(command, null, false);
        }
        public bool HasEnabledShortcut(string command, string parameters) {
            return HasEnabledShortcut(command, parameters, false);
        }
        public bool HasEnabledShortcut(string command, bool ignoreCase) {
            return HasEnabledShortcut(command, null, ignoreCase);
        }
        public bool HasEnabledShortcut(string command, string parameters, bool ignoreCase) {
            IShortcutEngine engine = Engine;
            // False whenever no engine is available.
            return (engine != null) && engine.HasEnabledShortcut(command, parameters, ignoreCase);
        }

        [Obsolete("Use CodeRush.Key.ActionToKeyNames")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public StringCollection CommandToKeyNames(string commandName) {
            // Returns an empty StringCollection when no engine is available.
            IShortcutEngine engine = Engine;
            if (engine != null)
                return engine.CommandToKeyNames(commandName);
            return new StringCollection();
        }
    }
}
