/*
 * File-backed store of keyed records, located through an index kept in the same file. The file
 * holds a header, then record bytes, then the serialized index at IndexOffset. Each new or resized
 * record is written at IndexOffset and the offset moves past it, so the index always follows the
 * last record and is rewritten by FlushHeaderIndexTable. Begin calls are counted: the call that
 * brings the total to one opens the file and loads header and index, recreating an empty file on
 * failure, and the matching last End call closes it. Record operations require the matching read
 * or write scope.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace CR_ImportNamespace.Caching
{
    public class RandomAccessRecordStorage<Record> : IRecordStorage<Record>
        where Record : IRecord, new()
    {
        private StorageHeader _Header;
        private RecordsIndex _Index;
        private FileStream _Stream;
        private Semaphore _StorageSemaphore;
        private String _StoragePath;
        private Int32 _StorageVersion;
        private String _StorageName;
        /// <summary>
        /// The sum of these two nesting depths decides when the stream is opened and closed.
        /// </summary>
        private Int32 _BeginWriteCounter;
        private Int32 _BeginReadCounter;
        /// <summary>
        /// Prototype used only to call CreateInstance for every record read.
        /// </summary>
        private Record _RecordFactory = new Record();
        /// <summary>
        /// Reused read buffer, grown to the largest record read so far. It can be longer than the
        /// current record, so parsing must stop at the record's own fields.
        /// </summary>
        private byte[] _Bytes = new Byte[100]; //preallocate buffer of 100 bytes

        /// <summary>
        /// When true, a failed open creates an empty file at once, and ReleaseStream treats a
        /// missing stream as an error.
        /// </summary>
        internal bool RequestEmptyStorageImmediately { get; set; }
        public RandomAccessRecordStorage(String path, Int32 version, String name)
        {
            _StoragePath = path;
            _StorageVersion = version;
            _StorageName = name;
            RequestEmptyStorageImmediately = true;
        }

        #region Public Members
        /// <summary>
        /// Setting a counter to one makes the following End call act as the outermost one. For
        /// writes, that means pending index changes are flushed before closing.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (_BeginWriteCounter > 0)
                {
                    _BeginWriteCounter = 1;
                    this.EndWrite();
                }
                if (_BeginReadCounter > 0)
                {
                    _BeginReadCounter = 1;
                    this.EndRead();
                }
                ForceDisposeStream();
                _Index = null;
                _Header = null;
            }
        }

        /// <summary>
        /// Closes the stream, releases the semaphore if one was obtained, and requests an optimized
        /// collection of generation 2.
        /// </summary>
        private void ForceDisposeStream()
        {
            if (_Stream != null)
                _Stream.Dispose();
            _Stream = null;
            if (_StorageSemaphore != null)
                _StorageSemaphore.Release();
            _StorageSemaphore = null;
            GC.Collect(2, GCCollectionMode.Optimized);
        }
        private Semaphore StorageSemaphore
        {
            get { return _StorageSemaphore = _StorageSemaphore ?? RequestSemaphore(); }
        }
        /// <summary>
        /// The semaphore is named after the file name without its extension, so storages on the
        /// same file share one system-wide semaphore with two slots.
        /// </summary>
        private Semaphore RequestSemaphore()
        {
            String semName = Path.GetFileNameWithoutExtension(_StoragePath);
            try
            {
                return Semaphore.OpenExisting(semName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return new Semaphore(2, 2, semName);
            }
        }

        private byte[] GetMD5Hash(byte[] bytes)
        {
            byte[] result;
            using (MD5 algorithm = MD5.Create())
                result = algorithm.ComputeHash(bytes);
            return result;
        }
        /// <summary>
        /// Null inputs or different lengths count as unequal; otherwise the arrays are compared
        /// byte by byte.
        /// </summary>
        private bool CheckMd5Equality(byte[] hash1, byte[] hash2)
        {
            if (hash1 == null || hash2 == null)
                return false;
            if (hash1.Length != hash2.Length)
                return false;
            for (int i = 0; i < hash2.Length; i++)
            {
                if (hash1[i] != hash2[i])
                    return false;
            }
            return true;
        }
        private bool ValidateMD5(byte[] buffer, byte[] hash)
        {
            if (hash == null || buffer == null)
                return false;
            byte[] calculatedHash = GetMD5Hash(buffer);
            return CheckMd5Equality(calculatedHash, hash);
        }

        /// <summary>
        /// If the new header's index hash equals the one already loaded, the in-memory index is
        /// kept and the index bytes are not re-read. Any failure, including a hash mismatch,
        /// surfaces as IOException, which CaptureStream catches to recover.
        /// </summary>
        private void ReadHeaderAndIndexTable()
        {
            try
            {
                using (BinaryReader reader = StreamUtils.GetBinaryReader(_Stream))
                {
                    // On the first open the header is null, so the comparison fails and the index
                    // is always read.
                    byte[] OldIndexMD5 = _Header != null ? _Header.IndexMD5 : null;
                    _Header = StorageHeader.Read(reader);
                    if (CheckMd5Equality(OldIndexMD5, _Header.IndexMD5))
                        return;
                    _Stream.Position = _Header.IndexOffset;
                    byte[] indexBytes = reader.ReadBytes(_Header.IndexSize);
                    
                    if (!ValidateMD5(indexBytes, _Header.IndexMD5))
                        throw new IOException();
                    _Index = new RecordsIndex(indexBytes);
                }
            }
            catch
            {
                throw new IOException();
            }
        }
        /// <summary>
        /// Writes nothing when not initialized, for example after a failed open with
        /// RequestEmptyStorageImmediately false. The size and hash are recomputed from the exact
        /// bytes written, so the next read can verify them.
        /// </summary>
        private void FlushHeaderIndexTable()
        {
            if (!Initialized)
                return;
            byte[] indexBytes = _Index.GetBytes();
            using (BinaryWriter writer = StreamUtils.GetBinaryWriter(_Stream))
            {
                _Header.IndexSize = indexBytes.Length;
                _Header.IndexMD5 = GetMD5Hash(indexBytes);
                _Header.Write(writer);
                _Stream.Position = _Header.IndexOffset;
                writer.Write(indexBytes, 0, indexBytes.Length);
            }
            // Pushes the buffered header and index to the file before the stream may be closed.
            _Stream.Flush();
        }

        /// <summary>
        /// Deletes any existing file, then starts an index placed directly after the header. The
        /// finally block flushes and raises StorageInvalidated even if setup throws.
        /// </summary>
        public void InitializeEmptyStorage(String path, Int32 version, String name)
        {
            if (_Stream != null)
                _Stream.Dispose();
            if (File.Exists(path))
                File.Delete(path);
            _Stream = File.Open(path, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                _Index = RecordsIndex.CreateEmpty();
                _Header = new StorageHeader(version, name);
                _Header.IndexOffset = _Header.GetSize();
                _Header.IndexSize = _Index.GetSize();
            }
            finally
            {
                FlushHeaderIndexTable();
                RaiseStorageInvalidated();
            }
        }

        private void RaiseStorageInvalidated()
        {
            if (StorageInvalidated != null)
                StorageInvalidated(this);
        }

        private void CaptureStream()
        {
            // Nested Begin calls return here, so the file is opened and validated once per
            // outermost scope.
            if (_BeginReadCounter + _BeginWriteCounter != 1) //only first begin operation do the work
                return;
            if (_Stream != null)
                throw new InvalidOperationException();
            try
            {
                _Stream = File.Open(_StoragePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                ReadHeaderAndIndexTable();
                // FileNotFoundException derives from IOException, so a version or name mismatch
                // takes the same recovery path as a corrupt file.
                if (Version != _StorageVersion || Name != _StorageName)
                    throw new FileNotFoundException();
            }
            catch (IOException)
            {
                _Index = null;
                _Header = null;
                if (RequestEmptyStorageImmediately)
                    InitializeEmptyStorage(_StoragePath, _StorageVersion, _StorageName);
            }
        }
        private void ReleaseStream()
        {
            // Runs before the caller decrements its counter, so a total of one means this End
            // closes the outermost scope.
            if (_BeginReadCounter + _BeginWriteCounter != 1) //only last end operation do the work
                return;
            if (RequestEmptyStorageImmediately && (_Stream == null))
                throw new InvalidOperationException();
            ForceDisposeStream();
        }
        /// <summary>
        /// Same size: the bytes are overwritten in place and the index needs no change.
        /// </summary>
        private void UpdateInTheExistingIndex(RecordIndexDescriptor descriptor, Record record)
        {
            byte[] recordBytes = record.GetBytes();

            _Stream.Position = descriptor.Offset;
            _Stream.Write(recordBytes, 0, recordBytes.Length);
        }
        /// <summary>
        /// The old byte range is re-registered under a freshly drawn key, passing false where
        /// AddNewRecord passes true. The record's descriptor is then pointed at new bytes at the
        /// end of the data. For example, a record grown from 40 to 48 bytes with IndexOffset 1000
        /// goes to 1000–1047, its descriptor becomes offset 1000 and size 48, and IndexOffset
        /// becomes 1048.
        /// </summary>
        private void UpdateWithReplacingIndex(RecordIndexDescriptor descriptor, Record record)
        {
            byte[] recordBytes = record.GetBytes();
            long oldKey = _Header.NextIncrementKey();
            _Index.RegisterDescriptor(oldKey, descriptor.Offset, descriptor.Size, false);

            _Stream.Position = _Header.IndexOffset;
            _Stream.Write(recordBytes, 0, recordBytes.Length);
            // UpdateDescriptor must receive the offset before it is advanced on the next line.
            _Index.UpdateDescriptor(descriptor, _Header.IndexOffset, recordBytes.Length);
            _Header.IndexOffset += recordBytes.Length;
            _Header.IndexSize = _Index.GetSize();
        }
        #endregion Private Methods
        #region IRecordStorage Members
        public String StoragePath
        {
            get { return _StoragePath; }
        }
        public Int32 Version
        {
            get { return _Header.Version; }
        }
        public String Name
        {
            get { return _Header.Name; }
        }
        public Boolean Initialized
        {
            get { return (_Index != null) && (_Header != null) && (!_Header.IsEmpty); }
        }
        public Boolean CanWrite
        {
            get { return _BeginWriteCounter > 0; }
        }
        public Boolean CanRead
        {
            get { return _BeginReadCounter > 0; }
        }
        public void BeginWrite()
        {
            lock (this)
            {
                _BeginWriteCounter++;
                CaptureStream();
            }
        }
        public void EndWrite()
        {
            lock (this)
            {
                if (_BeginWriteCounter == 1)
                    FlushHeaderIndexTable();
                ReleaseStream();
                if (_BeginWriteCounter > 0)
                    _BeginWriteCounter--;
            }
        }
        public void BeginRead()
        {
            lock (this)
            {
                _BeginReadCounter++;
                CaptureStream();
            }
        }
        public void EndRead()
        {
            lock (this)
            {
                ReleaseStream();
                if (_BeginReadCounter > 0)
                    _BeginReadCounter--;
            }
        }
        public void Optimize()
        {
            throw new NotSupportedException();
        }
        public event StorageInvalidatedEventHandler StorageInvalidated;
        #endregion IRecordStorage Members
        #region IRecordStorage<Record> Members
        /// <summary>
        /// The key comes from the header's counter. The record overwrites the start of the old
        /// on-disk index, and the in-memory index stays authoritative until EndWrite flushes it at
        /// the new offset. For example, with IndexOffset 500, a 30-byte record is written at 500
        /// and registered as offset 500, size 30, after which IndexOffset becomes 530.
        /// </summary>
        public Int64 AddNewRecord(Record record)
        {
            if (!CanWrite)
                throw new InvalidOperationException();
            record.Key = _Header.NextIncrementKey();
            byte[] recordBytes = record.GetBytes();

            _Stream.Position = _Header.IndexOffset;
            _Stream.Write(recordBytes, 0, recordBytes.Length);
            _Index.RegisterDescriptor(record.Key, _Header.IndexOffset, recordBytes.Length, true);
            _Header.IndexSize = _Index.GetSize();
            _Header.IndexOffset += recordBytes.Length;
            return record.Key;
        }
        public void RemoveRecord(Record record)
        {
            if (!CanWrite)
                throw new InvalidOperationException();
            // Only the descriptor is dropped; the record's bytes stay in the file, and Optimize
            // does not reclaim them.
            _Index.RemoveDescriptor(record.Key);
        }
        public void UpdateRecord(Record record)
        {
            if (!CanWrite)
                throw new InvalidOperationException();
            RecordIndexDescriptor descriptor = _Index.FindDescriptor(record.Key);
            if (!descriptor.Exist)
                throw new InvalidOperationException();
            // GetSize is compared with the stored size to decide between overwriting in place and
            // appending.
            if (descriptor.Size == record.GetSize())
                UpdateInTheExistingIndex(descriptor, record);
            else
                UpdateWithReplacingIndex(descriptor, record);
        }
        public Record ReadRecord(Int64 key)
        {
            if (!CanRead)
                throw new InvalidOperationException();
            RecordIndexDescriptor descriptor = _Index.FindDescriptor(key);
            // The found descriptor must exist and carry exactly the requested key.
            if (!descriptor.Exist || descriptor.Key != key)
                throw new InvalidOperationException();
            return ReadRecord(descriptor);
        }
        public Record ReadRecord(RecordIndexDescriptor descriptor)
        {
            if (!CanRead)
                throw new InvalidOperationException();
            _Stream.Position = descriptor.Offset;
            if (_Bytes.Length < descriptor.Size)
                _Bytes = new byte[descriptor.Size];
            _Stream.Read(_Bytes, 0, descriptor.Size);
            // Each read returns a new instance parsed from the shared buffer.
            Record record = (Record)_RecordFactory.CreateInstance();
            record.ParseBytes(_Bytes);
            return record;
        }
        /// <summary>
        /// This is an iterator, so CanRead is checked only when enumeration starts. The whole
        /// enumeration must therefore run inside a read scope.
        /// </summary>
        public IEnumerable<Record> GetRecords(bool existingOnly)
        {
            if (!CanRead)
                throw new InvalidOperationException();
            foreach (RecordIndexDescriptor descriptor in _Index.GetDescriptors())
            {
                if (existingOnly && !descriptor.Exist)
                    continue;
                Record record = (Record)ReadRecord(descriptor);
                yield return record;
            }
        }
        public Int64 TotalInvalidatedSize
        {
            get { return _Index.TotalInvalidatedSize; }
        }
        public Int64 TotalRecordSize
        {
            get { return _Index.TotalRecordSize; }
        }
        #endregion IRecordStorage<Record> Members
    }
}
