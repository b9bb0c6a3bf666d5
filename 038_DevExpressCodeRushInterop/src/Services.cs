/*
 * Gives the add-in typed access to Visual Studio shell services through the OLE service provider
 * exposed by the DTE automation object. Start stores the DTE and its IServiceProvider view, and
 * every service request then goes through QueryService, which turns the returned raw interface
 * pointer into a managed wrapper and releases the extra COM reference. Each typed property queries
 * its service on first use and caches the result in a static field. A null result is not
 * remembered, so the next access queries again. Stop clears the DTE, the provider and every cache,
 * after which the accessors throw ObjectDisposedException until Start runs again.
 */
using System;
using System.Runtime.InteropServices;

using DevExpress.CodeRush.Diagnostics.Internal;
using DevExpress.CodeRush.Interop;
using DevExpress.ZenmeRix;
using EnvDTE;

namespace DevExpress.CodeRush.Interop {
    // Inside the namespace, so the part's own interop types win over the SDK's of the same name.
    using DevExpress.CodeRush.Interop.OLE;
    using DevExpress.CodeRush.Interop.VSIP;
    using Guids = DevExpress.CodeRush.Interop.VSIP.Guids;
    // The SDK's text manager: VSIP.IVsTextManager declares only the slots up to GetUserPreferences.
    using IVsTextManager = Microsoft.VisualStudio.TextManager.Interop.IVsTextManager;

    /// <summary>
    /// All state is static, so one provider and one set of cached services serve the whole process.
    /// A second Start replaces the DTE and provider but keeps any services already cached, apart
    /// from the text-out service it fetches again.
    /// </summary>
    public sealed class Services {
        private Services() {
        }

        /// <summary>
        /// Lists the GUIDs of the language services the text manager reports, using the SDK
        /// interface's EnumLanguageServices. A failed HRESULT or a null enumerator is logged and
        /// yields an empty array rather than an exception, so callers can loop over the result
        /// without checks. The array is sized from GetCount and filled by a single Next call for
        /// that many items: a count of 5 allocates five slots and asks Next for five.
        /// </summary>
        public Guid[] GetAllLanguageServiceIds() {
            Microsoft.VisualStudio.TextManager.Interop.IVsEnumGUID enumGUID;
            // VsTextManager is fetched lazily here, so this throws ObjectDisposedException rather
            // than returning an empty array if Start has not run or Stop has.
            int hr = VsTextManager.EnumLanguageServices(out enumGUID);
            if (Win32.HResult.Failed(hr)) {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextManager.EnumLanguageServices().", hr);
                return new Guid[0];
            }
            if (enumGUID == null) {
                Log.SendWarningWithStackTrace("NULL returned from IVsTextManager.EnumLanguageServices().");
                return new Guid[0];
            }
            uint count;
            hr = enumGUID.GetCount(out count);
            if (Win32.HResult.Failed(hr)) {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsEnumGUID.GetCount().", hr);
                return new Guid[0];
            }
            if (count < 0) {
                Log.SendWarningWithStackTrace("Invalid count ({0}) returned from IVsEnumGUID.GetCount().", count);
                return new Guid[0];
            }
            Guid[] guids = new Guid[count];
            uint fetchedCount;
            hr = enumGUID.Next(count, guids, out fetchedCount);
            if (Win32.HResult.Failed(hr)) {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsEnumGUID.Next().", hr);
                return new Guid[0];
            }
            return guids;
        }

        /// <summary>
        /// Asks the host provider for the service identified by serviceId through the interface
        /// interfaceId, and returns a runtime callable wrapper for the pointer it gets back. A
        /// missing provider throws ObjectDisposedException. A failed HRESULT or a null pointer is
        /// logged with both GUIDs and returns null, so callers must treat null as a lookup failure.
        /// </summary>
        public static object QueryService(Guid serviceId, Guid interfaceId) {
            if (m_ServiceProvider == null)
                throw new ObjectDisposedException("OleServiceProvider");
            IntPtr outPointer;
            int hr = m_ServiceProvider.QueryService(ref serviceId, ref interfaceId, out outPointer);
            if (Win32.HResult.Failed(hr)) {
                // The b format writes each GUID in its braced form.
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IOleServiceProvider.QueryService(guidService = {1:b}, riid = {2:b})", hr, serviceId, interfaceId);
                return null;
            }
            if (outPointer == IntPtr.Zero) {
                Log.SendErrorWithStackTrace("Null service returned from IOleServiceProvider.QueryService(guidService = {0:b}, riid = {1:b})", serviceId, interfaceId);
                return null;
            }
            // GetObjectForIUnknown takes its own reference for the wrapper, so the reference
            // QueryService handed out must be released here. The finally block does so even if
            // wrapping throws, which leaves the wrapper as the only owner.
            try {
                return Marshal.GetObjectForIUnknown(outPointer);
            }
            finally {
                Marshal.Release(outPointer);
            }
        }

        /// <summary>
        /// Requests IUnknown and returns the wrapper untyped. Callers cast it, and a cast on a COM
        /// wrapper performs the QueryInterface for the interface they need.
        /// </summary>
        public static object QueryService(Guid serviceId) {
            return QueryService(serviceId, OLE.Guids.IID_IUnknown);
        }

        /// <summary>
        /// Treats the language service GUID as a service ID and asks for IVsLanguageInfo. The as
        /// cast yields null both when the query fails and when the wrapper does not support this
        /// interop IVsLanguageInfo type.
        /// </summary>
        public static IVsLanguageInfo QueryLanguageService(Guid languageServiceId) {
            return QueryService(languageServiceId, Guids.IID_IVsLanguageInfo) as IVsLanguageInfo;
        }

        /// <summary>
        /// Makes the same request but skips the cast, so the caller gets the raw wrapper even when
        /// it does not match the IVsLanguageInfo declaration used here.
        /// </summary>
        public static object QueryLanguageServiceObj(Guid languageServiceId) {
            return QueryService(languageServiceId, Guids.IID_IVsLanguageInfo);
        }

        /// <summary>
        /// Must run before any other member. It records the DTE and takes its OLE IServiceProvider
        /// view with an as cast, which succeeds only when the DTE object also implements that
        /// interop interface.
        /// </summary>
        public static void Start(DTE dte) {
            _ApplicationObject = dte;
            m_ServiceProvider = dte as OLE.IServiceProvider;
            // Only logs on failure. The provider stays null, so the QueryService call below throws
            // ObjectDisposedException.
            if (m_ServiceProvider == null)
                Log.SendError("Could not get service provider!");
            // The text-out service is fetched eagerly here, unlike the others, which wait for
            // first access. A null result here is fetched again by the VsTextOut property.
            _VsTextOut = QueryService(Guids.SID_SVsTextOut, Guids.IID_IVsTextOut) as IVsTextOut;
        }

        /// <summary>
        /// Drops every reference without calling Marshal.ReleaseComObject, so the COM objects are
        /// released when their wrappers are collected. The fields cleared here must match the
        /// Fields region: a cache left out would survive Stop and hand out a service from the
        /// previous session.
        /// </summary>
        public static void Stop() {
            Log.Send("Internal services: Stopping");
            _ApplicationObject = null;
            m_ServiceProvider = null;
            _LocalRegistry = null;
            _UIHostCommandDispatcher = null;
            _UIHostLocale = null;
            _VsCmdNameMapping = null;
            _VsExtensibility = null;
            _VsFileChangeEx = null;
            _VsFontAndColorStorage = null;
            _VsHelp = null;
            _VsHiddenTextManager = null;
            _VsLinkedUndoTransactionManager = null;
            _VsRunningDocumentTable = null;
            _VsShell = null;
            _VsShellDebugger = null;
            _VsShellMonitorSelection = null;
            _VsSolution = null;
            _VsSolutionBuildManager = null;
            _VsStatusbar = null;
            _VsTextManager = null;
            _VsTextOut = null;
            _VsToolbox = null;
            _VsToolboxActiveXDataProvider = null;
            _VsToolboxClipboardCycler = null;
            _VsTrackProjectDocuments = null;
            _VsUIShell = null;
            _VsUIShellOpenDocument = null;
        }

        /// <summary>
        /// Throws ObjectDisposedException instead of returning null before Start or after Stop, so
        /// misuse surfaces at the call site.
        /// </summary>
        public static DTE ApplicationObject {
            get {
                if (_ApplicationObject == null)
                    throw new ObjectDisposedException("ApplicationObject");
                return _ApplicationObject;
            }
        }

        /// <summary>
        /// Uses the same guard as ApplicationObject. The object is the DTE itself, viewed as
        /// IServiceProvider.
        /// </summary>
        public static OLE.IServiceProvider OleServiceProvider {
            get {
                if (m_ServiceProvider == null)
                    throw new ObjectDisposedException("OleServiceProvider");
                return m_ServiceProvider;
            }
        }

        /// <summary>
        /// Every lazy property below follows one pattern: a null field triggers QueryService with
        /// the service's SID and an interface IID, then an as cast to the property type. A failed
        /// lookup leaves the field null, so each later read queries the host again until one
        /// succeeds.
        /// </summary>
        public static ILocalRegistry3 LocalRegistry
        {
            get
            {
                if (_LocalRegistry == null)
                    _LocalRegistry = QueryService(Guids.SID_SLocalRegistry, Guids.IID_ILocalRegistry) as ILocalRegistry3;
                return _LocalRegistry;
            }
        }

        public static IOleCommandTarget UIHostCommandDispatcher
        {
            get
            {
                if (_UIHostCommandDispatcher == null)
                    _UIHostCommandDispatcher = QueryService(Guids.SID_SUIHostCommandDispatcher, OLE.Guids.IID_IOleCommandTarget) as IOleCommandTarget;
                return _UIHostCommandDispatcher;
            }
        }

        public static IUIHostLocale2 UIHostLocale
        {
            get
            {
                if (_UIHostLocale == null)
                    _UIHostLocale = QueryService(Guids.SID_SUIHostLocale, Guids.IID_IUIHostLocale2) as IUIHostLocale2;
                return _UIHostLocale;
            }
        }

        public static IVsCmdNameMapping VsCmdNameMapping
        {
            get
            {
                if (_VsCmdNameMapping == null)
                    _VsCmdNameMapping = QueryService(Guids.SID_SVsCmdNameMapping, Guids.IID_IVsCmdNameMapping) as IVsCmdNameMapping;
                return _VsCmdNameMapping;
            }
        }

        /// <summary>
        /// global:: names the EnvDTE type explicitly, independent of which namespaces the usings
        /// bring in.
        /// </summary>
        public static global::EnvDTE.IVsExtensibility VsExtensibility
        {
            get
            {
                if (_VsExtensibility == null)
                    _VsExtensibility = QueryService(Guids.SID_SVsExtensibility, Guids.IID_IVsExtensibility) as global::EnvDTE.IVsExtensibility;
                return _VsExtensibility;
            }
        }

        public static IVsFileChangeEx VsFileChangeEx
        {
            get
            {
                if (_VsFileChangeEx == null)
                    _VsFileChangeEx = QueryService(Guids.SID_SVsFileChangeEx, Guids.IID_IVsFileChangeEx) as IVsFileChangeEx;
                return _VsFileChangeEx;
            }
        }

        public static IVsFontAndColorStorage VsFontAndColorStorage
        {
            get
            {
                if (_VsFontAndColorStorage == null)
                    _VsFontAndColorStorage = QueryService(Guids.SID_SVsFontAndColorStorage, Guids.IID_IVsFontAndColorStorage) as IVsFontAndColorStorage;
                return _VsFontAndColorStorage;
            }
        }

        public static IVsHelp VsHelp
        {
            get
            {
                if (_VsHelp == null)
                    _VsHelp = QueryService(Guids.SID_SVsHelp, Guids.IID_IVsHelp) as IVsHelp;
                return _VsHelp;
            }
        }

        public static IVsHiddenTextManager VsHiddenTextManager
        {
            get
            {
                // Asks the same service ID that VsTextManager uses, but for a different interface
                // on that service.
                if (_VsHiddenTextManager == null)
                    _VsHiddenTextManager = QueryService(Guids.SID_SVsTextManager, Guids.IID_IVsHiddenTextManager) as IVsHiddenTextManager;
                return _VsHiddenTextManager;
            }
        }

        public static IVsLinkedUndoTransactionManager VsLinkedUndoTransactionManager
        {
            get
            {
                if (_VsLinkedUndoTransactionManager == null)
                    _VsLinkedUndoTransactionManager = QueryService(Guids.SID_SVsLinkedUndoTransactionManager, Guids.IID_IVsLinkedUndoTransactionManager) as IVsLinkedUndoTransactionManager;
                return _VsLinkedUndoTransactionManager;
            }
        }

        public static IVsRunningDocumentTable VsRunningDocumentTable
        {
            get
            {
                if (_VsRunningDocumentTable == null)
                    _VsRunningDocumentTable = QueryService(Guids.SID_SVsRunningDocumentTable, Guids.IID_IVsRunningDocumentTable) as IVsRunningDocumentTable;
                return _VsRunningDocumentTable;
            }
        }

        public static IVsShell VsShell
        {
            get
            {
                if (_VsShell == null)
                    _VsShell = QueryService(Guids.SID_SVsShell, Guids.IID_IVsShell) as IVsShell;
                return _VsShell;
            }
        }

        public static IVsDebugger VsShellDebugger
        {
            get
            {
                if (_VsShellDebugger == null)
                    _VsShellDebugger = QueryService(Guids.SID_SVsShellDebugger, Guids.IID_IVsDebugger) as IVsDebugger;
                return _VsShellDebugger;
            }
        }
        public static IVsMonitorSelection VsShellMonitorSelection
        {
            get
            {
                if (_VsShellMonitorSelection == null)
                    _VsShellMonitorSelection = QueryService(Guids.SID_SVsShellMonitorSelection, Guids.IID_IVsMonitorSelection) as IVsMonitorSelection;
                return _VsShellMonitorSelection;
            }
        }

        public static IVsSolution2 VsSolution
        {
            get
            {
                // Requests IID_IVsSolution but casts to IVsSolution2. The cast on a COM wrapper
                // issues its own QueryInterface, so the property is null if the service lacks
                // IVsSolution2 even though the query itself succeeded.
                if (_VsSolution == null)
                    _VsSolution = QueryService(Guids.SID_SVsSolution, Guids.IID_IVsSolution) as IVsSolution2;
                return _VsSolution;
            }
        }

        public static IVsSolutionBuildManager2 VsSolutionBuildManager
        {
            get
            {
                // Follows the same split as VsSolution: the query asks for the base interface and
                // the cast requires the 2 version.
                if (_VsSolutionBuildManager == null)
                    _VsSolutionBuildManager = QueryService(Guids.SID_SVsSolutionBuildManager, Guids.IID_IVsSolutionBuildManager) as IVsSolutionBuildManager2;
                return _VsSolutionBuildManager;
            }
        }

        public static IVsStatusbar VsStatusbar
        {
            get
            {
                if (_VsStatusbar == null)
                    _VsStatusbar = QueryService(Guids.SID_SVsStatusbar, Guids.IID_IVsStatusbar) as IVsStatusbar;
                return _VsStatusbar;
            }
        }

        /// <summary>
        /// Typed as the SDK interface through the alias above, which is what gives
        /// GetAllLanguageServiceIds access to EnumLanguageServices.
        /// </summary>
        public static IVsTextManager VsTextManager
        {
            get
            {
                if (_VsTextManager == null)
                    _VsTextManager = QueryService(Guids.SID_SVsTextManager, Guids.IID_IVsTextManager) as IVsTextManager;
                return _VsTextManager;
            }
        }

        public static IVsTextOut VsTextOut
        {
            get
            {
                // Start normally fills this field. This branch retries when that eager fetch
                // returned null.
                if (_VsTextOut == null)
                    _VsTextOut = QueryService(Guids.SID_SVsTextOut, Guids.IID_IVsTextOut) as IVsTextOut;
                return _VsTextOut;
            }
        }

        public static IVsToolbox2 VsToolbox
        {
            get
            {
                // The query asks for the base toolbox interface, and the cast then requires
                // IVsToolbox2, as with VsSolution.
                if (_VsToolbox == null)
                    _VsToolbox = QueryService(Guids.SID_SVsToolbox, Guids.IID_IVsToolbox) as IVsToolbox2;
                return _VsToolbox;
            }
        }

        public static IVsToolboxDataProvider VsToolboxActiveXDataProvider
        {
            get
            {
                if (_VsToolboxActiveXDataProvider == null)
                    _VsToolboxActiveXDataProvider = QueryService(Guids.SID_SVsToolboxActiveXDataProvider, Guids.IID_IVsToolboxDataProvider) as IVsToolboxDataProvider;
                return _VsToolboxActiveXDataProvider;
            }
        }

        public static IVsToolboxClipboardCycler VsToolboxClipboardCycler
        {
            get
            {
                // Queries the toolbox service ID, the one VsToolbox uses, for its
                // clipboard-cycling interface.
                if (_VsToolboxClipboardCycler == null)
                    _VsToolboxClipboardCycler = QueryService(Guids.SID_SVsToolbox, Guids.IID_IVsToolboxClipboardCycler) as IVsToolboxClipboardCycler;
                return _VsToolboxClipboardCycler;
            }
        }

        public static IVsTrackProjectDocuments2 VsTrackProjectDocuments
        {
            get
            {
                if (_VsTrackProjectDocuments == null)
                    _VsTrackProjectDocuments = QueryService(Guids.SID_SVsTrackProjectDocuments, Guids.IID_IVsTrackProjectDocuments2) as IVsTrackProjectDocuments2;
                return _VsTrackProjectDocuments;
            }
        }

        public static IVsUIShell VsUIShell
        {
            get
            {
                if (_VsUIShell == null)
                    _VsUIShell = QueryService(Guids.SID_SVsUIShell, Guids.IID_IVsUIShell) as IVsUIShell;
                return _VsUIShell;
            }
        }

        public static IVsUIShellOpenDocument VsUIShellOpenDocument
        {
            get
            {
                if (_VsUIShellOpenDocument == null)
                    _VsUIShellOpenDocument = QueryService(Guids.SID_SVsUIShellOpenDocument, Guids.IID_IVsUIShellOpenDocument) as IVsUIShellOpenDocument;
                return _VsUIShellOpenDocument;
            }
        }

        #region Fields
        /// <summary>
        /// Null until Start assigns it and again after Stop. The guarded properties read null as
        /// not started.
        /// </summary>
        private static DTE _ApplicationObject = null;
        /// <summary>
        /// QueryService reads this field directly rather than through OleServiceProvider, and
        /// repeats the same null check itself.
        /// </summary>
        private static OLE.IServiceProvider m_ServiceProvider = null;
        /// <summary>
        /// Each remaining field is a per-service cache. Null means not yet fetched, last fetch
        /// failed, or cleared by Stop, and the matching property refills it on demand.
        /// </summary>
        private static ILocalRegistry3 _LocalRegistry = null;
        private static IOleCommandTarget _UIHostCommandDispatcher = null;
        private static IUIHostLocale2 _UIHostLocale = null;
        private static IVsCmdNameMapping _VsCmdNameMapping = null;
        private static global::EnvDTE.IVsExtensibility _VsExtensibility = null;
        private static IVsFileChangeEx _VsFileChangeEx = null;
        private static IVsFontAndColorStorage _VsFontAndColorStorage = null;
        private static IVsHelp _VsHelp = null;
        private static IVsHiddenTextManager _VsHiddenTextManager = null;
        private static IVsLinkedUndoTransactionManager _VsLinkedUndoTransactionManager = null;
        private static IVsRunningDocumentTable _VsRunningDocumentTable = null;
        private static IVsShell _VsShell = null;
        private static IVsMonitorSelection _VsShellMonitorSelection = null;
        private static IVsDebugger _VsShellDebugger = null;
        private static IVsSolution2 _VsSolution = null;
        private static IVsSolutionBuildManager2 _VsSolutionBuildManager = null;
        private static IVsStatusbar _VsStatusbar = null;
        private static IVsTextManager _VsTextManager = null;
        private static IVsTextOut _VsTextOut = null;
        private static IVsToolbox2 _VsToolbox = null;
        private static IVsToolboxDataProvider _VsToolboxActiveXDataProvider = null;
        private static IVsToolboxClipboardCycler _VsToolboxClipboardCycler = null;
        private static IVsTrackProjectDocuments2 _VsTrackProjectDocuments = null;
        private static IVsUIShell _VsUIShell = null;
        private static IVsUIShellOpenDocument _VsUIShellOpenDocument = null;
        #endregion //Fields
    }
}
