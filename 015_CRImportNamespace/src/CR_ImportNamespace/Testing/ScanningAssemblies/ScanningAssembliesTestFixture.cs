/*
 * Specialises the dummy fixture for assembly-scanning tests. It adds Assemblies and TypeNames
 * tables, replaces the base index with one covering both TypeNames and the custom names table, and
 * puts its own connection and TestAssemblyScanningTaskProvider ahead of those from the base. Each
 * SetUp also registers a system symbols location in the freshly reset Options.
 */
namespace CR_ImportNamespace.Testing.ScanningAssemblies {
    using CR_ImportNamespace.Caching;
    using CR_ImportNamespace.CustomImplementation;
    using CR_ImportNamespace.Threading;
    using System.Collections.Generic;

    // scanning resources
    public class ScanningAssembliesTestFixture : ImportNamespaceDummyTestFixture {
        public const string STR_Assemblies = "Assemblies";
        public const string STR_TypeNames = "TypeNames";

        private const string STR_ResourceManifest = "CR_SharedSource_All.CR_ImportNamespace.Testing.ScanningAssemblies.Resources.";

        public override void SetUp() {
            base.SetUp();

            // create related symbol location
            SymbolsLocation location = SymbolsLocation.Create("Assemblies for Unit Tests", string.Empty, true);
            location.System = true;
            Options.AddSymbolsLocation(location);
        }

        protected override string ResourceManifest {
            get {
                return STR_ResourceManifest;
            }
        }

        public override ICachedTable RequestTable(ICachingService owner, string name) {
            if (name == STR_Assemblies)
                return new CachedTable<AssemblyRecord>(owner, STR_Assemblies, STR_Assemblies);
            if (name == STR_TypeNames)
                return new CachedTable<QualifiedNamesRecord>(owner, STR_TypeNames, STR_TypeNames);
            // Falls back to the base method so the custom tables still resolve.
            return base.RequestTable(owner, name);
        }

        public override IEnumerable<ICachedIndex> RequestIndexes(ICachingService owner) {
            // Yields only this index and not the base one, so a single TypeNameIndex with the same
            // name spans both type tables.
            yield return new TypeNameIndex(owner, STR_TypeNameIndex, new string[] { STR_TypeNames, STR_CustomQualifiedNames }) {
                ValidateRecord = ImportNamespace.TypeNameIndex_ValidateRecord,
            };
        }

        public override IEnumerable<ICachedConnection> RequestConnections(ICachingService owner) {
            // Own connection first, then every base connection for the custom locations.
            yield return new LocationToTypeConnection(owner, STR_Assemblies, STR_TypeNames);
            // fill cache from custom locations
            foreach (ICachedConnection connection in base.RequestConnections(owner))
                yield return connection;
        }

        public override IEnumerable<IBackgroundTaskProvider> RequestTaskProviders(IBackgroundTaskService owner) {
            // The scanning provider is yielded ahead of the base custom-symbols provider.
            yield return new TestAssemblyScanningTaskProvider(owner, Cache, this);
            // add custom task providers
            foreach (IBackgroundTaskProvider provider in base.RequestTaskProviders(owner))
                yield return provider;
        }
    }
}
