/*
 * Backs the cache file system with new empty in-memory streams, so nothing persists between
 * instances; deleting and access locking do nothing here.
 */
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    class CacheFileSystemMemoryStreamProvider : ICacheFileSystemStreamProvider
    {
        #region ICacheFileSystemStreamProvider Members

        public Stream CreateDataStream()
        {
            return new MemoryStream();
        }

        public Stream CreateIndexStream()
        {
            return new MemoryStream();
        }

        public void DeleteStreams()
        {
        }

        public void BeginAccess()
        {
        }

        public void EndAccess()
        {
        }
        #endregion
    }
}
