/*
 * Scanning task provider used by the unit tests. It passes its fixed provider name to the base
 * class, names its tables "Assemblies" and "TypeNames", and scans the test directory through
 * TestAssemblyPathProvider at normal priority. Its display name is public so that tests can find
 * its symbols location and disable it.
 */
using CR_ImportNamespace.Caching;
using CR_ImportNamespace.CustomImplementation;
using CR_ImportNamespace.Threading;

namespace CR_ImportNamespace.Testing.ScanningAssemblies
{
    public class TestAssemblyScanningTaskProvider : AssemblyScanningTaskProvider
    {
        public const string STR_DisplayName = "Assemblies for Unit Tests";
        public const string STR_ProviderName = "TestAssemblyScanningTaskProvider";

        public TestAssemblyScanningTaskProvider(IBackgroundTaskService owner, ICachingService cache, IImportNamespaceOptionsProvider optProvider)
            : base(owner, cache, optProvider, STR_ProviderName) { }

        #region AssemblyScanningTaskProvider members

        public override string AssembliesTableName
        {
            get { return "Assemblies"; }
        }

        public override string QualifiedNamesTableName
        {
            get { return "TypeNames"; }
        }

        /// <summary>
        /// Each call returns a new path provider; it holds no state, so nothing is shared between
        /// scans.
        /// </summary>
        public override IAssemblyPathProvider GetPathProvider()
        {
            return new TestAssemblyPathProvider();
        }

        public override BackgroundQueuePriority GetPriority()
        {
            return BackgroundQueuePriority.Normal;
        }

        public override string DisplayName
        {
            get { return STR_DisplayName; }
        }

        #endregion
    }
}
