/*
 * Writes per-user .NET 4 AssemblyFoldersEx entries that point at the Controls and Install folders
 * beside the running assembly. Each folder that exists is stored as the default value of its own
 * named subkey. RewriteValue leaves a subkey alone when it already holds the same path; otherwise
 * it deletes the subkey and writes it again. AddAssemblyFolder swallows every exception, so
 * callers never see a failure.
 */
using System.Reflection;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.CRRegistry {
    class RegistryWrapper {
        static string CRControlsFolder = "CRControls";
        static string CRCoreAssembliesFolder = "CRCore";
        static string Controls = "Controls";
        static string Install = "Install";
        static string assemblyFoldersEx = @"SOFTWARE\Microsoft\.NETFramework\v4.0.30319\AssemblyFoldersEx";
        public static void AddAssemblyFolder() {
            try {
                string zenmeRixFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // With no directory there is nothing to register.
                if(string.IsNullOrEmpty(zenmeRixFolder))
                    return;
                string CRControls = Path.Combine(zenmeRixFolder, Controls);
                if(Directory.Exists(CRControls)) {
                    RewriteValue(assemblyFoldersEx, CRControlsFolder, CRControls);
                }
                string CRCore = Path.Combine(zenmeRixFolder, Install);
                if(Directory.Exists(CRCore)) {
                    RewriteValue(assemblyFoldersEx, CRCoreAssembliesFolder, CRCore);
                }
            } catch {
            }
        }
        static void RewriteValue(string keyPath, string keyFolderName, string keyFolderVal) {
            string key = keyPath + "\\" + keyFolderName;
            RegistryKey msKey = Registry.CurrentUser.OpenSubKey(key);
            if(msKey != null) {
                string value = msKey.GetValue("") as string;
                msKey.Close();
                // This is an ordinal, case-sensitive comparison, so a path that differs only in
                // letter case still gets rewritten.
                if(value == keyFolderVal)
                    return;
                try {
                    // A failed delete is ignored. CreateSubKey below then opens the existing
                    // subkey and overwrites its default value.
                    Registry.CurrentUser.DeleteSubKeyTree(key);
                } catch { }
            }
            // The parent key is opened writable and created if it is missing, so the first run
            // works on a clean registry.
            RegistryKey reg = Registry.CurrentUser.OpenSubKey(keyPath, true);
            if(reg == null)
                reg = Registry.CurrentUser.CreateSubKey(keyPath);
            RegistryKey subKey = reg.CreateSubKey(keyFolderName);
            subKey.SetValue("", keyFolderVal);
            subKey.Close();
            reg.Close();
        }
    }
}
