/*
 * Decodes the flags of a platform-invoke mapping, which pack two single bits, a two-bit
 * character-set field and a three-bit calling-convention field into one value. The field tests
 * mask before comparing, so only the field's own bits decide, and each single-bit test checks one
 * flag.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	using System;

	internal static class CorImplMapFlags {
		public const UInt32 imNoMangle = 0x0001;
		/// <summary>
		/// Bits 1 and 2, with Auto being both bits set. The mask-and-equality test keeps Ansi apart
		/// from Auto: 0x6 &amp; 0x6 is 0x6, not 0x2, so IsCharSetAnsi is false for Auto.
		/// </summary>
		public const UInt32 imCharSetMask = 0x0006;
		public const UInt32 imCharSetNotSpec = 0x0000;
		public const UInt32 imCharSetAnsi = 0x0002;
		public const UInt32 imCharSetUnicode = 0x0004;
		public const UInt32 imCharSetAuto = 0x0006;
		public const UInt32 imSupportsLastError = 0x0040;
		/// <summary>
		/// Bits 8 to 10 hold one convention. Stdcall 0x0300 is the Winapi bit plus the Cdecl bit,
		/// so only the masked equality tells them apart. A masked value of 0, 0x0600 or 0x0700
		/// makes every IsCallConv test false.
		/// </summary>
		public const UInt32 imCallConvMask = 0x0700;
		public const UInt32 imCallConvWinapi = 0x0100;
		public const UInt32 imCallConvCdecl = 0x0200;
		public const UInt32 imCallConvStdcall = 0x0300;
		public const UInt32 imCallConvThiscall = 0x0400;
		public const UInt32 imCallConvFastcall = 0x0500;

		public static Boolean IsNoMangle(UInt32 flags) {
			return (flags & imNoMangle) == imNoMangle;
		}

		public static Boolean IsSupportsLastError(UInt32 flags) {
			return (flags & imSupportsLastError) == imSupportsLastError;
		}

		public static Boolean IsCharSetNotSpec(UInt32 flags) {
			return (flags & imCharSetMask) == imCharSetNotSpec;
		}

		public static Boolean IsCharSetAnsi(UInt32 flags) {
			return (flags & imCharSetMask) == imCharSetAnsi;
		}

		public static Boolean IsCharSetUnicode(UInt32 flags) {
			return (flags & imCharSetMask) == imCharSetUnicode;
		}

		public static Boolean IsCharSetAuto(UInt32 flags) {
			return (flags & imCharSetMask) == imCharSetAuto;
		}

		public static Boolean IsCallConvWinapi(UInt32 flags) {
			return (flags & imCallConvMask) == imCallConvWinapi;
		}

		public static Boolean IsCallConvCdecl(UInt32 flags) {
			return (flags & imCallConvMask) == imCallConvCdecl;
		}

		public static Boolean IsCallConvStdcall(UInt32 flags) {
			return (flags & imCallConvMask) == imCallConvStdcall;
		}

		public static Boolean IsCallConvThiscall(UInt32 flags) {
			return (flags & imCallConvMask) == imCallConvThiscall;
		}

		public static Boolean IsCallConvFastcall(UInt32 flags) {
			return (flags & imCallConvMask) == imCallConvFastcall;
		}
	}
}
