/*
 * Keeps an in-memory copy of the cache index stream, whose 4-byte header is followed by 12-byte
 * CacheFileInfo records, record i at offset 4 + 12 * i. _FileInfoList holds the records in stream
 * order and _FileInfoPositions maps each name hash to its list index, which is also its slot. Add,
 * UpdateFileInfo and RenameFileInfo change memory and write only that record's slot, while
 * RemoveFileInfo changes memory alone and leaves the rewrite to the caller. UpdateTable and
 * ReloadFileInfo pull records back from the stream. The record keyed by INT_FreeClustersId
 * describes free clusters: FileSize holds their count and StartCluster the head of their chain.
 */
using System.IO;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
    public class CacheFileTable
    {
        /// <summary>
        /// Index i in this list is record slot i in the stream.
        /// </summary>
        List<CacheFileInfo> _FileInfoList;
        /// <summary>
        /// Name hash to list index; rebuilt whenever indices shift.
        /// </summary>
        Dictionary<int, int> _FileInfoPositions;

        /// <summary>
        /// Hashed like the entry names, so this id and stored name hashes match on every runtime.
        /// </summary>
        int INT_FreeClustersId = CacheUtils.GetNameHash("FREE_CLUSTERS");

        public CacheFileTable(Stream indexStream)
        {
            _FileInfoList = new List<CacheFileInfo>();
            _FileInfoPositions = new Dictionary<int, int>();
            Read(indexStream);
            InititalizeFreeClusters(indexStream);
        }

        /// <summary>
        /// A fresh index has no free record, so one with count 0 and head -1 is added and written
        /// at once.
        /// </summary>
        void InititalizeFreeClusters(Stream stream)
        {
            if (!Contains(INT_FreeClustersId))
                Add(stream, INT_FreeClustersId, 0, -1); // free clusters has no allocated clusters
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate hash, so two stored records with
        /// the same hash make Read fail.
        /// </summary>
        void AddFilePosition(int fileNameHash, int position)
        {
            _FileInfoPositions.Add(fileNameHash, position);
        }
        /// <summary>
        /// Throws KeyNotFoundException for an unknown hash; callers check Contains first, except
        /// ReloadFileInfo, which relies on its callers.
        /// </summary>
        int GetFilePosition(int fileNameHash)
        {
            return _FileInfoPositions[fileNameHash];
        }

        /// <summary>
        /// The new record gets index Count, a slot at or past the stream's current end, so writing
        /// it grows the index by 12 bytes.
        /// </summary>
        void Add(Stream stream, int fileNameHash, int fileSize, int startCluster)
        {
            CacheFileInfo fileInfo = new CacheFileInfo(fileNameHash, fileSize, startCluster);
            int fileInfoPos = _FileInfoList.Count;
            _FileInfoList.Add(fileInfo);
            AddFilePosition(fileNameHash, fileInfoPos);
            Write(stream, null, fileInfoPos, fileInfo);//optimize file writing.
        }

        public int GetStartFreeCluster()
        {
            return GetStartCluster(INT_FreeClustersId);
        }

        /// <summary>
        /// Example: record index 2 lies at 2 * 12 + 4 = 28; the seek is skipped when the stream is
        /// already there.
        /// </summary>
        void SetStreamPosition(Stream stream, int fileInfoIndex)
        {
            long offset = fileInfoIndex * CacheFileInfo.FileInfoSize + 4; //4 bytes header at the file beginning.
            long currentPos = stream.Position;
            long relativeOffset = offset - currentPos;
            if (relativeOffset == 0)
                return;//already at the file place
            if (System.Math.Abs(relativeOffset) < currentPos)
                stream.Seek(relativeOffset, SeekOrigin.Current);
            else
                stream.Seek(offset, SeekOrigin.Begin);
        }

        /// <summary>
        /// With a shared reader the record is parsed from it; without one,
        /// CacheFileInfo.Read(Stream) collects exactly 12 bytes or throws EndOfStreamException.
        /// </summary>
        CacheFileInfo Read(Stream stream, BinaryReader reader, int fileInfoIndex)
        {
            SetStreamPosition(stream, fileInfoIndex);

            CacheFileInfo fileInfo = new CacheFileInfo();
            if (reader != null)
                fileInfo.Read(reader);
            else
                fileInfo.Read(stream);
            return fileInfo;
        }
        public void UpdateFileInfo(Stream stream, int fileNameHash, int fileSize, int startCluster)
        {
            if (!Contains(fileNameHash))
            {
                Add(stream, fileNameHash, fileSize, startCluster);
                return;
            }
            int filePosition = GetFilePosition(fileNameHash);

            // CacheFileInfo is a struct, so the copy is changed and then stored back into the
            // list.
            CacheFileInfo fileInfo = _FileInfoList[filePosition];
            fileInfo.FileSize = fileSize;
            fileInfo.StartCluster = startCluster;
            _FileInfoList[filePosition] = fileInfo;
            Write(stream, null, filePosition, fileInfo);//optimize file writing.
        }
        public void RenameFileInfo(Stream stream, int oldFileNameHash, int newFileNameHash)
        {
            if (!Contains(oldFileNameHash))
                return;
            int filePosition = GetFilePosition(oldFileNameHash);
            CacheFileInfo fileInfo = _FileInfoList[filePosition];
            fileInfo.FileNameHash = newFileNameHash;
            _FileInfoList[filePosition] = fileInfo;
            _FileInfoPositions.Remove(oldFileNameHash);
            _FileInfoPositions.Add(newFileNameHash, filePosition);
            Write(stream, null, filePosition, fileInfo);//optimize file writing.
        }
        public void UpdateFreeClusterInfo(Stream stream, int freeClustersCount, int startCluster)
        {
            UpdateFileInfo(stream, INT_FreeClustersId, freeClustersCount, startCluster);
        }

        /// <summary>
        /// Replaces the in-memory record with what its slot holds now, keeping the hash it is
        /// indexed under; the hash must already be present.
        /// </summary>
        void ReloadFileInfo(Stream stream, int fileNameHash)
        {
            int filePosition = GetFilePosition(fileNameHash);
            CacheFileInfo fileInfo = Read(stream, null, filePosition);
            fileInfo.FileNameHash = fileNameHash;
            _FileInfoList[filePosition] = fileInfo;
        }
        void ReloadFreeClusters(Stream stream)
        {
            ReloadFileInfo(stream, INT_FreeClustersId);
        }
        /// <summary>
        /// A known hash reloads just that record. An unknown one triggers a full reread only when
        /// the stream length differs from what the table accounts for.
        /// </summary>
        public void UpdateTable(Stream stream, int fileNameHash, bool reloadFreeClusters)
        {
            if (reloadFreeClusters)
                ReloadFreeClusters(stream);
            if (Contains(fileNameHash))
            {
                ReloadFileInfo(stream, fileNameHash);
                return;
            }
            // Example: 3 records account for 3 * 12 + 4 = 40 bytes; a 52-byte stream means a
            // record was added elsewhere, so Read runs.
            int tableSize = _FileInfoList.Count * CacheFileInfo.FileInfoSize + 4; //4 bytes header at the file beginning.
            if (stream.Length == tableSize)
                return;
            Read(stream);
        }

        void Write(Stream stream, BinaryWriter streamWriter, int fileInfoIndex, CacheFileInfo fileInfo)
        {
            // The writer made here is not disposed, since disposing a BinaryWriter would also
            // close the index stream.
            BinaryWriter writer = streamWriter;
            if (writer == null)
                writer = new BinaryWriter(stream);

            SetStreamPosition(stream, fileInfoIndex);

            fileInfo.Write(writer);
        }

        /// <summary>
        /// Header included: 4 + 12 * n bytes divided by 12 gives n, because the 4-byte header is
        /// shorter than a record.
        /// </summary>
        int GetRecordsCount(Stream stream)
        {
            if (stream.Length == 0)
                return 0;
            return (int)(stream.Length / CacheFileInfo.FileInfoSize);
        }

        public bool Contains(int fileNameHash)
        {
            return _FileInfoPositions.ContainsKey(fileNameHash);
        }
        public int GetStartCluster(int fileNameHash)
        {
            if (!Contains(fileNameHash))
                return -1;
            int filePosition = GetFilePosition(fileNameHash);
            return _FileInfoList[filePosition].StartCluster;
        }
        public int GetFileSize(int fileNameHash)
        {
            if (!Contains(fileNameHash))
                return -1;
            int filePosition = GetFilePosition(fileNameHash);
            return _FileInfoList[filePosition].FileSize;
        }

        /// <summary>
        /// Full reload that discards the in-memory table first; a stream holding only the header or
        /// nothing leaves it empty.
        /// </summary>
        public void Read(Stream stream)
        {
            _FileInfoList.Clear();
            _FileInfoPositions.Clear();
            if (stream.Length <= 4) //4 bytes header at the file beginning.
                return;//empty stream

            int count = GetRecordsCount(stream);
            // Two spare places leave room for records added later, such as the free-cluster
            // record.
            int capacity = count + 2; //for free clusters record
            _FileInfoList.Capacity = capacity;
            _FileInfoPositions = new Dictionary<int, int>(capacity);
            BinaryReader reader = new BinaryReader(stream);
            for (int i = 0; i < count; i++)
            {
                CacheFileInfo fileInfo = Read(stream, reader, i);
                _FileInfoList.Add(fileInfo);
                AddFilePosition(fileInfo.FileNameHash, i);
            }
        }
        /// <summary>
        /// Rewrites every record from slot 0 with one writer, leaving the position at the end of
        /// the last record; the stream is not shortened, which CacheFileSystem.Remove does itself.
        /// </summary>
        public void Write(Stream stream)
        {
            BinaryWriter streamWriter = new BinaryWriter(stream);

            for (int i = 0; i < _FileInfoList.Count; i++)
            {
                Write(stream, streamWriter, i, _FileInfoList[i]);
            }
        }
        /// <summary>
        /// Memory only: later records move down one index, so the hash map is rebuilt and the
        /// stream must be rewritten by the caller.
        /// </summary>
        public void RemoveFileInfo(int fileNameHash)
        {
            if (!Contains(fileNameHash))
                return;

            int filePosition = GetFilePosition(fileNameHash);
            _FileInfoList.RemoveAt(filePosition);

            // Every record after the removed one has a new index, so the whole map is rebuilt
            // rather than patched.
            _FileInfoPositions.Clear();

            int itemsCount = _FileInfoList.Count;
            for (int i = 0; i < itemsCount; i++)
            {
                CacheFileInfo fileInfo = _FileInfoList[i];
                AddFilePosition(fileInfo.FileNameHash, i);
            }
        }

        /// <summary>
        /// Returns -1 when the free record is missing.
        /// </summary>
        public int GetFreeClustersCount()
        {
            int count = GetFileSize(INT_FreeClustersId);           
            return count;
        }
    }

    /// <summary>
    /// Byte offsets of clusters in the data stream, in chain order.
    /// </summary>
    public class ClusterList : List<int>
    {
        public ClusterList() : base() { }
    }
}
