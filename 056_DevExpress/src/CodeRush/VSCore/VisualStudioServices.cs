using System;
using System.Runtime.InteropServices;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace DevExpress.CodeRush.VSCore {
	/// <summary>
	/// Asks the IDE's service provider (the automation object the manager holds) for a service.
	/// </summary>
	static class VisualStudioServices {
		/// <summary>
		/// Returns the service with the given id as the interface <paramref name="type"/>, or null
		/// when the IDE has no such service.
		/// </summary>
		public static object Query(Type type, Guid serviceGuid) {
			IOleServiceProvider provider = Manager.ApplicationObject as IOleServiceProvider;
			if (provider == null || type == null)
				return null;
			Guid iid = type.GUID;
			IntPtr unknown;
			if (provider.QueryService(ref serviceGuid, ref iid, out unknown) != 0 || unknown == IntPtr.Zero)
				return null;
			try {
				return Marshal.GetObjectForIUnknown(unknown);
			} finally {
				Marshal.Release(unknown);
			}
		}
	}
}
