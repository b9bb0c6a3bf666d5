using System;

namespace DevExpress.ZenmeRix.Interop {
	/// <summary>
	/// The IDE's interfaces pass booleans as integers (non-zero is true) and strings as
	/// zero-terminated character arrays.
	/// </summary>
	public static class Unmanaged {
		public const int TrueAsInt32 = 1;
		public const int FalseAsInt32 = 0;

		public static int BoolToInt32(bool value) {
			return value ? TrueAsInt32 : FalseAsInt32;
		}
		public static bool Int32ToBool(this int value) {
			return value != 0;
		}
		public static bool UInt32ToBool(uint value) {
			return value != 0;
		}
		/// <summary>
		/// The single-byte characters up to the first zero (all of them when there is none); null
		/// gives an empty string.
		/// </summary>
		public static string BytesToString(byte[] chars) {
			if (chars == null)
				return String.Empty;
			char[] text = new char[chars.Length];
			int length = 0;
			while (length < chars.Length && chars[length] != 0) {
				text[length] = (char)chars[length];
				length++;
			}
			return new string(text, 0, length);
		}
	}
}
