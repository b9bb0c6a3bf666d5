using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Diagnostics.Internal;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace DevExpress.ZenmeRix.Interop {
	/// <summary>
	/// The IDE's services, asked for through the service provider that the package hands to Start
	/// (the one the shell sites it with). A service is asked for once per service and interface id
	/// and kept until Stop; a service the IDE doesn't have comes back as null and is asked for
	/// again on the next read.
	/// </summary>
	public static class VisualStudioServices {
		static IOleServiceProvider m_ServiceProvider;
		static readonly Dictionary<KeyValuePair<Guid, Guid>, object> m_Cache = new Dictionary<KeyValuePair<Guid, Guid>, object>();

		public static void Start(IOleServiceProvider serviceProvider) {
			lock (m_Cache) {
				m_ServiceProvider = serviceProvider;
				m_Cache.Clear();
			}
		}
		public static void Stop() {
			lock (m_Cache) {
				m_ServiceProvider = null;
				m_Cache.Clear();
			}
		}

		public static IOleServiceProvider ServiceProvider {
			get { return m_ServiceProvider; }
		}

		/// <summary>
		/// Returns the service <paramref name="serviceId"/> through the interface
		/// <paramref name="interfaceId"/>, or null when the IDE refuses it.
		/// </summary>
		public static object Query(Guid serviceId, Guid interfaceId) {
			lock (m_Cache) {
				if (m_ServiceProvider == null)
					throw new InvalidOperationException("Cannot query for service because VisualStudioServices does not have an IOleServiceProvider registered.");
				KeyValuePair<Guid, Guid> key = new KeyValuePair<Guid, Guid>(serviceId, interfaceId);
				object service;
				if (m_Cache.TryGetValue(key, out service))
					return service;
				IntPtr unknown;
				int hr = m_ServiceProvider.QueryService(ref serviceId, ref interfaceId, out unknown);
				if (hr < 0 || unknown == IntPtr.Zero) {
					Log.SendError(String.Format("Error 0x{0:x8} returned when querying for service {1:B} with interface {2:B}.", hr, serviceId, interfaceId));
					return null;
				}
				service = MarshalEx.GetObjectForIUnknownAndRelease(unknown);
				if (service != null)
					m_Cache.Add(key, service);
				return service;
			}
		}
		/// <summary>
		/// Returns the service <paramref name="serviceId"/> through the interface <paramref name="type"/>.
		/// </summary>
		public static object Query(Type type, Guid serviceId) {
			return Query(serviceId, type.GUID);
		}
		public static TInterface Query<TInterface>(Guid serviceId) where TInterface : class {
			return Query(serviceId, typeof(TInterface).GUID) as TInterface;
		}
		/// <summary>
		/// <typeparamref name="TService"/> gives the service id, <typeparamref name="TInterface"/>
		/// the interface it is asked for through.
		/// </summary>
		public static TInterface Query<TService, TInterface>() where TInterface : class {
			return Query(typeof(TService).GUID, typeof(TInterface).GUID) as TInterface;
		}
		public static IVsLanguageInfo QueryLanguageService(Guid languageServiceId) {
			return Query<IVsLanguageInfo>(languageServiceId);
		}

		public static DTE Env_DTE {
			get { return Query<SDTE, DTE>(); }
		}
		public static ILocalRegistry LocalRegistry {
			get { return Query<SLocalRegistry, ILocalRegistry>(); }
		}
		public static IVsCmdNameMapping VsCmdNameMapping {
			get { return Query<SVsCmdNameMapping, IVsCmdNameMapping>(); }
		}
		public static IVsFilterKeys2 VsFilterKeys2 {
			get { return Query<SVsFilterKeys, IVsFilterKeys2>(); }
		}
		public static IVsFontAndColorStorage VsFontAndColorStorage {
			get { return Query<SVsFontAndColorStorage, IVsFontAndColorStorage>(); }
		}
		/// <summary>The text manager's service, through its hidden-text interface.</summary>
		public static IVsHiddenTextManager VsHiddenTextManager {
			get { return Query<SVsTextManager, IVsHiddenTextManager>(); }
		}
		public static IVsLinkedUndoTransactionManager VsLinkedUndoTransactionManager {
			get { return Query<SVsLinkedUndoTransactionManager, IVsLinkedUndoTransactionManager>(); }
		}
		public static IVsProfferCommands4 VsProfferCommands {
			get { return Query<SVsProfferCommands, IVsProfferCommands4>(); }
		}
		public static IVsQueryEditQuerySave2 VsQueryEditQuerySave {
			get { return Query<SVsQueryEditQuerySave, IVsQueryEditQuerySave2>(); }
		}
		public static IVsRegisterPriorityCommandTarget VsRegisterPriorityCommandTarget {
			get { return Query<SVsRegisterPriorityCommandTarget, IVsRegisterPriorityCommandTarget>(); }
		}
		public static IVsRunningDocumentTable VsRunningDocumentTable {
			get { return Query<SVsRunningDocumentTable, IVsRunningDocumentTable>(); }
		}
		public static IVsSccManager2 VsSccManager {
			get { return Query<SVsSccManager, IVsSccManager2>(); }
		}
		public static IVsSccToolsOptions VsSccToolsOptions {
			get { return Query<SVsSccToolsOptions, IVsSccToolsOptions>(); }
		}
		public static IVsDebugger VsShellDebugger {
			get { return Query<SVsShellDebugger, IVsDebugger>(); }
		}
		public static IVsMonitorSelection VsShellMonitorSelection {
			get { return Query<SVsShellMonitorSelection, IVsMonitorSelection>(); }
		}
		public static IVsSolution VsSolution {
			get { return Query<SVsSolution, IVsSolution>(); }
		}
		public static IVsSolutionBuildManager2 VsSolutionBuildManager {
			get { return Query<SVsSolutionBuildManager, IVsSolutionBuildManager2>(); }
		}
		public static IVsStatusbar VsStatusbar {
			get { return Query<SVsStatusbar, IVsStatusbar>(); }
		}
		public static IVsTextManager VsTextManager {
			get { return Query<SVsTextManager, IVsTextManager>(); }
		}
		public static IVsTextManager2 VsTextManager2 {
			get { return Query<SVsTextManager, IVsTextManager2>(); }
		}
		public static IVsTextOut VsTextOut {
			get { return Query<SVsTextOut, IVsTextOut>(); }
		}
		/// <summary>The toolbox's service, through its clipboard-ring interface.</summary>
		public static IVsToolboxClipboardCycler VsToolboxClipboardCycler {
			get { return Query<SVsToolbox, IVsToolboxClipboardCycler>(); }
		}
		public static IVsTrackProjectDocuments2 VsTrackProjectDocuments {
			get { return Query<SVsTrackProjectDocuments, IVsTrackProjectDocuments2>(); }
		}
		public static IVsUIShell VsUIShell {
			get { return Query<SVsUIShell, IVsUIShell>(); }
		}
	}
}
