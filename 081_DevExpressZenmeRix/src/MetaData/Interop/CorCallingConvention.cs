/*
 * Holds the calling-convention values that open a metadata signature and decodes them. The low
 * four bits name the kind of signature, and the higher bits are flags that can be set
 * independently. GetCallingConvention strips the flags so the result can be compared with the kind
 * constants. HasThis, ExplicitThis and Generic each test one flag bit of the same raw value, so
 * the helpers can be called in any order.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	using System;

	internal static class CorCallingConvention {
		public const UInt32 IMAGE_CEE_CS_CALLCONV_DEFAULT = 0x0;
		public const UInt32 IMAGE_CEE_UNMANAGED_CALLCONV_C = 0x1;
		public const UInt32 IMAGE_CEE_UNMANAGED_CALLCONV_STDCALL = 0x2;
		public const UInt32 IMAGE_CEE_UNMANAGED_CALLCONV_THISCALL = 0x3;
		public const UInt32 IMAGE_CEE_UNMANAGED_CALLCONV_FASTCALL = 0x4;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_VARARG = 0x5;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_FIELD = 0x6;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_LOCAL_SIG = 0x7;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_PROPERTY = 0x8;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_UNMGD = 0x9;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_GENERICINST = 0xa;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_NATIVEVARARG = 0xb;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_MAX = 0xc;
		/// <summary>
		/// Keeps bits 0 to 3, which covers every kind from DEFAULT 0x0 up to MAX 0xc; the flag bits
		/// 0x10, 0x20 and 0x40 all lie outside it.
		/// </summary>
		public const UInt32 IMAGE_CEE_CS_CALLCONV_MASK = 0x0f;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_HASTHIS = 0x20;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_EXPLICITTHIS = 0x40;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_GENERIC = 0x10;
		/// <summary>
		/// These aliases repeat the unmanaged values 1 to 4, so a masked kind of 0x1 equals both
		/// IMAGE_CEE_CS_CALLCONV_C and IMAGE_CEE_UNMANAGED_CALLCONV_C.
		/// </summary>
		public const UInt32 IMAGE_CEE_CS_CALLCONV_C = IMAGE_CEE_UNMANAGED_CALLCONV_C;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_STDCALL = IMAGE_CEE_UNMANAGED_CALLCONV_STDCALL;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_THISCALL = IMAGE_CEE_UNMANAGED_CALLCONV_THISCALL;
		public const UInt32 IMAGE_CEE_CS_CALLCONV_FASTCALL = IMAGE_CEE_UNMANAGED_CALLCONV_FASTCALL;
		// The short names that the signature readers use for the same values.
		public const UInt32 Default = IMAGE_CEE_CS_CALLCONV_DEFAULT;
		public const UInt32 VarArg = IMAGE_CEE_CS_CALLCONV_VARARG;
		public const UInt32 Field = IMAGE_CEE_CS_CALLCONV_FIELD;
		public const UInt32 FIELD = IMAGE_CEE_CS_CALLCONV_FIELD;
		public const UInt32 LOCAL_SIG = IMAGE_CEE_CS_CALLCONV_LOCAL_SIG;
		public const UInt32 GENERICINST = IMAGE_CEE_CS_CALLCONV_GENERICINST;

		/// <summary>
		/// Example: 0x30, which is HASTHIS plus GENERIC on a default signature, gives 0x30 &amp;
		/// 0x0f = 0x0, that is Default, so the flags never disturb a comparison with the kind
		/// constants.
		/// </summary>
		public static UInt32 GetCallingConvention(UInt32 value) {
			return (value & IMAGE_CEE_CS_CALLCONV_MASK);
		}

		public static Boolean HasThis(UInt32 value) {
			return (value & IMAGE_CEE_CS_CALLCONV_HASTHIS) == IMAGE_CEE_CS_CALLCONV_HASTHIS;
		}

		public static Boolean ExplicitThis(UInt32 value) {
			return (value & IMAGE_CEE_CS_CALLCONV_EXPLICITTHIS) == IMAGE_CEE_CS_CALLCONV_EXPLICITTHIS;
		}

		public static Boolean Generic(UInt32 value) {
			return (value & IMAGE_CEE_CS_CALLCONV_GENERIC) == IMAGE_CEE_CS_CALLCONV_GENERIC;
		}
	}
}
