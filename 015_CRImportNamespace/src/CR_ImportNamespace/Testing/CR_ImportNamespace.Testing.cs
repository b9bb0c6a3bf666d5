/*
 * Provides NUnit base fixtures for the import-namespace cache tests. ImportNamespaceTestFixture
 * keeps a temp test directory that is wiped before and after every test and deleted when the
 * fixture ends. ImportNamespaceDummyTestFixture registers itself as the ImportNamespace instance
 * for the whole fixture and creates a fresh caching service and background task service per test,
 * acting as their host by supplying tables, an index, a connection and a task provider through
 * virtual Request* members. A typical test extracts embedded resources into the directory, calls
 * ExecuteCacheSync, then checks the cache with AssertTable.
 */
namespace CR_ImportNamespace.Testing {

    using CR_ImportNamespace;
    using CR_ImportNamespace.Caching;
    using CR_ImportNamespace.CustomImplementation;
    using CR_ImportNamespace.Threading;
    using DevExpress.CodeRush.StructuralParser;
    using NUnit.Framework;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Host members that these tests never need throw NotSupportedException, so a test that reaches
    /// them fails instead of getting a made-up value.
    /// </summary>
    public abstract class ImportNamespaceDummyTestFixture : ImportNamespaceTestFixture, IImportNamespace, ICachingServiceHost, IDisposable, IBackgroundTaskServiceHost, IImportNamespaceOptionsProvider {
        public const string STR_TypeNameIndex = "TypeNameIndex";
        public const string STR_CustomAssemblies = "CustomAssemblies";
        public const string STR_CustomQualifiedNames = "CustomQualifiedNames";

        protected abstract string ResourceManifest {
            get;
        }

        protected override void FixtureSetUp() {
            // Registered before base setup so the static ImportNamespace instance points at this
            // fixture for every test in it; it is cleared again in FixtureTearDown.
            ImportNamespace.SetInstance(this);
            base.FixtureSetUp();
        }

        protected override void FixtureTearDown() {
            ImportNamespace.SetInstance(null);
            base.FixtureTearDown();
        }

        public override void SetUp() {
            base.SetUp();

            // Built after base.SetUp has recreated the empty test directory, and both services
            // receive this fixture as their host.
            _Cache = new CachingService(this);
            _TaskService = new BackgroundTaskService(this);

            // Options is reset on every test, so a derived SetUp must add its symbol locations
            // after calling this method.
            _Options = ImportNamespaceOptions.Default;
        }

        public override void TearDown() {
            // The services are disposed before the base deletes the test directory that
            // GetCacheLocationPath hands to the cache.
            Dispose();

            base.TearDown();
        }

        /// <summary>
        /// Each field is set to null after disposal, so a second call finds nothing to dispose and
        /// does nothing.
        /// </summary>
        public void Dispose() {
            if (_Cache != null)
                _Cache.Dispose();
            _Cache = null;
            if (_TaskService != null)
                _TaskService.Dispose();
            _TaskService = null;
            _Options = null;
        }

        ICachingService _Cache;
        IBackgroundTaskService _TaskService;
        protected ICachingService Cache {
            get {
                return _Cache;
            }
        }

        private ImportNamespaceOptions _Options;

        protected void ExtractResource(string resource) {
            ExtractResource(resource, resource);
        }

        /// <summary>
        /// Reads the manifest resource named ResourceManifest plus the resource name and writes it
        /// as fileName in the test directory, overwriting any existing file. A missing resource
        /// gives a null stream, and the BinaryReader constructor then throws.
        /// </summary>
        protected void ExtractResource(string resource, string fileName) {
            using (Stream stream = Assembly.GetCallingAssembly().GetManifestResourceStream(ResourceManifest + resource)) {
                using (BinaryReader reader = new BinaryReader(stream)) {
                    string path = Path.Combine(TestDirectory, fileName);
                    // The whole resource is read into memory in one call; its length is cast to
                    // int.
                    byte[] buffer = reader.ReadBytes((int)stream.Length);
                    using (BinaryWriter writer = new BinaryWriter(File.Create(path))) {
                        writer.Write(buffer);
                    }
                }
            }
        }

        /// <summary>
        /// Waits before running the providers so already queued work finishes first, and waits
        /// again so the work the providers queue is done before the test inspects the cache.
        /// </summary>
        protected void ExecuteCacheSync() {
            WaitForAllTasksProcessed();
            _TaskService.ExecuteAllTaskProviders();
            WaitForAllTasksProcessed();
        }

        protected void WaitForAllTasksProcessed() {
            _TaskService.WaitForAllTasksProcessed();
        }

        /// <summary>
        /// Counts the records that GetRecords returns for the existingOnly flag and asserts the
        /// count equals recordsCount; EndRead runs in finally, so a failed assertion still releases
        /// the read.
        /// </summary>
        protected void AssertTable(string tableName, bool existingOnly, int recordsCount) {
            ICachedTable table = _Cache.GetTable(tableName);
            Assert.IsNotNull(table);
            try {
                table.BeginRead();
                int count = 0;
                foreach (ICachedRecord record in table.GetRecords(existingOnly))
                    count++;
                Assert.AreEqual(recordsCount, count);
            } finally {
                table.EndRead();
            }
        }

        /// <summary>
        /// Passes as soon as one record satisfies the predicate and fails only after every record
        /// has been checked. The return inside try still runs EndRead, and each record is cast to
        /// Record, so a table of another record type throws.
        /// </summary>
        protected void AssertTable<Record>(string tableName, bool existingOnly, Predicate<Record> predicate) {
            ICachedTable table = _Cache.GetTable(tableName);
            Assert.IsNotNull(table);
            try {
                table.BeginRead();
                foreach (ICachedRecord record in table.GetRecords(existingOnly)) {
                    if (predicate((Record)record))
                        return;
                }
                Assert.Fail("The record isn't found");
            } finally {
                table.EndRead();
            }
        }

        /// <summary>
        /// Looks up the parent in the same table by the record's ParentKey and fails the test if
        /// either the table or the parent is missing.
        /// </summary>
        protected QualifiedNamesRecord Parent(QualifiedNamesRecord record) {
            ICachedTable table = record.Table;
            Assert.IsNotNull(table);
            QualifiedNamesRecord parent = (QualifiedNamesRecord)table.GetRecord(record.ParentKey);
            Assert.IsNotNull(parent);
            return parent;
        }

        #region ICachingServiceHost Members

        public string GetCacheLocationPath() {
            return TestDirectory;
        }

        /// <summary>
        /// Only the two custom table names are known here, and any other name gets null; overrides
        /// check their own names first and then fall back to this method.
        /// </summary>
        public virtual ICachedTable RequestTable(ICachingService owner, string name) {
            if (name == STR_CustomAssemblies)
                return new CachedTable<AssemblyRecord>(owner, STR_CustomAssemblies, STR_CustomAssemblies);
            if (name == STR_CustomQualifiedNames)
                return new CachedTable<QualifiedNamesRecord>(owner, STR_CustomQualifiedNames, STR_CustomQualifiedNames);
            return null;
        }

        public virtual IEnumerable<ICachedIndex> RequestIndexes(ICachingService owner) {
            // One index named TypeNameIndex over the custom qualified names table, with record
            // validation delegated to ImportNamespace.
            yield return new TypeNameIndex(owner, STR_TypeNameIndex, new string[] { STR_CustomQualifiedNames }) {
                ValidateRecord = ImportNamespace.TypeNameIndex_ValidateRecord,
            };
        }

        public virtual IEnumerable<ICachedConnection> RequestConnections(ICachingService owner) {
            // Links the custom assemblies table to the custom qualified names table.
            yield return new LocationToTypeConnection(owner, STR_CustomAssemblies, STR_CustomQualifiedNames);
        }

        public ICachingService CacheService {
            get {
                return _Cache;
            }
        }

        #endregion

        #region IBackgroundTaskServiceHost Members

        public virtual IEnumerable<IBackgroundTaskProvider> RequestTaskProviders(IBackgroundTaskService owner) {
            // The provider gets the current cache and this fixture as options provider, so it sees
            // the Options set in SetUp.
            yield return new CustomSymbolsTaskProvider(owner, _Cache, this);
        }

        public IBackgroundTaskService TaskService {
            get {
                return _TaskService;
            }
        }

        #endregion

        public ImportNamespaceOptions Options {
            get {
                return _Options;
            }
        }

        public string TargetFrameworkMoniker {
            get {
                throw new NotSupportedException();
            }
        }

        public bool ScanningInProgress {
            get {
                throw new NotSupportedException();
            }
        }

        #region IImportNamespace Members

        public IEnumerable<ImportNamespaceItem> GetImportNamespaceItems(string typeName) {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Base fixture that only manages the shared test directory on disk.
    /// </summary>
    [TestFixture]
    public class ImportNamespaceTestFixture {
        protected const string STR_TestDirectory = "ImportNamespaceTest";

        private static string _TestDirectory;
        public static string TestDirectory {
            get {
                // The path is built once and cached in a static field, for example the
                // ImportNamespaceTest folder under the user's temp path.
                return _TestDirectory ?? (_TestDirectory = Path.Combine(Path.GetTempPath(), STR_TestDirectory));
            }
        }

        /// <summary>
        /// Called to set up common resources for the test fixture
        /// Called prior to the execution of any tests in the fixture
        /// </summary>
        [TestFixtureSetUp]
        protected virtual void FixtureSetUp() {
            // make sure test directory exists
            if (!Directory.Exists(TestDirectory))
                Directory.CreateDirectory(TestDirectory);
        }

        /// <summary>
        /// Called to tidy up common resources for the test fixture.
        /// Called after the execution of all tests in the fixture.
        /// </summary>
        [TestFixtureTearDown]
        protected virtual void FixtureTearDown() {
            // cleanup test directory
            if (Directory.Exists(TestDirectory))
                Directory.Delete(TestDirectory, true);
        }

        /// <summary>
        /// Called before each test execution
        /// </summary>
        [SetUp]
        public virtual void SetUp() {
            // cleanup test directory
            if (Directory.Exists(TestDirectory))
                Directory.Delete(TestDirectory, true);
            // make sure test directory exists
            Directory.CreateDirectory(TestDirectory);
        }

        /// <summary>
        /// Called after each test execution 
        /// </summary>
        [TearDown]
        public virtual void TearDown() {
            // cleanup test directory
            if (Directory.Exists(TestDirectory))
                Directory.Delete(TestDirectory, true);
        }
    }
}
