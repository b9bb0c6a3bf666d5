/*
 * Configures the assembly scanner for the global assembly cache, with its own table names and a
 * new GacPathProvider each time. Its priority is Normal, below the High used by the custom and
 * framework providers.
 */
namespace CR_ImportNamespace.CustomImplementation
{
    public class GacAssembliesTaskProvider : AssemblyScanningTaskProvider
    {
        const string STR_DisplayName = "Global Assembly Cache";

        public GacAssembliesTaskProvider(Threading.IBackgroundTaskService owner, Caching.ICachingService cache, IImportNamespaceOptionsProvider optProvider)
            : base(owner, cache, optProvider, "GacAssembliesTaskProvider")
        {
        }

        public override string AssembliesTableName
        {
            get { return "GacAssemblies"; }
        }

        public override string QualifiedNamesTableName
        {
            get { return "GacQualifiedNames"; }
        }

        public override IAssemblyPathProvider GetPathProvider()
        {
            return new GacPathProvider();
        }

        public override Threading.BackgroundQueuePriority GetPriority()
        {
            return CR_ImportNamespace.Threading.BackgroundQueuePriority.Normal;
        }

        public override string DisplayName
        {
            get { return STR_DisplayName; }
        }
    }
}
