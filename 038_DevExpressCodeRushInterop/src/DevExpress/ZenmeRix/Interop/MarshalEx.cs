using System;
using System.Runtime.InteropServices;

namespace DevExpress.ZenmeRix.Interop {
	/// <summary>
	/// Marshalling steps the IDE calls need: interface pointers that carry a reference of their own,
	/// and structures in task memory.
	/// </summary>
	public static class MarshalEx {
		/// <summary>
		/// Wraps the IUnknown pointer and releases the reference that came with it, so the pointer
		/// must not be used afterwards. A null pointer gives null.
		/// </summary>
		public static object GetObjectForIUnknownAndRelease(IntPtr unknown) {
			if (unknown == IntPtr.Zero)
				return null;
			try {
				return Marshal.GetObjectForIUnknown(unknown);
			}
			finally {
				Marshal.Release(unknown);
			}
		}
		/// <summary>
		/// As GetObjectForIUnknownAndRelease; null when the object is no <typeparamref name="T"/>.
		/// </summary>
		public static T GetObjectForIUnknownAndRelease<T>(IntPtr unknown) where T : class {
			return GetObjectForIUnknownAndRelease(unknown) as T;
		}
		public static T PtrToStructure<T>(IntPtr pointer) where T : struct {
			return (T)Marshal.PtrToStructure(pointer, typeof(T));
		}
		/// <summary>
		/// Task memory the size of <typeparamref name="T"/>, freed when the returned pointer is disposed.
		/// </summary>
		public static SmartPtr SmartAllocCoTaskMem<T>() where T : struct {
			return new SmartPtr(Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(T))));
		}
	}
}
