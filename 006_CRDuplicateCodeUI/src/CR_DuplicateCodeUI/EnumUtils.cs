/*
 * Converts between an enum value and its position in the Enum.GetValues array.
 */
using System;

namespace CR_DuplicateCodeUI { 
    public class EnumUtils {
		public static int GetEnumValueIndex<T>(T enumValue) {
			return Array.IndexOf(Enum.GetValues(typeof(T)), enumValue);
		}
		public static T GetEnumValueAtIndex<T>(int index) {
			return (T)Enum.GetValues(typeof(T)).GetValue(index);
		}
    }
}
