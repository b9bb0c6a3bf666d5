/*
 * Implements a small file system inside two streams: a data stream of linked 512-byte clusters,
 * and an index stream loaded into a CacheFileTable, where each entry's record gives its size and
 * first cluster and one reserved record heads a chain of free clusters. Write reloads the records
 * involved, lets AllocateClusters reuse, release or append clusters to fit the new length, updates
 * the entry record, then writes each 508-byte chunk followed by its successor's offset. Read
 * follows the chain from the start cluster and trims the result to the recorded size. The public
 * operations other than FileExists do their stream work between the provider's BeginAccess and
 * EndAccess.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
    /// <summary>
    /// Stores named entries as chains of 512-byte clusters in the data stream: 508 data bytes
    /// followed by a 4-byte offset of the next cluster, or -1 at the end. Entries are keyed only by
    /// a hash of the name (CacheUtils.GetNameHash).
    /// </summary>
    public class CacheFileSystem {
        /// <summary>
        /// Data part of a cluster; with the trailing offset a cluster spans 512 bytes, which is the
        /// step AllocateClusters uses for clusters appended at the end.
        /// </summary>
        const int IntClusterDataSize = 512-4; // 4 bytes is for offset
        /// <summary>
        /// Also serves as "no start cluster" in index records and matches the -1 that
        /// CacheFileTable returns for an unknown hash.
        /// </summary>
        const int IntEOF = -1; // -1 offset means EndOfFile
        
        /// <summary>
        /// Set to null by Close, after which Read and Write return without touching the streams.
        /// </summary>
        CacheFileTable _Files;
        Stream _DataStream;
        Stream _IndexStream;
        /// <summary>
        /// Supplies both streams, deletes their backing store and provides the lock taken by
        /// BeginAccess and EndAccess.
        /// </summary>
        ICacheFileSystemStreamProvider _StreamProvider;

        public CacheFileSystem() {
            _StreamProvider = new CacheFileSystemMemoryStreamProvider();
            InitStreams();
        }

        public CacheFileSystem(string storageFileName, string indexFileName)
        {
            _StreamProvider = new DefaultCacheFileSystemStreamProvider(storageFileName, indexFileName);
            InitStreams();
        }

        void CreateStreams()
        {
            _DataStream = _StreamProvider.CreateDataStream();
            _IndexStream = _StreamProvider.CreateIndexStream();
        }

        void DeleteStreamFiles()
        {
            _StreamProvider.DeleteStreams();
        }

        void CloseStreams()
        {
            if (_DataStream != null)
                _DataStream.Close();
            if (_IndexStream != null)
                _IndexStream.Close();
        }

        /// <summary>
        /// When CacheUtils.CheckVersion rejects the index stream, both streams are closed, their
        /// backing store deleted and fresh streams created with a version header written before the
        /// table is loaded, so an index in an unexpected format is discarded together with its
        /// data.
        /// </summary>
        void InitStreams() {
            _StreamProvider.BeginAccess();
            try {
                CreateStreams();
                if (!CacheUtils.CheckVersion(_IndexStream))
                {
                    CloseStreams();
                    DeleteStreamFiles();
                    CreateStreams();
                    CacheUtils.WriteCacheVersion(_IndexStream);
                }
                _Files = new CacheFileTable(_IndexStream);
            }
            finally {
                _StreamProvider.EndAccess();
            }
        }

        /// <summary>
        /// Must agree with SplitFileDataByClusters. Worked numbers: 0 bytes gives 0 clusters, 1000
        /// bytes gives 1000 / 508 + 1 = 2, and exactly 508 bytes also gives 2, the second cluster
        /// then holding only padding.
        /// </summary>
        int GetClusterCount(long fileDataLength)
        {
            if (fileDataLength == 0)
                return 0;
            return (int)(fileDataLength / IntClusterDataSize) + 1;
        }

        /// <summary>
        /// Reads from the stream's current position while sizing by its Length, so the data stream
        /// is expected to be at position 0. Every buffer except the last is a full 508 bytes.
        /// </summary>
        List<byte[]> SplitFileDataByClusters(Stream fileData)
        {
            List<byte[]> result = new List<byte[]>();
            long fileDataLength = fileData.Length;
            if (fileDataLength == 0) 
                return result;
            int srcLenght; 
            int clustersCount = GetClusterCount(fileDataLength);
            byte[] buffer;
            for (int i = 0; i < clustersCount - 1; i++) {
                buffer = new byte[IntClusterDataSize];
                fileData.Read(buffer, 0, IntClusterDataSize);
                result.Add(buffer);
            }
            // Example: 1000 bytes in 2 clusters leaves 1000 - 508 = 492 bytes for the last buffer;
            // for 508 bytes the last buffer is empty.
            srcLenght = (int)fileDataLength - (clustersCount - 1) * IntClusterDataSize;
            buffer = new byte[srcLenght];
            fileData.Read(buffer, 0, srcLenght);
            result.Add(buffer);

            return result;
        }
        /// <summary>
        /// Moves the data stream to an absolute offset and skips the seek when already there;
        /// either seek branch lands on the same absolute position.
        /// </summary>
        void SetStreamPosition(long currentOffset)
        {
            long currentPos = _DataStream.Position;
            if (currentOffset == _DataStream.Position)
                return;
            long relativeOffset = currentOffset - currentPos;
            if (Math.Abs(relativeOffset) < currentOffset) 
                _DataStream.Seek(relativeOffset, SeekOrigin.Current);
            else
                _DataStream.Seek(currentOffset, SeekOrigin.Begin);
        }

        /// <summary>
        /// A short last chunk is padded with zeros to 508 bytes, so the offset written next sits at
        /// cluster start + 508, where ReadNextOffset and ReadFileClusters look for it.
        /// </summary>
        void WriteDataBuffer(List<byte[]> clusteredData, int i)
        {
            byte[] buffer = clusteredData[i];
            int bufferLength = buffer.Length;
            _DataStream.Write(buffer, 0, bufferLength);
            if (bufferLength < IntClusterDataSize)
            {
                int delta = IntClusterDataSize - bufferLength;
                byte[] padding = new byte[delta];
                _DataStream.Write(padding, 0, delta);
            }
        }

        /// <summary>
        /// Writes only the first four of the eight bytes BitConverter produces for the long, which
        /// on a little-endian platform are the low 32 bits that ReadNextOffset decodes as an Int32.
        /// </summary>
        void WriteOffset(long nextOffset)
        {
            _DataStream.Write(BitConverter.GetBytes(nextOffset), 0, 4);
        }
        /// <summary>
        /// Reads at the current position; callers first seek to cluster + 508 or have just consumed
        /// the cluster's 508 data bytes.
        /// </summary>
        int ReadNextOffset()
        {
            int offset;
            byte[] nextOffsetBuffer = new byte[4];
            _DataStream.Read(nextOffsetBuffer, 0, 4);
            offset = BitConverter.ToInt32(nextOffsetBuffer, 0);
            return offset;
        } 

        /// <summary>
        /// Returns, in chain order, the byte offsets of the clusters the entry will use at the new
        /// length, and updates the free-cluster record to match. The entry record itself is left
        /// for the caller to update.
        /// </summary>
        ClusterList AllocateClusters(int fileNameHash, Stream fileData)
        {
            //Get info
            int startCluster = _Files.GetStartCluster(fileNameHash);
            int fileSize = -1;
            int clustersCount = _Files.GetFreeClustersCount();
            int currentFileClustersCount = 0;
            
            // An entry with no record or no clusters counts as 0 clusters.
            if (startCluster == IntEOF)
            {
                fileSize = -1;
                currentFileClustersCount = 0;
            }
            else 
            {
                fileSize = _Files.GetFileSize(fileNameHash);
                currentFileClustersCount = GetClusterCount(fileSize);
            }

            ClusterList result = new ClusterList();

            int desiredFileClustersCount = GetClusterCount(fileData.Length);
            // Same count: the existing chain is reused and Write overwrites it in place.
            if (desiredFileClustersCount == currentFileClustersCount)
            {// replace only
                return ReadFileClusters(startCluster);
            }
            else if (desiredFileClustersCount < currentFileClustersCount)
            {// release        
                // Example: 5 current clusters and 2 desired keeps the first 2 and hands the last 3
                // to the free list; Write then ends the kept chain with -1.
                int releasedClustersCount = currentFileClustersCount - desiredFileClustersCount;
                ClusterList currentClusters = ReadFileClusters(startCluster);
                result.AddRange(currentClusters.GetRange(0, desiredFileClustersCount));
                AddToFreeClusters(currentClusters.GetRange(desiredFileClustersCount, releasedClustersCount));
                return result;
            }
            else if (desiredFileClustersCount > currentFileClustersCount)
            { // append to the end file
                // Existing clusters come first so the entry keeps its start cluster; one extra
                // free cluster is read so the one after those taken can become the new free head.
                result.AddRange(ReadFileClusters(startCluster));
                int additionalClustersCount = desiredFileClustersCount - currentFileClustersCount;
                ClusterList freeClusters = ReadFileClusters(_Files.GetStartFreeCluster(), additionalClustersCount + 1);
                
                // Example: 4 free and 2 needed reads 3 free clusters, takes 2, makes the third the
                // head and leaves a count of 2.
                if (additionalClustersCount < clustersCount)
                {
                    result.AddRange(freeClusters.GetRange(0, additionalClustersCount));
                    SetFreeClusters(clustersCount - additionalClustersCount, freeClusters[additionalClustersCount]);
                    return result;
                }
                else
                {
                    // Example: 2 free and 5 needed takes both, empties the free record and appends
                    // 3 clusters at Length, Length + 512 and Length + 1024, which exist only once
                    // Write writes there.
                    result.AddRange(freeClusters);
                    MarkFreeClustersAsReleased();
                    additionalClustersCount -= clustersCount;
                    // Cluster offsets are Int32 throughout, so the data stream length is cast down
                    // here.
                    int freePos = (int)_DataStream.Length;
                    for (int i = 0; i < additionalClustersCount; i++)
                    {
                        result.Add(freePos);
                        freePos += IntClusterDataSize + CacheFileInfo.ClusterInfoSize;
                    }
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Empties the free list by storing count 0 and head -1, skipping the index write when the
        /// count is already 0.
        /// </summary>
        void MarkFreeClustersAsReleased()
        {
            int fileSize = _Files.GetFreeClustersCount();
            if (fileSize != 0)
                _Files.UpdateFreeClusterInfo(_IndexStream, 0, IntEOF);
        }

        /// <summary>
        /// The list must not be empty. It is the tail of a file's chain, so its last cluster
        /// already ends with -1; that cluster's offset slot is the splice point.
        /// </summary>
        void AddToFreeClusters(List<int> list)
        {        
            int nextFreeCluster = _Files.GetStartFreeCluster();
            int freeClusterCount = _Files.GetFreeClustersCount();
            // With no free list, the released chain simply becomes the free list.
            if (nextFreeCluster == IntEOF || freeClusterCount == 0)
            {
                _Files.UpdateFreeClusterInfo(_IndexStream, list.Count, list[0]);
                return;
            }
            // Writes the old free head into the last released cluster's offset slot, putting the
            // released clusters in front of the existing free chain, then records the new count
            // and head.
            long position = list[list.Count - 1];
            SetStreamPosition(position + IntClusterDataSize);
            WriteOffset(nextFreeCluster);
            _Files.UpdateFreeClusterInfo(_IndexStream, freeClusterCount + list.Count, list[0]);
        }

        void SetFreeClusters(int freeClustersCount, int startCluster)
        {
            _Files.UpdateFreeClusterInfo(_IndexStream, freeClustersCount, startCluster);
        }
        
        /// <summary>
        /// Follows next offsets from startCluster to the -1 terminator, reading each offset slot at
        /// cluster + 508; returns an empty list for -1.
        /// </summary>
        ClusterList ReadFileClusters(int startCluster)
        {
            ClusterList clusters = new ClusterList();
            if (startCluster == IntEOF) 
                return clusters;
            clusters.Add(startCluster);
            SetStreamPosition(startCluster + IntClusterDataSize);
            for (int clusterPos = ReadNextOffset(); clusterPos != IntEOF; clusterPos = ReadNextOffset())
            {
                clusters.Add(clusterPos);
                SetStreamPosition(clusterPos + IntClusterDataSize);
            }
            return clusters;
        }
        /// <summary>
        /// Stops once count offsets are collected or the chain ends, whichever comes first; the
        /// next offset is read before the count is checked.
        /// </summary>
        ClusterList ReadFileClusters(int startCluster, int count)
        {
            ClusterList clusters = new ClusterList();
            if (startCluster == IntEOF)
                return clusters;
            clusters.Add(startCluster);
            SetStreamPosition(startCluster + IntClusterDataSize);
            for (int clusterPos = ReadNextOffset(); clusterPos != IntEOF && clusters.Count != count; clusterPos = ReadNextOffset())
            {
                clusters.Add(clusterPos);
                SetStreamPosition(clusterPos + IntClusterDataSize);
            }
            return clusters;
        }

        /// <summary>
        /// Returns null for a null name, after Close, or when the hash has no record; returns an
        /// empty stream for an entry recorded with no clusters.
        /// </summary>
        public Stream Read(string fileName)
        {
            if (fileName == null || _Files == null)
                return null;
            _StreamProvider.BeginAccess();
            int fileNameHash = CacheUtils.GetNameHash(fileName);
            try
            {
                // Only this entry's record is refreshed from the index; reading allocates nothing,
                // so the free record is left as is.
                _Files.UpdateTable(_IndexStream, fileNameHash, false);
                if (!_Files.Contains(fileNameHash))
                    return null;
                int clusterStart = _Files.GetStartCluster(fileNameHash);
                if (clusterStart == IntEOF) 
                    return new MemoryStream();
                MemoryStream resultStream = new MemoryStream();
                byte[] buffer = new byte[IntClusterDataSize];
                int readed = 0;
                // After the 508 data bytes are read the stream sits on the cluster's offset slot,
                // so ReadNextOffset in the loop step yields the next cluster.
                for (; clusterStart != IntEOF; clusterStart = ReadNextOffset())
                {
                    SetStreamPosition(clusterStart);
                    readed = _DataStream.Read(buffer, 0, IntClusterDataSize);
                    resultStream.Write(buffer, 0, readed);
                }
                resultStream.Seek(0, SeekOrigin.Begin);
                // Trims the last cluster's padding; a 1000-byte entry reads 1016 bytes from two
                // clusters and is cut back to 1000.
                resultStream.SetLength(_Files.GetFileSize(fileNameHash));
                return resultStream;
            }
            finally
            {
                _StreamProvider.EndAccess();
            }
        }

        /// <summary>
        /// Does nothing for a null name or after Close. fileData should be positioned at its start,
        /// since splitting reads from the current position.
        /// </summary>
        public void Write(string fileName, Stream fileData)
        {
            if (fileName == null || _Files == null)
                return;
            _StreamProvider.BeginAccess();
            int fileNameHash = CacheUtils.GetNameHash(fileName);
            try
            {
                // Reloads the free record and this entry's record so allocation works on the index
                // as stored, including changes made by other instances sharing it.
                _Files.UpdateTable(_IndexStream, fileNameHash, true);
                ClusterList fileClusters = AllocateClusters(fileNameHash, fileData);
                int clusterStart = IntEOF;
                if (fileClusters.Count > 0)
                    clusterStart = fileClusters[0];
                // The record is written before the data; empty data stores start cluster -1 and
                // the loop below writes nothing.
                _Files.UpdateFileInfo(_IndexStream, fileNameHash, (int)fileData.Length, clusterStart);
                List<byte[]> clusteredData = SplitFileDataByClusters(fileData);
                int clusteredLength = clusteredData.Count;
                long currentOffset = clusterStart;
                long nextOffset = IntEOF;
                for (int i = 0; i < clusteredLength; i++)
                {
                    currentOffset = fileClusters[i];
                    // Each cluster's trailer points to its successor, and the last one gets -1 to
                    // end the chain.
                    if (i < clusteredLength - 1)
                        nextOffset = fileClusters[i + 1];
                    else
                        nextOffset = IntEOF;
                    SetStreamPosition(currentOffset);
                    WriteDataBuffer(clusteredData, i);
                    WriteOffset(nextOffset);
                }
                _DataStream.Flush();
            }
            finally
            {
                _StreamProvider.EndAccess();
            }
        }

        /// <summary>
        /// Releases all of the entry's clusters, drops its record, then rewrites the whole table
        /// because the records after it move down one slot. FileExists consults only the in-memory
        /// table.
        /// </summary>
        public void Remove(string fileName) {
            if (fileName == null)
                return;
            int fileNameHash = CacheUtils.GetNameHash(fileName);
            _StreamProvider.BeginAccess();
            try {
                if (!FileExists(fileName))
                    return;
                _Files.UpdateTable(_IndexStream, fileNameHash, true);
                MemoryStream nullStream = new MemoryStream();
                // Allocating for an empty stream takes the shrink path with 0 desired clusters, so
                // every cluster of the entry joins the free list.
                ClusterList allocatedClusters = AllocateClusters(fileNameHash, nullStream);// this will release file clusters
                _Files.RemoveFileInfo(fileNameHash);
                _Files.Write(_IndexStream);
                // Cuts off the slot left stale by the move; with 3 records the index was 40 bytes,
                // and after rewriting 2 the position and new length are 28.
                _IndexStream.SetLength(_IndexStream.Position);
                _DataStream.Flush();
            }
            finally {
                _StreamProvider.EndAccess();
            }
        }
        /// <summary>
        /// Checks only the in-memory table without taking the lock, so an entry added through
        /// another instance is seen only after a later reload.
        /// </summary>
        public bool FileExists(string fileName)
        {
            if (fileName == null)
                return false;
            int fileNameHash = CacheUtils.GetNameHash(fileName);
            //no file update needed
            return _Files.Contains(fileNameHash);
        }

        /// <summary>
        /// Changes only the hash in the record; the data clusters stay as they are. The table is
        /// not reloaded first, and an old name with no record in memory is ignored.
        /// </summary>
        public void RenameFile(string fileName, string newFileName)
        {
            _StreamProvider.BeginAccess();
            try
            {
                if (fileName == null || newFileName == null)
                    return;
                int oldFileNameHash = CacheUtils.GetNameHash(fileName);
                int newFileNameHash = CacheUtils.GetNameHash(newFileName);
                _Files.RenameFileInfo(_IndexStream, oldFileNameHash, newFileNameHash);
            }
            finally
            {
                _StreamProvider.EndAccess();
            }
        }

        /// <summary>
        /// Exceptions from closing the streams are swallowed; afterwards Read and Write return
        /// early because _Files is null.
        /// </summary>
        public void Close() {
            _StreamProvider.BeginAccess();
            try {
                _Files = null;
                CloseStreams();
            }
            catch {
            }
            finally {
                _StreamProvider.EndAccess();
            }
        }
        /// <summary>
        /// Closes the streams before deleting their backing store and swallows any exception;
        /// _Files is left set.
        /// </summary>
        public void DeleteStreams() {
            _StreamProvider.BeginAccess();
            try {
                CloseStreams();
                DeleteStreamFiles();
            }
            catch {
            }
            finally {
                _StreamProvider.EndAccess();
            }
        }
    }
}
