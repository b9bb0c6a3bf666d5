/*
 * Provides the file-system side of the duplicate-code cache: a signature for a source file, and a
 * cache file system with an index file and a storage file in one directory.
 */
using System.IO;

using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class DuplicateCodeCacheFileService : IDuplicateCodeCacheFileService {
        private const string STR_IndexFileName = "DcIndex.dat";
        private const string STR_StorageFileName = "DcStorage.dat";

        #region IDuplicateCodeCacheFileService Members

        /// <summary>
        /// Any exception from the FileSignature constructor is swallowed and reported as null.
        /// </summary>
        public FileSignature GetSignature(string fileName) {
            try {
                return new FileSignature(fileName);
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Creates the directory if it is missing. Both cache files get fixed names inside it, and
        /// only their paths are built here.
        /// </summary>
        public CacheFileSystem CreateCacheFileSystem(string baseStoragePath) {
            if (!Directory.Exists(baseStoragePath))
                Directory.CreateDirectory(baseStoragePath);
            string storageFile = Path.Combine(baseStoragePath, STR_StorageFileName);
            string indexFile = Path.Combine(baseStoragePath, STR_IndexFileName);
            return new CacheFileSystem(storageFile, indexFile);
        }
        #endregion
    }
}
