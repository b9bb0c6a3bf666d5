/*
 * Yields the .dll files directly inside the shared test directory, or nothing when that directory
 * is unset or missing. The method is an iterator, so the directory is read when enumeration
 * starts.
 */
using System.IO;
using CR_ImportNamespace.CustomImplementation;

namespace CR_ImportNamespace.Testing.ScanningAssemblies
{
    public class TestAssemblyPathProvider : IAssemblyPathProvider
    {
        #region IAssemblyPathProvider Members

        public System.Collections.Generic.IEnumerable<string> GetPaths()
        {
            string path = ImportNamespaceTestFixture.TestDirectory;
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                yield break;

            string[] files = Directory.GetFiles(path, "*.dll", SearchOption.TopDirectoryOnly);
            foreach (string file in files)
                yield return file;
        }

        #endregion

    }
}
