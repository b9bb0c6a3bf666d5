/*
 * A static gateway that VSConfiguration's IsInstalled and InstallDir pass through. It holds a
 * replaceable provider, which starts as the registry-backed one, and answers empty or false when
 * the provider is null.
 */
namespace DevExpress.Package.Installer {
    using Microsoft.Win32;
    public static class VSConfigurationInfo {
        static VSConfigurationInfo()
        {
            InfoProvider = new DefaultVSConfigurationInfoProvider();
        }
        /// <summary>
        /// Global and unsynchronized: assigning it changes the answers for every VSConfiguration
        /// from then on, existing instances included.
        /// </summary>
        public static IVSConfigurationInfoProvider InfoProvider { get; set; }

        public static string GetInstallDir(VSConfiguration config)
        {
            if(InfoProvider == null) {
                return string.Empty;
            }
            return InfoProvider.GetInstallDir(config);
        }
        public static bool IsInstalled(VSConfiguration config)
        {
            if(InfoProvider == null) {
                return false;
            }
            return InfoProvider.IsInstalled(config);
        }
    }
}
