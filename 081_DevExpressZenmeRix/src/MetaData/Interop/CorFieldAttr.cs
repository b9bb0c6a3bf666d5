/*
 * Decodes the attribute bits of a field definition. The low three bits hold one access level, so
 * the access tests and GetVisibility mask with fdFieldAccessMask and compare for equality. Every
 * other test checks that one independent flag bit is set. GetVisibility maps the access level onto
 * the same Visibility enum that CorMethodAttr and CorTypeAttr return.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	using System;

	internal static class CorFieldAttr {
		/// <summary>
		/// Three bits allow eight values, but only 0 to 6 are named; 7 has no constant.
		/// </summary>
		public const UInt32 fdFieldAccessMask = 0x0007;
		public const UInt32 fdPrivateScope = 0x0000;
		public const UInt32 fdPrivate = 0x0001;
		public const UInt32 fdFamANDAssem = 0x0002;
		public const UInt32 fdAssembly = 0x0003;
		public const UInt32 fdFamily = 0x0004;
		public const UInt32 fdFamORAssem = 0x0005;
		public const UInt32 fdPublic = 0x0006;
		public const UInt32 fdStatic = 0x0010;
		public const UInt32 fdInitOnly = 0x0020;
		public const UInt32 fdLiteral = 0x0040;
		public const UInt32 fdNotSerialized = 0x0080;
		public const UInt32 fdSpecialName = 0x0200;
		public const UInt32 fdPinvokeImpl = 0x2000;
		/// <summary>
		/// This mask's bits coincide with fdHasFieldRVA 0x0100, fdRTSpecialName 0x0400,
		/// fdHasFieldMarshal 0x1000 and fdHasDefault 0x8000, which sum to 0x9500.
		/// </summary>
		public const UInt32 fdReservedMask = 0x9500;
		public const UInt32 fdRTSpecialName = 0x0400;
		public const UInt32 fdHasFieldMarshal = 0x1000;
		public const UInt32 fdHasDefault = 0x8000;
		public const UInt32 fdHasFieldRVA = 0x0100;

		/// <summary>
		/// True when the low three bits are zero, so a value of fdStatic alone, 0x0010, counts as
		/// private scope.
		/// </summary>
		public static Boolean IsFdPrivateScope(UInt32 value) {
			return (value & fdFieldAccessMask) == fdPrivateScope;
		}

		public static Boolean IsFdPrivate(UInt32 value) {
			return (value & fdFieldAccessMask) == fdPrivate;
		}

		public static Boolean IsFdFamANDAssem(UInt32 value) {
			return (value & fdFieldAccessMask) == fdFamANDAssem;
		}

		public static Boolean IsFdAssembly(UInt32 value) {
			return (value & fdFieldAccessMask) == fdAssembly;
		}

		public static Boolean IsFdFamily(UInt32 value) {
			return (value & fdFieldAccessMask) == fdFamily;
		}

		public static Boolean IsFdFamORAssem(UInt32 value) {
			return (value & fdFieldAccessMask) == fdFamORAssem;
		}

		public static Boolean IsFdPublic(UInt32 value) {
			return (value & fdFieldAccessMask) == fdPublic;
		}

		public static Boolean IsFdStatic(UInt32 value) {
			return (value & fdStatic) == fdStatic;
		}

		public static Boolean IsFdInitOnly(UInt32 value) {
			return (value & fdInitOnly) == fdInitOnly;
		}

		public static Boolean IsFdLiteral(UInt32 value) {
			return (value & fdLiteral) == fdLiteral;
		}

		public static Boolean IsFdNotSerialized(UInt32 value) {
			return (value & fdNotSerialized) == fdNotSerialized;
		}

		public static Boolean IsFdPinvokeImpl(UInt32 value) {
			return (value & fdPinvokeImpl) == fdPinvokeImpl;
		}

		public static Boolean IsFdSpecialName(UInt32 value) {
			return (value & fdSpecialName) == fdSpecialName;
		}

		public static Boolean IsFdHasFieldRVA(UInt32 value) {
			return (value & fdHasFieldRVA) == fdHasFieldRVA;
		}

		public static Boolean IsFdRTSpecialName(UInt32 value) {
			return (value & fdRTSpecialName) == fdRTSpecialName;
		}

		public static Boolean IsFdHasFieldMarshal(UInt32 value) {
			return (value & fdHasFieldMarshal) == fdHasFieldMarshal;
		}

		public static Boolean IsFdHasDefault(UInt32 value) {
			return (value & fdHasDefault) == fdHasDefault;
		}

		/// <summary>
		/// Only the masked access bits decide the result, so static or literal bits do not change
		/// it. Access value 7 matches no case and throws ArgumentException: for example 0x0017
		/// throws, while 0x0016 returns Public.
		/// </summary>
		public static Visibility GetVisibility(UInt32 value) {
			switch(value & fdFieldAccessMask) {
				case fdPrivateScope:
					return Visibility.NotReferenceable;
				case fdPrivate:
					return Visibility.Private;
				case fdFamANDAssem:
					return Visibility.FamilyAndAssembly;
				case fdAssembly:
					return Visibility.Assembly;
				case fdFamily:
					return Visibility.Family;
				case fdFamORAssem:
					return Visibility.FamilyOrAssembly;
				case fdPublic:
					return Visibility.Public;
				default:
					throw new ArgumentException("Specified field attributes have invalid visibility.");
			}
		}
	}
}
