/*
 * Plugs a fixed product name and a registry-key installer into GenericInstallerBase, and
 * RunInstaller marks the class for the install framework to create and drive. The constructor
 * registers the IDE configuration picked by VSConfigurationCommon. The nested installer parses one
 * embedded XML key document when it is built.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Security;
using DevExpress.ZenmeRix.Installer;

namespace DevExpress.ZenmeRix.Installer
{
    #region CodeRushGenericInstaller
    [RunInstaller(true)]
    public class CodeRushGenericInstaller : GenericInstallerBase
    {
        public CodeRushGenericInstaller()
        {
            AddConfiguration(new VSConfigurationCommon());
        }
        protected override string ProductName { get { return "CodeRush"; } }
        /// <summary>
        /// Each read builds a new nested installer and parses the resource again, so install and
        /// uninstall each start from an unexpanded document.
        /// </summary>
        protected override BaseRegistryKeysInstaller RegistryKeyInstaller { get { return new CodeRushCommonKeyInstaller(); } }
        #region CodeRushCommonKeyInstaller
        private class CodeRushCommonKeyInstaller : BaseRegistryKeysInstaller
        {
            RegistryKeysDocument[] registryKeysDocuments;
            public CodeRushCommonKeyInstaller()
            {
                // The nested installer keeps its own configuration list, and its InternalInstall
                // loops over that list, so without this call its InstallFeature would never run.
                AddConfiguration(new VSConfigurationCommon());
                List<RegistryKeysDocument> docs = new List<RegistryKeysDocument>();
                docs.Add(RegistryKeysDocument.DeserializeString(ResourceUtils.GetResourceFileAsString("DevExpress.ZenmeRix.Installer.CommonKeys.CommonKeys.CodeRush.xml")));
                registryKeysDocuments = docs.ToArray();
            }
            protected override RegistryKeysDocument[] RegistryKeysDocuments { get { return registryKeysDocuments; } }
        }
        #endregion
    }
    #endregion
}
