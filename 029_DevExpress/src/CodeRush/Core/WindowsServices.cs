/*
 * Gives plugins access to IDE windows: finding, showing and activating windows by kind guid,
 * mapping between automation Window objects and shell window frames, classifying windows, and
 * querying or closing completion and tip popups. Lookups of Window.Object are cached in a
 * dictionary that exists between InitializeService and FinalizeService and is emptied whenever a
 * window is created or closing. Intellisense and tip queries go through a static engine when one
 * is set and otherwise fall back to handle lists from HookMonitor. Closing intellisense with
 * insertion spans two methods: CloseIntellisense records the caret, arms a flag and runs
 * Edit.BreakLine, and the CommandExecuted handler undoes the break if the caret line changed.
 */
namespace DevExpress.CodeRush.Core
{
    using System;
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.Common;
    using DevExpress.CodeRush.Win32;
    using DevExpress.CodeRush.Win32.Structs;
    using System.Collections.Generic;
    using System.Threading;
    using EnvDTE;
    using EnvDTE80;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.TextManager.Interop;
    using DevExpress.ZenmeRix.Platform.Drawing;

    public sealed class WindowsServices : Service
    {
        internal WindowsServices()
        {
        }
        
        WindowType _LastActiveType;
        /// <summary>
        /// Cache from a window to its Window.Object; null before InitializeService and after
        /// FinalizeService, emptied on every window creation or closing.
        /// </summary>
        Dictionary<Window, object> _StoredWindowObjects;
        Window _LastActive;
        protected internal override void InitializeService(InitializeCause cause)
        {
            // The cache is created before the handlers are subscribed, so the handlers, which
            // clear it, do not start with a null dictionary.
            _StoredWindowObjects = new Dictionary<Window, object>();
            EventNexus.CommandExecuted += ehCommandExecuted;
            EventNexus.WindowCreated += ehWindowCreated;
            EventNexus.WindowClosing += ehWindowClosing;
        }

        protected internal override void FinalizeService(FinalizeCause cause)
        {
            // Clears and drops the cache before unsubscribing; the lookup helpers test for null,
            // so calls after finalization return null and cache nothing.
            _StoredWindowObjects.Clear();
            _StoredWindowObjects = null;
            EventNexus.CommandExecuted -= ehCommandExecuted;
            EventNexus.WindowCreated -= ehWindowCreated;
            EventNexus.WindowClosing -= ehWindowClosing;
        }
        /// <summary>
        /// Static, so the engine is shared by every WindowsServices instance; when it is null,
        /// intellisense and tip queries fall back to HookMonitor handle lists.
        /// </summary>
        static IIntellisenseEngine _IntellisenseEngine;
        public IIntellisenseEngine IntellisenseEngine
        {
            get { return _IntellisenseEngine; }
            set { _IntellisenseEngine = value; }
        }
        protected internal override string Name
        {
            get { return "Windows"; }
        }
        
        object GetStoredWindowObject(Window window)
        {
            // A null dictionary means the service is not initialized, and an empty one means
            // nothing is cached, so the lookup is skipped in both cases.
            if (window == null)
                return null;
            if (_StoredWindowObjects == null)
                return null;
            if (_StoredWindowObjects.Count == 0)
                return null;
            object result = null;
            _StoredWindowObjects.TryGetValue(window, out result);
            return result;
        }

        void StoreObjectInDictionary(Window window, object windowObject)
        {
            // Null arguments store nothing; an existing entry is overwritten, so a window keeps
            // only its most recent object.
            if (window == null || _StoredWindowObjects == null || windowObject == null)
                return;
            if (_StoredWindowObjects.ContainsKey(window))
                _StoredWindowObjects[window] = windowObject;
            else
                _StoredWindowObjects.Add(window, windowObject);
        }
        
        void ehWindowCreated(Window window)
        {
            // Any window creation or closing empties the whole cache rather than one entry, so
            // later lookups read window.Object afresh.
            _StoredWindowObjects.Clear();
        }
        
        void ehWindowClosing(Window window)
        {
            _StoredWindowObjects.Clear();
        }

        bool _ClosingIntellisense;
        void ehCommandExecuted(CommandExecutedEventArgs ea)
        {
            // Acts only while _ClosingIntellisense is set, which lasts for the try block in
            // CloseIntellisense; Edit.Undo commands run below are ignored by the Edit.BreakLine
            // name check if they raise this event too.
            if (!_ClosingIntellisense)
                return;

            if (ea.CommandName == "Edit.BreakLine")
            {
                SourcePoint newPoint = CodeRush.Caret.SourcePoint;
                if (_OldPoint.Line != newPoint.Line)
                {
                    // With UndoCaretMovements on, two undo steps are run; otherwise one undo
                    // removes the break and the caret is moved back to _OldPoint explicitly.
                    if (CodeRush.VSSettings.UndoCaretMovements)
                    {
                        CodeRush.Command.Execute("Edit.Undo");
                        CodeRush.Command.Execute("Edit.Undo");
                    }
                    else
                    {
                        CodeRush.Command.Execute("Edit.Undo"); // undo break line
                        CodeRush.Caret.MoveTo(_OldPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Matches the SendOrPostCallback signature so DisplayIntellisense can post it; the state
        /// argument is ignored.
        /// </summary>
        void ExecuteCompleteWord(object state)
        {
            CodeRush.Command.Execute("Edit.CompleteWord");
        }
        public IVsCodeWindow GetCodeWindowFromView(IVsTextView view)
        {
            IVsWindowFrame frame = GetWindowFrameFromView(view);
            // A null frame, including one from a failed GetWindowFrame, yields null without
            // querying.
            if (frame == null)
                return null;
            Guid GUID_IVsWindowFrame = typeof(IVsCodeWindow).GUID;
            IntPtr result;
            // Queries the frame's view for the IVsCodeWindow interface; MarshalEx converts and
            // releases the returned pointer, and the HRESULT of the query is not checked.
            frame.QueryViewInterface(ref GUID_IVsWindowFrame, out result);
            return DevExpress.ZenmeRix.Interop.MarshalEx.GetObjectForIUnknownAndRelease<IVsCodeWindow>(result);
        }

        internal IVsWindowFrame GetWindowFrameFromView(IVsTextView view)
        {
            IVsTextViewEx textViewEx = view as IVsTextViewEx;
            object result = null;
            // A failed HRESULT maps to null; a successful call whose object is not an
            // IVsWindowFrame also gives null through the as cast.
            int codeResult = textViewEx.GetWindowFrame(out result);
            if (DevExpress.ZenmeRix.Win32.HResult.Failed(codeResult))
                return null;
            else
                return result as IVsWindowFrame;
        }

        internal IVsToolboxUser GetToolboxUser(IVsWindowFrame frame)
        {
            Guid guid = typeof(IVsToolboxUser).GUID;
            IntPtr result;
            frame.QueryViewInterface(ref guid, out result);
            // Same query pattern as GetCodeWindowFromView, asking for IVsToolboxUser instead.
            return DevExpress.ZenmeRix.Interop.MarshalEx.GetObjectForIUnknownAndRelease<IVsToolboxUser>(result);
        }

        internal IVsToolboxUser GetToolboxUser(IVsTextView view)
        {
            IVsWindowFrame frame = GetWindowFrameFromView(view);
            if (frame == null)
                return null;
            else
                return GetToolboxUser(frame);
        }

        internal IVsWindowFrame GetWindowFrameFromGuid(Guid guid)
        {
            Guid loc_Guid = guid;
            IVsWindowFrame result;
            // Asks the shell UI service for the first tool window frame registered under this
            // guid; the local copy exists because the call takes the guid by ref, and the HRESULT
            // is ignored.
            DevExpress.ZenmeRix.Interop.VisualStudioServices.VsUIShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fFindFirst, ref loc_Guid, out result);
            return result;
        }

        internal IVsWindowFrame GetWindowFrameFromWindow(Window window)
        {
            if (window == null)
                return null;
            // ObjectKind holds the window kind as a guid string; null or empty returns null, while
            // a non-guid string makes the Guid constructor throw.
            if (window.ObjectKind == null || window.ObjectKind == string.Empty)
                return null;
            Guid guid = new Guid(window.ObjectKind);
            return GetWindowFrameFromGuid(guid);
        }

        internal Window GetWindowFromWindowFrame(IVsWindowFrame frame)
        {
            if (frame == null)
                return null;
            object obj;
            // VSFPROPID_ExtWindowObject yields the automation object for the frame; anything that
            // is not a Window becomes null.
            frame.GetProperty((int)__VSFPROPID.VSFPROPID_ExtWindowObject, out obj);
            return obj as Window;
        }

        internal EnvDTE.Document GetDocumentFromWindow(Window window)
        {
            if (window == null)
                return null;
            return window.Document;
        }

        internal object GetObjectFromWindow(Window window)
        {
            try
            {
                if (window == null)
                    return null;
                // Checks the cache first, then reads window.Object and caches it only when
                // non-null, so a window that gives null is read again next time. Any exception
                // here returns null.
                object windowObject = GetStoredWindowObject(window);
                if (windowObject != null)
                    return windowObject;
                windowObject = window.Object;
                if (windowObject != null)
                    StoreObjectInDictionary(window, windowObject);
                return windowObject;
            }
            catch
            {
                return null;
            }
        }

        internal HTMLWindow GetHtmlWindowFromWindow(Window window)
        {
            // Null when the window's object is missing or is not an HTMLWindow; IsHTMLWindow,
            // IsHTMLCodeWindow and IsHTMLDesigner all build on this.
            return GetObjectFromWindow(window) as HTMLWindow;
        }

        internal void SetLastActive(Window aLastActiveWindow)
        {
            // This method and SetLastActiveType are the only writers of these fields, so
            // LastActive and LastActiveType return what was last set, not the current window.
            _LastActive = aLastActiveWindow;
        }
        internal void SetLastActiveType(WindowType aLastActiveType)
        {
            _LastActiveType = aLastActiveType;
        }
        internal IVsWindowFrame ActiveWindowFrame
        {
            get
            {
                object result;
                // Reads the current window frame from the shell selection monitor;
                // ActiveDocumentFrame reads the document-frame element instead, so the two can
                // differ.
                DevExpress.ZenmeRix.Interop.VisualStudioServices.VsShellMonitorSelection.GetCurrentElementValue((uint)VSConstants.VSSELELEMID.SEID_WindowFrame, out result);
                return result as IVsWindowFrame;
            }
        }
        internal IVsWindowFrame ActiveDocumentFrame
        {
            get
            {
                object result;
                DevExpress.ZenmeRix.Interop.VisualStudioServices.VsShellMonitorSelection.GetCurrentElementValue((uint)VSConstants.VSSELELEMID.SEID_DocumentFrame, out result);
                return result as IVsWindowFrame;
            }
        }

        /// <summary>
        /// Active and ActiveDocument map those frames back to automation windows and return null
        /// when the monitor supplies no frame.
        /// </summary>
        public Window Active { get { return GetWindowFromWindowFrame(ActiveWindowFrame); } }
        public Window ActiveDocument { get { return GetWindowFromWindowFrame(ActiveDocumentFrame); } }
        public WindowType ActiveType
        {
            get
            {
                // Reads the DTE's ActiveWindow rather than the selection monitor used by Active;
                // returns WindowType.Unknown when there is none.
                Window activeWindow = CodeRush.ApplicationObject.ActiveWindow;
                if (activeWindow != null)
                    return ConvertWindowType(activeWindow.Type);
                else
                    return WindowType.Unknown;
            }
        }

        public HWND CompletorPaneHandle
        {
            get
            {
                IntPtr[] completorPanes = CodeRush.HookMonitor.GetVisibleCompletorPanes();
                int count = completorPanes.Length;
                // Takes the last handle in the list: with three visible panes the result is the
                // one at index 2, and with none it is HWND.Empty.
                if (count == 0)
                    return HWND.Empty;
                else
                    return (HWND)completorPanes[count - 1];
            }
        }

        public Rect ActiveTipWindowRect
        {
            get
            {
                // Without an active tip there is no rectangle; with an engine the engine supplies
                // it, otherwise it is computed from the tip window handle.
                if (!IsTipWindowActive)
                    return Rect.Empty;

                if (IntellisenseEngine != null)
                    return IntellisenseEngine.ActiveTipWindowRect;

                if (CodeRush.TextViews == null)
                    return Rect.Empty;

                IGdiTextView util = CodeRush.TextViews.Active as IGdiTextView;
                if (util == null)
                    return Rect.Empty;
                try
                {
                    // Converts the tip's screen rectangle into client coordinates of the active
                    // GDI text view, moving only the top-left corner and keeping the size.
                    // Example: a tip at screen (500, 300) sized 200x50, with the view's client
                    // origin at screen (100, 100), gives (400, 200) sized 200x50. Any failure
                    // returns Rect.Empty.
                    RECT workingRect = NativeMethods.GetWindowRect(CodeRush.Windows.TipWindowHandle);
                    POINT originPoint = new POINT(workingRect.Left, workingRect.Top);
                    originPoint = originPoint.ScreenToClient(util);

                    workingRect = new RECT(originPoint, workingRect.Size);
                    return Rect.ConvertFrom(workingRect.ToRectangle());
                }
                catch
                {
                    return Rect.Empty;
                }
            }
        }

        public WindowType LastActiveType { get { return _LastActiveType; } }
        public Window LastActive { get { return _LastActive; } }
        public bool IsIntellisenseActive
        {
            get
            {
                // The engine's answer wins; without an engine, any visible completor pane counts
                // as active.
                if (IntellisenseEngine != null)
                    return IntellisenseEngine.IsIntellisenseActive;
                else
                    return CodeRush.HookMonitor.GetVisibleCompletorPanes().Length > 0;
            }
        }
        /// <summary>
        /// Always false without an engine, so CloseAnyIntellisense does nothing in that case.
        /// </summary>
        public bool IsAnyIntellisenseSessionActive { get { return IntellisenseEngine != null && IntellisenseEngine.IsAnyIntellisenseSessionActive; } }
        void CommitCompletionSession()
        {
            if (IntellisenseEngine != null)
                IntellisenseEngine.CommitCompletionSession();
        }
        public bool IsTipWindowActive
        {
            get
            {
                // Same fallback as IsIntellisenseActive, counting visible tip windows instead of
                // completor panes.
                if (IntellisenseEngine != null)
                    return IntellisenseEngine.IsTipWindowActive;
                else
                    return CodeRush.HookMonitor.GetVisibleTipWindows().Length > 0;
            }
        }
        public HWND TipWindowHandle
        {
            get
            {
                // Takes the last visible tip handle, or HWND.Empty when there is none, like
                // CompletorPaneHandle.
                IntPtr[] tipWindows = CodeRush.HookMonitor.GetVisibleTipWindows();
                int count = tipWindows.Length;
                if (count == 0)
                    return HWND.Empty;
                else
                    return (HWND)tipWindows[count - 1];
            }
        }
        public HWND[] VisibleTipWindows
        {
            get
            {
                // Wraps each handle in the order HookMonitor reports them; an empty list gives an
                // empty array.
                return Array.ConvertAll<IntPtr, HWND>(CodeRush.HookMonitor.GetVisibleTipWindows(), handle => new HWND(handle));
            }
        }

        public ToolBox Toolbox
        {
            // Reads the toolbox window's automation object and casts it; an object of any other
            // type makes the cast throw.
            get { return (ToolBox)CodeRush.ApplicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindToolbox).Object; }
        }

        Window Get(string windowObjectKindGuid)
        {
            try
            {
                // Windows.Item throws when the kind is unknown; the exception is logged with the
                // requested guid and null is returned, so callers only test for null.
                return CodeRush.ApplicationObject.Windows.Item(windowObjectKindGuid);
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.Core.Log.SendException(string.Format("Exception raised while trying to get window, {0}", windowObjectKindGuid), ex);
                return null;
            }
        }

        void Activate(string windowObjectKindGuid)
        {
            Window window = Get(windowObjectKindGuid);
            if (window != null)
                window.Activate();
        }

        SourcePoint _OldPoint;
        public void CloseIntellisense(bool insertSelectedWord)
        {
            if (!IsIntellisenseActive)
                return;
            // Without insertion, sessions are collapsed through the engine; with no engine this
            // does nothing.
            if (!insertSelectedWord)
                CloseAnyIntellisense();
            else
            {
                // Arms ehCommandExecuted and records the caret before Edit.BreakLine runs; the
                // finally block disarms it even if the command throws. Non-GDI views commit
                // through the engine instead, and the undo check does not apply.
                _ClosingIntellisense = true;
                try
                {
                    _OldPoint = CodeRush.Caret.SourcePoint;
                    TextView view = CodeRush.TextViews.Active;
                    if (view is IGdiTextView)
                        CodeRush.Command.Execute("Edit.BreakLine");
                    else
                        CommitCompletionSession();
                }
                finally
                {
                    _ClosingIntellisense = false;
                }
            }
        }

        public void CloseAnyIntellisense()
        {
            if (!IsAnyIntellisenseSessionActive)
                return;
            if (IntellisenseEngine != null)
                IntellisenseEngine.CollapseAllSessions();
        }

        public WindowType ConvertWindowType(vsWindowType windowType)
        {
            // Maps each automation window type to the WindowType of the same name; values not
            // listed become Unknown.
            switch (windowType)
            {
                case vsWindowType.vsWindowTypeAutos:
                    return WindowType.Autos;
                    
                case vsWindowType.vsWindowTypeBrowser:
                    return WindowType.Browser;
                    
                case vsWindowType.vsWindowTypeCallStack:
                    return WindowType.CallStack;
                    
                case vsWindowType.vsWindowTypeCodeWindow:
                    return WindowType.CodeWindow;
                    
                case vsWindowType.vsWindowTypeColorPalette:
                    return WindowType.ColorPalette;
                                        
                case vsWindowType.vsWindowTypeDesigner:
                    return WindowType.Designer;
                    
                case vsWindowType.vsWindowTypeDocument:
                    return WindowType.Document;
                    
                case vsWindowType.vsWindowTypeDocumentOutline:
                    return WindowType.DocumentOutline;
                    
                case vsWindowType.vsWindowTypeFind:
                    return WindowType.Find;
                    
                case vsWindowType.vsWindowTypeFindReplace:
                    return WindowType.FindReplace;
                    
                case vsWindowType.vsWindowTypeImmediate:
                    return WindowType.Immediate;
                    
                case vsWindowType.vsWindowTypeLinkedWindowFrame:
                    return WindowType.LinkedWindowFrame;
                    
                case vsWindowType.vsWindowTypeLocals:
                    return WindowType.Locals;
                    
                case vsWindowType.vsWindowTypeMainWindow:
                    return WindowType.MainWindow;
                    
                case vsWindowType.vsWindowTypeOutput:
                    return WindowType.Output;
                    
                case vsWindowType.vsWindowTypePreview:
                    return WindowType.Preview;
                    
                case vsWindowType.vsWindowTypeProperties:
                    return WindowType.Properties;
                    
                case vsWindowType.vsWindowTypeRunningDocuments:
                    return WindowType.RunningDocuments;
                    
                case vsWindowType.vsWindowTypeSolutionExplorer:
                    return WindowType.SolutionExplorer;
                    
                case vsWindowType.vsWindowTypeTaskList:
                    return WindowType.TaskList;
                    
                case vsWindowType.vsWindowTypeThreads:
                    return WindowType.Threads;
                    
                case vsWindowType.vsWindowTypeToolbox:
                    return WindowType.Toolbox;
                    
                case vsWindowType.vsWindowTypeToolWindow:
                    return WindowType.ToolWindow;
                    
                case vsWindowType.vsWindowTypeWatch:
                    return WindowType.Watch;

                default:
                    return WindowType.Unknown;
            }
        }

        public vsWindowType ConvertWindowType(WindowType windowType)
        {
            // Inverse of the previous overload; Unknown, and any value not listed, throws
            // ZenmeRixException instead of falling back.
            switch (windowType)
            {
                case WindowType.Autos:
                    return vsWindowType.vsWindowTypeAutos;
                    
                case WindowType.Browser:
                    return vsWindowType.vsWindowTypeBrowser;
                    
                case WindowType.CallStack:
                    return vsWindowType.vsWindowTypeCallStack;
                    
                case WindowType.CodeWindow:
                    return vsWindowType.vsWindowTypeCodeWindow;
                    
                case WindowType.ColorPalette:
                    return vsWindowType.vsWindowTypeColorPalette;
                    
                case WindowType.Designer:
                    return vsWindowType.vsWindowTypeDesigner;
                    
                case WindowType.Document:
                    return vsWindowType.vsWindowTypeDocument;

                case WindowType.DocumentOutline:
                    return vsWindowType.vsWindowTypeDocumentOutline;

                case WindowType.Find:
                    return vsWindowType.vsWindowTypeFind;
                    
                case WindowType.FindReplace:
                    return vsWindowType.vsWindowTypeFindReplace;
                    
                case WindowType.Immediate:
                    return vsWindowType.vsWindowTypeImmediate;
                    
                case WindowType.LinkedWindowFrame:
                    return vsWindowType.vsWindowTypeLinkedWindowFrame;
                    
                case WindowType.Locals:
                    return vsWindowType.vsWindowTypeLocals;
                    
                case WindowType.MainWindow:
                    return vsWindowType.vsWindowTypeMainWindow;
                    
                case WindowType.Output:
                    return vsWindowType.vsWindowTypeOutput;
                    
                case WindowType.Preview:
                    return vsWindowType.vsWindowTypePreview;
                    
                case WindowType.Properties:
                    return vsWindowType.vsWindowTypeProperties;
                    
                case WindowType.RunningDocuments:
                    return vsWindowType.vsWindowTypeRunningDocuments;
                    
                case WindowType.SolutionExplorer:
                    return vsWindowType.vsWindowTypeSolutionExplorer;
                    
                case WindowType.TaskList:
                    return vsWindowType.vsWindowTypeTaskList;
                    
                case WindowType.Threads:
                    return vsWindowType.vsWindowTypeThreads;
                    
                case WindowType.Toolbox:
                    return vsWindowType.vsWindowTypeToolbox;
                    
                case WindowType.ToolWindow:
                    return vsWindowType.vsWindowTypeToolWindow;
                    
                case WindowType.Watch:
                    return vsWindowType.vsWindowTypeWatch;
                    
                default:
                    throw new ZenmeRixException("Cannot convert WindowType.Unknown to a vsWindowType enum.");
            }
        }

        public void DisplayIntellisense()
        {
            // Posting defers Edit.CompleteWord until the current synchronization context processes
            // its queue, after the caller returns; without a context it runs at once on the
            // calling thread.
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
                context.Post(ExecuteCompleteWord, null);
            else
                this.ExecuteCompleteWord(null);
        }

        /// <summary>
        /// Runs only while a tip window is reported active.
        /// </summary>
        public void ForceCloseTipWindow()
        {
            if (!IsTipWindowActive)
                return;
            CodeRush.Command.Execute("Selection.Cancel");
        }

        public Window GetWindow(string guid)
        {
            return Get(guid);
        }

        public Window GetWindow(Guid guid)
        {
            // The "B" format gives the braced form, such as
            // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}, which is passed to Windows.Item as the kind
            // string.
            return Get(guid.ToString("B"));
        }

        public Window GetWindow(Type type)
        {
            // The type's GUID is looked up as the window kind.
            return Get(type.GUID.ToString("B"));
        }

        public bool IsCodeWindow(Window window)
        {
            // A window without an object, or one whose lookup failed, is not a code window;
            // otherwise the object must be a TextWindow.
            object windowObject = GetObjectFromWindow(window);
            if (windowObject == null)
                return false;
            else 
                return windowObject is TextWindow;
        }

        public bool IsDesigner(Window window)
        {
            object windowObject = GetObjectFromWindow(window);
            if (windowObject == null)
                return false;
            else
                return windowObject.GetType().GetInterface(typeof(IDesignerHost).FullName) != null;
        }

        public bool IsHTMLWindow(Window window)
        {
            return (GetHtmlWindowFromWindow(window) != null);
        }

        public bool IsHTMLCodeWindow(Window window)
        {
            HTMLWindow htmlWindow = GetHtmlWindowFromWindow(window);
            if (htmlWindow == null)
                return false;
            // True only while the HTML window shows its source tab; IsHTMLDesigner checks the
            // design tab instead.
            return htmlWindow.CurrentTab == vsHTMLTabs.vsHTMLTabsSource;
        }

        public bool IsHTMLDesigner(Window window)
        {
            HTMLWindow htmlWindow = GetHtmlWindowFromWindow(window);
            if (htmlWindow == null)
                return false;
            return htmlWindow.CurrentTab == vsHTMLTabs.vsHTMLTabsDesign;
        }

        public Window ShowWindow(string guid)
        {
            Window window = Get(guid);
            if (window == null)
                return null;
            // A hidden window is made visible first, then any found window is activated; an
            // unknown kind returns null.
            if (!window.Visible)
                window.Visible = true;
            window.Activate();
            return window;
        }

        public Window ShowWindow(Guid guid)
        {
            return ShowWindow(guid.ToString("B"));
        }

        public Window ShowWindow(Type type)
        {
            return ShowWindow(type.GUID.ToString("B"));
        }

        public void ShowStartPage()
        {
            // The start page command name depends on the IDE version, so the version check picks
            // one of two commands.
            if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
                CodeRush.Command.Execute("View.StartPage");
            else
                CodeRush.Command.Execute("Help.ShowStartPage");
        }

        [Obsolete("Use CodeRush.Windows.CloseIntellisense"), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ForceCloseIntellisense(bool insertSelectedWord)
        {
            // Forwards unchanged to CloseIntellisense.
            CloseIntellisense(insertSelectedWord);
        }

        [Obsolete("Use CodeRush.IDE.IsMenuActive"), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool IsMenuActive
        {
            get { return CodeRush.IDEMonitor.IsMenuActive; }
        }
        
        [Obsolete("Use CodeRush.Windows.VisibleTipWindows"), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.Win32.HwndCollection TipWindowCollection
        {
            get
            {
                // Builds a new collection on each read, copying the visible tip handles in the
                // order HookMonitor reports them.
                HwndCollection result = new HwndCollection();
                IntPtr[] tipWindows = CodeRush.HookMonitor.GetVisibleTipWindows();
                for (int i = 0; i < tipWindows.Length; i++)
                {
                    IntPtr handle = tipWindows[i];
                    result.Add((HWND)handle);
                }
                return result;
            }
        }
    }
}
