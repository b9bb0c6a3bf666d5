/*
 * Tests the single low bit of a file-entry flag value, where clear means the file contains
 * metadata and set means it contains none; both checks ignore the higher bits.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	using System;

	internal static class CorFileFlags {
		public const UInt32 ffContainsMetaData = 0x0;
		public const UInt32 ffContainsNoMetaData = 0x1;

		public static Boolean IsFfContainsMetaData(UInt32 value) {
			return (value & ffContainsNoMetaData) == ffContainsMetaData;
		}

		public static Boolean IsFfContainsNoMetaData(UInt32 value) {
			return (value & ffContainsNoMetaData) == ffContainsNoMetaData;
		}
	}
}
