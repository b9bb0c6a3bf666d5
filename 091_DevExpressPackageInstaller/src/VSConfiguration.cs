/*
 * Describes one Visual Studio version by four strings and derives its registry paths from
 * VersionString. Each per-version subclass returns constants, while VSConfigurationCommon copies
 * the strings of the first installed version it is given. IsInstalled and InstallDir are not
 * stored; each read goes through the static VSConfigurationInfo, so they follow whatever provider
 * it currently holds.
 */
namespace DevExpress.Package.Installer {
    public abstract class VSConfiguration
    {
        /// <summary>
        /// Relative path, e.g. VersionString "12.0" gives Software\Microsoft\VisualStudio\12.0; the
        /// default provider opens it under HKEY_LOCAL_MACHINE, and the Projects, Addins and
        /// AssemblyFolders keys below append to it.
        /// </summary>
        public string RegistryKey {
            get { return @"Software\Microsoft\VisualStudio\" + VersionString; }
        }
        /// <summary>
        /// Fixed path that does not depend on VersionString, so every configuration returns the
        /// same key.
        /// </summary>
        public string AssemblyFoldersRegistryKey {
            get { return @"Software\Microsoft\.NETFramework\AssemblyFolders\DevExpress.Net"; }
        }
        public string AssemblyFoldersVersionedRegistryKey
        {
            get { return RegistryKey + @"\AssemblyFolders"; }
        }
        public string ProjectsRegistryKey {
            get { return RegistryKey + @"\Projects"; }
        }
        /// <summary>
        /// Queries the provider on every read with no caching, so the result can change if the
        /// registry or VSConfigurationInfo.InfoProvider changes.
        /// </summary>
        public bool IsInstalled {
            get { return VSConfigurationInfo.IsInstalled(this); }
        }
        public string AddinsRegistryKey{
            get { return RegistryKey + @"\Addins"; }
        }
        /// <summary>
        /// With the default provider this ends in a backslash when the version key exists and is
        /// empty when it does not.
        /// </summary>
        public string InstallDir {
            get { return VSConfigurationInfo.GetInstallDir(this); }
        }
        public abstract string ParameterName { get; }
        public abstract string VersionString { get; }
        public abstract string WizardAppIDString { get; }
        public abstract string DTEProgID { get; }
    }
    public class VSConfigurationCommon : VSConfiguration {
        /// <summary>
        /// Probes versions oldest first, 8.0 through 14.0, so the oldest installed one wins; with
        /// 9.0 and 12.0 both installed, 9.0 is chosen.
        /// </summary>
        public VSConfigurationCommon()
            : this(new VSConfiguration80(), new VSConfiguration90(), new VSConfiguration100(), new VSConfiguration110(), new VSConfiguration120(), new VSConfiguration140()) {
        }
        /// <summary>
        /// These start empty, so if no candidate is installed every member returns an empty string
        /// and RegistryKey ends at Software\Microsoft\VisualStudio\.
        /// </summary>
        string _ParameterName = string.Empty;
        string _VersionString = string.Empty;
        string _WizardAppIDString = string.Empty;
        string _DTEProgID = string.Empty;
        /// <summary>
        /// The choice is made once, here, and copied into fields; later installs or removals are
        /// not reflected. A null array or a null element throws when the loop or IsInstalled
        /// reaches it.
        /// </summary>
        public VSConfigurationCommon(params VSConfiguration[] configs) {
            foreach(VSConfiguration config in configs) {
                if(config.IsInstalled) {
                    _ParameterName = config.ParameterName;
                    _VersionString = config.VersionString;
                    _WizardAppIDString = config.WizardAppIDString;
                    _DTEProgID = config.DTEProgID;
                    // Stopping at the first match makes the order of the arguments the priority
                    // order.
                    break;
                }
            }
        }
        public override string ParameterName {
            get { return _ParameterName; }
        }
        public override string VersionString {
            get { return _VersionString; }
        }
        public override string WizardAppIDString {
            get { return _WizardAppIDString; }
        }
        public override string DTEProgID {
            get { return _DTEProgID; }
        }
    }
    /// <summary>
    /// Each per-version class returns constants: VersionString feeds RegistryKey and DTEProgID is
    /// the name probed to decide installation.
    /// </summary>
    public class VSConfiguration100 : VSConfiguration {
        public override string ParameterName {
            get { return "VS2010"; }
        }
        public override string VersionString {
            get { return "10.0"; }
        }
        public override string WizardAppIDString {
            get { return "VsWizard.VsWizardEngine.10.0"; }
        }
        public override string DTEProgID {
            get { return "VisualStudio.DTE.10.0"; }
        }
    }
    public class VSConfiguration110 : VSConfiguration {
        public override string ParameterName {
            get { return "VS2012"; }
        }
        public override string VersionString {
            get { return "11.0"; }
        }
        public override string WizardAppIDString {
            get { return "VsWizard.VsWizardEngine.11.0"; }
        }
        public override string DTEProgID {
            get { return "VisualStudio.DTE.11.0"; }
        }
    }
    public class VSConfiguration120 : VSConfiguration {
        public override string ParameterName {
            get { return "VS2013"; }
        }
        public override string VersionString {
            get { return "12.0"; }
        }
        public override string WizardAppIDString {
            get { return "VsWizard.VsWizardEngine.12.0"; }
        }
        public override string DTEProgID {
            get { return "VisualStudio.DTE.12.0"; }
        }
    }
    public class VSConfiguration140 : VSConfiguration {
        public override string ParameterName {
            get { return "VS2014"; }
        }
        public override string VersionString {
            get { return "14.0"; }
        }
        public override string WizardAppIDString {
            get { return "VsWizard.VsWizardEngine.14.0"; }
        }
        public override string DTEProgID {
            get { return "VisualStudio.DTE.14.0"; }
        }
    }
    public class VSConfiguration90 : VSConfiguration {
        public override string ParameterName {
            get { return "VSORCAS"; }
        }
        public override string VersionString {
            get { return "9.0"; }
        }
        public override string WizardAppIDString {
            get { return "VsWizard.VsWizardEngine.9.0"; }

        }
        public override string DTEProgID {
            get { return "VisualStudio.DTE.9.0"; }
        }
    }
    public class VSConfiguration80 : VSConfiguration {
        public override string ParameterName {
            get { return "VS2005"; }
        }
        public override string VersionString {
            get { return "8.0"; }
        }
        public override string WizardAppIDString {
            get { return "VsWizard.VsWizardEngine.8.0"; }
        }
        public override string DTEProgID {
            get { return "VisualStudio.DTE.8.0"; }
        }
    }
}
