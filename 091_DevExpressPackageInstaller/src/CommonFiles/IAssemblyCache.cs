/*
 * Declares a COM interface imported by its IID, through which callers query, install and uninstall
 * assemblies and create cache items and scavengers, with every call returning a raw status code.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace DevExpress.Package.Installer.CommonFiles {
	/// <summary>
	/// Methods must stay in this order, since COM binds them by position in the native vtable after
	/// IUnknown.
	/// </summary>
	[ComImport, Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IAssemblyCache {
		[PreserveSig]
		int UninstallAssembly(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName, IntPtr pvReserved, out uint pulDisposition);
		[PreserveSig]
		int QueryAssemblyInfo(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName, ref FusionInstall.ASSEMBLY_INFO assemblyInfo);
		[PreserveSig]
		int CreateAssemblyCacheItem(uint dwFlags, IntPtr pvReserved, out IntPtr ppAsmItem, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName);
		[PreserveSig]
		int CreateAssemblyScavenger(out object ppAsmScavenger);
		[PreserveSig]
		int InstallAssembly(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszManifestFilePath, IntPtr pvReserved);
	}
}
