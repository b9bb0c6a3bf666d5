/*
 * Wraps the #Blob, #GUID and #Strings metadata streams, each through a ByteReader that MetaData
 * returns for the stream name. Entries are read at offsets relative to the stream start without
 * moving any cursor. After CleanUp drops the reader, lookups stop reading: GetBlob and GetString
 * return null, and GetGuid returns Guid.Empty.
 */
using System;

namespace DevExpress.ZenmeRix.AssemblyParser  {
    class BlobHeap {
        ByteReader m_Reader;
        internal BlobHeap(MetaData metaData)
        {
            if(metaData == null)
                throw new ArgumentNullException("metaData");
            m_Reader = metaData.GetByteReaderForStream("#Blob");
        }
        public void CleanUp()
        {
            m_Reader = null;
        }
        internal Byte[] GetBlob(Int32 offset)
        {
            if (m_Reader == null)
                return null;
            // Out-of-range offsets throw ArgumentOutOfRangeException from ReadBlob.
            return m_Reader.ReadBlob(offset);
        }
    }
    class GuidHeap    {
        ByteReader m_Reader;
        internal GuidHeap(MetaData metaData)
        {
            if (metaData == null)
                throw new ArgumentNullException("metaData");
            m_Reader = metaData.GetByteReaderForStream("#GUID");
        }
        public void CleanUp()
        {
            m_Reader = null;
        }
        public Guid GetGuid(Int32 offset)
        {
            if (m_Reader == null)
                return Guid.Empty;
            return m_Reader.ReadGuid(offset);
        }
    }
    class StringsHeap {
        ByteReader m_Reader;
        internal StringsHeap(MetaData metaData)
        {
            if(metaData == null)
                throw new ArgumentNullException("metaData");
            m_Reader = metaData.GetByteReaderForStream("#Strings");
        }
        public void CleanUp()
        {
            m_Reader = null;
        }
        internal String GetString(Int32 offset)
        {
            if (m_Reader == null)
                return null;
            // Also returns null when no zero terminator follows the offset within the stream.
            return m_Reader.ReadString(offset);
        }
    }
}
