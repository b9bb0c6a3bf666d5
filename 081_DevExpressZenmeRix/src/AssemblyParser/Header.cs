/*
 * Serves as the base for the PE header readers. Every read helper forwards to the PEImage's single
 * ByteReader, so each header consumes bytes from wherever the shared cursor stands, and headers
 * have to be built in file order. A null image is rejected at construction.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.AssemblyParser {
    abstract class Header {
        private PEImage m_PEImage;
        internal Header(PEImage peImage)
        {
            if(peImage == null)
                throw new ArgumentNullException("peImage");
            m_PEImage = peImage;
        }
        protected IList<Byte> ReadBytes(Int32 count) 
        {
            // Returns the list from ByteReader.Read, which throws for a zero, negative or
            // over-long count.
            return m_PEImage.Reader.Read(count);
        }
        protected Byte ReadByte()
        {
            return m_PEImage.Reader.ReadByte();
        }
        protected Int16 ReadInt16()
        {
            return m_PEImage.Reader.ReadInt16();
        }
        protected UInt16 ReadUInt16()
        {
            return m_PEImage.Reader.ReadUInt16();
        }
        protected Int32 ReadInt32()
        {
            return m_PEImage.Reader.ReadInt32();
        }
        protected UInt32 ReadUInt32()
        {
            return m_PEImage.Reader.ReadUInt32();
        }
        protected Int64 ReadInt64()
        {
            return m_PEImage.Reader.ReadInt64();
        }
        protected UInt64 ReadUInt64()
        {
            return m_PEImage.Reader.ReadUInt64();
        }
        protected PEImage PEImage {
            get
            {
                return m_PEImage;
            }
        }
    }
}
