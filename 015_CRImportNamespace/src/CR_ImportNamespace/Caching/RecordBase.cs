/*
 * Base for storable records whose byte image has the fixed length GetSize returns. GetBytes writes
 * through WriteBytes into an exactly sized buffer, and ParseBytes reads the image back. Subclasses
 * that add fields override GetSize, WriteBytes and ParseBytes together, calling the base versions
 * first so the key comes first.
 */
using System;
using System.IO;

namespace CR_ImportNamespace.Caching
{
    public abstract class RecordBase : IRecord
    {
        #region Public Methods
        public long Key { get; set; }
        public virtual int GetSize()
        {
            // Eight bytes, matching the Int64 key that WriteBytes writes.
            return (int)sizeof(ulong);
        }
        public byte[] GetBytes()
        {
            // A MemoryStream over a fixed array cannot grow, so writing more than GetSize bytes
            // throws NotSupportedException.
            byte[] bytes = new byte[GetSize()];
            using (MemoryStream stream = new MemoryStream(bytes, true))
            using (BinaryWriter writer = StreamUtils.GetBinaryWriter(stream))
                WriteBytes(writer);
            return bytes;
        }
        public void ParseBytes(byte[] bytes)
        {

            using (MemoryStream stream = new MemoryStream(bytes, false))
            using (BinaryReader reader = StreamUtils.GetBinaryReader(stream))
                ParseBytes(reader);
        }
        #endregion Public Methods
        #region Protected Methods
        protected virtual void WriteBytes(BinaryWriter writer)
        {
            writer.Write(Key);
        }
        protected virtual void ParseBytes(BinaryReader reader)
        {
            Key = (long)reader.ReadInt64();
        }
        protected Int32 GetStringBufferSize(String str)
        {
            return StreamUtils.GetStringBufferSize(str);
        }
        #endregion Protected Methods

        #region IRecord Members
        public abstract IRecord CreateInstance();
        #endregion
    }
}
