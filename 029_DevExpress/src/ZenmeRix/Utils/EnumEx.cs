using System;

namespace DevExpress.ZenmeRix.Utils {
	/// <summary>
	/// Typed helpers over System.Enum for the enum T.
	/// </summary>
	public static class EnumEx<T> where T : struct {
		/// <summary>
		/// Whether the value (a T, or a number of any integral type, as COM hands it over) is one
		/// of T's named values. Null and non-numeric values are not.
		/// </summary>
		public static bool IsDefined(object value) {
			if (value == null)
				return false;
			if (value is T)
				return Enum.IsDefined(typeof(T), value);
			if (!(value is IConvertible) || value is string || value is bool)
				return false;
			try {
				object number = Convert.ChangeType(value, Enum.GetUnderlyingType(typeof(T)));
				return Enum.IsDefined(typeof(T), number);
			} catch (OverflowException) {
				return false;
			} catch (InvalidCastException) {
				return false;
			}
		}
	}
}
