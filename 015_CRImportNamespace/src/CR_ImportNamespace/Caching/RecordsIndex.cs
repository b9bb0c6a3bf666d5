/*
 * Keeps an in-memory index of a record file, mapping each record key to its byte offset, size and
 * live flag, and serializes that index to and from a flat byte array. Sizes of live and removed
 * records are summed separately as entries are added, removed or resized. StorageHeader holds the
 * fixed fields at the start of the file, including where the index lies and its hash, and reads or
 * writes them at stream position zero.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DevExpress.ZenmeRix.Collections;

#endregion

namespace CR_ImportNamespace.Caching {
  internal class RecordsIndex {
    Hashtable _Records;
    private long _TotalInvalidatedSize;
    private long _TotalRecordSize;
    /// <summary>
    /// Each entry takes 21 bytes read in order: key (8), offset (8), size (4), exist flag (1); a
    /// 42-byte buffer yields two descriptors, and a trailing partial entry makes BitConverter
    /// throw.
    /// </summary>
    void ParseIndexTable(byte[] buffer) {
      Hashtable records = DictionaryFactory.CreateAdaptiveHash();
      int index = 0;
      while(index < buffer.Length) {
        RecordIndexDescriptor descriptor = new RecordIndexDescriptor();
        descriptor.Key = BitConverter.ToInt64(buffer, index);
        index += 8;
        descriptor.Offset = BitConverter.ToInt64(buffer, index);
        index += 8;
        descriptor.Size = BitConverter.ToInt32(buffer, index);
        index += 4;
        descriptor.Exist = BitConverter.ToBoolean(buffer, index);
        index += 1;
        AddNewDescriptor(records, descriptor);
      }
      _Records = records;
    }
    void AddNewDescriptor(Hashtable records, RecordIndexDescriptor descriptor) {
      if(!descriptor.Exist)
        _TotalInvalidatedSize += descriptor.Size;
      else
        _TotalRecordSize += descriptor.Size;
      // Hashtable.Add throws on a duplicate key, so a buffer with repeated keys fails to parse.
      records.Add(descriptor.Key, descriptor);
    }
    public static RecordsIndex CreateEmpty() {
      return new RecordsIndex(new byte[0]);
    }
    public RecordsIndex(byte[] buffer) {
      ParseIndexTable(buffer);
    }
    public int GetSize() {
      // Matches the 21-byte entry layout: 3 entries give 63 bytes, the exact size of the GetBytes
      // buffer.
      return _Records.Count * 21;
    }
    public byte[] GetBytes() {
      byte[] buffer = new byte[GetSize()];
      // The fixed-size writable MemoryStream cannot grow, so GetSize must agree with what the loop
      // writes; entries come out in hashtable order, not key order.
      using(MemoryStream stream = new MemoryStream(buffer, true)) {
        using(BinaryWriter writer = StreamUtils.GetBinaryWriter(stream)) {
          foreach(DictionaryEntry entry in _Records) {
            RecordIndexDescriptor descriptor = (RecordIndexDescriptor)entry.Value;
            writer.Write(descriptor.Key);
            writer.Write(descriptor.Offset);
            writer.Write(descriptor.Size);
            writer.Write(descriptor.Exist);
          }
        }
      }
      return buffer;
    }
    public void RegisterDescriptor(long key, long offset, int size, bool exist) {
      if(_Records.ContainsKey(key))
        throw new InvalidOperationException();
      else {
        RecordIndexDescriptor descriptor = new RecordIndexDescriptor();
        descriptor.Key = key;
        descriptor.Offset = offset;
        descriptor.Size = size;
        descriptor.Exist = exist;
        AddNewDescriptor(_Records, descriptor);
      }
    }
    public void RemoveDescriptor(long key) {
      if(!_Records.ContainsKey(key))
        throw new InvalidOperationException();
      RecordIndexDescriptor descriptor = (RecordIndexDescriptor)_Records[key];
      if(!descriptor.Exist)
        throw new InvalidOperationException();
      // The record's bytes move from TotalRecordSize to TotalInvalidatedSize, and the entry stays
      // in the table.
      descriptor.Exist = false;
      _TotalRecordSize -= descriptor.Size;
      _TotalInvalidatedSize += descriptor.Size;
    }
    /// <summary>
    /// Only TotalRecordSize is adjusted, by the size change: a record growing from 100 to 130 bytes
    /// adds 30.
    /// </summary>
    public void UpdateDescriptor(RecordIndexDescriptor descriptor, long offset, int size) {
      descriptor.Offset = offset;
      if(descriptor.Size != size)
        _TotalRecordSize += size - descriptor.Size;
      descriptor.Size = size;
    }
    public RecordIndexDescriptor FindDescriptor(long key) {
      if(!_Records.ContainsKey(key))
        throw new InvalidOperationException();
      return (RecordIndexDescriptor)_Records[key];
    }
    public IEnumerable<RecordIndexDescriptor> GetDescriptors() {
      foreach(RecordIndexDescriptor entry in _Records.Values)
        yield return entry;
    }
    public long TotalInvalidatedSize {
      get { return _TotalInvalidatedSize; }
    }
    public long TotalRecordSize {
      get { return _TotalRecordSize; }
    }
  }
  public class StorageHeader {
    const int HASH_SIZE = 16;
    public int Version { get; protected set; }
    public string Name { get; protected set; }
    public long LastIncrementKey { get; protected set; }
    public long IndexOffset { get; set; }
    public int IndexSize { get; set; }
    public byte[] IndexMD5 { get; set; }
    public StorageHeader()
      : this(-1, string.Empty) {
    }
    public StorageHeader(int version, string name) {
      Version = version;
      Name = name;
      LastIncrementKey = 0;
    }
    /// <summary>
    /// Seeks to the start and reads fields in the order Write emits them; an MD5 length other than
    /// 16 is treated as a corrupt header.
    /// </summary>
    public static StorageHeader Read(BinaryReader br) {
      br.BaseStream.Position = 0;
      StorageHeader result = new StorageHeader();
      result.Version = br.ReadInt32();
      result.Name = br.ReadString();
      result.LastIncrementKey = br.ReadInt64();
      result.IndexOffset = br.ReadInt64();
      result.IndexSize = br.ReadInt32();
      int md5Size = br.ReadInt32();
      if(md5Size != HASH_SIZE)
        throw new IOException();
      result.IndexMD5 = br.ReadBytes(md5Size);
      return result;
    }
    public void Write(BinaryWriter bw) {
      bw.BaseStream.Position = 0;
      bw.Write(Version);
      bw.Write(Name);
      bw.Write(LastIncrementKey);
      bw.Write(IndexOffset);
      bw.Write(IndexSize);
      // IndexMD5 must be assigned before writing, since its length and bytes are written out.
      bw.Write(IndexMD5.Length);
      bw.Write(IndexMD5);
    }
    public bool IsEmpty { get { return Version == -1 && string.IsNullOrEmpty(Name); } }
    /// <summary>
    /// Fixed fields plus the name's estimated buffer: for Name "Types" this is 4 + 7 + 8 + 8 + 4 +
    /// 4 + 16 = 51 bytes.
    /// </summary>
    public int GetSize() { return 4 + StreamUtils.GetStringBufferSize(Name) + 8 + 8 + 4 + 4 + HASH_SIZE; }
    /// <summary>
    /// Post-increment: returns the current value and then advances it, so on a new header the first
    /// key is 0 and LastIncrementKey becomes 1.
    /// </summary>
    public long NextIncrementKey() { return LastIncrementKey++; }
    public override string ToString() { return string.Format("{0}, v{1}, inc{2}", Name, Version, LastIncrementKey); }
  }
}
