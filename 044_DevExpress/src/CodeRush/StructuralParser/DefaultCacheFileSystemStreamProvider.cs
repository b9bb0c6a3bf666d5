/*
 * Keeps the cache file system in two files on disk, opened with read and write sharing, and
 * serializes access through a named mutex derived from the index file name. BeginAccess waits for
 * the mutex and EndAccess releases it, so calls must pair up on the same thread. The mutex is
 * created unowned, so the constructor takes no lock.
 */
using System.IO;
using System.Threading;

namespace DevExpress.CodeRush.StructuralParser {
    class DefaultCacheFileSystemStreamProvider : ICacheFileSystemStreamProvider {
        /// <summary>
        /// The same index file name yields the same mutex name, so every instance opened on that
        /// index shares this lock.
        /// </summary>
        Mutex _FileMutex;
        string _StorageFileName;
        string _IndexFileName;

        const string StrMutextNamePrefix = "CacheFileSystem-";

        public DefaultCacheFileSystemStreamProvider(string storageFileName, string indexFileName) {
            _StorageFileName = storageFileName;
            _IndexFileName = indexFileName;
            _FileMutex = AcquireMutex(indexFileName);
        }

        #region Mutex Name

        Mutex AcquireMutex(string fileName) {
            return new Mutex(false, GetMutexName(fileName));
        }
        /// <summary>
        /// Example: "C:\cache\idx" becomes "CacheFileSystem-C??cache?idx"; names longer than 260
        /// characters are truncated.
        /// </summary>
        string GetMutexName(string fileName) {
            string result = StrMutextNamePrefix + ReplacePathCharacters(fileName);
            if (result.Length > 260)
                result = result.Substring(0, 260);
            return result;

        }
        string ReplacePathCharacters(string fileName) {
            System.Text.StringBuilder result = new System.Text.StringBuilder(fileName);
            result.Replace(Path.AltDirectorySeparatorChar, '?');
            result.Replace(Path.DirectorySeparatorChar, '?');
            result.Replace(Path.PathSeparator, '?');
            result.Replace(Path.VolumeSeparatorChar, '?');
            return result.ToString();
        }
        #endregion
        #region ICacheFileSystemStreamProvider Members

        /// <summary>
        /// The 512-byte buffer and random-access hint match the 512-byte clusters.
        /// </summary>
        public Stream CreateDataStream() {
            return new FileStream(_StorageFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 512, FileOptions.RandomAccess);
        }

        public Stream CreateIndexStream() {
            return new FileStream(_IndexFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        /// <summary>
        /// File.Delete does not throw for a missing file; the streams must be closed beforehand, as
        /// CacheFileSystem does.
        /// </summary>
        public void DeleteStreams() {
            File.Delete(_IndexFileName);
            File.Delete(_StorageFileName);
        }

        public void BeginAccess() {
            _FileMutex.WaitOne();
        }

        public void EndAccess() {
            _FileMutex.ReleaseMutex();
        }
        #endregion
    }
}
