/*
 * Lists the security-action codes of declarative security records and tests a raw value for one
 * action. Every test masks with dclActionMask first, so only the low four bits decide the result
 * and higher bits are ignored. The codes are exclusive values, not flags that combine.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	using System;

	internal static class CorDeclSecurity {
		public const UInt32 dclActionMask = 0x0000000f;
		public const UInt32 dclActionNil = 0x00000000;
		public const UInt32 dclRequest = 0x00000001;
		public const UInt32 dclDemand = 0x00000002;
		public const UInt32 dclAssert = 0x00000003;
		public const UInt32 dclDeny = 0x00000004;
		public const UInt32 dclPermitOnly = 0x00000005;
		public const UInt32 dclLinktimeCheck = 0x00000006;
		public const UInt32 dclInheritanceCheck = 0x00000007;
		public const UInt32 dclRequestMinimum = 0x00000008;
		public const UInt32 dclRequestOptional = 0x00000009;
		public const UInt32 dclRequestRefuse = 0x0000000a;
		public const UInt32 dclPrejitGrant = 0x0000000b;
		public const UInt32 dclPrejitDenied = 0x0000000c;
		public const UInt32 dclNonCasDemand = 0x0000000d;
		public const UInt32 dclNonCasLinkDemand = 0x0000000e;
		public const UInt32 dclNonCasInheritance = 0x0000000f;
		/// <summary>
		/// Equal to dclNonCasInheritance, so IsDclMaximumValue returns true for exactly the inputs
		/// whose action is that one.
		/// </summary>
		public const UInt32 dclMaximumValue = 0x0000000f;

		/// <summary>
		/// True whenever the low four bits are zero, so 0x00000010 counts as Nil because its only
		/// set bit lies above the mask.
		/// </summary>
		public static Boolean IsDclActionNil(UInt32 value) {
			return (value & dclActionMask) == dclActionNil;
		}

		public static Boolean IsDclRequest(UInt32 value) {
			return (value & dclActionMask) == dclRequest;
		}

		public static Boolean IsDclDemand(UInt32 value) {
			return (value & dclActionMask) == dclDemand;
		}

		public static Boolean IsDclAssert(UInt32 value) {
			return (value & dclActionMask) == dclAssert;
		}

		public static Boolean IsDclDeny(UInt32 value) {
			return (value & dclActionMask) == dclDeny;
		}

		public static Boolean IsDclPermitOnly(UInt32 value) {
			return (value & dclActionMask) == dclPermitOnly;
		}

		public static Boolean IsDclLinktimeCheck(UInt32 value) {
			return (value & dclActionMask) == dclLinktimeCheck;
		}

		public static Boolean IsDclInheritanceCheck(UInt32 value) {
			return (value & dclActionMask) == dclInheritanceCheck;
		}

		public static Boolean IsDclMaximumValue(UInt32 value) {
			return (value & dclActionMask) == dclMaximumValue;
		}
	}
}
