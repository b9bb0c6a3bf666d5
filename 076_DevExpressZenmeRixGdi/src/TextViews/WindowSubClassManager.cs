/*
 * Keeps one subclasser per window handle and creates them as matching windows appear. Start
 * installs a GDI adornment engine and a collapsible regions provider, then subscribes to window
 * creation hooks. From then on, each new window of the text edit pane or edit pane class is
 * wrapped through GetSubClass. An entry leaves the map when its subclasser unhooks at final
 * destruction.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Gdi.Adornments;

namespace DevExpress.ZenmeRix.Gdi.TextViews
{
    internal static class WindowSubClassManager
    {
        private const string CLS_VsTextEditPane = "VsTextEditPane";
        private const string CLS_VsEditPane = "VsEditPane";

        /// <summary>
        /// This shared map is guarded by g_Lock and is null whenever it is empty. GetSubClass
        /// creates it on demand, and RemoveSubClass drops it when the last entry goes.
        /// </summary>
        private static Dictionary<IntPtr, WindowSubClasser> g_SubClasses;
        private static bool _IsStarted;
        private static GdiAdornmentEngine _Engine;

        public static void Start()
        {
            // Repeated Start calls are ignored, so only one engine is installed.
            if (_IsStarted)
                return;
            _Engine = new GdiAdornmentEngine();
            DevExpress.CodeRush.Core.CodeRush.Adornments.Engine = _Engine;
            DevExpress.CodeRush.Core.CodeRush.Documents.CollapsibleRegionsProvider = new VSIPCollapsibleRegionsProvider();
            EventNexus.HookWindowCreate += new HookWindowEventHandler(ehHookWindowCreate);
            _IsStarted = true;
        }

        public static void Stop()
        {
            if (!_IsStarted)
                return;
            _Engine.Clear();
            _Engine = null;
            DevExpress.CodeRush.Core.CodeRush.Adornments.Engine = null;
            DevExpress.CodeRush.Core.CodeRush.Documents.CollapsibleRegionsProvider = null;
            // A new delegate over the same static method compares equal to the subscribed one, so
            // this line does remove the subscription.
            EventNexus.HookWindowCreate -= new HookWindowEventHandler(ehHookWindowCreate);
            _IsStarted = false;
        }

        static object g_Lock = new object();

        public static WindowSubClasser GetSubClass(IntPtr handle)
        {
            lock (g_Lock)
            {
                if (g_SubClasses == null)
                    g_SubClasses = new Dictionary<IntPtr, WindowSubClasser>();
                else if (g_SubClasses.ContainsKey(handle))
                    return g_SubClasses[handle];

                // Constructing the subclasser hooks the window immediately, while the lock is
                // still held.
                WindowSubClasser retVal = WindowSubClasserFactory.GetNew((HWND)handle);
                g_SubClasses.Add(handle, retVal);
                return retVal;
            }
        }

        public static void RemoveSubClass(IntPtr handle)
        {
            lock (g_Lock)
            {
                if (g_SubClasses == null || !g_SubClasses.ContainsKey(handle))
                    return;
                g_SubClasses.Remove(handle);
                if (g_SubClasses.Count == 0)
                    g_SubClasses = null;
            }
        }

        static void ehHookWindowCreate(HookWindowEventArgs ea)
        {
            if (ea.ClassName == CLS_VsTextEditPane || ea.ClassName == CLS_VsEditPane)
                GetSubClass((IntPtr)ea.Handle);
        }
    }
}
