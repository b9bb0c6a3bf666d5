/*
 * Holds the one-byte element-type codes that describe types inside metadata signatures, together
 * with shorter aliases for the same numbers. The aliases are plain copies, so comparing a read
 * code against either name gives the same answer. The one helper, IsModifierType, classifies a
 * code by two explicit values plus the 0x40 bit.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	using System;

	internal static class CorElementType {
		public const UInt32 ELEMENT_TYPE_END = 0x0;
		public const UInt32 ELEMENT_TYPE_VOID = 0x1;
		public const UInt32 ELEMENT_TYPE_BOOLEAN = 0x2;
		public const UInt32 ELEMENT_TYPE_CHAR = 0x3;
		public const UInt32 ELEMENT_TYPE_I1 = 0x4;
		public const UInt32 ELEMENT_TYPE_U1 = 0x5;
		public const UInt32 ELEMENT_TYPE_I2 = 0x6;
		public const UInt32 ELEMENT_TYPE_U2 = 0x7;
		public const UInt32 ELEMENT_TYPE_I4 = 0x8;
		public const UInt32 ELEMENT_TYPE_U4 = 0x9;
		public const UInt32 ELEMENT_TYPE_I8 = 0xa;
		public const UInt32 ELEMENT_TYPE_U8 = 0xb;
		public const UInt32 ELEMENT_TYPE_R4 = 0xc;
		public const UInt32 ELEMENT_TYPE_R8 = 0xd;
		public const UInt32 ELEMENT_TYPE_STRING = 0xe;
		public const UInt32 ELEMENT_TYPE_PTR = 0xf;
		public const UInt32 ELEMENT_TYPE_BYREF = 0x10;
		public const UInt32 ELEMENT_TYPE_VALUETYPE = 0x11;
		public const UInt32 ELEMENT_TYPE_CLASS = 0x12;
		public const UInt32 ELEMENT_TYPE_VAR = 0x13;
		public const UInt32 ELEMENT_TYPE_ARRAY = 0x14;
		public const UInt32 ELEMENT_TYPE_GENERICINST = 0x15;
		public const UInt32 ELEMENT_TYPE_TYPEDBYREF = 0x16;
		public const UInt32 ELEMENT_TYPE_I = 0x18;
		public const UInt32 ELEMENT_TYPE_U = 0x19;
		public const UInt32 ELEMENT_TYPE_FNPTR = 0x1b;
		public const UInt32 ELEMENT_TYPE_OBJECT = 0x1c;
		public const UInt32 ELEMENT_TYPE_SZARRAY = 0x1d;
		public const UInt32 ELEMENT_TYPE_MVAR = 0x1e;
		public const UInt32 ELEMENT_TYPE_CMOD_REQD = 0x1f;
		public const UInt32 ELEMENT_TYPE_CMOD_OPT = 0x20;
		public const UInt32 ELEMENT_TYPE_INTERNAL = 0x21;
		/// <summary>
		/// MAX 0x22 ends the contiguous base range; the codes from 0x40 upward lie outside it and
		/// all carry the 0x40 bit.
		/// </summary>
		public const UInt32 ELEMENT_TYPE_MAX = 0x22;
		/// <summary>
		/// Used as a bit rather than as a code: IsModifierType treats any value with this bit set
		/// as a modifier.
		/// </summary>
		public const UInt32 ELEMENT_TYPE_MODIFIER = 0x40;
		public const UInt32 ELEMENT_TYPE_SENTINEL = 0x41;
		public const UInt32 ELEMENT_TYPE_PINNED = 0x45;
		public const UInt32 ELEMENT_TYPE_R4_HFA = 0x46;
		public const UInt32 ELEMENT_TYPE_R8_HFA = 0x47;
		// The short names that the signature readers use for the same codes.
		public const UInt32 VOID = ELEMENT_TYPE_VOID;
		public const UInt32 Boolean = ELEMENT_TYPE_BOOLEAN;
		public const UInt32 Char = ELEMENT_TYPE_CHAR;
		public const UInt32 I1 = ELEMENT_TYPE_I1;
		public const UInt32 U1 = ELEMENT_TYPE_U1;
		public const UInt32 I2 = ELEMENT_TYPE_I2;
		public const UInt32 U2 = ELEMENT_TYPE_U2;
		public const UInt32 I4 = ELEMENT_TYPE_I4;
		public const UInt32 U4 = ELEMENT_TYPE_U4;
		public const UInt32 I8 = ELEMENT_TYPE_I8;
		public const UInt32 U8 = ELEMENT_TYPE_U8;
		public const UInt32 R4 = ELEMENT_TYPE_R4;
		public const UInt32 R8 = ELEMENT_TYPE_R8;
		public const UInt32 String = ELEMENT_TYPE_STRING;
		public const UInt32 Ptr = ELEMENT_TYPE_PTR;
		public const UInt32 BYREF = ELEMENT_TYPE_BYREF;
		public const UInt32 ValueType = ELEMENT_TYPE_VALUETYPE;
		public const UInt32 Class = ELEMENT_TYPE_CLASS;
		public const UInt32 Var = ELEMENT_TYPE_VAR;
		public const UInt32 Array = ELEMENT_TYPE_ARRAY;
		public const UInt32 GenericInst = ELEMENT_TYPE_GENERICINST;
		public const UInt32 TYPEDBYREF = ELEMENT_TYPE_TYPEDBYREF;
		public const UInt32 I = ELEMENT_TYPE_I;
		public const UInt32 U = ELEMENT_TYPE_U;
		public const UInt32 FNPtr = ELEMENT_TYPE_FNPTR;
		public const UInt32 Object = ELEMENT_TYPE_OBJECT;
		public const UInt32 SzArray = ELEMENT_TYPE_SZARRAY;
		public const UInt32 MVar = ELEMENT_TYPE_MVAR;
		public const UInt32 CModReqd = ELEMENT_TYPE_CMOD_REQD;
		public const UInt32 CModOpt = ELEMENT_TYPE_CMOD_OPT;
		public const UInt32 SENTINEL = ELEMENT_TYPE_SENTINEL;

		/// <summary>
		/// PTR 0x0f and BYREF 0x10 lack the 0x40 bit, so they are checked by value first; any other
		/// code counts only if bit 0x40 is set. Traced: SENTINEL 0x41, PINNED 0x45 and the HFA
		/// codes 0x46 and 0x47 return true, while CMOD_REQD 0x1f and CMOD_OPT 0x20 return false.
		/// </summary>
		public static Boolean IsModifierType(UInt32 value) {
			if(value == ELEMENT_TYPE_PTR || value == ELEMENT_TYPE_BYREF) {
				return true;
			}
			return (value & ELEMENT_TYPE_MODIFIER) == ELEMENT_TYPE_MODIFIER;
		}
	}
}
