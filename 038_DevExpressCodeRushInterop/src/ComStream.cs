namespace DevExpress.CodeRush.Interop{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.ComTypes;
	/// <summary>
	/// A managed Stream over a COM IStream, as StreamMarshaler hands native streams to managed code.
	/// </summary>
	public class ComStream:Stream{
		private IStream _Stream;
		public ComStream(IStream stream) {
			if(stream == null)
				throw new ArgumentNullException("stream");
			_Stream = stream;
		}
		private long Seek(long offset, int origin) {
			IntPtr pos = Marshal.AllocCoTaskMem(8);
			try {
				_Stream.Seek(offset, origin, pos);
				return Marshal.ReadInt64(pos);
			}
			finally {
				Marshal.FreeCoTaskMem(pos);
			}
		}
		public override bool CanRead { get { return _Stream != null; } }
		public override bool CanSeek { get { return _Stream != null; } }
		public override bool CanWrite { get { return _Stream != null; } }
		public override long Length {
			get {
				System.Runtime.InteropServices.ComTypes.STATSTG stat;
				_Stream.Stat(out stat, 1);	// STATFLAG_NONAME
				return stat.cbSize;
			}
		}
		public override long Position {
			get { return Seek(0, 1); }	// STREAM_SEEK_CUR
			set { Seek(value, 0); }	// STREAM_SEEK_SET
		}
		public override long Seek(long offset, SeekOrigin origin) {
			return Seek(offset, (int)origin);	// SeekOrigin's values are STREAM_SEEK_SET, _CUR and _END
		}
		public override void SetLength(long value) {
			_Stream.SetSize(value);
		}
		public override int Read(byte[] buffer, int offset, int count) {
			byte[] data = offset == 0 ? buffer : new byte[count];
			IntPtr read = Marshal.AllocCoTaskMem(4);
			try {
				_Stream.Read(data, count, read);
				int result = Marshal.ReadInt32(read);
				if(data != buffer)
					Array.Copy(data, 0, buffer, offset, result);
				return result;
			}
			finally {
				Marshal.FreeCoTaskMem(read);
			}
		}
		public override void Write(byte[] buffer, int offset, int count) {
			byte[] data = buffer;
			if(offset != 0) {
				data = new byte[count];
				Array.Copy(buffer, offset, data, 0, count);
			}
			_Stream.Write(data, count, IntPtr.Zero);
		}
		public override void Flush() {
			_Stream.Commit(0);	// STGC_DEFAULT
		}
		public override void Close() {
			_Stream = null;
			base.Close();
		}
	}
}
