/*
 * Wraps the global assembly cache COM interface that fusion.dll exposes, so an assembly can be
 * installed from a manifest file and removed by display name. Each public method gets a new cache
 * object through Create, calls one interface method and turns its integer result into a bool or a
 * count. No state is kept between calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;

namespace FenteVik
{
    /// <summary>
    /// The methods must stay in this order, because a ComImport interface maps its declarations to
    /// vtable slots in sequence. PreserveSig makes each method return its HRESULT as an int instead
    /// of throwing.
    /// </summary>
    [ComImport, Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IAssemblyCache
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int UninstallAssembly(int dwFlags,
            [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName,
            /* UNUSED */ IntPtr pReserved,
            out uint pulDisposition);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int QueryAssemblyInfo(int dwFlags,
            [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName,
            ref IntPtr pAsmInfo);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateAssemblyCacheItem(
            int dwFlags,
            IntPtr pvReserved,
            out IntPtr ppAsmItem,
            [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateAssemblyScavenger(
            [MarshalAs(UnmanagedType.IUnknown)] out Object ppAsmScavenger);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int InstallAssembly(int dwFlags,
            [MarshalAs(UnmanagedType.LPWStr)] string pszManifestFilePath,
            /* UNUSED */ IntPtr pReserved);
    }
    public static class AssemblyCache
    {
        /// <summary>
        /// With PreserveSig false, a failing HRESULT from this call is raised as an exception, so
        /// Create either yields a cache object or throws.
        /// </summary>
        [DllImport("fusion.dll", SetLastError = true, PreserveSig = false)]
        static extern void CreateAssemblyCache(out IAssemblyCache ppAsmCache, uint dwReserved);
        static IAssemblyCache Create()
        {
            IAssemblyCache t;
            CreateAssemblyCache(out t, 0);
            return t;
        }
        static bool UnInstallAssemblyCore(string name, string architecture)
        {
            // For name "Foo" and architecture "MSIL", the display name becomes
            // "Foo,processorArchitecture=MSIL".
            string assemblyName = String.Format("{0},processorArchitecture={1}", name, architecture);
            IAssemblyCache cache = Create();
            uint dwDisposition;
            int result = cache.UninstallAssembly(0, assemblyName, IntPtr.Zero, out dwDisposition);
            // Any nonzero HRESULT counts as failure, other success codes included. After that,
            // only disposition 1 or 3 is accepted.
            if (result != 0)
                return false;
            if (dwDisposition != 1 && dwDisposition != 3)
                return false;
            return true;
        }
        public static bool InstallAssembly(string path)
        {
            IAssemblyCache cache = Create();
            int result = cache.InstallAssembly(0, path, IntPtr.Zero);
            // Only a result of exactly zero is reported as success.
            if (result != 0)
                return false;
            return true;
        }
        public static bool UnInstallAssembly(string path) {
            // Passes the full name from the file's metadata, which carries the version, culture
            // and public key token, so only that exact identity is targeted.
            AssemblyName an = AssemblyName.GetAssemblyName(path);
            return UnInstallAssemblyCore(an.FullName, an.ProcessorArchitecture.ToString());
        }
        public static bool UnInstallAssemblyByName(string name, string architecture)
        {
            return UnInstallAssemblyCore(name, architecture);
        }
        public static int UnInstallAllVersions(string path)
        {
            // Passes only the simple name, which leaves version, culture and key out of the
            // display name.
            AssemblyName an = AssemblyName.GetAssemblyName(path);
            return UnInstallAllVersionsByName(an.Name, an.ProcessorArchitecture.ToString());
        }
        public static int UnInstallAllVersionsByName(string name, string architecture)
        {
            // Returns -1 when the first removal fails. Otherwise it repeats the removal until a
            // call reports failure and returns the number of calls that succeeded: two successes
            // and then a failure return 2.
            int deletedCount = 0;
            bool result = UnInstallAssemblyCore(name, architecture);
            if (!result)
                return -1;
            while (result)
            {
                deletedCount++;
                result = UnInstallAssemblyCore(name, architecture);
            }
            return deletedCount;
        }
    }

}
