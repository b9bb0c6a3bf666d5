/*
 * Holds one process-wide OLE service provider and resolves Visual Studio services through it as
 * typed managed interfaces. SetUp must run before GetService. After TearDown, lookups log an error
 * and return null. Every failure path returns null rather than throwing, so callers must check the
 * result.
 */
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.OLE.Interop;
using System;
using System.Runtime.InteropServices;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using InteropLog = DevExpress.CodeRush.Diagnostics.Interop.Log;

namespace DevExpress.CodeRush.Shell {
	public static class Services {
		private static IServiceProvider g_ServiceProvider;

		/// <summary>
		/// Both GUIDs come from Type.GUID, so TService and TInterface must be interop types whose
		/// GUIDs match the service and interface being requested.
		/// </summary>
		private static TInterface QueryService<TService, TInterface>()
			where TService : class
			where TInterface : class {
			if (g_ServiceProvider == null) {
				InteropLog.SendErrorWithStackTrace("Cannot query for service '{0}' because IOleServiceProvider is not set.", typeof(TService).FullName);
				return null;
			}
			Guid serviceGuid = typeof(TService).GUID;
			Guid interfaceGuid = typeof(TInterface).GUID;
			IntPtr ptr;
			int err = g_ServiceProvider.QueryService(ref serviceGuid, ref interfaceGuid, out ptr);
			if (HResult.Failed(err)) {
				InteropLog.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IOleServiceProvider.QueryService( {1}, {2} ).", err, typeof(TService), typeof(TInterface));
				return null;
			}
			if(ptr == IntPtr.Zero) {
				InteropLog.SendErrorWithStackTrace("Nil pointer returned from IOleServiceProvider.QueryService( {0}, {1} ).", typeof(TService), typeof(TInterface));
				return null;
			}
			// The runtime wrapper keeps its own reference, so the pointer from QueryService is
			// released in finally even if wrapping fails. An object that does not implement
			// TInterface gives null.
			try {
				return Marshal.GetObjectForIUnknown(ptr) as TInterface;
			}
			finally {
				Marshal.Release(ptr);
			}
		}
		/// <summary>
		/// Rejecting null here surfaces a missing provider at setup instead of as logged nulls on
		/// later lookups.
		/// </summary>
		public static void SetUp(IServiceProvider serviceProvider) {
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			g_ServiceProvider = serviceProvider;
		}
		public static void TearDown() {
			g_ServiceProvider = null;
		}

		public static TInterface GetService<TService, TInterface>()
			where TService : class
			where TInterface : class {
			return QueryService<TService, TInterface>();
		}
	}
}
