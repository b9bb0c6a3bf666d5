/*
 * Wraps the mscoree strong-name API to get an assembly file's public key token as a managed byte
 * array. The managed overload validates the path, calls the native export and copies the returned
 * buffer. A finally block then hands the buffer to StrongNameFreeBuffer.
 */
using DevExpress.ZenmeRix.Win32;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
namespace DevExpress.ZenmeRix.MetaData.Interop
{
	internal static class NativeMethods
	{
		private const string MSCOREE = "mscoree.dll";
		[DllImport("mscoree.dll", EntryPoint = "StrongNameTokenFromAssembly")]
		public static extern int StrongNameTokenFromAssembly([MarshalAs(UnmanagedType.LPWStr)] string wszFilePath, out IntPtr ppbStrongNameToken, out uint pcbStrongNameToken);
		[DllImport("mscoree.dll", EntryPoint = "StrongNameFreeBuffer")]
		private static extern void StrongNameFreeBuffer(IntPtr pbMemory);
		public static byte[] StrongNameTokenFromAssembly(string wszFilePath)
		{
			if (wszFilePath == null)
			{
				throw new ArgumentNullException("wszFilePath");
			}
			if (wszFilePath.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty string.", "wszFilePath");
			}
			// Missing files are reported as FileNotFoundException before the native call.
			if (!File.Exists(wszFilePath))
			{
				throw new FileNotFoundException("File not found", wszFilePath);
			}
			IntPtr source;
			uint num;
			// A failed HRESULT returns null instead of throwing, so null covers both failure and
			// an empty token.
			if (HResult.Failed(NativeMethods.StrongNameTokenFromAssembly(wszFilePath, out source, out num)))
			{
				return null;
			}
			try
			{
				if (num > 0U)
				{
					byte[] array = new byte[num];
					// The bytes are copied into managed memory before the finally block frees the
					// native buffer.
					Marshal.Copy(source, array, 0, array.Length);
					return array;
				}
			}
			finally
			{
				if (source != IntPtr.Zero)
				{
					NativeMethods.StrongNameFreeBuffer(source);
				}
			}
			return null;
		}
	}
}
