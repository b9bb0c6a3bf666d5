/*
 * Decodes the attribute bits of a method definition. Access is a three-bit field tested by masked
 * equality, and vtable layout is one bit read as either ReuseSlot or NewSlot. The remaining tests
 * each check a single flag. Two tests also take the method name and combine the
 * runtime-special-name bit with an ordinal name match, and GetVisibility turns the access field
 * into the shared Visibility value.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	using System;

	internal static class CorMethodAttr {
		public const UInt32 mdMemberAccessMask = 0x0007;
		public const UInt32 mdPrivateScope = 0x0000;
		public const UInt32 mdPrivate = 0x0001;
		public const UInt32 mdFamANDAssem = 0x0002;
		public const UInt32 mdAssem = 0x0003;
		public const UInt32 mdFamily = 0x0004;
		public const UInt32 mdFamORAssem = 0x0005;
		public const UInt32 mdPublic = 0x0006;
		public const UInt32 mdStatic = 0x0010;
		public const UInt32 mdFinal = 0x0020;
		public const UInt32 mdVirtual = 0x0040;
		public const UInt32 mdHideBySig = 0x0080;
		/// <summary>
		/// One bit with two meanings: clear is mdReuseSlot and set is mdNewSlot, so exactly one of
		/// IsMdReuseSlot and IsMdNewSlot is true for any value.
		/// </summary>
		public const UInt32 mdVtableLayoutMask = 0x0100;
		public const UInt32 mdReuseSlot = 0x0000;
		public const UInt32 mdNewSlot = 0x0100;
		public const UInt32 mdCheckAccessOnOverride = 0x0200;
		public const UInt32 mdAbstract = 0x0400;
		public const UInt32 mdSpecialName = 0x0800;
		public const UInt32 mdPinvokeImpl = 0x2000;
		/// <summary>
		/// Sits at 0x0008, just above the three access bits, so it never changes the result of an
		/// access test.
		/// </summary>
		public const UInt32 mdUnmanagedExport = 0x0008;
		/// <summary>
		/// Its bits are those of mdRTSpecialName 0x1000, mdHasSecurity 0x4000 and
		/// mdRequireSecObject 0x8000, which sum to 0xd000.
		/// </summary>
		public const UInt32 mdReservedMask = 0xd000;
		public const UInt32 mdRTSpecialName = 0x1000;
		public const UInt32 mdHasSecurity = 0x4000;
		public const UInt32 mdRequireSecObject = 0x8000;

		public static Boolean IsMdPrivateScope(UInt32 value) {
			return (value & mdMemberAccessMask) == mdPrivateScope;
		}

		public static Boolean IsMdPrivate(UInt32 value) {
			return (value & mdMemberAccessMask) == mdPrivate;
		}

		public static Boolean IsMdFamANDAssem(UInt32 value) {
			return (value & mdMemberAccessMask) == mdFamANDAssem;
		}

		public static Boolean IsMdAssem(UInt32 value) {
			return (value & mdMemberAccessMask) == mdAssem;
		}

		public static Boolean IsMdFamily(UInt32 value) {
			return (value & mdMemberAccessMask) == mdFamily;
		}

		public static Boolean IsMdFamORAssem(UInt32 value) {
			return (value & mdMemberAccessMask) == mdFamORAssem;
		}

		public static Boolean IsMdPublic(UInt32 value) {
			return (value & mdMemberAccessMask) == mdPublic;
		}

		public static Boolean IsMdStatic(UInt32 value) {
			return (value & mdStatic) == mdStatic;
		}

		public static Boolean IsMdFinal(UInt32 value) {
			return (value & mdFinal) == mdFinal;
		}

		public static Boolean IsMdVirtual(UInt32 value) {
			return (value & mdVirtual) == mdVirtual;
		}

		public static Boolean IsMdHideBySig(UInt32 value) {
			return (value & mdHideBySig) == mdHideBySig;
		}

		public static Boolean IsMdReuseSlot(UInt32 value) {
			return (value & mdVtableLayoutMask) == mdReuseSlot;
		}

		public static Boolean IsMdNewSlot(UInt32 value) {
			return (value & mdVtableLayoutMask) == mdNewSlot;
		}

		public static Boolean IsMdCheckAccessOnOverride(UInt32 value) {
			return (value & mdCheckAccessOnOverride) == mdCheckAccessOnOverride;
		}

		public static Boolean IsMdAbstract(UInt32 value) {
			return (value & mdAbstract) == mdAbstract;
		}

		public static Boolean IsMdSpecialName(UInt32 value) {
			return (value & mdSpecialName) == mdSpecialName;
		}

		public static Boolean IsMdPinvokeImpl(UInt32 value) {
			return (value & mdPinvokeImpl) == mdPinvokeImpl;
		}

		public static Boolean IsMdUnmanagedExport(UInt32 value) {
			return (value & mdUnmanagedExport) == mdUnmanagedExport;
		}

		public static Boolean IsMdRTSpecialName(UInt32 value) {
			return (value & mdRTSpecialName) == mdRTSpecialName;
		}

		/// <summary>
		/// Needs both the flag and the exact name. The comparison is ordinal and case-sensitive, so
		/// ".Ctor" fails, and a method named .ctor without mdRTSpecialName also fails. A null name
		/// compares unequal to the literal and gives false rather than an exception.
		/// </summary>
		public static Boolean IsMdInstanceInitializer(UInt32 value, String name) {
			return (value & mdRTSpecialName) == mdRTSpecialName && String.CompareOrdinal(name, ".ctor") == 0;
		}

		/// <summary>
		/// Same rule as IsMdInstanceInitializer but with the name .cctor, so at most one of the two
		/// can be true for a given name.
		/// </summary>
		public static Boolean IsMdClassConstructor(UInt32 value, String name) {
			return (value & mdRTSpecialName) == mdRTSpecialName && String.CompareOrdinal(name, ".cctor") == 0;
		}

		public static Boolean IsMdHasSecurity(UInt32 value) {
			return (value & mdHasSecurity) == mdHasSecurity;
		}

		public static Boolean IsMdRequireSecObject(UInt32 value) {
			return (value & mdRequireSecObject) == mdRequireSecObject;
		}

		/// <summary>
		/// Maps each access value onto Visibility in the same way as CorFieldAttr.GetVisibility,
		/// with mdPrivateScope giving NotReferenceable. Value 7 in the low bits throws
		/// ArgumentException, and other attribute bits such as mdStatic do not affect the outcome.
		/// </summary>
		public static Visibility GetVisibility(UInt32 value) {
			switch(value & mdMemberAccessMask) {
				case mdPrivateScope:
					return Visibility.NotReferenceable;
				case mdPrivate:
					return Visibility.Private;
				case mdFamANDAssem:
					return Visibility.FamilyAndAssembly;
				case mdAssem:
					return Visibility.Assembly;
				case mdFamily:
					return Visibility.Family;
				case mdFamORAssem:
					return Visibility.FamilyOrAssembly;
				case mdPublic:
					return Visibility.Public;
				default:
					throw new ArgumentException("Specified field attributes have invalid visibility.");
			}
		}
	}
}
