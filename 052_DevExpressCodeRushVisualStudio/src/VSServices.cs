/*
 * Gives the extension one place to reach Visual Studio shell services, editor adapters and Roslyn
 * documents, and to open, show and close files and solutions. COM services are fetched through the
 * imported OLE service provider and cached per service/interface GUID pair. Editor services come
 * from the component model (MEF) and are cached in fields once found. The conversion methods chain
 * together to get from a window frame to a legacy text view, a WPF view, a text buffer, an
 * ITextDocument and finally a Roslyn Document or Project. Start must run before VSVersion reports
 * a real version and before the static Instance is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio.Helpers;
using DevExpress.CodeRush.VisualStudio.Menus;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using DevExpress.CodeRush.VisualStudio.Utils;
using DevExpress.CodeRush.Win32;
using EnvDTE;
using EnvDTE80;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Language.Intellisense;
using System.Windows;
using System.Windows.Interop;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using Document = Microsoft.CodeAnalysis.Document;
using Project = Microsoft.CodeAnalysis.Project;

namespace DevExpress.CodeRush.VisualStudio
{
    /// <summary>
    /// Exported under three contracts, so the same object serves shell-service queries, startup and
    /// shutdown, and file activation.
    /// </summary>
    [Export(typeof(IVsServices))]
    [Export(typeof(IStartable))]
    [Export(typeof(IActivateFileService))]
    class VSServices : IVsServices, IStartable, IActivateFileService
    {
        int IStartable.Order { get { return 20; } }

        /// <summary>
        /// Source for every cached COM service query; when it is null, QueryService throws instead
        /// of returning null.
        /// </summary>
        [Import]
        public IOleServiceProvider ServiceProvider { get; set; }
        [Import]
        public IEditorOperationsFactoryService EditorOperationsFactory { get; set; }
        [Import]
        public ITextBufferUndoManagerProvider UndoManagerProvider { get; set; }
        [Import]
        public ISolutionServices SolutionServices { get; set; }
        /// <summary>
        /// Supplies the global service provider that GetProjectForDocument and GetDteDocument need
        /// to map a file path to a project item.
        /// </summary>
        [Import]
        public IServiceProviderFactory ServiceProviderFactory { get; set; }

        /// <summary>
        /// Cache key that keeps the service GUID and the interface GUID apart, so one service asked
        /// for two interfaces (SVsUIShell as IVsUIShell and as IVsUIShell2) gets two cache entries.
        /// </summary>
        private struct VSServiceKey : IEquatable<VSServiceKey>
        {
            public readonly Guid ServiceId;
            public readonly Guid InterfaceId;

            public VSServiceKey(Guid serviceId, Guid interfaceId)
            {
                ServiceId = serviceId;
                InterfaceId = interfaceId;
            }

            public override bool Equals(object obj)
            {
                return obj is VSServiceKey && Equals((VSServiceKey)obj);
            }

            /// <summary>
            /// Two keys are equal only when both GUIDs match; matching only the service GUID is not
            /// enough.
            /// </summary>
            public bool Equals(VSServiceKey other)
            {
                if (ServiceId.Equals(other.ServiceId))
                {
                    return InterfaceId.Equals(other.InterfaceId);
                }
                return false;
            }

            public override int GetHashCode()
            {
                // XOR of the two hashes; when both GUIDs are the same, as in the IVsStatusbar
                // query below, the hash is zero, and Equals still tells such keys apart correctly.
                return ServiceId.GetHashCode() ^ InterfaceId.GetHashCode();
            }
        }

        /// <summary>
        /// Set by Start and cleared by Stop, so it is null before startup and after a clean
        /// shutdown.
        /// </summary>
        public static VSServices Instance { get; private set; }

        private Object syncObject = new Object();
        /// <summary>
        /// Holds only non-null results; a query that failed is tried again on the next call, and
        /// all access happens under a lock on this dictionary.
        /// </summary>
        private Dictionary<VSServiceKey, object> serviceCache = new Dictionary<VSServiceKey, object>();
        /// <summary>
        /// Built lazily from DTE by GetVsServiceProvider and kept for the life of this object.
        /// </summary>
        private ServiceProvider serviceProvider;
        /// <summary>
        /// This and the next two fields are lazy caches filled from the component model; a null
        /// result is not stored, so lookups repeat until the service is available.
        /// </summary>
        private IVsEditorAdaptersFactoryService vsEditorAdaptersFactoryService;
        private ITextDocumentFactoryService textDocumentFactoryService;
        private IOutliningManagerService outliningManagerService;


        /// <summary>
        /// Performs the raw COM QueryService call and returns the service as a managed object, or
        /// null after logging when the HRESULT is a failure.
        /// </summary>
        private object QueryService(Guid serviceId, Guid interfaceId)
        {
            if (ServiceProvider == null)
            {
                throw new InvalidOperationException("Cannot query for service because VisualStudioServices does not have an IOleServiceProvider registered.");
            }

            IntPtr pPriv;
            int hr = ServiceProvider.QueryService(ref serviceId, ref interfaceId, out pPriv);
            // Negative HRESULTs are failures under the COM convention; success codes such as
            // S_FALSE still reach the conversion below.
            if (hr < 0)
            {
                Log.SendError("Error {0:hr} returned when querying for service '{1:b}' with interface '{2:b}'.", hr, serviceId, interfaceId);
                return null;
            }

            // Turns the returned interface pointer into a managed object through
            // GetObjectForIUnknownAndRelease.
            return pPriv.GetObjectForIUnknownAndRelease();
        }

        /// <summary>
        /// Looks up the cache first, then asks the shell and stores any non-null answer. The lock
        /// is held across the COM call, so two threads asking for the same key at once cause only
        /// one QueryService.
        /// </summary>
        private object Query(Guid serviceId, Guid interfaceId)
        {
            lock (serviceCache)
            {
                VSServiceKey key = new VSServiceKey(serviceId, interfaceId);

                object service;
                if (serviceCache.TryGetValue(key, out service))
                {
                    return service;
                }

                service = QueryService(serviceId, interfaceId);

                if (service != null)
                {
                    serviceCache.Add(key, service);
                }

                return service;
            }
        }

        /// <summary>
        /// Wraps DTE, cast to the OLE IServiceProvider, in a managed Shell ServiceProvider on first
        /// use and reuses it afterwards; DTE itself comes from the cached SDTE query.
        /// </summary>
        private ServiceProvider GetVsServiceProvider()
        {
            if (serviceProvider != null)
                return serviceProvider;

            Microsoft.VisualStudio.OLE.Interop.IServiceProvider vsOleServiceProvider = DTE as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
            serviceProvider = new ServiceProvider(vsOleServiceProvider);
            return serviceProvider;
        }

        /// <summary>
        /// Maps the requested view type to the logical view GUID passed when opening a document;
        /// any value other than Designer gets the same GUID as Code.
        /// </summary>
        public static Guid GetViewGuid(OpenFileViewType viewType)
        {
            Guid result = new Guid("{7651A701-06E5-11D1-8EBD-00A0C90F26EA}");
            switch (viewType)
            {
                case OpenFileViewType.Code:
                    result = new Guid("{7651A701-06E5-11D1-8EBD-00A0C90F26EA}");
                    break;
                case OpenFileViewType.Designer:
                    result = new Guid("{7651A702-06E5-11D1-8EBD-00A0C90F26EA}");
                    break;
            }

            return result;
        }

        /// <summary>
        /// Captured once in Start so that VSVersion does not need DTE on each read.
        /// </summary>
        private string dteVersion;
        /// <summary>
        /// Publishes Instance before reading the version and starting the menu manager. Any
        /// exception is logged and swallowed, so Instance stays set even when a later step fails.
        /// </summary>
        public void Start()
        {
            try
            {
                Instance = this;
                dteVersion = DTE?.Version;
                MenuManager.StartMenuManager();
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Stops the menu manager before clearing Instance; if stopping throws, the exception is
        /// logged and Instance is left set.
        /// </summary>
        public void Stop()
        {
            try
            {
                MenuManager.StopMenuManager();
                Instance = null;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Uses the GUID attribute of each type argument as the service and interface IDs. The
        /// cached object is stored before the cast, so a service that does not implement TInterface
        /// returns null here but stays cached.
        /// </summary>
        public TInterface Query<TService, TInterface>()
            where TService : class
            where TInterface : class
        {
            return Query(typeof(TService).GUID, typeof(TInterface).GUID) as TInterface;
        }

        public TInterface Query<TInterface>(Guid serviceId)
            where TInterface : class
        {
            return Query(serviceId, typeof(TInterface).GUID) as TInterface;
        }

        /// <summary>
        /// The parameter named TInterface is a runtime Type, and only its GUID is used as the
        /// interface ID.
        /// </summary>
        public object Query(Type TInterface, Guid serviceId)
        {
            return Query(serviceId, TInterface.GUID);
        }

        /// <summary>
        /// Uses the language service GUID as the service ID and asks for IVsLanguageInfo on it,
        /// through the same cache.
        /// </summary>
        public IVsLanguageInfo QueryLanguageService(Guid languageServiceId)
        {
            return Query(languageServiceId, typeof(IVsLanguageInfo).GUID) as IVsLanguageInfo;
        }

        /// <summary>
        /// Gets the MEF component model through the managed service provider under the
        /// SComponentModel service type; returns null when either step gives nothing.
        /// </summary>
        public IComponentModel GetComponentModel()
        {
            var serviceProvider = GetVsServiceProvider();
            if (serviceProvider == null)
                return null;
            return serviceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
        }

        /// <summary>
        /// Returns null, not an exception, when the component model cannot be reached.
        /// </summary>
        public TService GetComponentModelService<TService>()
            where TService : class
        {
            IComponentModel componentModel = GetComponentModel();
            if (componentModel == null)
                return null;
            return componentModel.GetService<TService>();
        }

        /// <summary>
        /// Adapter service that converts between legacy IVs* editor objects and WPF editor objects;
        /// GetWpfTextView, GetVsTextView and GetTextDocumentFromData depend on it.
        /// </summary>
        public IVsEditorAdaptersFactoryService GetEditorAdaptersFactoryService()
        {
            if (vsEditorAdaptersFactoryService != null)
                return vsEditorAdaptersFactoryService;
            vsEditorAdaptersFactoryService = GetComponentModelService <IVsEditorAdaptersFactoryService>();
            return vsEditorAdaptersFactoryService;
        }
        public ITextDocumentFactoryService GetTextDocumentFactoryService()
        {
            if (textDocumentFactoryService != null)
                return textDocumentFactoryService;
            textDocumentFactoryService = GetComponentModelService<ITextDocumentFactoryService>();
            return textDocumentFactoryService;
        }

        public IOutliningManagerService GetOutliningManagerService()
        {
            if (outliningManagerService != null)
                return outliningManagerService;
            outliningManagerService = GetComponentModelService<IOutliningManagerService>();
            return outliningManagerService;
        }

        /// <summary>
        /// Passes the document's buffer to the GetWorkspace extension; a null document or buffer
        /// gives null.
        /// </summary>
        public Workspace GetWorkspace(ITextDocument textDocument)
        {
            if (textDocument == null)
                return null;
            ITextBuffer textBuffer = textDocument.TextBuffer;
            if (textBuffer == null)
                return null;
            return textBuffer.GetWorkspace();
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the document or its buffer is missing.
        /// </summary>
        public IEnumerable<Document> GetRelatedDocuments(ITextDocument textDocument)
        {
            if (textDocument == null)
                return null;
            ITextBuffer textBuffer = textDocument.TextBuffer;
            if (textBuffer == null)
                return null;
            return textBuffer.GetRelatedDocuments();
        }

        /// <summary>
        /// Prefers a lookup by file path in the active Roslyn solution and falls back to the
        /// documents tied to the buffer. When several are returned, only the first is used, and an
        /// empty sequence gives null.
        /// </summary>
        public Document GetCodeAnalysisDocument(ITextDocument textDocument)
        {
            if (textDocument == null)
                return null;
            Document codeAnalysisDocument = SolutionServices?.ActiveSolution?.GetDocument(textDocument.FilePath);
            if (codeAnalysisDocument != null)
                return codeAnalysisDocument;
            var relatedDocs = GetRelatedDocuments(textDocument);
            if (relatedDocs == null)
                return null;
            return relatedDocs.FirstOrDefault();
        }

        /// <summary>
        /// Depth-first search of a project item tree for the DTE document whose path matches the
        /// text document's file. Paths are normalized with Path.GetFullPath and compared ignoring
        /// case, so "C:\Src\a.cs" matches "c:\src\.\A.cs".
        /// </summary>
        EnvDTE.Document FindDteDocument(ITextDocument textDocument, ProjectItems projectItems)
        {
            if ((textDocument == null) || (projectItems == null))
                return null;
            foreach (var projectItem in projectItems)
            {
                ProjectItem item = projectItem as ProjectItem;
                if (item != null)
                {
                    EnvDTE.Document dteDoc = null;
                    try
                    {
                        // Reading Document on a project item can throw through COM; that case is
                        // treated as the item having no open document.
                        dteDoc = item.Document;
                    }
                    catch
                    {
                        dteDoc = null;
                    }
                    if ((dteDoc != null) && (String.Compare(Path.GetFullPath(dteDoc.FullName), Path.GetFullPath(textDocument.FilePath), true) == 0))
                    {
                        return dteDoc;
                    }
                    else
                    {
                        // Reached both when the item has no document and when its document is a
                        // different file, so child items are searched either way.
                        EnvDTE.Document result = FindDteDocument(textDocument, item.ProjectItems);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Scans the active solution's projects in order and returns the first one with a project
        /// item for the path; a missing factory, global provider or solution gives null.
        /// </summary>
        public Project GetProjectForDocument(string filePath)
        {
            if (ServiceProviderFactory == null)
                return null;
            IServiceProvider globalServiceProvider = ServiceProviderFactory.GetGlobalServiceProvider();
            if (globalServiceProvider == null)
                return null;
            Microsoft.CodeAnalysis.Solution activeSolution = SolutionServices?.ActiveSolution;
            if (activeSolution == null)
                return null;
            foreach (var project in activeSolution.Projects)
            {
                if (VsUtils.GetProjectItem(globalServiceProvider, project, filePath) != null)
                    return project;
            }
            return null;
        }

        /// <summary>
        /// Prefers the project of the Roslyn document and uses the slower path scan only when no
        /// document or project is found.
        /// </summary>
        public Project GetProjectForDocument(ITextDocument document)
        {
            if (document == null)
                return null;
            Document codeDoc = GetCodeAnalysisDocument(document);
            if (codeDoc != null && codeDoc.Project != null)
                return codeDoc.Project;
            return GetProjectForDocument(document.FilePath);
        }

        /// <summary>
        /// For each project in the active solution that has an item for the file, reads the item's
        /// DTE document and returns the first non-null one; items whose Document getter throws are
        /// skipped.
        /// </summary>
        public EnvDTE.Document GetDteDocument(ITextDocument textDocument)
        {
            if (ServiceProviderFactory == null)
                return null;
            IServiceProvider globalServiceProvider = ServiceProviderFactory.GetGlobalServiceProvider();
            if (globalServiceProvider == null)
                return null;
            Microsoft.CodeAnalysis.Solution activeSolution = SolutionServices?.ActiveSolution;
            if (activeSolution == null)
                return null;
            foreach (var project in activeSolution.Projects)
            {
                ProjectItem projectItem = VsUtils.GetProjectItem(globalServiceProvider, project, textDocument.FilePath);
                if (projectItem != null)
                {
                    EnvDTE.Document document = null;
                    try
                    {
                        document = projectItem.Document;
                    }
                    catch
                    {
                        document = null;
                    }
                    if (document != null)
                        return document;
                }
            }
            return null;
        }

        /// <summary>
        /// Asks the selection monitor for the current document frame; this stays on the last
        /// document even while a tool window has focus.
        /// </summary>
        public IVsWindowFrame GetActiveDocumentFrame()
        {
            IVsMonitorSelection monSel = VsShellMonitorSelection;
            if (monSel == null)
                return null;
            object windowFrame;
            if (!ErrorHandler.Succeeded(monSel.GetCurrentElementValue((uint)((uint)__VSSELELEMID.SEID_DocumentFrame), out windowFrame)))
                return null;
            return windowFrame as IVsWindowFrame;
        }

        /// <summary>
        /// Unlike GetActiveDocumentFrame, this asks for the current window frame, which can be a
        /// tool window.
        /// </summary>
        public IVsWindowFrame GetActiveVsWindowFrame()
        {
            IVsMonitorSelection monSel = VsShellMonitorSelection;
            if (monSel == null)
                return null;
            object windowFrame;
            if (!ErrorHandler.Succeeded(monSel.GetCurrentElementValue((uint)__VSSELELEMID.SEID_WindowFrame, out windowFrame)))
                return null;
            return windowFrame as IVsWindowFrame;
        }

        /// <summary>
        /// The frame's DocView is either a text view itself or a code window; for a code window the
        /// primary view is returned. Any other DocView gives null because the first cast already
        /// set textView to null.
        /// </summary>
        public IVsTextView GetVsTextView(IVsWindowFrame windowFrame)
        {
            if (windowFrame == null)
                return null;
            object frameView;
            if (!ErrorHandler.Succeeded(windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out frameView)))
                return null;
            IVsTextView textView = frameView as IVsTextView;
            if (textView != null)
                return textView;
            IVsCodeWindow codeWindow = frameView as IVsCodeWindow;
            if (codeWindow != null)
            {
                if (!ErrorHandler.Succeeded(codeWindow.GetPrimaryView(out textView)))
                    return null;
            }
            return textView;
        }

        /// <summary>
        /// Starts from the active document frame's view, then asks the text manager for the active
        /// view on that view's buffer, so the text manager's choice wins over the frame's primary
        /// view. When the frame has no text view, the text manager's active view over any buffer is
        /// used. If that call also fails, a null view flows through GetVsTextBuffer and null is
        /// returned.
        /// </summary>
        public IVsTextView GetActiveVsTextView()
        {
            try
            {
                IVsWindowFrame windowFrame = GetActiveDocumentFrame();
                if (windowFrame == null)
                    return null;
                IVsTextManager textManager = VsTextManager;
                IVsTextView vsTextView = GetVsTextView(windowFrame);
                if (vsTextView == null)
                {
                    if (textManager == null)
                        return null;
                    IVsTextView activeView;
                    if (ErrorHandler.Succeeded(VsTextManager.GetActiveView(0, null, out activeView)))
                        return activeView;
                }
                IVsTextBuffer textBuffer = GetVsTextBuffer(vsTextView);
                if (textBuffer == null)
                    return vsTextView;
                if (textManager == null)
                    return vsTextView;
                IVsTextView activeTextView;
                if (ErrorHandler.Succeeded(VsTextManager.GetActiveView(0, textBuffer, out activeTextView)))
                    return activeTextView;
                return vsTextView;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                return null;
            }
        }

        public IWpfTextView GetActiveWpfTextView()
        {
            IVsTextView vsTextView = GetActiveVsTextView();
            return GetWpfTextView(vsTextView);
        }

        /// <summary>
        /// Converts a legacy text view into its WPF editor view through the adapter service; null
        /// when either is missing.
        /// </summary>
        public IWpfTextView GetWpfTextView(IVsTextView vsTextView)
        {
            if (vsTextView == null)
                return null;
            IVsEditorAdaptersFactoryService adaptersFactoryService = GetEditorAdaptersFactoryService();
            if (adaptersFactoryService != null)
                return adaptersFactoryService.GetWpfTextView(vsTextView);
            return null;
        }

        /// <summary>
        /// Reverse of GetWpfTextView: gets the legacy view adapter for a WPF editor view.
        /// </summary>
        public IVsTextView GetVsTextView(ITextView wpfTextView)
        {
            if (wpfTextView == null)
                return null;
            IVsEditorAdaptersFactoryService adaptersFactoryService = GetEditorAdaptersFactoryService();
            if (adaptersFactoryService != null)
                return adaptersFactoryService.GetViewAdapter(wpfTextView);
            return null;
        }

        public ITextDocument GetTextDocument(IWpfTextView wpfTextView)
        {
            if (wpfTextView == null)
                return null;

            return GetTextDocument(wpfTextView.TextBuffer);
        }

        /// <summary>
        /// Finds the document in the running document table by its full name without taking a lock
        /// on it; any result other than S_OK gives null.
        /// </summary>
        public ITextDocument GetTextDocument(EnvDTE.Document doc)
        {
            IVsHierarchy hierarchy;
            uint itemID;
            IntPtr docDataPointer;
            uint cookie;
            if (VsRunningDocumentTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, doc.FullName,
                out hierarchy, out itemID, out docDataPointer, out cookie) != VSConstants.S_OK)
            {
                return null;
            }

            object docData = docDataPointer.GetObjectForIUnknownAndRelease();
            return GetTextDocumentFromData(docData);
        }

        /// <summary>
        /// Document data may be a text buffer itself or an object that supplies one through
        /// IVsTextBufferProvider. The adapter's document buffer is preferred and its data buffer is
        /// the fallback, and the resulting editor buffer is mapped to its ITextDocument.
        /// </summary>
        public ITextDocument GetTextDocumentFromData(object docData)
        {
            if (docData == null)
                return null;
            IVsTextBuffer textBuffer = docData as IVsTextBuffer;
            if (textBuffer == null)
            {
                Microsoft.VisualStudio.Shell.Interop.IVsTextBufferProvider bufferProvider = docData as Microsoft.VisualStudio.Shell.Interop.IVsTextBufferProvider;
                IVsTextLines textLines;
                if ((bufferProvider != null) && HResult.Succeeded(bufferProvider.GetTextBuffer(out textLines)))
                    textBuffer = textLines;
            }
            if (textBuffer == null)
                return null;
            var factoryService = GetEditorAdaptersFactoryService();
            ITextBuffer editorBuffer = factoryService.GetDocumentBuffer(textBuffer);
            if (editorBuffer == null)
                editorBuffer = factoryService.GetDataBuffer(textBuffer);
            if (editorBuffer == null)
                return null;
            return GetTextDocument(editorBuffer);
        }

        /// <summary>
        /// Only the document data pointer from the running document table entry is used; every
        /// other output of GetDocumentInfo is discarded.
        /// </summary>
        public ITextDocument GetTextDocumentFromCookie(uint docCookie)
        {
            uint dummyFlags;
            uint dummyReadLocks;
            uint dummyEditLocks;
            IVsHierarchy dummyHierarchy;
            uint dummyItemId;
            IntPtr docDataPointer;
            string dummyMoniker;
            VsRunningDocumentTable.GetDocumentInfo(docCookie, out dummyFlags, out dummyReadLocks, out dummyEditLocks,
                out dummyMoniker, out dummyHierarchy, out dummyItemId, out docDataPointer);

            object docData = docDataPointer.GetObjectForIUnknownAndRelease();
            return GetTextDocumentFromData(docData);
        }

        public ITextDocument GetTextDocument(IVsTextView vsTextView)
        {
            ITextBuffer textBuffer = GetWpfTextView(vsTextView)?.TextBuffer;
            return GetTextDocument(textBuffer);
        }
        /// <summary>
        /// The buffer first goes through GetSourceBufferIfNeeded, and the text document factory
        /// maps it to its ITextDocument; buffers the factory has no document for give null.
        /// </summary>
        public ITextDocument GetTextDocument(ITextBuffer textBuffer)
        {
            if (textBuffer == null)
                return null;
            textBuffer = textBuffer.GetSourceBufferIfNeeded();
            ITextDocumentFactoryService factoryService = GetTextDocumentFactoryService();
            if (factoryService == null)
                return null;
            ITextDocument outDocument;
            if (factoryService.TryGetTextDocument(textBuffer, out outDocument))
                return outDocument;
            return null;
        }

        /// <summary>
        /// Gives the legacy IVsTextBuffer adapter for an editor buffer, or null when the adapter
        /// service is missing.
        /// </summary>
        public IVsTextBuffer GetTextBufferAdapter(ITextBuffer textBuffer)
        {
            IVsEditorAdaptersFactoryService factoryService = GetEditorAdaptersFactoryService();
            if (factoryService != null)
                return factoryService.GetBufferAdapter(textBuffer);
            return null;
        }

        /// <summary>
        /// Reads the WPF view host out of the legacy view's user data under guidIWpfTextViewHost.
        /// The direct cast returns null for a null result but throws if the stored object is not a
        /// host.
        /// </summary>
        public IWpfTextViewHost GetWpfTextViewHost(IWpfTextView wpfTextView)
        {
            if (wpfTextView == null)
                return null;
            IVsUserData userData = GetVsTextView(wpfTextView) as IVsUserData;
            if (userData == null)
                return null;
            object objectHost;
            Guid textViewHostGuid = DefGuidList.guidIWpfTextViewHost;
            userData.GetData(ref textViewHostGuid, out objectHost);
            return (IWpfTextViewHost)objectHost;
        }

        /// <summary>
        /// Tries the active WPF view first. If there is none, it goes from the active document
        /// frame through VsShellUtilities.GetTextView, ignoring any exception that call throws.
        /// </summary>
        public ITextDocument GetActiveTextDocument()
        {
            IWpfTextView textView = GetActiveWpfTextView();
            if (textView != null)
                return GetTextDocument(textView);
            else
            {
                IVsWindowFrame activeDoc = GetActiveDocumentFrame();
                if (activeDoc == null)
                    return null;
                IVsTextView vstextView = null;
                try
                {
                    vstextView = VsShellUtilities.GetTextView(activeDoc);
                }
                catch { }
                if (vstextView == null)
                    return null;
                IWpfTextView textWiew = GetWpfTextView(vstextView);
                return GetTextDocument(textWiew);
            }
        }

        public IServiceProvider GetVisualStudioServiceProvider()
        {
            return GetVsServiceProvider();
        }

        /// <summary>
        /// Only an exact S_OK counts; any other result, including other success codes, gives null.
        /// </summary>
        public IVsTextBuffer GetVsTextBuffer(IVsTextView vsTextView)
        {
            if (vsTextView == null)
                return null;
            IVsTextLines vsTextLines;
            if (vsTextView.GetBuffer(out vsTextLines) == VSConstants.S_OK)
                return vsTextLines;
            return null;
        }

        /// <summary>
        /// A negative HRESULT from the solution service becomes an InvalidOperationException that
        /// names the path.
        /// </summary>
        public void OpenSolution(string solutionFilePath)
        {
            int res = VsSolution.OpenSolutionFile((UInt32)1, solutionFilePath);
            if (res < 0)
                throw new InvalidOperationException(String.Format("Can not open solution {0}", solutionFilePath));
        }

        /// <summary>
        /// Sends the Build.Cancel command only while a build is in progress; with no DTE, solution
        /// or build object it does nothing.
        /// </summary>
        public void CancelBuildIfNeeded()
        {
            if (DTE == null || DTE.Solution == null || DTE.Solution.SolutionBuild == null)
                return;
            if (DTE.Solution.SolutionBuild.BuildState != vsBuildState.vsBuildStateInProgress)
                return;
            VSCommandsHelper.ExecuteCommand("Build.Cancel");
        }

        /// <summary>
        /// Saves before closing, as CloseActiveSolution(true) does.
        /// </summary>
        public void CloseActiveSolution()
        {
            CloseActiveSolution(true);
        }

        /// <summary>
        /// When saving, all files are saved by command first and the solution is then closed with
        /// the same flag; no open solution means no action.
        /// </summary>
        public void CloseActiveSolution(bool save)
        {
            if (DTE == null || DTE.Solution == null || !DTE.Solution.IsOpen)
                return;
            if (save)
                VSCommandsHelper.ExecuteCommand("File.SaveAll");
            DTE.Solution.Close(save);
        }

        /// <summary>
        /// The out value is always assigned and is empty on failure. The one-element array receives
        /// the path from COM, and success also needs a non-empty result.
        /// </summary>
        public bool SearchProjectsForRelativePath(string filePath, out string absolutePath)
        {
            absolutePath = string.Empty;

            IVsUIShellOpenDocument openDoc = Query<SVsUIShellOpenDocument, IVsUIShellOpenDocument>();
            if (openDoc == null)
                return false;
            string[] pbstrAbsolutePath = new string[] { "" };

            if (openDoc.SearchProjectsForRelativePath((uint)__VSRELPATHSEARCHFLAGS.RPS_UseAllSearchStrategies, filePath, pbstrAbsolutePath) < 0)
                return false;
            absolutePath = pbstrAbsolutePath[0];
            return !string.IsNullOrEmpty(absolutePath);
        }

        /// <summary>
        /// Opens the file in its primary view through DTE; does nothing when DTE is unavailable.
        /// </summary>
        public void ActivateFile(string filePath)
        {
            if (DTE != null)
                DTE.ItemOperations.OpenFile(filePath, EnvDTE.Constants.vsViewKindPrimary);
        }

        public bool OpenCodeFile(string filePath)
        {
            return OpenFile(filePath, OpenFileViewType.Code);
        }

        /// <summary>
        /// A path that does not exist on disk is treated as relative and resolved by searching the
        /// projects; if that fails the method returns false. A document already open in the
        /// requested view has its frame shown, otherwise the document is opened; exceptions are
        /// logged and give false.
        /// </summary>
        public bool OpenFile(string filePath, OpenFileViewType viewType)
        {
            string absPath;
            if (!File.Exists(filePath))
            {
                if (SearchProjectsForRelativePath(filePath, out absPath) == false)
                    return false;
            }
            else
                absPath = filePath;
            try
            {
                IVsUIHierarchy hierarchy = null;
                IVsWindowFrame windowFrame = null;
                uint itemId;
                Guid viewGuid = GetViewGuid(viewType);
                IServiceProvider vsServiceProvider = GetVisualStudioServiceProvider();
                if (VsShellUtilities.IsDocumentOpen(vsServiceProvider, absPath, viewGuid, out hierarchy, out itemId, out windowFrame))
                    windowFrame.Show();
                else
                    VsShellUtilities.OpenDocument(vsServiceProvider, absPath, viewGuid, out hierarchy, out itemId, out windowFrame);
                return true;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns null when the factory import is missing; the view is passed on unchecked.
        /// </summary>
        public IEditorOperations GetEditorOperations(IWpfTextView view)
        {
            IEditorOperationsFactoryService operationsFactoryService = EditorOperationsFactory;
            if (operationsFactoryService == null)
                return null;
            return operationsFactoryService.GetEditorOperations(view);
        }

        public ITextBufferUndoManager GetTextBufferUndoManager(IWpfTextView view)
        {
            if (view == null)
                return null;
            return GetTextBufferUndoManager(view.TextBuffer);
        }

        /// <summary>
        /// Null when either the buffer or the imported undo manager provider is missing.
        /// </summary>
        public ITextBufferUndoManager GetTextBufferUndoManager(ITextBuffer buffer)
        {
            if (buffer == null || UndoManagerProvider == null)
                return null;

            return UndoManagerProvider.GetTextBufferUndoManager(buffer);
        }

        /// <summary>
        /// Disables the shell's modeless windows and parents the WPF dialog to the shell's dialog
        /// owner window before showing it. The finally block turns modeless windows back on even if
        /// ShowDialog throws. Without the shell, the dialog is shown with no owner.
        /// </summary>
        public bool? ShowModal(System.Windows.Window window)
        {
            IVsUIShell uiShell = VsUIShell;

            if (uiShell != null)
                uiShell.EnableModeless(0);

            try
            {
                if (uiShell != null)
                {
                    IntPtr hwndOwner;
                    uiShell.GetDialogOwnerHwnd(out hwndOwner);

                    WindowInteropHelper parent = new WindowInteropHelper(window);
                    parent.Owner = hwndOwner;
                }
                return window.ShowDialog();
            }
            finally
            {
                if (uiShell != null)
                    uiShell.EnableModeless(1);
            }

        }

        /// <summary>
        /// Every exception is swallowed, including the one raised when DTE is null, so an unknown
        /// or unavailable command fails silently.
        /// </summary>
        public void ExecuteCommand(string commandName)
        {
            try
            {
                DTE.ExecuteCommand(commandName);
            }
            catch
            {
            }
        }


        #region Exposed VS Services

        /// <summary>
        /// Each read goes through the service cache, so after the first successful query the same
        /// object is returned.
        /// </summary>
        public DTE2 DTE
        {
            get { return Query<SDTE, DTE2>(); }
        }

        /// <summary>
        /// Creates a new theme helper on each read and passes it the shared managed service
        /// provider.
        /// </summary>
        public String CurrentColorThemeName
        {
            get
            {
                VsThemeHelper themeHelper = new VsThemeHelper();
                ServiceProvider serviceProvider = GetVsServiceProvider();
                return themeHelper.GetCurrentThemeName(serviceProvider);
            }
        }

        public Guid CurrentColorThemeGuid
        {
            get
            {
                VsThemeHelper themeHelper = new VsThemeHelper();
                ServiceProvider serviceProvider = GetVsServiceProvider();
                return themeHelper.GetCurrentThemeGuid(serviceProvider);
            }
        }

        public IVsCmdNameMapping VsCmdNameMapping
        {
            get { return Query<SVsCmdNameMapping, IVsCmdNameMapping>(); }
        }

        public IVsFontAndColorCacheManager VsFontAndColorCacheManager
        {
            get { return Query<SVsFontAndColorCacheManager, IVsFontAndColorCacheManager>(); }
        }

        public IVsFontAndColorStorage VsFontAndColorStorage
        {
            get { return Query<SVsFontAndColorStorage, IVsFontAndColorStorage>(); }
        }

        public IVsHiddenTextManager VsHiddenTextManager
        {
            // Same service as VsTextManager but asked for a different interface, so it is a
            // separate cache entry.
            get { return Query<SVsTextManager, IVsHiddenTextManager>(); }
        }

        public IVsLinkedUndoTransactionManager VsLinkedUndoTransactionManager
        {
            get { return Query<SVsLinkedUndoTransactionManager, IVsLinkedUndoTransactionManager>(); }
        }

        public IVsQueryEditQuerySave2 VsQueryEditQuerySave
        {
            get { return Query<SVsQueryEditQuerySave, IVsQueryEditQuerySave2>(); }
        }

        public IVsRunningDocumentTable VsRunningDocumentTable
        {
            get { return Query<SVsRunningDocumentTable, IVsRunningDocumentTable>(); }
        }

        public IVsSccManager2 VsSccManager
        {
            get { return Query<SVsSccManager, IVsSccManager2>(); }
        }

        public IVsSccToolsOptions VsSccToolsOptions
        {
            get { return Query<SVsSccToolsOptions, IVsSccToolsOptions>(); }
        }

        public IVsDebugger VsShellDebugger
        {
            get { return Query<SVsShellDebugger, IVsDebugger>(); }
        }

        public IVsMonitorSelection VsShellMonitorSelection
        {
            get { return Query<SVsShellMonitorSelection, IVsMonitorSelection>(); }
        }

        public IVsShell VsShell
        {
            get { return Query<SVsShell, IVsShell>(); }
        }

        public IVsSolution2 VsSolution
        {
            get { return Query<SVsSolution, IVsSolution2>(); }
        }

        public IVsSolutionBuildManager2 VsSolutionBuildManager
        {
            get { return Query<SVsSolutionBuildManager, IVsSolutionBuildManager2>(); }
        }

        public IVsTextOut VsTextOut
        {
            get { return Query<SVsTextOut, IVsTextOut>(); }
        }

        public IVsTextManager VsTextManager
        {
            get { return Query<SVsTextManager, IVsTextManager>(); }
        }

        public IVsToolboxClipboardCycler VsToolboxClipboardCycler
        {
            get { return Query<SVsToolbox, IVsToolboxClipboardCycler>(); }
        }

        public IVsTrackProjectDocuments2 VsTrackProjectDocuments
        {
            get { return Query<SVsTrackProjectDocuments, IVsTrackProjectDocuments2>(); }
        }

        public IVsUIShell VsUIShell
        {
            get { return Query<SVsUIShell, IVsUIShell>(); }
        }

        public IVsUIShell2 VsUIShell2
        {
            get { return Query<SVsUIShell, IVsUIShell2>(); }
        }

        public EnvDTE.IVsProfferCommands VsProfferCommands
        {
            // The interface type also serves as the service ID, so both key GUIDs are the same.
            get { return Query<EnvDTE.IVsProfferCommands, EnvDTE.IVsProfferCommands>(); }
        }

        public IVsStatusbar VsStatusbar
        {
            get { return Query<IVsStatusbar, IVsStatusbar>(); }
        }

        public ILocalRegistry3 LocalRegistry
        {
            get { return Query<SLocalRegistry, ILocalRegistry3>(); }
        }

        /// <summary>
        /// Finds the Solution Explorer tool window frame and returns its DocView as the hierarchy
        /// window; a missing frame or a failed property read gives null.
        /// </summary>
        public IVsUIHierarchyWindow VsUIHierarchyWindow
        {
            get
            {
                var windowFrame = WndHelper.FindToolWindowFrame(new Guid(EnvDTE.Constants.vsWindowKindSolutionExplorer));
                if (windowFrame == null)
                    return null;
                object frameObject;
                if (windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out frameObject) < 0)
                    return null;
                return frameObject as IVsUIHierarchyWindow;
            }
        }

        /// <summary>
        /// Reads the same selection element as GetActiveVsWindowFrame, but ignores the call's
        /// result and relies on the cast to give null.
        /// </summary>
        public IVsWindowFrame ActiveWindowFrame
        {
            get
            {
                object windowFrame;
                VsShellMonitorSelection.GetCurrentElementValue((UInt32)__VSSELELEMID.SEID_WindowFrame, out windowFrame);
                return windowFrame as IVsWindowFrame;
            }
        }

        /// <summary>
        /// Converts the active window frame into a DTE Window through the window helper.
        /// </summary>
        public EnvDTE.Window ActiveWindow
        {
            get { return WndHelper.GetWindowFromWindowFrame(ActiveWindowFrame); }
        }

        /// <summary>
        /// Maps the version captured in Start: "14.0" gives VS14 and "15.0" gives VS15. A null or
        /// empty version, such as before Start runs, and any other value, for example "16.0", also
        /// give VS14.
        /// </summary>
        public VisualStudioVersions VSVersion
        {
            get
            {
                if (string.IsNullOrEmpty(dteVersion))
                    return VisualStudioVersions.VS14;
                switch (dteVersion)
                {
                    case "14.0":
                        return VisualStudioVersions.VS14;
                    case "15.0":
                        return VisualStudioVersions.VS15;
                }

                return VisualStudioVersions.VS14;
            }
        }
        #endregion
    }
}
