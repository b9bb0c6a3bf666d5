/*
 * Keeps every registered ToolWindow in one dictionary; each Guid or Type overload converts to the
 * same "B" string before looking it up. InitializeService must run first because it creates the
 * dictionary and subscribes to two events. On ZenmeRixLoaded the tool windows menu is sorted and
 * then the saved windows are reopened. On BeginShutdown the IDs of visible windows marked
 * RestoreOnStartUp, and each one's on-screen flag, are written to option storage under a section
 * per Visual Studio version. FinalizeService unsubscribes, then hides and disposes every window.
 */
#region Using Directives
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Menus;
using EnvDTE;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Diagnostics.ToolWindows;
using System.Security.Permissions;
using Microsoft.VisualStudio.Shell.Interop;
using ToolWindowsLog = DevExpress.CodeRush.Diagnostics.ToolWindows.Log;
#endregion

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Registry of tool windows keyed by their GUID in "B" format (braces, lowercase hex). It
    /// restores the windows that were open when the IDE closed and sorts the tool window menu once
    /// ZenmeRix has loaded.
    /// </summary>
    public sealed class ToolWindowsServices : Service, System.Collections.Generic.IEnumerable<ToolWindow>
    {
        /// <summary>
        /// The string key must be exactly the "B" form of the GUID. The default string comparer is
        /// ordinal and case-sensitive, so a GUID string in upper case or without braces finds
        /// nothing, and the lookup methods then return null.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, ToolWindow> _ToolWindows;
        private bool _LoadingAtStartUp;

        internal static bool LogToolWindowInfo;

        protected internal override void InitializeService(InitializeCause cause)
        {
            _ToolWindows = new Dictionary<string, ToolWindow>();
            _LoadingAtStartUp = cause == InitializeCause.DeferrableLoadExternal;

            // FinalizeService removes these handlers with new delegate instances. That works
            // because delegates compare equal when they share the same target and method.
            EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(this.ehZenmeRixLoaded);
            EventNexus.BeginShutdown += new DefaultHandler(this.ehBeginShutdown);
        }

        protected internal override void FinalizeService(FinalizeCause cause)
        {
            EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(this.ehZenmeRixLoaded);
            EventNexus.BeginShutdown -= new DefaultHandler(this.ehBeginShutdown);

            // Each window is hidden before it is disposed. After _ToolWindows is set to null the
            // service must not be used again, because every lookup and Register reads the
            // dictionary.
            foreach (var toolWindow in _ToolWindows.Values)
            {
                toolWindow.Hide();
                toolWindow.Dispose();
            }

            _ToolWindows = null;
        }

        #region Misc

        protected internal override string Name
        {
            get { return "ToolWindows"; }
        }

        DecoupledStorage GetStorage()
        {
            // One storage name is shared by the load, read and store methods, so the saved list
            // and the on-screen flags live side by side.
            return CodeRush.Options.GetStorage("ToolWindows Service");
        }

        #endregion

        #region StartUp & Shutdown

        private void ehBeginShutdown()
        {
            StoreStartUpWindows();
        }

        private void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
        {
            // The menu is sorted before any window is shown. SortMenus catches its own exceptions,
            // so the windows are still restored if sorting fails.
            SortMenus();
            ShowStartUpWindows();
        }

        private static bool NeedToRestoreOnStartUp(System.Collections.Generic.KeyValuePair<string, ToolWindow> pair)
        {
            // A window is saved for the next session only when it is both visible now and flagged
            // to restore.
            return pair.Value.Visible && pair.Value.RestoreOnStartUp;
        }

        System.Collections.Generic.List<string> GetRestoredWindowsIds()
        {
            return DictionaryUtils.FindAllKeys(_ToolWindows, NeedToRestoreOnStartUp);
        }

        IEnumerable<string> LoadStartUpWindows()
        {
            var storage = GetStorage();
            using (storage)
            {
                // The section is "ToolWindows_" followed by the Visual Studio version, so each IDE
                // version keeps its own list. The "Visible" entry holds the GUID strings written
                // by StoreStartUpWindows.
                return storage.ReadStrings(string.Format("ToolWindows_{0}", CodeRush.VSSettings.VisualStudioVersion), "Visible");
            }
        }

        int OnScreen(string guid)
        {
            var storage = GetStorage();
            using (storage)
            {
                // A GUID with no stored flag reads as 0 and is treated as not on screen.
                return storage.ReadInt32(string.Format("ToolWindows_{0}", CodeRush.VSSettings.VisualStudioVersion), guid, 0);
            }
        }

        void ShowStartUpWindows()
        {
            // The active window and the frames now on screen are captured before anything is
            // shown. Showing restored windows can cover them or take focus, so both are put back
            // afterwards.
            EnvDTE.Window activeWindow = CodeRush.Windows.Active;
            System.Collections.Generic.List<IVsWindowFrame> onScreenWindows = new System.Collections.Generic.List<IVsWindowFrame>();
            foreach (Window window in ((_DTE)CodeRush.ApplicationObject).Windows)
            {
                IVsWindowFrame frame = CodeRush.Windows.GetWindowFrameFromWindow(window);
                if (frame != null)
                {
                    int isOnScreen;
                    // Only a value of exactly 1 counts as on screen.
                    frame.IsOnScreen(out isOnScreen);
                    if (isOnScreen == 1)
                        onScreenWindows.Add(frame);
                }
            }

            IEnumerable<string> startUpWindows = LoadStartUpWindows();
            foreach (string guid in startUpWindows)
            {
                ToolWindow window;
                // Saved GUIDs that no longer match a registered window are skipped.
                if (_ToolWindows.TryGetValue(guid, out window))
                    window.Show();
            }

            foreach (IVsWindowFrame frame in onScreenWindows)
                frame.Show();

            if (activeWindow != null)
                activeWindow.Activate();

            // A second pass over the saved IDs. Windows that were on screen at shutdown are
            // brought forward with ShowNoActivate, so they become visible without taking focus
            // from the window reactivated above.
            foreach (string windowId in startUpWindows)
            {
                if (OnScreen(windowId) == 1)
                {
                    IVsWindowFrame frame = CodeRush.Windows.GetWindowFrameFromGuid(new Guid(windowId));
                    if (frame != null)
                        frame.ShowNoActivate();
                }
            }
        }

        private void StoreStartUpWindows()
        {
            var storage = GetStorage();
            using (storage)
            {
                var windows = GetRestoredWindowsIds();
                var storeStrings = windows.ToArray();
                // The list is written first. Then, for each saved window whose frame can be found,
                // its IsOnScreen value is written under its own GUID. A window with no frame gets
                // no flag written.
                storage.WriteStrings(string.Format("ToolWindows_{0}", CodeRush.VSSettings.VisualStudioVersion), "Visible", storeStrings);
                foreach (var guid in storeStrings)
                {
                    IVsWindowFrame frame = CodeRush.Windows.GetWindowFrameFromGuid(new Guid(guid));
                    if (frame != null)
                    {
                        int isOnScreen;
                        frame.IsOnScreen(out isOnScreen);
                        storage.WriteInt32(string.Format("ToolWindows_{0}", CodeRush.VSSettings.VisualStudioVersion), guid, isOnScreen);
                    }
                }
            }
        }
        #endregion

        #region Sorting
        /// <summary>
        /// When x is a Popup and y is a Button, the result is -1, so popups sort before buttons
        /// whatever their captions; for example, popup "Debug" comes before button "Agents". Items
        /// of the same weight fall back to caption order.
        /// </summary>
        static int CompareMenuControls(IMenuControl x, IMenuControl y)
        {
            var xWeight = x.Type == ControlType.Popup ? 0 : 1;
            var yWeight = y.Type == ControlType.Button ? 1 : 0;
            if (xWeight < yWeight)
                return -1;
            if (xWeight > yWeight)
                return 1;
            return string.Compare(x.Caption, y.Caption);
        }

        void SortMenu(IMenuPopup menu)
        {
            // The menu is copied into a list so sorting never reorders the live menu. Only the
            // MoveTo calls below change it.
            var list = new System.Collections.Generic.List<IMenuControl>(menu);
            list.RemoveAll(Predicates.IsNull);
            list.Sort(CompareMenuControls);
            // The sorted list is walked backwards and each non-popup is moved to index 0. For
            // buttons sorted A, B, C, moving C, then B, then A leaves A, B, C at the top of the
            // menu. Popups are not moved and stay after the buttons.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (!(list[i] is IMenuPopup))
                    list[i].MoveTo(0);
            }
        }

        void SortMenus()
        {
            try
            {
                IMenuPopup menu = CodeRush.Menus.ToolWindows;
                if (menu == null)
                    return;
                SortMenu(menu);
                // Each submenu found directly in the top menu is sorted the same way. Deeper
                // levels are not visited.
                for (int i = menu.Count - 1; i >= 0; i--)
                {
                    IMenuPopup menuPopup = menu[i] as IMenuPopup;
                    if (menuPopup != null)
                        SortMenu(menuPopup);
                }

                // Only the first button found gets BeginGroup; the loop stops there.
                for (int i = 0; i < menu.Count; i++)
                {
                    if (menu[i] != null && menu[i].Type == ControlType.Button)
                    {
                        menu[i].BeginGroup = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so that startup continues.
                ToolWindowsLog.SendException(ex);
            }
        }
        #endregion

        ToolWindow GetToolWindow(string guid)
        {
            ToolWindow toolWindow;
            if (!_ToolWindows.TryGetValue(guid, out toolWindow))
                return null;
            return toolWindow;
        }

        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public IToolWindowPlugIn GetPlugIn(string guid)
        {
            ToolWindow toolWindow = GetToolWindow(guid);
            if (toolWindow == null)
                return null;
            return toolWindow.PlugIn;
        }

        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public IToolWindowPlugIn GetPlugIn(System.Guid guid)
        {
            // Converts to the "B" form the dictionary is keyed by.
            return GetPlugIn(guid.ToString("B"));
        }

        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public IToolWindowPlugIn GetPlugIn(Type type)
        {
            // A null type throws ArgumentNullException here. The Hide and Show Type overloads read
            // type.GUID directly instead.
            if (type == null)
                throw new ArgumentNullException("type");
            return GetPlugIn(type.GUID);
        }

        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public IToolWindowPlugIn GetPlugIn<T>()
            where T : UserControl, IToolWindowPlugIn
        {
            // Uses the class's Type.GUID, so the control class must carry the GUID it was
            // registered under.
            return GetPlugIn(typeof(T).GUID);
        }

        public UserControl GetPlugInControl(string guid)
        {
            ToolWindow toolWindow = GetToolWindow(guid);
            if (toolWindow == null)
                return null;
            return toolWindow.PlugInControl;
        }

        public UserControl GetPlugInControl(System.Guid guid)
        {
            return GetPlugInControl(guid.ToString("B"));
        }

        public UserControl GetPlugInControl(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            return GetPlugInControl(type.GUID);
        }

        public T GetPlugInControl<T>()
            where T : UserControl, IToolWindowPlugIn
        {
            // The as cast returns null both for an unregistered GUID and for a control of another
            // type.
            return GetPlugInControl(typeof(T).GUID) as T;
        }

        public Window Hide(string guid)
        {
            ToolWindow toolWindow = GetToolWindow(guid);
            if (toolWindow == null)
                return null;
            // Returns the window's DTE Window so the caller can work with the frame. An unknown
            // GUID returns null and hides nothing.
            toolWindow.Hide();
            return toolWindow.Window;
        }

        public Window Hide(System.Guid guid)
        {
            return Hide(guid.ToString("B"));
        }

        public Window Hide(Type type)
        {
            return Hide(type.GUID);
        }

        public Window Hide<T>()
            where T : UserControl, IToolWindowPlugIn
        {
            return Hide(typeof(T).GUID);
        }

        public Window Show(string guid)
        {
            ToolWindow toolWindow = GetToolWindow(guid);
            if (toolWindow == null)
                return null;
            toolWindow.Show();
            return toolWindow.Window;
        }

        public Window Show(System.Guid guid)
        {
            return Show(guid.ToString("B"));
        }

        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ProcessArgs(ToolWindowArgs args, System.Guid guid)
        {
            // guid must name a registered window. GetPlugIn returns null for an unknown one, and
            // OnProcessArgs is called on the result without a check.
            IToolWindowPlugIn plugIn = GetPlugIn(guid);
            plugIn.OnProcessArgs(args);
        }

        public Window Show(Type type)
        {
            return Show(type.GUID);
        }

        public Window Show<T>()
            where T : UserControl, IToolWindowPlugIn
        {
            return Show(typeof(T).GUID);
        }

        internal void Register(Type type)
        {
            System.Guid guid = type.GUID;
            // Looks up through the Guid indexer, so the check uses the same "B" key the Add below
            // writes.
            ToolWindow toolWindow = this[guid];
            if (toolWindow == null)
            {
                toolWindow = new ToolWindow(type);

                _ToolWindows.Add(guid.ToString("B"), toolWindow);
                if (CodeRush.Menus.ToolWindows != null)
                    toolWindow.CreateMenuButton(CodeRush.Menus.ToolWindows);

                // Only a newly created window is registered with the loader engine. The proxy and
                // duplicate branches do not call it.
                CodeRush.LoaderEngine.RegisterToolWindow(toolWindow);
            }
            else if (toolWindow.IsProxy())
            {
                // An existing entry whose IsProxy is true keeps its dictionary slot and menu
                // button, and only receives the type.
                toolWindow.SetType(type);
            }
            else
            {
                // A second registration is only logged; the first window stays in place.
                ToolWindowsLog.SendWarning("ToolWindow \"{0:B}\" already registered.", guid);
            }
        }

        internal void Register(System.Guid guid,
                             TransparentBitmap image,
                             int imageIndex,
                             string subMenu,
                             string title,
                             bool addMenuButton,
                             bool restoreOnStartUp)
        {
            ToolWindow toolWindow = this[guid];
            if (toolWindow == null)
            {
                // This overload builds the window from the supplied metadata without a Type, and
                // does not register it with the loader engine.
                toolWindow = new ToolWindow(guid, image, imageIndex, subMenu, title, addMenuButton, restoreOnStartUp);
                _ToolWindows.Add(guid.ToString("B"), toolWindow);

                // A menu button is created only when the tool windows menu already exists.
                if (CodeRush.Menus.ToolWindows != null)
                    toolWindow.CreateMenuButton(CodeRush.Menus.ToolWindows);
            }
            else
            {
                ToolWindowsLog.SendWarning("ToolWindow \"{0:B}\" already registered.", guid);
            }
        }

        public ToolWindow this[System.Guid guid]
        {
            get
            {
                ToolWindow toolWindow;
                // Returns null for an unregistered GUID instead of throwing.
                if (!_ToolWindows.TryGetValue(guid.ToString("B"), out toolWindow))
                    return null;
                return toolWindow;
            }
        }

        public ToolWindow this[Type type]
        {
            get
            {
                if (type == null)
                    throw new ArgumentNullException("type");
                ToolWindow toolWindow;
                if (!_ToolWindows.TryGetValue(type.GUID.ToString("B"), out toolWindow))
                    return null;
                return toolWindow;
            }
        }

        #region IEnumerable<ToolWindow> Members

        /// <summary>
        /// The public non-generic enumerator and the explicit generic one both walk the dictionary
        /// values, so the order is not defined.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _ToolWindows.Values.GetEnumerator();
        }

        IEnumerator<ToolWindow> IEnumerable<ToolWindow>.GetEnumerator()
        {
            return _ToolWindows.Values.GetEnumerator();
        }

        #endregion
    }
}
