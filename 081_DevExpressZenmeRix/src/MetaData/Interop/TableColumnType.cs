/*
 * Classifies metadata column-type codes by numeric range: 0 to 63 are row-id types, 64 to 95
 * coded-token types, 96 to 100 fixed-size scalars, and 101 and above heap types. The named coded
 * kinds 64 to 76 are the keys MetaDataToken uses to look up each kind's token types.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop
{
	internal static class TableColumnType
	{
		public const uint iRidMax = 63U;
		public const uint iCodedToken = 64U;
		public const uint iCodedTokenMax = 95U;
		public const uint iSHORT = 96U;
		public const uint iUSHORT = 97U;
		public const uint iLONG = 98U;
		public const uint iULONG = 99U;
		public const uint iBYTE = 100U;
		public const uint iSTRING = 101U;
		public const uint iGUID = 102U;
		public const uint iBLOB = 103U;
		public const uint iTypeDefOrRef = 64U;
		public const uint iHasConstant = 65U;
		public const uint iCustomAttributeType = 66U;
		public const uint iHasSemantic = 67U;
		public const uint iResolutionScope = 68U;
		public const uint iHasFieldMarshal = 69U;
		public const uint iHasDeclSecurity = 70U;
		public const uint iMemberRefParent = 71U;
		public const uint iMethodDefOrRef = 72U;
		public const uint iMemberForwarded = 73U;
		public const uint iImplementation = 74U;
		public const uint iHasCustomAttribute = 75U;
		public const uint iTypeOrMethodDef = 76U;
		public static bool IsRidType(uint value)
		{
			return value <= 63U;
		}
		public static bool IsCodedTokenType(uint value)
		{
			return value > 63U && value <= 95U;
		}
		public static bool IsRidOrToken(uint value)
		{
			// Covers both the row-id and coded-token ranges, 0 to 95.
			return value <= 95U;
		}
		public static bool IsHeapType(uint value)
		{
			return value >= 101U;
		}
		public static bool IsFixedType(uint value)
		{
			// The range is 96 to 100 inclusive, so iBYTE (100) is fixed while iSTRING (101) counts
			// as a heap type.
			return value < 101U && value > 95U;
		}
	}
}
