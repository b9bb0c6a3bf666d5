/*
 * Tests the role bits that link a method to a property or event, such as getter, setter, add,
 * remove or fire. Each role has its own bit and each test checks only that bit, so a value with
 * several bits set makes several tests true; for example, 0x0003 counts as both setter and getter.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	using System;

	internal static class CorMethodSemanticsAttr {
		public const UInt32 msSetter = 0x0001;
		public const UInt32 msGetter = 0x0002;
		public const UInt32 msOther = 0x0004;
		public const UInt32 msAddOn = 0x0008;
		public const UInt32 msRemoveOn = 0x0010;
		public const UInt32 msFire = 0x0020;

		public static Boolean IsMsSetter(UInt32 value) {
			return (value & msSetter) == msSetter;
		}

		public static Boolean IsMsGetter(UInt32 value) {
			return (value & msGetter) == msGetter;
		}

		public static Boolean IsMsOther(UInt32 value) {
			return (value & msOther) == msOther;
		}

		public static Boolean IsMsAddOn(UInt32 value) {
			return (value & msAddOn) == msAddOn;
		}

		public static Boolean IsMsRemoveOn(UInt32 value) {
			return (value & msRemoveOn) == msRemoveOn;
		}

		public static Boolean IsMsFire(UInt32 value) {
			return (value & msFire) == msFire;
		}
	}
}
