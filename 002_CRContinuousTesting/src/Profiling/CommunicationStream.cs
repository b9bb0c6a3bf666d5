/*
 * Serializes values into a memory-mapped view through the gateway and reads them back: ints,
 * uints, length-prefixed UTF-16 strings and string arrays on the write side, and ints, longs,
 * uints, strings and masked function ID records on the read side. Every operation opens a view
 * stream at the caller's offset for exactly the bytes it needs and then advances that ref offset.
 * Consecutive calls therefore pack fields back to back, and the caller owns the cursor.
 * BitConverter uses the machine's byte order, so both sides of the mapping must share it.
 */
using System;
using System.IO;

namespace CR_ContinuousTesting.Profiling {
    public class CommunicationStream : IDisposable {
        private static int DefaultOffset = 0;
        private static int SizeOfChar = 2;
        private static int SizeOfInt = 4;
        private static int SizeOfUInt = 4;
        /// <summary>
        /// One record is a 1-byte mask followed by a 4-byte int ID.
        /// </summary>
        private static int SizeOfMaskedFunctionID = 5;
        private static int SizeOfLong = 8;
        private IMemoryMappedFileGateway gateway;
        /// <summary>
        /// Scratch buffer sized to the whole mapping and reused by ReadMaskedFunctionIDArray, so
        /// any record array that fits in the mapping fits here.
        /// </summary>
        private byte[] communicationBuffer;

        public CommunicationStream(IMemoryMappedFileGateway mmfGateway) {
            this.gateway = mmfGateway;
            this.communicationBuffer = new byte[gateway.Capacity];
        }

        /// <summary>
        /// Copies the first size bytes of buffer into a view that starts at offset, then moves
        /// offset past them; a null buffer writes nothing and leaves offset unchanged.
        /// </summary>
        public void Write(byte[] buffer, ref int offset, int size) {
            if(buffer == null)
                return;

            using(Stream viewStream = gateway.CreateViewStream(offset, size)) {
                viewStream.Write(buffer, DefaultOffset, size);
                offset += size;
            }
        }
        public void WriteInt(int value, ref int offset) {
            byte[] buffer = BitConverter.GetBytes(value);
            Write(buffer, ref offset, SizeOfInt);
        }
        public void WriteUInt(uint value, ref int offset) {
            byte[] buffer = BitConverter.GetBytes(value);
            Write(buffer, ref offset, SizeOfUInt);
        }
        /// <summary>
        /// Layout is a 4-byte character count followed by 2 bytes per UTF-16 char; for example "ab"
        /// becomes 8 bytes, the count 2 and then 'a' and 'b'. A null string writes nothing, not
        /// even the count.
        /// </summary>
        public void WriteString(string @string, ref int offset) {
            if(@string == null)
                return;
            int length = @string.Length;

            byte[] buffer = new byte[SizeOfInt + SizeOfChar * length];
            BitConverter.GetBytes(length).CopyTo(buffer, 0);
            for(int i = 0; i < length; i++) 
                BitConverter.GetBytes(@string[i]).CopyTo(buffer, SizeOfInt + SizeOfChar * i);

            Write(buffer, ref offset, buffer.Length);
        }
        /// <summary>
        /// Writes the element count and then each string in turn; a null element adds no bytes,
        /// although it is still included in the count.
        /// </summary>
        public void WriteStringArray(string[] strings, ref int offset) {
            int size = strings.Length;
            WriteInt(size, ref offset);
            for(int i = 0; i < size; i++) 
                WriteString(strings[i], ref offset);
        }

        /// <summary>
        /// Offset advances by the number of bytes the view actually returned, which may be fewer
        /// than size.
        /// </summary>
        public int Read(byte[] buffer, ref int offset, int size) {
            if(buffer == null)
                return 0;
            int readSize = 0;
            using(Stream viewStream = gateway.CreateViewStream(offset, size)) {
                readSize = viewStream.Read(buffer, DefaultOffset, size);
                offset += readSize;
            }
            return readSize;
        }
        /// <summary>
        /// A count of zero or less yields null, so an empty string that was written comes back as
        /// null; characters are decoded two bytes at a time.
        /// </summary>
        public string ReadString(ref int offset) {
            int size = ReadInt(ref offset);
            if(size <= 0)
                return null;

            byte[] buffer = new byte[size * SizeOfChar];
            Read(buffer, ref offset, size * SizeOfChar);
            char[] chars = new char[size];
            for(int i = 0; i < size; i++) 
                chars[i] = BitConverter.ToChar(buffer, i * 2);

            return new String(chars);
        }
        public int ReadInt(ref int offset) {
            byte[] buffer = new byte[SizeOfInt];
            Read(buffer, ref offset, SizeOfInt);
            return BitConverter.ToInt32(buffer, 0);
        }
        public long ReadLong(ref int offset) {
            byte[] buffer = new byte[SizeOfLong];
            Read(buffer, ref offset, SizeOfLong);
            return BitConverter.ToInt64(buffer, 0);
        }
        public uint ReadUInt(ref int offset) {
            byte[] buffer = new byte[SizeOfUInt];
            Read(buffer, ref offset, SizeOfUInt);
            return BitConverter.ToUInt32(buffer, 0);
        }
        /// <summary>
        /// All size * 5 bytes are read in a single call and then decoded. For example, with size 3
        /// it reads 15 bytes, and record 2 takes its mask from byte 10 and its ID from bytes 11–14.
        /// A non-positive count yields an empty array.
        /// </summary>
        public MaskedFunctionID[] ReadMaskedFunctionIDArray(ref int offset) {
            int size = ReadInt(ref offset);
            if(size <= 0)
                return new MaskedFunctionID[0];

            MaskedFunctionID[] result = new MaskedFunctionID[size];
            Read(communicationBuffer, ref offset, size * SizeOfMaskedFunctionID);
            for(int i = 0; i < size; i++) {
                int bufferIndex = i * SizeOfMaskedFunctionID;
                byte mask = communicationBuffer[bufferIndex];
                int id = BitConverter.ToInt32(communicationBuffer, bufferIndex + 1);
                result[i] = new MaskedFunctionID(mask, id);
            }
            return result;
        }
        /// <summary>
        /// The stream owns the gateway and releases it here.
        /// </summary>
        public void Dispose() {
            if(gateway != null)
                gateway.Dispose();
        }
    }
}
