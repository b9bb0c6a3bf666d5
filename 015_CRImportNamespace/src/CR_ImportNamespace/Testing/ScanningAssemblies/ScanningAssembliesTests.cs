/*
 * Integration tests for scanning assemblies into the cache. Each test extracts a test library into
 * the test directory, runs a cache sync and then checks the rows in the cache tables. Type-name
 * records link to their parent through Parent, so the checks confirm a namespace with two classes
 * under it and a nested type under one class. Other tests re-sync after overwriting the library,
 * or scan the directory through a custom symbols location instead of the test provider.
 */
using CR_ImportNamespace.CustomImplementation;
using CR_ImportNamespace.Threading;
using NUnit.Framework;

namespace CR_ImportNamespace.Testing.ScanningAssemblies
{
    public class ScanningAssembliesTests : ScanningAssembliesTestFixture
    {
        const string STR_TestLibrary = "TestLibrary.dll";
        const string STR_TestLibraryUpdated = "TestLibraryUpdated.dll";

        const string STR_NamespaceName = "TestLibrary.Types";
        const string STR_ClassWithNestedType = "ClassWithNestedType";

        [Test]
        public void TestCacheSync()
        {
            ExtractResource(STR_TestLibrary);

            // Run caching operation
            ExecuteCacheSync();

            // Assert data in cache
            AssertTable(STR_Assemblies, true, 1);
            // The four type-name rows are the namespace, ClassWithNestedType, SimpleClass and
            // NestedType, each checked below.
            AssertTable(STR_TypeNames, true, 4);

            // Assert namespace
            AssertTable<QualifiedNamesRecord>(STR_TypeNames, true, record => record.Name == STR_NamespaceName && record.IsNamespace);

            // Assert class
            AssertTable<QualifiedNamesRecord>(STR_TypeNames, true, record => record.Name == STR_ClassWithNestedType && Parent(record).Name == STR_NamespaceName);

            // Assert simple class
            AssertTable<QualifiedNamesRecord>(STR_TypeNames, true, record => record.Name == "SimpleClass" && Parent(record).Name == STR_NamespaceName);

            // Assert nested type in STR_ClassWithNestedType
            AssertTable<QualifiedNamesRecord>(STR_TypeNames, true, record => record.Name == "NestedType" && Parent(record).Name == STR_ClassWithNestedType);
        }

        [Test]
        public void TestInvalidateAssembly()
        {
            ExtractResource(STR_TestLibrary);
            ExecuteCacheSync();

            // updating library          
            ExtractResource(STR_TestLibraryUpdated, STR_TestLibrary);
            // The second sync sees the same file name, now holding the updated library in which
            // the nested type is renamed.
            ExecuteCacheSync();

            AssertTable(STR_Assemblies, false, 1);
            AssertTable(STR_TypeNames, false, 8);
            AssertTable(STR_TypeNames, true, 4);

            // asserting the new name            
            AssertTable<QualifiedNamesRecord>(STR_TypeNames, true, record =>
                record.Name == "NestedTypeRenamed" && Parent(record).Name == STR_ClassWithNestedType);
        }

        [Test]
        public void TestCustomSymbolLocation()
        {
            // disable default location
            SymbolsLocation customLocation = SymbolsLocation.CreateCustom();
            // Description holds the directory path that CustomSymbolsPathProvider expands and
            // scans for .dll files.
            customLocation.Description = TestDirectory;
            Options.AddSymbolsLocation(customLocation);
            // Turns off the test provider's own location, found by its display name, so the
            // assertions look only at the custom tables.
            Options.GetLocationByName(TestAssemblyScanningTaskProvider.STR_DisplayName).Enabled = false;

            ExtractResource(STR_TestLibrary);
            ExecuteCacheSync();

            AssertTable(STR_CustomAssemblies, true, 1);
            AssertTable(STR_CustomQualifiedNames, true, 4);
        }
    }
}
