namespace DevExpress.ZenmeRix.Common {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Fixed-size byte storage read through IList&lt;byte&gt;; large ranges are handed out as views
	/// over the same storage (MapBuffer) instead of copies.
	/// </summary>
	public class BufferedArray : IList<byte> {
		internal readonly byte[] _Data;

		public BufferedArray(int length) {
			_Data = new byte[length];
		}
		/// <summary>
		/// A view of count bytes from start that shares this storage.
		/// </summary>
		public IList<byte> MapBuffer(int start, int count) {
			return new ArraySegment<byte>(_Data, start, count);
		}
		public byte this[int index] {
			get { return _Data[index]; }
			set { _Data[index] = value; }
		}
		public int Count { get { return _Data.Length; } }
		public bool IsReadOnly { get { return false; } }
		public int IndexOf(byte item) { return Array.IndexOf(_Data, item); }
		public bool Contains(byte item) { return IndexOf(item) >= 0; }
		public void CopyTo(byte[] array, int arrayIndex) { _Data.CopyTo(array, arrayIndex); }
		public IEnumerator<byte> GetEnumerator() { return ((IEnumerable<byte>)_Data).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return _Data.GetEnumerator(); }
		// The size is fixed when the storage is created.
		void IList<byte>.Insert(int index, byte item) { throw new NotSupportedException(); }
		void IList<byte>.RemoveAt(int index) { throw new NotSupportedException(); }
		void ICollection<byte>.Add(byte item) { throw new NotSupportedException(); }
		void ICollection<byte>.Clear() { throw new NotSupportedException(); }
		bool ICollection<byte>.Remove(byte item) { throw new NotSupportedException(); }
	}

	public class BufferedByteArray : BufferedArray {
		public BufferedByteArray(int length) : base(length) {
		}
		/// <summary>
		/// Finds an array that holds the bytes [position, position + length) of data, and where in
		/// it they start, copying only when data has no such array or when exact asks for an
		/// array of just these bytes.
		/// </summary>
		public static void LocateBuffer(IList<byte> data, int position, int length, bool exact, out byte[] buffer, out int start) {
			byte[] array = data as byte[];
			int offset = 0;
			if(array == null) {
				BufferedArray buffered = data as BufferedArray;
				if(buffered != null)
					array = buffered._Data;
				else if(data is ArraySegment<byte>) {
					ArraySegment<byte> segment = (ArraySegment<byte>)data;
					array = segment.Array;
					offset = segment.Offset;
				}
			}
			if(array != null && (!exact || (offset + position == 0 && length == array.Length))) {
				buffer = array;
				start = offset + position;
				return;
			}
			buffer = ArrayEx.Copy(data, position, length);
			start = 0;
		}
	}
}
