/*
 * Holds one metadata stream header read from the shared reader: its offset and size within the
 * metadata range and its name, which MetaData.GetByteReaderForStream matches to find streams such
 * as #US.
 */
using System;


namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class StreamHeader {

        #region Private Fields

        private MetaData m_MetaData;
        private Int32 m_Offset;
        private Int32 m_Size;
        private String m_Name;
        
        #endregion

        internal StreamHeader(MetaData metaData, ByteReader reader) {
            if (metaData == null) {
                throw new ArgumentNullException("metaData");
            }

            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            this.m_MetaData = metaData;
            // Reads advance the shared reader, so MetaData must build headers one after another in
            // file order.
            this.m_Offset = reader.ReadInt32();
            this.m_Size = reader.ReadInt32();
            this.m_Name = reader.ReadHeaderName();
        }

        internal Int32 Offset {
            get { return this.m_Offset; }
        }

        internal Int32 Size {
            get { return this.m_Size; }
        }

        internal String Name {
            get { return this.m_Name; }
        }
    }
}
