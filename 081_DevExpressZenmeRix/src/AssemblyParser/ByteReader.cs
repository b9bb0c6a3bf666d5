/*
 * Reads primitive values, strings, GUIDs, blobs and metadata table indexes from a window of a byte
 * list, keeping a single cursor that the sequential reads advance. The window runs from m_Start to
 * m_End (exclusive) as absolute indexes into m_Data, and the cursor is stored absolute too.
 * Position and the offset-taking readers (ReadString, ReadGuid, ReadBlob) work relative to
 * m_Start, and the offset readers leave the cursor where it is. Sequential reads check the
 * remaining room first, while SetPosition clamps any jump into the window. The index helpers at
 * the bottom choose 2- or 4-byte encodings from heap-size flags or table row counts, following the
 * ECMA-335 metadata layout, and either report that width, read the value or skip it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.ZenmeRix.Common;

namespace DevExpress.ZenmeRix.AssemblyParser  {
    internal class ByteReader
    {
        byte[] _TempBuffer;

        IList<Byte> m_Data;
        /// <summary>
        /// Absolute index of the first byte of the window; window-relative offsets are added to it.
        /// </summary>
        int m_Start;
        /// <summary>
        /// Absolute index one past the last readable byte.
        /// </summary>
        int m_End;
        /// <summary>
        /// Absolute cursor, kept between m_Start and m_End inclusive.
        /// </summary>
        int m_Position;
        /// <summary>
        /// Exposed through the PEImage property; null when the reader is built from a stream.
        /// </summary>
        PEImage m_PEImage;

        /// <summary>
        /// Largest value a 2-byte index can hold; row counts or shifted coded values above it force
        /// 4-byte indexes.
        /// </summary>
        const int CONST_TwoBytes = 0xFFFF;

        /// <summary>
        /// Covers the length bytes of data that begin at start, with the cursor at the window
        /// start.
        /// </summary>
        internal ByteReader(IList<Byte> data, int start, int length, PEImage peImage)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            _TempBuffer = new byte[8]; 
            m_Data = data;
            m_Start = start;
            m_End = start + length;
            m_Position = m_Start;
            m_PEImage = peImage;
        }

        internal ByteReader(IList<Byte> data)
            : this(data, null)
        {}

        /// <summary>
        /// Covers the whole list, so relative and absolute positions are the same.
        /// </summary>
        internal ByteReader(IList<Byte> data, PEImage peImage)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            m_Data = data;
            m_Start = 0;
            m_End = data.Count;
            m_Position = 0;
            m_PEImage = peImage;
            _TempBuffer = new byte[8]; 
        }
        /// <summary>
        /// Moves the cursor by a signed amount, clamped to the window through SetPosition.
        /// </summary>
        public void AdjustPosition(int adjustment)
        {
            SetPosition(m_Position + adjustment);
        }
        /// <summary>
        /// Jumps to the position that image resolves for rva, but only when image reads through
        /// this very reader; otherwise returns false and leaves the cursor where it was.
        /// </summary>
        internal bool SetRVAPosition(UInt32 rva, PEImage image)
        {
            if (image == null)
                return false;
            if (image.Reader != this)
                return false;
            var to = image.ResolveRVA((Int32)rva);
            SetPosition(to);
            return true;
        }
        /// <summary>
        /// Takes an absolute index and clamps it: with a window of 100..200, a value of 50 lands on
        /// 100 and 250 lands on 200, the end.
        /// </summary>
        internal void SetPosition(Int32 value)
        {
            m_Position = value;
            if (m_Position < m_Start) {
                m_Position = m_Start;
            }
            else if (m_Position > m_End) {
                m_Position = m_End;
            }
        }
        /// <summary>
        /// Unlike SetPosition, this does not clamp: a zero, negative or over-long count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal void Skip(Int32 count)
        {
            if (count <= 0 || m_Position + count > m_End)
                throw new ArgumentOutOfRangeException("count");
            AdjustPosition(count);
        }
        /// <summary>
        /// Reads of more than 8192 bytes from a BufferedArray are mapped instead of copied.
        /// </summary>
        internal bool ShouldUseBufferedByteArray(Int32 count)
        {
            return count > 8192;
        }
        /// <summary>
        /// Returns count bytes from the cursor and advances past them; the same range check as Skip
        /// applies.
        /// </summary>
        internal IList<Byte> Read(Int32 count)
        {
            if (count <= 0 || m_Position + count > m_End)
                throw new ArgumentOutOfRangeException("count");
            IList<Byte> bytes = null;
            // Only a BufferedArray source can be mapped; any other list, and any read of 8192
            // bytes or fewer, goes through ArrayEx.Copy.
            var bufferedData = m_Data as BufferedArray;
            if (bufferedData != null && ShouldUseBufferedByteArray(count))
                bytes = bufferedData.MapBuffer(m_Position, count);
            else {
                bytes = ArrayEx.Copy(m_Data, m_Position, count);
            }
            AdjustPosition(count);
            return bytes;
        }
        void ThrowCantReadPastEnd()
        {
            throw new InvalidOperationException("Can't read past end of stream.");
        }
        /// <summary>
        /// Reads bytes while the predicate holds. If it holds up to the end, every remaining byte
        /// in the window is consumed.
        /// </summary>
        internal Byte[] ReadWhile(Predicate<Byte> predicate)
        {
            // Unlike the offset-based readers, this starts at the cursor and throws when nothing
            // is left.
            if (AtEndOfStream)
                ThrowCantReadPastEnd();
            // Starts as all remaining bytes, so a predicate that never fails takes the whole rest
            // of the window.
            Int32 count = m_End - m_Position;
            // The scan stops before m_End, so it never reads past the window.
            for (Int32 i = m_Position; i < m_End; i++) {
                if (!predicate(m_Data[i])) {
                    count = i - m_Position;
                    break;
                }
            }
            Byte[] bytes = ArrayEx.Copy(m_Data, m_Position, count);
            AdjustPosition(count);
            return bytes;
        }
        /// <summary>
        /// Reads a zero-terminated string at a window-relative offset without moving the cursor.
        /// The length passed on counts the terminator: bytes 'A', 'B', 0 at the offset give a
        /// length of 3, and Bytes.ToString applies its zero-byte trim step to it. Returns null when
        /// no zero byte occurs before the window end.
        /// </summary>
        internal String ReadString(Int32 position)
        {
            // Converting to absolute first lets one check reject both negative offsets and offsets
            // at or past the end.
            position += m_Start;
            if (position < m_Start || position >= m_End)
                throw new ArgumentOutOfRangeException("position");
            for (Int32 i = position; i < m_End; i++) {
                var b = m_Data[i];
                if (b == 0) {
                    Int32 length = i - position + 1;
                    Byte[] actualBuffer;
                    Int32 actualBufferStartPosition;
                    BufferedByteArray.LocateBuffer(m_Data, position, length, false, out actualBuffer, out actualBufferStartPosition);
                    return Bytes.ToString(actualBuffer, actualBufferStartPosition, length);
                }
            }
            return null;
        }
        /// <summary>
        /// Reads 16 bytes at a window-relative offset into a Guid without moving the cursor; all 16
        /// bytes must lie in the window, so offset 0 needs a window of at least 16 bytes.
        /// </summary>
        internal Guid ReadGuid(Int32 offset)
        {
            offset += m_Start;
            if (offset < m_Start || offset > m_End - 16)
                throw new ArgumentOutOfRangeException("offset");
            var buffer = ArrayEx.Copy(m_Data, offset, 16);
            return new Guid(buffer);
        }
        /// <summary>
        /// Reads a length-prefixed blob at a window-relative offset without moving the cursor,
        /// using the compressed length encoding that DecodeLenghtByte decodes.
        /// </summary>
        internal Byte[] ReadBlob(Int32 offset)
        {
            offset += m_Start;
            if (offset < m_Start || offset >= m_End)
                throw new ArgumentOutOfRangeException("offset");
            var lead = m_Data[offset];
            offset++;
            // Number of extra length bytes after the lead: none when the top bit is clear, one for
            // a 10 prefix and three otherwise. Checking them first keeps DecodeLenghtByte from
            // reading past the window.
            Int32 lengthBytes = (lead & 0x80) == 0 ? 0 : ((lead & 0xC0) == 0x80 ? 1 : 3);
            if (lengthBytes > m_End - offset)
                throw new ArgumentOutOfRangeException("offset");
            // DecodeLenghtByte advances offset past the extra length bytes, so offset then points
            // at the first data byte.
            Int32 length = this.DecodeLenghtByte(lead, ref offset);
            if (length < 0 || length > m_End - offset)
                throw new ArgumentOutOfRangeException("offset");
            // A zero length returns a one-byte array holding the lead byte, not an empty array.
            if (length == 0)
                return new Byte[] { lead };
            return ArrayEx.Copy(m_Data, offset, length);
        }
        /// <summary>
        /// Decodes a compressed length whose lead byte was already read; offset must point just
        /// after the lead. The one-byte form returns the lead itself (0x05 gives 5). The
        /// 10-prefixed form joins the low six bits with the next byte (0x81 0x02 gives 0x102 =
        /// 258). Any other lead takes three more bytes.
        /// </summary>
        internal Int32 DecodeLenghtByte(Byte encodedByte, ref Int32 offset)
        {
            Int32 increment = 0;
            try {
                if ((encodedByte & 0x80) == 0) {
                    return encodedByte;
                }
                else if ((encodedByte & 0xC0) == 0x80) {
                    increment = 1;
                    return ((encodedByte & 0x3F) << 8) | m_Data[offset];
                }
                else {
                    increment = 3;
                    return ((encodedByte & 0x3F) << 24) | (m_Data[offset] << 16) | (m_Data[offset + 1] << 8) | (m_Data[offset + 2]);
                }
            }
            finally {
                // Runs in finally, so offset moves past the extra bytes of whichever branch was
                // chosen and leaves the caller at the first data byte.
                offset = offset + increment;
            }
        }
        /// <summary>
        /// Reads a zero-terminated name at the cursor, then moves past the name and its padding so
        /// that the bytes consumed are a multiple of 4. For example, "#~" plus its terminator is 3
        /// bytes and moves the cursor 4, and a 9-byte name moves it 12.
        /// </summary>
        internal String ReadHeaderName()
        {
            if (AtEndOfStream)
                ThrowCantReadPastEnd();
            Byte b;
            Int32 nameSize = 0;
            // The count includes the terminator; reaching m_End before a zero byte throws.
            do {
                if (m_Position + nameSize >= m_End)
                    ThrowCantReadPastEnd();
                b = m_Data[m_Position + nameSize];
                nameSize++;
            } while (b != 0);
            Byte[] bytes = ArrayEx.Copy(m_Data, m_Position, nameSize);
            String name = Bytes.ToString(bytes);
            Int32 additionalBytes = GetPaddingBytes(nameSize);
            nameSize += additionalBytes;
            AdjustPosition(nameSize);
            return name;
        }
        /// <summary>
        /// Returns the bytes needed to reach the next multiple of 4: 5 gives 3, 8 gives 0 and 0
        /// gives 0.
        /// </summary>
        public Int32 GetPaddingBytes(Int32 bytesCount)
        {
            if (bytesCount == 0)
                return 0;
            Int32 remainder = bytesCount % 4;
            if (remainder == 0)
                return 0;
            return 4 - remainder;
        }
        internal Byte ReadByte()
        {
            if (AtEndOfStream)
                ThrowCantReadPastEnd();
            // A direct increment is enough here because the end check above guarantees room for
            // one byte.
            Byte result = m_Data[m_Position];
            m_Position++;
            return result;
        }
        internal Byte[] ReadBytes(Int32 bytesNumber)
        {
            // Returns null rather than throwing for a zero or negative count. The room check is
            // written as m_Position > m_End - n because m_Position + n could overflow for large n.
            if (bytesNumber <= 0)
                return null;
            if (m_Position > m_End - bytesNumber)
                ThrowCantReadPastEnd();
            Byte[] result;
            Int32 resultIndent;
            BufferedByteArray.LocateBuffer(m_Data, m_Position, bytesNumber, true, out result, out resultIndent);
            m_Position += bytesNumber;
            return result;
        }
        internal Int16 ReadInt16()
        {
            // Each fixed-size reader checks room first, then decodes through BitConverter, which
            // uses the platform's byte order, and advances the cursor by the size of the value.
            if (m_Position > m_End - 2)
                ThrowCantReadPastEnd();
            Byte[] dataBuffer;
            Int32 resultIndent;
            BufferedByteArray.LocateBuffer(m_Data, m_Position, 2, false, out dataBuffer, out resultIndent);
            Int16 result = BitConverter.ToInt16(dataBuffer, resultIndent);
            m_Position += 2;
            return result;
        }
        internal UInt16 ReadUInt16()
        {
            if (m_Position > m_End - 2)
                ThrowCantReadPastEnd();
            Byte[] dataBuffer;
            Int32 resultIndent;
            BufferedByteArray.LocateBuffer(m_Data, m_Position, 2, false, out dataBuffer, out resultIndent);
            UInt16 result = BitConverter.ToUInt16(dataBuffer, resultIndent);
            m_Position += 2;
            return result;
        }
        internal Int32 ReadInt32()
        {
            if (m_Position > m_End - 4)
                this.ThrowCantReadPastEnd();
            Byte[] dataBuffer;
            Int32 resultIndent;
            BufferedByteArray.LocateBuffer(m_Data, m_Position, 4, false, out dataBuffer, out resultIndent);
            Int32 result = BitConverter.ToInt32(dataBuffer, resultIndent);
            m_Position += 4;
            return result;
        }
        internal UInt32 ReadUInt32()   
        {
            if (m_Position > m_End - 4)
                throw new InvalidOperationException("Can't read past end of stream.");
            Byte[] dataBuffer;
            Int32 resultIndent;
            BufferedByteArray.LocateBuffer(m_Data, m_Position, 4, false, out dataBuffer, out resultIndent);
            UInt32 result = BitConverter.ToUInt32(dataBuffer, resultIndent);
            m_Position += 4;
            return result;
        }
        internal Int64 ReadInt64()
        {
            if (m_Position > m_End - 8)
                ThrowCantReadPastEnd();
            Byte[] dataBuffer;
            Int32 resultIndent;
            BufferedByteArray.LocateBuffer(m_Data, m_Position, 8, false, out dataBuffer, out resultIndent);
            Int64 result = BitConverter.ToInt64(dataBuffer, resultIndent);
            m_Position += 8;
            return result;
        }
        internal UInt64 ReadUInt64()
        {
            if (m_Position > m_End - 8)
                ThrowCantReadPastEnd();
            Byte[] dataBuffer;
            Int32 resultIndent;
            BufferedByteArray.LocateBuffer(m_Data, m_Position, 8, false, out dataBuffer, out resultIndent);
            UInt64 result = BitConverter.ToUInt64(dataBuffer, resultIndent);
            m_Position += 8;
            return result;
        }
        /// <summary>
        /// Static counterpart of the instance decoder that takes the extra length bytes from the
        /// reader's cursor instead of an offset, so the cursor ends just after the encoded value.
        /// </summary>
        internal static Int32 DecodeLenghtByte(ByteReader reader, Byte encodedByte)
        {
            if ((encodedByte & 0x80) == 0) {
                return encodedByte;
            }
            else if ((encodedByte & 0xC0) == 0x80) {
                return ((encodedByte & 0x3F) << 8) | reader.ReadByte();
            }
            else {
                return ((encodedByte & 0x3F) << 24) | (reader.ReadByte() << 16) | (reader.ReadByte() << 8) | (reader.ReadByte());
            }
        }
        /// <summary>
        /// Window-relative cursor: getting subtracts m_Start, and setting adds it back and clamps,
        /// so setting -5 lands on 0.
        /// </summary>
        internal Int32 Position
        {
            get
            {
                return m_Position - m_Start;
            }
            set
            {
                SetPosition(m_Start + value);
            }        
        }
        internal Boolean AtStartOfStream
        {
            get {
                // This compares the absolute position with the window start.
                return m_Position == m_Start;
            }
        }
        /// <summary>
        /// Equality is enough because every move either clamps to m_End or checks for room before
        /// advancing.
        /// </summary>
        internal Boolean AtEndOfStream
        {
            get
            {
                return m_Position == m_End;
            }
        }
        internal PEImage PEImage
        {
            get
            {
                return m_PEImage;
            }
        }
        /// <summary>
        /// Loads the whole stream into memory and reads it as one window starting at 0, with no
        /// image attached.
        /// </summary>
        internal static ByteReader FromStream(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            return new ByteReader(Bytes.FromStream(stream));
        }
        /// <summary>
        /// Flag byte test: bit 0x01 set means 4-byte string heap indexes, clear means 2-byte. The
        /// GUID and blob variants below test bits 0x02 and 0x04.
        /// </summary>
        internal static ReadMode GetModeByIndexSizeForStringHeap(Byte heapSize)
        {
            if ((heapSize & 0x01) == 0)
                return ReadMode.UInt16;
            else
                return ReadMode.UInt32;
        }
        internal static ReadMode GetModeByIndexSizeForGuidHeap(Byte heapSize)
        {
            if ((heapSize & 0x02) == 0)
                return ReadMode.UInt16;
            else
                return ReadMode.UInt32;
        }
        public static ReadMode GetModeByIndexSizeForBlobHeap(Byte heapSize)
        {
            if ((heapSize & 0x04) == 0)
                return ReadMode.UInt16;
            else
                return ReadMode.UInt32;
        }
        /// <summary>
        /// The Get...Size methods return the index width without reading, the Read... methods read
        /// an index of that width, and the Skip... methods advance past it.
        /// </summary>
        internal UInt32 GetIndexForStringHeapSize(Byte heapSize)
        {
            var mode = GetModeByIndexSizeForStringHeap(heapSize);
            return GetByModeSize(mode);
        }
        internal UInt32 ReadIndexForStringHeap(Byte heapSize)
        {
            var mode = GetModeByIndexSizeForStringHeap(heapSize);
            var result = ReadByMode(mode);
            return result;
        }
        internal void SkipIndexForGuidHeap(Byte heapSize)
        {
            var mode = GetModeByIndexSizeForGuidHeap(heapSize);
            SkipByMode(mode);
        }
        internal UInt32 ReadIndexForGuidHeap(Byte heapSize)
        {
            var mode = GetModeByIndexSizeForGuidHeap(heapSize);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        internal UInt32 GetIndexForBlobHeapSize(Byte heapSize)
        {
            var mode = GetModeByIndexSizeForBlobHeap(heapSize);
            return GetByModeSize(mode);
        }
        internal UInt32 ReadIndexForBlobHeap(Byte heapSize)
        {
            var mode = GetModeByIndexSizeForBlobHeap(heapSize);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        /// <summary>
        /// For each coded-index method, only the number of tables passed and their row counts
        /// affect the width, not their order.
        /// </summary>
        internal UInt32 ReadHasSemantic(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.Event, TableType.Property);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        internal UInt32 GetMethodDefOrRefSize(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.MethodDef, TableType.MemberRef);
            return GetByModeSize(mode);
        }
        internal UInt32 ReadMethodDefOrRef(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.MethodDef, TableType.MemberRef);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        internal UInt32 ReadImplementation(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.File, TableType.AssemblyRef, TableType.ExportedType);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        
        /// <summary>
        /// Uses the same table pair as ReadMethodDefOrRef, so both read the same width.
        /// </summary>
        internal UInt32 ReadMethodDeclaration(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.MethodDef, TableType.MemberRef);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        internal UInt32 ReadResolutionScope(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.Module, TableType.ModuleRef, TableType.AssemblyRef, TableType.TypeRef);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        internal UInt32 GetMemberForwarderSize(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.Field, TableType.MethodDef);
            return GetByModeSize(mode);
        }
        internal UInt32 ReadMemberForwarder(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.Field, TableType.MethodDef);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        internal UInt32 GetTypeDefOrRefSize(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.TypeDef, TableType.TypeRef, TableType.TypeSpec);
            return GetByModeSize(mode);
        }
        internal UInt32 ReadTypeDefOrRef(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.TypeDef, TableType.TypeRef, TableType.TypeSpec);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        internal UInt32 ReadMemberRefParent(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.TypeDef, TableType.TypeRef, TableType.ModuleRef, TableType.MethodDef, TableType.TypeSpec);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        internal UInt32 GetHasConstantSize(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.Param, TableType.Field, TableType.Property);
            return GetByModeSize(mode);
        }
        internal UInt32 ReadHasConstant(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.Param, TableType.Field, TableType.Property);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        internal UInt32 ReadHasCustomAttribute(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.MethodDef, TableType.Field, TableType.TypeRef, TableType.TypeDef, TableType.Param, TableType.InterfaceImpl, TableType.MemberRef, TableType.Module, TableType.DeclSecurity, TableType.Property, TableType.Event, TableType.StandAloneSig, TableType.ModuleRef, TableType.TypeSpec, TableType.Assembly, TableType.AssemblyRef, TableType.File, TableType.ExportedType, TableType.ManifestResource);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        internal UInt32 ReadCustomAttributeType(TableRowsInfo rowsNumbers)
        {
            // TableType.None counts toward the tag bits, so five candidates give 3 bits, but it
            // adds no rows.
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.TypeRef, TableType.TypeDef, TableType.MethodDef, TableType.MemberRef, TableType.None);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        internal void SkipDeclSecurity(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.TypeDef, TableType.MethodDef, TableType.Assembly);
            SkipByMode(mode);
        }
        /// <summary>
        /// Reads, rather than tests, a coded index over the same tables as SkipDeclSecurity.
        /// </summary>
        internal UInt32 HasDeclSecurity(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.TypeDef, TableType.MethodDef, TableType.Assembly);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        internal UInt32 GetHasFieldMarshalSize(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.Field, TableType.Param);
            return GetByModeSize(mode);
        }
        internal UInt32 ReadHasFieldMarshal(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.Field, TableType.Param);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        internal UInt32 ReadTypeOrMethodDef(TableRowsInfo rowsNumbers)
        {
            var mode = GetReadCodeTokenMode(rowsNumbers, TableType.TypeDef, TableType.MethodDef);
            UInt32 result = ReadByMode(mode);
            return result;
        }
        /// <summary>
        /// Looks up the tag bits for a number of candidate tables in CodedTokenBits; a count past
        /// the end of the table gives 0.
        /// </summary>
        Int32 GetBitOffset(Int32 tablesNumber)
        {
            if (CodedTokenBits.Length <= tablesNumber)
                return 0;
            return CodedTokenBits[tablesNumber];
        }
        /// <summary>
        /// Plain table index: a table with more than 0xFFFF rows needs 4 bytes, so 70000 rows gives
        /// 4 and 65535 gives 2.
        /// </summary>
        internal UInt32 GetTableIndexSize(TableType type, TableRowsInfo rowsNumbers)
        {
            ReadMode mode = ReadMode.UInt16;
            var tableInfo = rowsNumbers[type];
            var number = tableInfo.RowsCount;
            if (number > CONST_TwoBytes) {
                mode = ReadMode.UInt32;
            }
            return GetByModeSize(mode);
        }
        internal UInt32 ReadTableIndex(TableType type, TableRowsInfo rowsNumbers)
        {
            ReadMode mode = ReadMode.UInt16;
            var tableInfo = rowsNumbers[type];
            var number = tableInfo.RowsCount;
            if (number > CONST_TwoBytes) {
                mode = ReadMode.UInt32;
            }
            return ReadByMode(mode);
        }
        /// <summary>
        /// Coded-index width: the largest row count among the candidate tables, shifted left by the
        /// tag bits, must fit in 16 bits. For three tables (2 bits), 16000 rows gives 64000 and a
        /// 2-byte index, while 20000 rows gives 80000 and a 4-byte one. A null row table or type
        /// list falls back to 2 bytes.
        /// </summary>
        ReadMode GetReadCodeTokenMode(TableRowsInfo rowsNumbers, params TableType[]types)
        {
            if (rowsNumbers == null)
                return ReadMode.UInt16;
            if (types == null)
                return ReadMode.UInt16;
            UInt32 maxIndex = 0;
            Int32 offset = GetBitOffset(types.Length);
            foreach (var type in types) {
                if (type == TableType.None)
                    continue;
                var tableInfo = rowsNumbers[type];
                var tableRowsCount = tableInfo.RowsCount;
                if (tableRowsCount > maxIndex) {
                    maxIndex = tableRowsCount;
                }
            }
            var checkSum = maxIndex << offset;
            if (checkSum > CONST_TwoBytes) {
                return ReadMode.UInt32;
            }
            return ReadMode.UInt16;
        }
        /// <summary>
        /// Any mode other than the three listed gives 0.
        /// </summary>
        UInt32 GetByModeSize(ReadMode mode)
        {
            switch (mode) {
                case ReadMode.UInt16:
                    return 2;
                case ReadMode.UInt32:
                case ReadMode.Int32:
                    return 4;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Any other mode skips nothing.
        /// </summary>
        void SkipByMode(ReadMode mode)
        {
            switch (mode) {
                case ReadMode.UInt16:
                    Skip(2);
                    break;
                case ReadMode.UInt32:
                case ReadMode.Int32:
                    Skip(4);
                    break;
            }
        }
        /// <summary>
        /// An unlisted mode reads 4 bytes as UInt32; Int32 is read signed and then reinterpreted.
        /// </summary>
        UInt32 ReadByMode(ReadMode mode)
        {
            switch(mode) {
                case ReadMode.UInt16:
                    return ReadUInt16();
                case ReadMode.UInt32:
                    return ReadUInt32();
                case ReadMode.Int32:
                    return (UInt32)ReadInt32();
                default:
                    return ReadUInt32();
            }
        }
        /// <summary>
        /// Indexed by the number of candidate tables; for example, two tables give 1 bit and three
        /// give 2.
        /// </summary>
        static Int32[] CodedTokenBits = { 0, 1, 1, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 4, 4, 4, 4, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5 };
    }
}
