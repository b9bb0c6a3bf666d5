/*
 * Decodes the attribute bits of a type definition. Visibility, layout, class semantics and string
 * format are fields read by masking and comparing for equality, so at most one value per field
 * matches. The other helpers each test one flag. IsTdNested and GetVisibility read the same three
 * visibility bits: the first by range and the second by mapping each value onto Visibility.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	using System;

	internal static class CorTypeAttr {
		/// <summary>
		/// All eight values of the three bits are named: 0 and 1 for top-level types, and 2 to 7
		/// for nested ones.
		/// </summary>
		public const UInt32 tdVisibilityMask = 0x00000007;
		public const UInt32 tdNotPublic = 0x00000000;
		public const UInt32 tdPublic = 0x00000001;
		public const UInt32 tdNestedPublic = 0x00000002;
		public const UInt32 tdNestedPrivate = 0x00000003;
		public const UInt32 tdNestedFamily = 0x00000004;
		public const UInt32 tdNestedAssembly = 0x00000005;
		public const UInt32 tdNestedFamANDAssem = 0x00000006;
		public const UInt32 tdNestedFamORAssem = 0x00000007;
		/// <summary>
		/// Bits 3 and 4 give Auto 0, Sequential 8 or Explicit 0x10; a masked value of 0x18 makes
		/// all three layout tests false.
		/// </summary>
		public const UInt32 tdLayoutMask = 0x00000018;
		public const UInt32 tdAutoLayout = 0x00000000;
		public const UInt32 tdSequentialLayout = 0x00000008;
		public const UInt32 tdExplicitLayout = 0x00000010;
		/// <summary>
		/// A single bit: clear means class and set means interface, so IsTdClass and IsTdInterface
		/// are always opposites.
		/// </summary>
		public const UInt32 tdClassSemanticsMask = 0x00000020;
		public const UInt32 tdClass = 0x00000000;
		public const UInt32 tdInterface = 0x00000020;
		public const UInt32 tdAbstract = 0x00000080;
		public const UInt32 tdSealed = 0x00000100;
		public const UInt32 tdSpecialName = 0x00000400;
		public const UInt32 tdImport = 0x00001000;
		public const UInt32 tdSerializable = 0x00002000;
		/// <summary>
		/// Bits 16 and 17 select Ansi, Unicode or Auto; with both bits set, 0x00030000, none of the
		/// three tests is true.
		/// </summary>
		public const UInt32 tdStringFormatMask = 0x00030000;
		public const UInt32 tdAnsiClass = 0x00000000;
		public const UInt32 tdUnicodeClass = 0x00010000;
		public const UInt32 tdAutoClass = 0x00020000;
		public const UInt32 tdBeforeFieldInit = 0x00100000;
		/// <summary>
		/// Combines tdRTSpecialName 0x0800 and tdHasSecurity 0x00040000.
		/// </summary>
		public const UInt32 tdReservedMask = 0x00040800;
		public const UInt32 tdRTSpecialName = 0x00000800;
		public const UInt32 tdHasSecurity = 0x00040000;

		public static Boolean IsTdNotPublic(UInt32 value) {
			return (value & tdVisibilityMask) == tdNotPublic;
		}

		public static Boolean IsTdPublic(UInt32 value) {
			return (value & tdVisibilityMask) == tdPublic;
		}

		public static Boolean IsTdNestedPublic(UInt32 value) {
			return (value & tdVisibilityMask) == tdNestedPublic;
		}

		public static Boolean IsTdNestedPrivate(UInt32 value) {
			return (value & tdVisibilityMask) == tdNestedPrivate;
		}

		public static Boolean IsTdNestedFamily(UInt32 value) {
			return (value & tdVisibilityMask) == tdNestedFamily;
		}

		public static Boolean IsTdNestedAssembly(UInt32 value) {
			return (value & tdVisibilityMask) == tdNestedAssembly;
		}

		public static Boolean IsTdNestedFamANDAssem(UInt32 value) {
			return (value & tdVisibilityMask) == tdNestedFamANDAssem;
		}

		public static Boolean IsTdNestedFamORAssem(UInt32 value) {
			return (value & tdVisibilityMask) == tdNestedFamORAssem;
		}

		/// <summary>
		/// Relies on the nested values forming the contiguous range 2 to 7: a masked value of 0 or
		/// 1 is top-level, and anything from 2 up is nested.
		/// </summary>
		public static Boolean IsTdNested(UInt32 value) {
			return (value & tdVisibilityMask) >= tdNestedPublic;
		}

		public static Boolean IsTdAutoLayout(UInt32 value) {
			return (value & tdLayoutMask) == tdAutoLayout;
		}

		public static Boolean IsTdSequentialLayout(UInt32 value) {
			return (value & tdLayoutMask) == tdSequentialLayout;
		}

		public static Boolean IsTdExplicitLayout(UInt32 value) {
			return (value & tdLayoutMask) == tdExplicitLayout;
		}

		public static Boolean IsTdClass(UInt32 value) {
			return (value & tdClassSemanticsMask) == tdClass;
		}

		public static Boolean IsTdInterface(UInt32 value) {
			return (value & tdClassSemanticsMask) == tdInterface;
		}

		public static Boolean IsTdAbstract(UInt32 value) {
			return (value & tdAbstract) == tdAbstract;
		}

		public static Boolean IsTdSealed(UInt32 value) {
			return (value & tdSealed) == tdSealed;
		}

		public static Boolean IsTdSpecialName(UInt32 value) {
			return (value & tdSpecialName) == tdSpecialName;
		}

		public static Boolean IsTdImport(UInt32 value) {
			return (value & tdImport) == tdImport;
		}

		public static Boolean IsTdSerializable(UInt32 value) {
			return (value & tdSerializable) == tdSerializable;
		}

		public static Boolean IsTdAnsiClass(UInt32 value) {
			return (value & tdStringFormatMask) == tdAnsiClass;
		}

		public static Boolean IsTdUnicodeClass(UInt32 value) {
			return (value & tdStringFormatMask) == tdUnicodeClass;
		}

		public static Boolean IsTdAutoClass(UInt32 value) {
			return (value & tdStringFormatMask) == tdAutoClass;
		}

		public static Boolean IsTdBeforeFieldInit(UInt32 value) {
			return (value & tdBeforeFieldInit) == tdBeforeFieldInit;
		}

		public static Boolean IsTdRTSpecialName(UInt32 value) {
			return (value & tdRTSpecialName) == tdRTSpecialName;
		}

		public static Boolean IsTdHasSecurity(UInt32 value) {
			return (value & tdHasSecurity) == tdHasSecurity;
		}

		/// <summary>
		/// Each of the eight masked values has its own case. Top-level tdNotPublic maps to
		/// Assembly, and both tdPublic and tdNestedPublic map to Public. The result alone therefore
		/// does not tell nested types from top-level ones; IsTdNested does.
		/// </summary>
		public static Visibility GetVisibility(UInt32 value) {
			switch(value & tdVisibilityMask) {
				case tdPublic:
					return Visibility.Public;
				case tdNotPublic:
					return Visibility.Assembly;
				case tdNestedPublic:
					return Visibility.Public;
				case tdNestedPrivate:
					return Visibility.Private;
				case tdNestedFamily:
					return Visibility.Family;
				case tdNestedAssembly:
					return Visibility.Assembly;
				case tdNestedFamORAssem:
					return Visibility.FamilyOrAssembly;
				case tdNestedFamANDAssem:
					return Visibility.FamilyAndAssembly;
				default:
					throw new ArgumentException("value is invalid", "value");
			}
		}
	}
}
