using DevExpress.ZenmeRix.Installer;

namespace DevExpress.Package.Installer
{
    /// <summary>
    /// Resolves a registry document (part 077's RegistryKeysDocument) against an installer: first
    /// the document's own properties, then the installer's [Name] properties.
    /// </summary>
    internal static class RegistryKeysDocumentExtensions
    {
        public static void ProcessProperties(this RegistryKeysDocument doc, BasePackageInstaller installer)
        {
            doc.ProcessProperties();
            foreach (RegistryEntry entry in doc.RegistryKeys)
            {
                entry.RootKey = installer.ReplaceProperties(entry.RootKey);
                entry.Key = installer.ReplaceProperties(entry.Key);
                if (entry.RegistryItems == null)
                    continue;
                foreach (RegistryItem item in entry.RegistryItems)
                {
                    item.Name = installer.ReplaceProperties(item.Name);
                    item.Value = installer.ReplaceProperties(item.Value);
                }
            }
        }
    }
}
