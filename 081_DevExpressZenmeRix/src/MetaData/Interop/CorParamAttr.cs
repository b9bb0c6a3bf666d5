/*
 * Tests the single flag bits of a parameter's attributes, each helper checking only its own bit,
 * so In and Out are both true for 0x0003.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	using System;

	internal static class CorParamAttr {
		public const UInt32 pdIn = 0x0001;
		public const UInt32 pdOut = 0x0002;
		public const UInt32 pdOptional = 0x0010;
		/// <summary>
		/// Its top two bits are pdHasDefault and pdHasFieldMarshal, while pdUnused 0xcfe0 shares no
		/// bit with any flag tested here.
		/// </summary>
		public const UInt32 pdReservedMask = 0xf000;
		public const UInt32 pdHasDefault = 0x1000;
		public const UInt32 pdHasFieldMarshal = 0x2000;
		public const UInt32 pdUnused = 0xcfe0;

		public static Boolean IsPdIn(UInt32 value) {
			return (value & pdIn) == pdIn;
		}

		public static Boolean IsPdOut(UInt32 value) {
			return (value & pdOut) == pdOut;
		}

		public static Boolean IsPdOptional(UInt32 value) {
			return (value & pdOptional) == pdOptional;
		}

		public static Boolean IsPdHasDefault(UInt32 value) {
			return (value & pdHasDefault) == pdHasDefault;
		}

		public static Boolean IsPdHasFieldMarshal(UInt32 value) {
			return (value & pdHasFieldMarshal) == pdHasFieldMarshal;
		}
	}
}
