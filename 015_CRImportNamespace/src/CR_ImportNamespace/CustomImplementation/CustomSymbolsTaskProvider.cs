/*
 * Configures the assembly scanner for user-configured symbol locations. It supplies its own table
 * names, high priority and a path provider built from the options. It is enabled only while at
 * least one configured location is enabled.
 */
using CR_ImportNamespace.Caching;

namespace CR_ImportNamespace.CustomImplementation
{
    public class CustomSymbolsTaskProvider : AssemblyScanningTaskProvider
    {
        const string STR_DisplayName = "Custom Location";
        public CustomSymbolsTaskProvider(Threading.IBackgroundTaskService owner, Caching.ICachingService cache, IImportNamespaceOptionsProvider optProvider)
            : base(owner, cache, optProvider, "CustomTaskProvider")
        {
        }

        public override string AssembliesTableName
        {
            get { return "CustomAssemblies"; }
        }

        public override string QualifiedNamesTableName
        {
            get { return "CustomQualifiedNames"; }
        }

        public override IAssemblyPathProvider GetPathProvider()
        {
            return new CustomSymbolsPathProvider(_OptionsProvider);
        }

        public override string DisplayName
        {
            get { return STR_DisplayName; }
        }

        public override Threading.BackgroundQueuePriority GetPriority()
        {
            return Threading.BackgroundQueuePriority.High;
        }

        /// <summary>
        /// Returns at the first enabled location; an empty location list gives false.
        /// </summary>
        public override bool IsEnabled()
        {
            foreach (SymbolsLocation location in _OptionsProvider.Options.GetCustomSymbolLocations())
                if (location.Enabled)
                    return true;
            return false;
        }
    }
}
