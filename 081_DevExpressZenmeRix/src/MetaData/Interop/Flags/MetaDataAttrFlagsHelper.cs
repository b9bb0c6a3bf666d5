/*
 * Answers questions about method, field and type attribute flags passed as int, casting them to
 * uint and delegating to CorMethodAttr, CorFieldAttr and CorTypeAttr. A static type is one that is
 * both abstract and sealed. The delegate, enum and value-type checks need a sealed type whose base
 * type's Name matches fixed strings; the base is looked up through the TypeDef row's Extends token
 * in a MetaDataScope. A scope that is not a MetaDataScope makes IsConstField and these base-name
 * checks return false.
 */
using DevExpress.ZenmeRix.MetaData.Internal;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using System;
namespace DevExpress.ZenmeRix.MetaData.Interop.Flags
{
	public static class MetaDataAttrFlagsHelper
	{
		public static bool IsConstructorMethod(int methodFlags)
		{
			// Either an instance initializer or a class constructor counts, and each check
			// receives the flags along with its own special name.
			return CorMethodAttr.IsMdInstanceInitializer((uint)methodFlags, ".ctor") || CorMethodAttr.IsMdClassConstructor((uint)methodFlags, ".cctor");
		}
		public static bool IsStaticMethod(int methodFlags)
		{
			return CorMethodAttr.IsMdStatic((uint)methodFlags);
		}
		public static Visibility MethodVisibility(int methodFlags)
		{
			return CorMethodAttr.GetVisibility((uint)methodFlags);
		}
		public static bool IsStaticField(int fieldFlags)
		{
			return CorFieldAttr.IsFdStatic((uint)fieldFlags);
		}
		public static bool IsConstField(int fieldToken, IMetaDataScope scope)
		{
			MetaDataScope metaDataScope = scope as MetaDataScope;
			if (metaDataScope == null)
			{
				return false;
			}
			object obj;
			// Ignores the flags and only asks whether the scope yields a constant value for the
			// token; the value itself is discarded.
			return metaDataScope.TryGetConstantFieldValue(fieldToken, out obj);
		}
		public static Visibility FieldVisibility(int fieldFlags)
		{
			return CorFieldAttr.GetVisibility((uint)fieldFlags);
		}
		public static bool IsSealedType(int typeFlags)
		{
			return CorTypeAttr.IsTdSealed((uint)typeFlags);
		}
		public static bool IsAbstractType(int typeFlags)
		{
			return CorTypeAttr.IsTdAbstract((uint)typeFlags);
		}
		public static bool IsStaticType(int typeFlags)
		{
			// An abstract sealed type, which is how C# emits a static class, counts as static.
			return MetaDataAttrFlagsHelper.IsAbstractType(typeFlags) && MetaDataAttrFlagsHelper.IsSealedType(typeFlags);
		}
		public static bool IsInterfaceType(int typeFlags)
		{
			return CorTypeAttr.IsTdInterface((uint)typeFlags);
		}
		public static bool IsClassType(int typeFlags)
		{
			return CorTypeAttr.IsTdClass((uint)typeFlags);
		}
		private static bool IsDelegateTypeName(string name)
		{
			// Either base name qualifies, so a type deriving directly from System.Delegate is also
			// treated as a delegate.
			return name == "System.MulticastDelegate" || name == "System.Delegate";
		}
		private static bool IsEnumTypeName(string name)
		{
			return name == "System.Enum";
		}
		private static bool IsValueTypeName(string name)
		{
			return name == "System.ValueType";
		}
		/// <summary>
		/// Returns the Name of the row the Extends token points at, whether a TypeDef in this scope
		/// or a TypeRef. Any other row type, a missing row or a null scope yields null, and every
		/// name check treats null as a non-match.
		/// </summary>
		private static string GetBaseTypeName(MetaDataScope mdScope, uint typeToken)
		{
			if (mdScope == null)
			{
				return null;
			}
			MetaDataTypeDefRow metaDataTypeDefRow = mdScope.FindRowByToken(typeToken) as MetaDataTypeDefRow;
			if (metaDataTypeDefRow == null)
			{
				return null;
			}
			MetaDataTableRow metaDataTableRow = mdScope.FindRowByToken(metaDataTypeDefRow.Extends);
			MetaDataTypeDefRow metaDataTypeDefRow2 = metaDataTableRow as MetaDataTypeDefRow;
			if (metaDataTypeDefRow2 != null)
			{
				return metaDataTypeDefRow2.Name;
			}
			MetaDataTypeRefRow metaDataTypeRefRow = metaDataTableRow as MetaDataTypeRefRow;
			if (metaDataTypeRefRow != null)
			{
				return metaDataTypeRefRow.Name;
			}
			return null;
		}
		public static bool IsDelegate(int typeToken, int typeFlags, IMetaDataScope scope)
		{
			// The cheap sealed test comes first, so unsealed types never trigger the two row
			// lookups.
			if (!MetaDataAttrFlagsHelper.IsSealedType(typeFlags))
			{
				return false;
			}
			string baseTypeName = MetaDataAttrFlagsHelper.GetBaseTypeName(scope as MetaDataScope, (uint)typeToken);
			return MetaDataAttrFlagsHelper.IsDelegateTypeName(baseTypeName);
		}
		public static bool IsEnum(int typeToken, int typeFlags, IMetaDataScope scope)
		{
			if (!MetaDataAttrFlagsHelper.IsSealedType(typeFlags))
			{
				return false;
			}
			string baseTypeName = MetaDataAttrFlagsHelper.GetBaseTypeName(scope as MetaDataScope, (uint)typeToken);
			return MetaDataAttrFlagsHelper.IsEnumTypeName(baseTypeName);
		}
		public static bool IsValueType(int typeToken, int typeFlags, IMetaDataScope scope)
		{
			if (!MetaDataAttrFlagsHelper.IsSealedType(typeFlags))
			{
				return false;
			}
			string baseTypeName = MetaDataAttrFlagsHelper.GetBaseTypeName(scope as MetaDataScope, (uint)typeToken);
			return MetaDataAttrFlagsHelper.IsValueTypeName(baseTypeName);
		}
		public static Visibility TypeVisibility(int typeFlags)
		{
			return CorTypeAttr.GetVisibility((uint)typeFlags);
		}
	}
}
