/*
 * Configures the assembly scanner for the assemblies of the current target framework, with its own
 * table names and high priority.
 */
namespace CR_ImportNamespace.CustomImplementation
{
    public class FrameworkTaskProvider : AssemblyScanningTaskProvider
    {
        const string STR_DisplayName = "Target Framework Assemblies";

        public FrameworkTaskProvider(Threading.IBackgroundTaskService owner, Caching.ICachingService cache, IImportNamespaceOptionsProvider optProvider)
            : base(owner, cache, optProvider, "FrameworkTaskProvider")
        {
        }

        public override string AssembliesTableName
        {
            get { return "FrameworkAssemblies"; }
        }

        public override string QualifiedNamesTableName
        {
            get { return "FrameworkQualifiedNames"; }
        }

        /// <summary>
        /// A null or empty moniker makes Parse return null. The provider is then null, and
        /// ExecuteInternal returns without scanning. A moniker without a comma still yields a
        /// non-empty Name and a provider.
        /// </summary>
        public override IAssemblyPathProvider GetPathProvider()
        {
            TargetFrameworkDescription desc = TargetFrameworkDescription.Parse(ImportNamespace.Instance.TargetFrameworkMoniker);
            if (desc != null && !desc.IsEmpty)
                return new FrameworkPathProvider(desc);
            return null;
        }

        public override Threading.BackgroundQueuePriority GetPriority()
        {
            return Threading.BackgroundQueuePriority.High;
        }

        public override string DisplayName
        {
            get { return STR_DisplayName; }
        }
    }
}
