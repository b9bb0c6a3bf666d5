/*
 * Turns streams into byte arrays and byte ranges into strings. FromStream copies a stream into a
 * MemoryStream in 2048-byte chunks until Read returns zero or less, while FromStreamOld grows a
 * single array instead. ToString gets the length to decode from a zero-byte predicate, decodes it
 * as UTF-8 and interns the text through ScopeManager.Strings.
 */
using System;
using System.IO;
using System.Text;
using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.ZenmeRix.AssemblyParser {
    static class Bytes {
        internal static Byte[] FromStream(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            using (var ms = new MemoryStream()) {
                const Int32 bufferSize = 2048;
                Byte [] buffer = new Byte[bufferSize];
                Int32 readed = bufferSize;
                while(true) {
                    readed = stream.Read(buffer, 0, buffer.Length);
                    if(readed <= 0)
                        break;
                    ms.Write(buffer, 0, readed);
                }
                // ToArray returns a copy holding only the data written.
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Fills a 32 KB buffer in place. Whenever the buffer is full, one more byte is read to
        /// decide whether to stop or to double the buffer. If the stream ends exactly at a full
        /// buffer, that buffer is returned as is; otherwise only the filled part is copied out.
        /// </summary>
        internal static Byte[] FromStreamOld(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            Byte[] buffer = new Byte[32768];
            Int32 bufferFilling = 0;
            Int32 readbytes = 0;
            while ((readbytes = stream.Read(buffer, bufferFilling, buffer.Length - bufferFilling)) > 0) {
                bufferFilling += readbytes;
                if(bufferFilling == buffer.Length) {
                    // The single-byte probe avoids doubling when the stream ended exactly at the
                    // buffer boundary.
                    var planBByteReadByte = stream.ReadByte();
                    if(planBByteReadByte == -1)
                        return buffer;
                    Array.Resize(ref buffer, buffer.Length * 2);
                    buffer[bufferFilling] = (Byte)planBByteReadByte;
                    bufferFilling++;
                  }
            }
            return ArrayEx.Copy<Byte>(buffer, 0, bufferFilling);
        }
        internal static String ToString(Byte[] bytes)
        {
            return ToString(bytes, 0, bytes.Length);
        }
        internal static String ToString(Byte[] bytes, Int32 offset, Int32 length)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");
            // An empty array returns String.Empty before offset and length are used.
            if(bytes.Length == 0)
                return String.Empty;
            // ArrayEx.GetTrimEndLength, given a zero-byte predicate, supplies the length actually
            // decoded.
            length = ArrayEx.GetTrimEndLength(bytes, offset, length, delegate(Byte b) {
                return b == 0;
            });
            var text = Encoding.UTF8.GetString(bytes, offset, length);
            return ScopeManager.Strings.InternString(text);
        }
    }
}
