/*
 * Low-level helpers for pointer arithmetic sized to the process bitness, for bit counting and for
 * rectangle normalization; Is64BitProcess is set once by the static constructor from IntPtr.Size.
 */
using System;
using System.Windows;

namespace DevExpress.XamlTools.Common {
	internal class Utils {
		public Utils() {}
		static Utils() {
			if(IntPtr.Size == 8) {
				Is64BitProcess = true;
			} else {
				Is64BitProcess = false;
			}
		}
		public static Boolean Is64BitProcess;
		public static Int64 ConvertToLong(IntPtr ptr) {
			if(Is64BitProcess) {
				return ptr.ToInt64();
			}
			return Convert.ToInt64(ptr.ToInt32());
		}
		/// <summary>
		/// Adds the low bit eight times while shifting right, so 0xB5 (10110101) gives 5.
		/// </summary>
		public static Int32 CountOnBits(Byte b) {
			Int32 result = 0;
			for(Int32 i = 0; i < 8; i++) {
                result += b & 1;
				b >>= 1;
			}
			return result;
		}
		public static Rect GetSafeRect(Double x, Double y, Double width, Double height) {
			return GetSafeRect(x, y, width, height, true);
		}
		/// <summary>
		/// Negative sizes are flipped to positive, which WPF Rect requires. With adjustXY the
		/// origin also moves so the rectangle covers the same area; for example x 10 with width -4
		/// gives x 6 and width 4.
		/// </summary>
		public static Rect GetSafeRect(Double x, Double y, Double width, Double height, Boolean adjustXY) {
			if(width < 0) {
				width = -width;
				if(adjustXY) {
					x -= width;
				}
			}
			if(height < 0) {
				height = -height;
				if(adjustXY) {
					y -= height;
				}
			}
			return new Rect(x, y, width, height);
		}
		public static IntPtr Offset(IntPtr ptr, Int32 offset) {
			if(Is64BitProcess) {
				return new IntPtr(ptr.ToInt64() + offset);
			}
			return new IntPtr(ptr.ToInt32() + offset);
		}
		public static IntPtr Offset(IntPtr ptr, Int64 offset) {
			if(Is64BitProcess) {
				return new IntPtr(ptr.ToInt64() + offset);
			}
			return new IntPtr(ptr.ToInt32() + offset);
		}
	}
	internal class Log {
		public Log() {
		}
	}
}
