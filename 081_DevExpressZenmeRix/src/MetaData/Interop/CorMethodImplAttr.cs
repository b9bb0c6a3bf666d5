/*
 * Classifies the implementation flags of a method. Four helpers read the code-type field, two read
 * the managed bit, and the rest each test one flag. Results from different groups combine rather
 * than exclude each other: 0x0005 makes both IsNative and IsUnmanaged true, and 0x0004 makes IsCIL
 * true as well as IsUnmanaged.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	using System;

	/// <summary>
	/// Method implementation flags from metadata. The code type occupies the low two bits under a
	/// two-bit mask, and managed/unmanaged is a separate bit, so one value can be both IL and
	/// unmanaged.
	/// </summary>
	internal static class CorMethodImplAttr {
		/// <summary>
		/// All four values of the two-bit field are named, so exactly one of IsCIL, IsNative,
		/// IsOPTIL and IsRuntime holds for any input.
		/// </summary>
		public const UInt32 mdiCodeTypeMask = 0x0003;
		public const UInt32 mdiIL = 0x0000;
		public const UInt32 mdiNative = 0x0001;
		public const UInt32 mdiOPTIL = 0x0002;
		public const UInt32 mdiRuntime = 0x0003;
		public const UInt32 mdiManagedMask = 0x0004;
		public const UInt32 mdiUnmanaged = 0x0004;
		/// <summary>
		/// Zero inside mdiManagedMask, so IsManaged is always the negation of IsUnmanaged.
		/// </summary>
		public const UInt32 mdiManaged = 0x0000;
		/// <summary>
		/// The single-bit flags 0x0008, 0x0010, 0x0020, 0x0080 and 0x1000 share no bit with the
		/// code-type or managed fields, so their tests are independent of those fields.
		/// </summary>
		public const UInt32 mdiForwardRef = 0x0010;
		public const UInt32 mdiPreserveSig = 0x0080;
		public const UInt32 mdiInternalCall = 0x1000;
		public const UInt32 mdiSynchronized = 0x0020;
		public const UInt32 mdiNoInlining = 0x0008;
		public const UInt32 mdiMaxMethodImplVal = 0xffff;

		public static Boolean IsCIL(UInt32 value) {
			return (value & mdiCodeTypeMask) == mdiIL;
		}

		public static Boolean IsNative(UInt32 value) {
			return (value & mdiCodeTypeMask) == mdiNative;
		}

		public static Boolean IsOPTIL(UInt32 value) {
			return (value & mdiCodeTypeMask) == mdiOPTIL;
		}

		public static Boolean IsRuntime(UInt32 value) {
			return (value & mdiCodeTypeMask) == mdiRuntime;
		}

		public static Boolean IsUnmanaged(UInt32 value) {
			return (value & mdiManagedMask) == mdiUnmanaged;
		}

		public static Boolean IsManaged(UInt32 value) {
			return (value & mdiManagedMask) == mdiManaged;
		}

		public static Boolean IsForwardRef(UInt32 value) {
			return (value & mdiForwardRef) == mdiForwardRef;
		}

		public static Boolean IsPreserveSig(UInt32 value) {
			return (value & mdiPreserveSig) == mdiPreserveSig;
		}

		public static Boolean IsInternalCall(UInt32 value) {
			return (value & mdiInternalCall) == mdiInternalCall;
		}

		public static Boolean IsSynchronized(UInt32 value) {
			return (value & mdiSynchronized) == mdiSynchronized;
		}

		public static Boolean IsNoInlining(UInt32 value) {
			return (value & mdiNoInlining) == mdiNoInlining;
		}
	}
}
