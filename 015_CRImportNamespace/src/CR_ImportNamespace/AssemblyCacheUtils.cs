/*
 * Asks the Windows global assembly cache, through COM interop with fusion.dll, whether a given
 * assembly name can be found there. The private struct mirrors the native assembly info record,
 * and the private interface maps the native cache object's methods. CheckAssemblyInGAC creates the
 * cache object, runs one query on it and turns the result code into a boolean.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CR_ImportNamespace
{
    public static class AssemblyCacheUtils
    {
        /// <summary>
        /// The field order and sizes must match the native record, because the struct is passed by
        /// reference straight into the native query.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct AssemblyInfo
        {
            public int cbAssemblyInfo;

            public int assemblyFlags;

            public long assemblySizeInKB;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string currentAssemblyPath;

            public int cchBuf;
        }

        /// <summary>
        /// COM calls these methods by their slot position, so their declared order must stay as it
        /// is even though only one of them is used.
        /// </summary>
        [Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [ComImport]
        private interface IAssemblyCache
        {
            [PreserveSig]
            int UninstallAssembly(int dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName,
                IntPtr pReserved, out uint pulDisposition);

            /// <summary>
            /// With PreserveSig the raw result code comes back unchanged; it is typed as IntPtr
            /// here, and zero means success.
            /// </summary>
            [PreserveSig]
            IntPtr QueryAssemblyInfo(int dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName,
                ref AssemblyInfo assemblyInfo);

            [PreserveSig]
            int CreateAssemblyCacheItem(int dwFlags, IntPtr pvReserved, out IntPtr ppAsmItem, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName);

            [PreserveSig]
            int CreateAssemblyScavenger([MarshalAs(UnmanagedType.IUnknown)] out object ppAsmScavenger);

            [PreserveSig]
            int InstallAssembly(int dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszManifestFilePath, IntPtr pReserved);
        }

        /// <summary>
        /// Check whether an assembly with the give name (can be a partial name) exists in the GAC.
        /// </summary>
        /// <param name="assemblyName">The name of the assembly to search for. This name can be a partial name.</param>
        /// <returns>True if such an assembly exists or False if it doesn't exist.</returns>
        public static bool CheckAssemblyInGAC(string assemblyName)
        {
            AssemblyInfo info = new AssemblyInfo();
            // cchBuf is counted in characters, so the path string is filled with 512 null
            // characters to give the native side a buffer of that length.
            info.cchBuf = 512;
            info.currentAssemblyPath = new String('\0', info.cchBuf);

            IAssemblyCache ptrCache;
            IntPtr hr = CreateAssemblyCache(out ptrCache, 0);

            if (hr == IntPtr.Zero)
            {
                // Any non-zero result from the query gives false rather than an exception, unlike
                // a failure to create the cache.
                hr = ptrCache.QueryAssemblyInfo(0x00000001, assemblyName, ref info);
                return hr == IntPtr.Zero;
            }
            else
            {
                // A failure code throws here; a non-zero success code does not throw, so false is
                // returned in that case.
                Marshal.ThrowExceptionForHR(hr.ToInt32());
                return false;
            }
        }
        /// <summary>
        /// The reserved argument is passed as 0.
        /// </summary>
        [DllImport("fusion.dll")]
        private static extern IntPtr CreateAssemblyCache(out IAssemblyCache ppAsmCache, int reserved);
    }
}
