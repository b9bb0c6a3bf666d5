using System;
using System.Runtime.InteropServices;

namespace DevExpress.Package.Installer.CommonFiles
{
    /// <summary>
    /// The global assembly cache through fusion.dll's assembly cache interface (Windows .NET
    /// Framework only).
    /// </summary>
    internal static class FusionInstall
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct ASSEMBLY_INFO
        {
            public uint cbAssemblyInfo;
            public uint dwAssemblyFlags;
            public ulong uliAssemblySizeInKB;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszCurrentAssemblyPathBuf;
            public uint cchBuf;
        }

        [DllImport("fusion.dll")]
        static extern int CreateAssemblyCache(out IAssemblyCache ppAsmCache, uint dwReserved);

        /// <summary>
        /// Removes the assembly of that name; a failing HRESULT is thrown as an exception.
        /// </summary>
        public static void RemoveAssemblyFromCache(string assemblyName)
        {
            IAssemblyCache cache;
            Marshal.ThrowExceptionForHR(CreateAssemblyCache(out cache, 0));
            uint disposition;
            Marshal.ThrowExceptionForHR(cache.UninstallAssembly(0, assemblyName, IntPtr.Zero, out disposition));
        }
    }
}
