/*
 * Holds one 12-byte record of the cache index and converts it to and from binary form.
 * Read(Stream) collects exactly FileInfoSize bytes and then parses them through
 * Read(BinaryReader), while Write emits the three Int32 values in the same order and flushes.
 * Being a struct, a copy taken out of a list must be stored back after its setters are used, as
 * CacheFileTable does.
 */
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    // File entry structure
    // 4 bytes - file path hash
    // 4 bytes - file size
    // 4 bytes - start cluster
    public struct CacheFileInfo
    {
        public const int FileInfoSize = 12;
        /// <summary>
        /// Size of the next-cluster offset that trails each cluster's data in CacheFileSystem, so a
        /// cluster takes 508 + 4 = 512 bytes.
        /// </summary>
        public const int ClusterInfoSize = 4;
        
        private int _FileSize;
        private int _StartCluster;
        private int _FileNameHash;

        public CacheFileInfo(int fileNameHash, int fileSize, int startCluster)
        {
            _FileNameHash = fileNameHash;
            _FileSize = fileSize;
            _StartCluster = startCluster;
        }

        public void Read(Stream stream)
        {
            byte[] buffer = new byte[FileInfoSize];
            int read = 0;
            while (read < FileInfoSize)
            {
                // Stream.Read may return fewer bytes than asked, so the loop repeats until 12 are
                // gathered; a return of zero means the record is cut short and ends in
                // EndOfStreamException.
                int count = stream.Read(buffer, read, FileInfoSize - read);
                if (count <= 0)
                    throw new EndOfStreamException();
                read += count;
            }
            using (BinaryReader streamReader = new BinaryReader(new MemoryStream(buffer)))
                Read(streamReader);
        }

        public void Read(BinaryReader reader)
        {
            _FileNameHash = reader.ReadInt32();
            _FileSize = reader.ReadInt32();
            _StartCluster = reader.ReadInt32();
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(_FileNameHash);
            writer.Write(_FileSize);
            writer.Write(_StartCluster);
            writer.Flush();
        }

        public int FileNameHash
        {
            get { return _FileNameHash; }
            set { _FileNameHash = value; }
        }

        public int FileSize
        {
            get { return _FileSize; }
            set { _FileSize = value; }
        }

        public int StartCluster
        {
            get { return _StartCluster; }
            set { _StartCluster = value; }
        }
    }
}
