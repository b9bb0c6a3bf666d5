using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Platform {
	/// <summary>Interface pointers that the IDE hands out with a reference of their own.</summary>
	public static class MarshalEx {
		/// <summary>
		/// The object of an IUnknown pointer; the reference that came with the pointer is released, so the pointer
		/// must not be used afterwards. A null pointer gives null.
		/// </summary>
		public static object GetObjectForIUnknownAndRelease(this IntPtr unknown) {
			if (unknown == IntPtr.Zero)
				return null;
			try {
				return Marshal.GetObjectForIUnknown(unknown);
			}
			finally {
				Marshal.Release(unknown);
			}
		}
		/// <summary>As GetObjectForIUnknownAndRelease; null when the object is no <typeparamref name="T"/>.</summary>
		public static T GetObjectForIUnknownAndRelease<T>(this IntPtr unknown) where T : class {
			return GetObjectForIUnknownAndRelease(unknown) as T;
		}
	}
}
