/*
 * Supplies the binary reader and writer used for cache files, plus a size estimate for
 * length-prefixed strings.
 */
#region Using Directives

using System.IO;

#endregion

namespace CR_ImportNamespace.Caching {
	public static class StreamUtils {
		const int I_EncodedStringLenSize = 2;
		public static BinaryWriter GetBinaryWriter(Stream stream) {
			return new CacheBinaryWriter(stream);
		}
		public static BinaryReader GetBinaryReader(Stream stream) {
			return new CacheBinaryReader(stream);
		}
		public static int GetStringBufferSize(string str) {
			return I_EncodedStringLenSize + str.Length;
		}
	}
	class CacheBinaryWriter : BinaryWriter {
		public CacheBinaryWriter(Stream stream)
			: base(stream) {
		}
		/// <summary>
		/// Passing false skips closing the underlying stream, so disposing this writer leaves the
		/// stream open for the caller.
		/// </summary>
		protected override void Dispose(bool disposing) {
			base.Dispose(false);
		}
	}
	class CacheBinaryReader : BinaryReader {
		public CacheBinaryReader(Stream stream)
			: base(stream) {
		}
		protected override void Dispose(bool disposing) {
			base.Dispose(false);
		}
	}
}
