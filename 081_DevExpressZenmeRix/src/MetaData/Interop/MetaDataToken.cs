/*
 * Builds, splits and tests 32-bit metadata tokens, whose top byte is a table type and whose low 24
 * bits are a row id. It also converts between compact coded indexes and full tokens. A static
 * dictionary keyed by TableColumnType coded kinds gives each kind's ordered token-type list, whose
 * position equals the tag value. GetBitOffset derives the tag width from the list length.
 * TokenFromCodedToken splits a coded value into tag and row id and rebuilds the token with
 * TokenFromRid; CompressToken goes the other way.
 */
using System.Collections.Generic;
namespace DevExpress.ZenmeRix.MetaData.Interop
{
	internal static class MetaDataToken
	{
		public const uint mdtModule = 0U;
		public const uint mdtTypeRef = 16777216U;
		public const uint mdtTypeDef = 33554432U;
		public const uint mdtFieldDef = 67108864U;
		public const uint mdtMethodDef = 100663296U;
		public const uint mdtParamDef = 134217728U;
		public const uint mdtInterfaceImpl = 150994944U;
		public const uint mdtMemberRef = 167772160U;
		public const uint mdtConstant = 184549376U;
		public const uint mdtCustomAttribute = 201326592U;
		public const uint mdtPermission = 234881024U;
		public const uint mdtClassLayout = 251658240U;
		public const uint mdtSignature = 285212672U;
		public const uint mdtEvent = 335544320U;
		public const uint mdtProperty = 385875968U;
		public const uint mdtModuleRef = 436207616U;
		public const uint mdtTypeSpec = 452984832U;
		public const uint mdtImplMap = 469762048U;
		public const uint mdtAssembly = 536870912U;
		public const uint mdtAssemblyRef = 587202560U;
		public const uint mdtFile = 637534208U;
		public const uint mdtExportedType = 654311424U;
		public const uint mdtManifestResource = 671088640U;
		public const uint mdtGenericParam = 704643072U;
		public const uint mdtMethodSpec = 721420288U;
		public const uint mdtGenericParamConstraint = 738197504U;
		public const uint mdtString = 1879048192U;
		public const uint mdtName = 1895825408U;
		public const uint mdtBaseType = 1912602624U;
		/// <summary>
		/// Keys are the coded-token kinds 64 to 76; the order within each array matters, because an
		/// entry's index is its tag value.
		/// </summary>
		private static Dictionary<uint, uint[]> _MetadataTokensDictionary;
		static MetaDataToken()
		{
			MetaDataToken._MetadataTokensDictionary = new Dictionary<uint, uint[]>();
			// For iTypeDefOrRef, tag 0 is mdtTypeDef, tag 1 mdtTypeRef and tag 2 mdtTypeSpec, so
			// three entries need two tag bits.
			MetaDataToken._MetadataTokensDictionary.Add(64U, new uint[]
			{
				33554432U,
				16777216U,
				452984832U
			});
			MetaDataToken._MetadataTokensDictionary.Add(65U, new uint[]
			{
				67108864U,
				134217728U,
				385875968U
			});
			// These 19 entries exceed 8, so GetBitOffset gives this kind 5 tag bits.
			MetaDataToken._MetadataTokensDictionary.Add(75U, new uint[]
			{
				100663296U,
				67108864U,
				16777216U,
				33554432U,
				134217728U,
				150994944U,
				167772160U,
				0U,
				234881024U,
				385875968U,
				335544320U,
				285212672U,
				436207616U,
				452984832U,
				536870912U,
				587202560U,
				637534208U,
				654311424U,
				671088640U
			});
			MetaDataToken._MetadataTokensDictionary.Add(69U, new uint[]
			{
				67108864U,
				134217728U
			});
			MetaDataToken._MetadataTokensDictionary.Add(70U, new uint[]
			{
				33554432U,
				100663296U,
				536870912U
			});
			MetaDataToken._MetadataTokensDictionary.Add(71U, new uint[]
			{
				33554432U,
				16777216U,
				436207616U,
				100663296U,
				452984832U
			});
			MetaDataToken._MetadataTokensDictionary.Add(67U, new uint[]
			{
				335544320U,
				385875968U
			});
			MetaDataToken._MetadataTokensDictionary.Add(72U, new uint[]
			{
				100663296U,
				167772160U
			});
			MetaDataToken._MetadataTokensDictionary.Add(73U, new uint[]
			{
				67108864U,
				100663296U
			});
			MetaDataToken._MetadataTokensDictionary.Add(74U, new uint[]
			{
				637534208U,
				587202560U,
				654311424U
			});
			MetaDataToken._MetadataTokensDictionary.Add(66U, new uint[]
			{
				0U,
				0U,
				100663296U,
				167772160U,
				0U
			});
			MetaDataToken._MetadataTokensDictionary.Add(68U, new uint[]
			{
				0U,
				436207616U,
				587202560U,
				16777216U
			});
			MetaDataToken._MetadataTokensDictionary.Add(76U, new uint[]
			{
				33554432U,
				100663296U
			});
		}
		public static uint TokenFromRid(uint rid, uint tktype)
		{
			// Combines the parts with OR, so rid must fit in 24 bits; for example, rid 5 with
			// mdtMethodDef gives 0x06000005.
			return rid | tktype;
		}
		public static uint RidFromToken(uint tk)
		{
			// Keeps the low 24 bits, so 0x06000005 gives 5, while TypeFromToken keeps the top byte
			// and gives 0x06000000.
			return tk & 16777215U;
		}
		public static uint TypeFromToken(uint tk)
		{
			return tk & 4278190080U;
		}
		public static bool IsNilToken(uint tk)
		{
			// Nil means row id 0 whatever the type byte, so GetNilToken(mdtTypeDef) is nil.
			return (tk & 16777215U) == 0U;
		}
		public static uint GetNilToken(uint tktype)
		{
			return MetaDataToken.TokenFromRid(0U, tktype);
		}
		public static bool IsTypeToken(uint tk)
		{
			uint num = MetaDataToken.TypeFromToken(tk);
			// Only TypeDef, TypeRef and TypeSpec tokens count as type tokens.
			return num == 33554432U || num == 16777216U || num == 452984832U;
		}
		/// <summary>
		/// For example, (64, mdtTypeRef, 18) finds index 1 and bit offset 2, giving 18 &lt;&lt; 2 |
		/// 1 = 73. A refType not in the list gets tag 0, the same as the first entry. A type with
		/// no dictionary entry makes refTypes null, and .Length then throws.
		/// </summary>
		public static uint CompressToken(uint type, uint refType, uint rid)
		{
			int num = (int)rid;
			uint[] refTypes = MetaDataToken.GetRefTypes(type);
			int num2 = 0;
			for (int i = 0; i < refTypes.Length; i++)
			{
				if (refTypes[i] == refType)
				{
					num2 = i;
					break;
				}
			}
			int bitOffset = MetaDataToken.GetBitOffset(refTypes);
			num = ((num << bitOffset) | num2);
			return (uint)num;
		}
		/// <summary>
		/// For a non-coded type the raw values pass through, because every dictionary key lies in
		/// the coded range and the lookup below returns null. A coded type with no entry returns 0
		/// and 0.
		/// </summary>
		private static void ParseToken(uint token, uint type, out uint refType, out uint rid)
		{
			refType = 0U;
			rid = 0U;
			if (!TableColumnType.IsCodedTokenType(type))
			{
				refType = type;
				rid = token;
			}
			uint[] refTypes = MetaDataToken.GetRefTypes(type);
			if (refTypes == null || refTypes.Length == 0)
			{
				return;
			}
			int bitOffset = MetaDataToken.GetBitOffset(refTypes);
			// The mask keeps the low bitOffset bits as the tag; for example, 73 with iTypeDefOrRef
			// gives tag 1 (mdtTypeRef) and rid 18. A tag of 3 would index past that three-entry
			// list and throw.
			refType = refTypes[(int)(token & ~(uint.MaxValue << bitOffset))];
			rid = token >> bitOffset;
		}
		public static uint[] GetRefTypes(uint type)
		{
			uint[] array;
			// TryGetValue leaves the array null for an unknown kind, and that null is returned.
			MetaDataToken._MetadataTokensDictionary.TryGetValue(type, out array);
			return array;
		}
		private static int GetNumberOfRefTypes(uint type)
		{
			if (!TableColumnType.IsCodedTokenType(type))
			{
				return 0;
			}
			return MetaDataToken.GetRefTypes(type).Length;
		}
		public static int GetBitOffset(uint[] refTypes)
		{
			// Up to 2 entries use 1 bit, up to 4 use 2 bits, up to 8 use 3 bits, and 9 or more use
			// 5 bits.
			if (refTypes.Length <= 2)
			{
				return 1;
			}
			if (refTypes.Length <= 4)
			{
				return 2;
			}
			if (refTypes.Length <= 8)
			{
				return 3;
			}
			return 5;
		}
		public static uint TokenFromCodedToken(uint token, uint type)
		{
			if (!TableColumnType.IsCodedTokenType(type))
			{
				// A non-coded type gives 0, which is the nil module token.
				return 0U;
			}
			uint num;
			uint tktype;
			MetaDataToken.ParseToken(token, type, out tktype, out num);
			return MetaDataToken.TokenFromRid(num, tktype);
		}
		public static uint[] TokensFromRids(uint type, uint startRid, uint endRid)
		{
			// endRid is exclusive: for mdtFieldDef with 3 and 5 the result is 0x04000003 and
			// 0x04000004. Equal bounds give an empty array, and an endRid below startRid wraps the
			// uint difference.
			uint[] array = new uint[endRid - startRid];
			for (uint num = 0U; num < endRid - startRid; num += 1U)
			{
				array[(int)num] = MetaDataToken.TokenFromRid(startRid + num, type);
			}
			return array;
		}
	}
}
