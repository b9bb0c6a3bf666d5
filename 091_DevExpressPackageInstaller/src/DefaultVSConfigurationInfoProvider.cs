/*
 * Reads the Windows registry to answer the two questions VSConfigurationInfo forwards. The install
 * folder comes from a version's key under HKEY_LOCAL_MACHINE, and installation is judged by
 * whether the DTE ProgID exists under HKEY_CLASSES_ROOT.
 */
namespace DevExpress.Package.Installer {
    using Microsoft.Win32;
    public class DefaultVSConfigurationInfoProvider : IVSConfigurationInfoProvider
    {
        public string GetInstallDir(VSConfiguration config)
        {
            if (config == null) {
                return string.Empty;
            } 
            using (RegistryKey RK = Registry.LocalMachine.OpenSubKey(config.RegistryKey)) {
                if (RK != null) {
                    // If the key exists but has no InstallDir value, the cast yields null, and
                    // null plus the backslash gives just "\" rather than an empty string.
                    return (string)RK.GetValue("InstallDir") + @"\";
                }
            }
            return string.Empty;
        }
        public bool IsInstalled(VSConfiguration config)
        {        
            if (config == null) {
                return false;
            }
            using (RegistryKey RK = Registry.ClassesRoot.OpenSubKey(config.DTEProgID))
                return RK != null;
        }
    }
}
