/*
 * Tracks which IDE window and document are active and republishes those changes through
 * EventNexus. InitializeMonitor subscribes the command and window handlers and registers this
 * instance as a running document table sink, and FinalizeMonitor reverses this. On a focus change,
 * ehWindowActivated calls WindowDeactivated for the window losing focus and then WindowActivated
 * for the one gaining it. WindowActivated wraps the window's document and passes it to
 * DocumentActivated, which raises language, extension and activation events. These steps read and
 * reset shared state: the _LastWindowIsDesigner and _LastWindowIsEditor flags and the last active
 * window and document held by CodeRush.
 */
using System;
using System.IO;
using System.ComponentModel.Design;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System.Diagnostics.Contracts;

namespace DevExpress.CodeRush.Core
{
    #region EventMonitor Class

    internal sealed class EventMonitor : Monitor, IVsRunningDocTableEvents, IVsRunningDocTableEvents2
    {
        /// <summary>
        /// COM success HRESULT returned by every running document table callback, including the
        /// ones that ignore their notification.
        /// </summary>
        private const Int32 S_OK = 0;

        /// <summary>
        /// Registration cookie from AdviseRunningDocTableEvents, needed to unadvise later; it is
        /// meaningful only while _DocEventsHooked is true.
        /// </summary>
        private uint _Cookie;
        private bool _DocEventsHooked = false;
        /// <summary>
        /// WindowActivated sets this and WindowDeactivated reads it on the next focus change, so it
        /// still describes the window losing focus when deciding whether to raise designer
        /// deactivation.
        /// </summary>
        private bool _LastWindowIsDesigner = false;
        private bool _LastWindowIsEditor = false;
        /// <summary>
        /// Argument objects are created lazily by the properties below and reused for every raise;
        /// CleanUpEventArgs drops them on finalize.
        /// </summary>
        private DocumentEventArgs _DocumentActivatedArgs;
        private DocumentEventArgs _DocumentDeactivatedArgs;
        private DocumentLanguageChangedEventArgs _DocumentLanguageChangedArgs;
        private DocumentExtensionChangedEventArgs _DocumentExtensionChangedArgs;

        #region Monitor Implementation
        /// <summary>
        /// Registers the handlers before hooking document table events; ZenmeRixLoaded is detached
        /// by its own handler after the first call rather than here.
        /// </summary>
        protected override internal void InitializeMonitor(InitializeCause cause)
        {
            EventNexus.CommandExecuting += ehCommandExecuting;
            EventNexus.WindowActivated += ehWindowActivated;
            EventNexus.WindowClosing += ehWindowClosing;
            EventNexus.WindowCreated += ehWindowCreated;
            EventNexus.ZenmeRixLoaded += ehZenmeRixLoaded;
            HookRunningDocTableEvents();
            LogBase<Diagnostics.Events.Log>.SendMsg("Event monitor initialized.");
        }

        /// <summary>
        /// Reverses InitializeMonitor, unadvising the document table first; ZenmeRixLoaded is left
        /// to ehZenmeRixLoaded, which detaches itself when it fires.
        /// </summary>
        protected override internal void FinalizeMonitor(FinalizeCause cause)
        {
            UnhookRunningDocTableEvents();
            EventNexus.CommandExecuting -= ehCommandExecuting;
            EventNexus.WindowActivated -= ehWindowActivated;
            EventNexus.WindowClosing -= ehWindowClosing;
            EventNexus.WindowCreated -= ehWindowCreated;
            CleanUpEventArgs();
            LogBase<Diagnostics.Events.Log>.SendMsg("Event monitor finalized.");
        }

        protected override internal string Name
        {
            get
            {
                return "EventMonitor";
            }
        }

        /// <summary>
        /// Shared by every designer path where the window's object does not cast to IDesignerHost;
        /// no designer event is raised in that case.
        /// </summary>
        void LogDesignerHostError()
        {
            LogBase<Diagnostics.Events.Log>.SendErrorWithStackTrace("IDesignerHost interface can't be obtained!");
        }

        #region Event Handlers
        /// <summary>
        /// Handles only the command matched by IsEditorWidgetClick, and only when it carries custom
        /// input. The default action is cancelled whenever that input is an array, even one too
        /// short to toggle a breakpoint. For example, an array of three elements whose element 1 is
        /// 4 toggles at 5.
        /// </summary>
        private void ehCommandExecuting(CommandExecutingEventArgs ea)
        {
            if (IsEditorWidgetClick(ea) && ea.HasCustomIn)
            {
                Array array = ea.CustomIn as Array;
                if (array == null)
                    return;
                // Requires more than two elements although only element 1 is read; that element
                // must be a boxed int or the unboxing cast throws.
                if (array.Length > 2)
                    CodeRush.Breakpoint.Toggle(((int)array.GetValue(1)) + 1, 1, "", "", EnvDTE.dbgBreakpointConditionType.dbgBreakpointConditionTypeWhenTrue, 0, EnvDTE.dbgHitCountType.dbgHitCountTypeNone, true, "", "");
                ea.CancelDefault = true;
            }
        }

        /// <summary>
        /// Runs once: it detaches itself, then replays activation for the window and document
        /// already active, so tracked state reflects what was open when loading finished.
        /// </summary>
        private void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
        {
            EventNexus.ZenmeRixLoaded -= ehZenmeRixLoaded;
            WindowActivated(CodeRush.Windows.Active);
            Document active = CodeRush.Documents.Active;
            if (active == null)
                return;
            // Clearing the active language makes DocumentActivated see a change and raise
            // DocumentLanguageChanged for the current document, unless that document's language is
            // also empty.
            CodeRush.Documents.SetActiveLanguage(string.Empty);
            DocumentActivated(CodeRush.Documents.Active);
        }

        /// <summary>
        /// Deactivation must run before activation: WindowDeactivated relies on
        /// _LastWindowIsDesigner and LastActive still describing lostFocus, and WindowActivated
        /// then overwrites both.
        /// </summary>
        private void ehWindowActivated(EnvDTE.Window gotFocus, EnvDTE.Window lostFocus)
        {
            EnvDTE.Document doc = CodeRush.Windows.GetDocumentFromWindow(gotFocus);
            if (doc != null)
                CodeRush.Documents.SetLastActive(doc);
            WindowDeactivated(lostFocus);
            WindowActivated(gotFocus);
        }

        /// <summary>
        /// Raises designer closing for designer windows and drops the last active document if it
        /// belongs to this window.
        /// </summary>
        private void ehWindowClosing(EnvDTE.Window window)
        {
            if (window != null)
            {
                if (CodeRush.Windows.IsDesigner(window))
                {
                    object obj = CodeRush.Windows.GetObjectFromWindow(window);
                    IDesignerHost designerHost = obj as IDesignerHost;
                    if (designerHost != null)
                        EventNexus.OnDesignerClosing(window, designerHost);
                    else
                        LogDesignerHostError();
                }
                ClearLastActiveDocument(window);
            }
            // Runs even for a null window, which clears the last window state when LastActive is
            // also null.
            if (CodeRush.Windows.LastActive == window)
                ClearLastWindow();
        }

        /// <summary>
        /// Only designer windows produce an event; other created windows are ignored.
        /// </summary>
        private void ehWindowCreated(EnvDTE.Window window)
        {
            if (CodeRush.Windows.IsDesigner(window))
            {
                object obj = window.Object;
                IDesignerHost designerHost = obj as IDesignerHost;
                if (designerHost != null)
                    EventNexus.OnDesignerCreated(window, designerHost);
                else
                    LogDesignerHostError();
            }
        }

        /// <summary>
        /// Matches by command group first and then by numeric id; a command from any other group
        /// never matches.
        /// </summary>
        private bool IsEditorWidgetClick(CommandEventArgs ea)
        {
            if (ea.CommandGroup == VisualStudioCommands.CMDSETID_StandardCommandSet97)
                return ea.CommandID == 769;
            return false;
        }

        private void HookRunningDocTableEvents()
        {
            // Whether Advise succeeds decides whether UnhookRunningDocTableEvents will later call
            // Unadvise with _Cookie.
            _DocEventsHooked = HResult.Succeeded(VisualStudioServices.VsRunningDocumentTable.AdviseRunningDocTableEvents(this, out _Cookie));
        }

        private void UnhookRunningDocTableEvents()
        {
            // Avoids unadvising with a cookie that was never issued and makes a second call a
            // no-op.
            if (!_DocEventsHooked)
                return;
            VisualStudioServices.VsRunningDocumentTable.UnadviseRunningDocTableEvents(_Cookie);
            _DocEventsHooked = false;
        }

        /// <summary>
        /// A disposed last active document is cleared whatever the window; a live one is cleared
        /// only when its DocumentObject is the closing window's document.
        /// </summary>
        private void ClearLastActiveDocument(EnvDTE.Window window)
        {
            Document lastActive = CodeRush.Documents.LastActive;
            if (lastActive == null)
                return;
            if (lastActive.IsDisposed)
            {
                CodeRush.Documents.ClearLastActive();
            }
            else
            {
                if (lastActive.DocumentObject != CodeRush.Windows.GetDocumentFromWindow(window))
                    return;
                CodeRush.Documents.ClearLastActive();
            }
        }

        /// <summary>
        /// Resets the window type to Unknown and clears both flags. The last active window itself
        /// is nulled only when VSSettings reports at least VS2010; otherwise it keeps its old
        /// value.
        /// </summary>
        private void ClearLastWindow()
        {
            CodeRush.Windows.SetLastActiveType(WindowType.Unknown);
            if (CodeRush.VSSettings != null && CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
                CodeRush.Windows.SetLastActive(null);
            _LastWindowIsDesigner = false;
            _LastWindowIsEditor = false;
        }

        /// <summary>
        /// For a null window, clears state after SetLastActive(null). Otherwise records the window
        /// type and flags, raises designer activation, then finds or registers the Document wrapper
        /// for the window's document and activates it. Windows without a document stop after the
        /// flags are set.
        /// </summary>
        private void WindowActivated(EnvDTE.Window window)
        {
            CodeRush.Windows.SetLastActive(window);
            if (window != null)
            {
                CodeRush.Windows.SetLastActiveType(CodeRush.Windows.ConvertWindowType(window.Type));
                _LastWindowIsDesigner = CodeRush.Windows.IsDesigner(window);
                // Because && binds before ||, this is true when the window is (not a designer and
                // of type Document) or of type CodeWindow.
                _LastWindowIsEditor = !_LastWindowIsDesigner && CodeRush.Windows.LastActiveType == WindowType.Document || CodeRush.Windows.LastActiveType == WindowType.CodeWindow;
                if (_LastWindowIsDesigner)
                {
                    object obj = CodeRush.Windows.GetObjectFromWindow(window);
                    IDesignerHost designerHost = obj as IDesignerHost;
                    if (designerHost != null)
                        EventNexus.OnDesignerActivated(window, designerHost);
                    else
                        LogDesignerHostError();
                }
                EnvDTE.Document document = CodeRush.Windows.GetDocumentFromWindow(window);
                if (document == null)
                    return;
                // Find runs first so an already tracked document keeps its wrapper; AddDocument is
                // used only for documents seen for the first time.
                Document doc = CodeRush.Documents.Find(document) ?? CodeRush.Documents.AddDocument(document);
                DocumentActivated(doc);
            }
            else
                ClearLastWindow();
        }

        /// <summary>
        /// Raises document and designer deactivation for the window losing focus, then clears the
        /// last window state only if that window is still recorded as LastActive.
        /// </summary>
        private void WindowDeactivated(EnvDTE.Window window)
        {
            if (window == null)
                return;
            EnvDTE.Document document = CodeRush.Windows.GetDocumentFromWindow(window);
            if (document != null)
                DocumentDeactivated(CodeRush.Documents.Find(document));
            if (_LastWindowIsDesigner)
            {
                object obj = CodeRush.Windows.GetObjectFromWindow(window);
                IDesignerHost designerHost = obj as IDesignerHost;
                if (designerHost != null)
                    EventNexus.OnDesignerDeactivated(window, designerHost);
                else
                    LogDesignerHostError();
            }
            if (CodeRush.Windows.LastActive != window)
                return;
            ClearLastWindow();
        }
        #endregion

        /// <summary>
        /// Order matters: ActiveLanguage and ActiveFileExt are updated and their change events
        /// raised before doc.Activated and OnDocumentActivated, so activation handlers already see
        /// the new values.
        /// </summary>
        public void DocumentActivated(Document doc)
        {
            if (doc == null)
                return;
            // A null language becomes empty; HTML detection from the language and path then
            // overrides it with "HTML".
            string language = doc.Language ?? string.Empty;
            if (LanguageServices.IsHtmlDocument(language, doc.FullName))
                language = "HTML";
            if (language != CodeRush.Documents.ActiveLanguage)
            {
                string activeLanguage = CodeRush.Documents.ActiveLanguage;
                CodeRush.Documents.SetActiveLanguage(language);
                // The shared args are filled, raised and then cleared, so the reused instance
                // holds no values between raises.
                DocumentLanguageChangedArgs.SetValues(activeLanguage, language);
                EventNexus.OnDocumentLanguageChanged(DocumentLanguageChangedArgs);
                DocumentLanguageChangedArgs.ClearValues();
            }
            // GetExtension returns the dot-prefixed extension, or empty when there is none, and ??
            // covers a null path. Switching from Form1.cs to Form1.vb raises a change from ".cs"
            // to ".vb", while moving between two .cs files raises nothing.
            string extension = Path.GetExtension(doc.FullName) ?? string.Empty;
            if (extension != CodeRush.Documents.ActiveFileExt)
            {
                string activeFileExt = CodeRush.Documents.ActiveFileExt;
                CodeRush.Documents.SetActiveFileExt(extension);
                DocumentExtensionChangedArgs.SetValues(activeFileExt, extension);
                EventNexus.OnDocumentExtensionChanged(DocumentExtensionChangedArgs);
                DocumentExtensionChangedArgs.ClearValues();
            }
            doc.Activated();
            EventNexus.OnDocumentActivated(doc);
        }

        public void DocumentDeactivated(Document doc)
        {
            EventNexus.OnDocumentDeactivated(doc);
        }
        #endregion

        #region EventArgs
        /// <summary>
        /// Lets the argument objects be collected after finalization; the lazy properties recreate
        /// them if they are used again.
        /// </summary>
        private void CleanUpEventArgs()
        {
            _DocumentActivatedArgs = null;
            _DocumentDeactivatedArgs = null;
            _DocumentLanguageChangedArgs = null;
            _DocumentExtensionChangedArgs = null;
        }
        /// <summary>
        /// Each of these properties creates its instance on first read and returns that same
        /// instance afterwards.
        /// </summary>
        private DocumentEventArgs DocumentActivatedArgs
        {
            get
            {
                if (_DocumentActivatedArgs == null)
                    _DocumentActivatedArgs = new DocumentEventArgs();
                return _DocumentActivatedArgs;
            }
        }
        private DocumentEventArgs DocumentDeactivatedArgs
        {
            get
            {
                if (_DocumentDeactivatedArgs == null)
                    _DocumentDeactivatedArgs = new DocumentEventArgs();
                return _DocumentDeactivatedArgs;
            }
        }
        private DocumentLanguageChangedEventArgs DocumentLanguageChangedArgs
        {
            get
            {
                if (_DocumentLanguageChangedArgs == null)
                    _DocumentLanguageChangedArgs = new DocumentLanguageChangedEventArgs();
                return _DocumentLanguageChangedArgs;
            }
        }
        private DocumentExtensionChangedEventArgs DocumentExtensionChangedArgs
        {
            get
            {
                if (_DocumentExtensionChangedArgs == null)
                    _DocumentExtensionChangedArgs = new DocumentExtensionChangedEventArgs();
                return _DocumentExtensionChangedArgs;
            }
        }
        #endregion

        #region IVsRunningDocTableEvents Members
        /// <summary>
        /// Document table notifications this class ignores; each one just reports success.
        /// </summary>
        public int OnAfterAttributeChange(uint docCookie, uint grfAttribs)
        {
            return S_OK;
        }

        public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame)
        {
            return S_OK;
        }

        public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
        {
            return S_OK;
        }

        public int OnAfterSave(uint docCookie)
        {
            return S_OK;
        }

        public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
        {
            return S_OK;
        }

        public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
        {
            return S_OK;
        }

        /// <summary>
        /// Acts only when the RDTA_MkDocument bit, which signals a document moniker change, is set;
        /// other attribute changes fall through to S_OK.
        /// </summary>
        public int OnAfterAttributeChangeEx(uint docCookie, uint grfAttribs, IVsHierarchy pHierOld, uint itemidOld, string pszMkDocumentOld, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
        {
            if ((grfAttribs & (uint)(int)__VSRDTATTRIB.RDTA_MkDocument) == (uint)__VSRDTATTRIB.RDTA_MkDocument)
            {
                Diagnostics.Events.Log.SendMsg("Document renamed from {0} to {1}", pszMkDocumentOld, pszMkDocumentNew);
                // Looks up the document by its old name before ResetFullName refreshes it;
                // DocumentRenamed is raised even when no tracked document matches, with a null
                // document.
                Document document = CodeRush.Documents.Get(pszMkDocumentOld);
                if (document != null)
                    document.ResetFullName();
                EventNexus.OnDocumentRenamed(document, pszMkDocumentOld, pszMkDocumentNew);
            }
            return S_OK;
        }
        #endregion
    }
    #endregion
}
