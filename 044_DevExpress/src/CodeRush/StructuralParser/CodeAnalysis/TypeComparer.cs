/*
 * Decides whether one source-tree type can be converted to another, implicitly (widening) or
 * explicitly (narrowing), and whether two types are equal. The public HasConversion,
 * HasImplicitConversion and HasExplicitConversion entry points pass HasWideningConversion or
 * HasNarrowingConversion as a predicate to a private HasConversion, which retries with the minimum
 * argument types of the source expression. Widening strips reference modifiers and recurses into
 * element types, then runs HasTopLevelImplicitConversion's ordered rule chain, then user-defined
 * implicit operators. TypesAreEqual threads a Hashtable of visited type parameter names through
 * its recursion so that self-referencing constraints end. The one static field is the numeric type
 * name table, which the static constructor fills and which is only read afterward.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis {
	/// <summary>
	/// TypeComparer class. Type comparisons services.
	/// </summary>
	public class TypeComparer
	{
		/// <summary>
		/// The three generic interfaces that a single-dimension array converts to. IsArrayInterface
		/// compares them ignoring case, so the lower-case "system" prefix still matches a full name
		/// such as "System.Collections.Generic.IList`1". The "`1" arity suffix means the
		/// non-generic IList and ICollection never match.
		/// </summary>
		const string STR_ListPath			= "system.collections.generic.IList`1";
		const string STR_CollectionPath		= "system.collections.generic.ICollection`1";
		const string STR_EnumerablePath		= "system.collections.generic.IEnumerable`1";

		/// <summary>
		/// Shared signature of HasWideningConversion and HasNarrowingConversion, so the private
		/// HasConversion can retry either check over alternative source types without duplicating
		/// the retry loop.
		/// </summary>
		private delegate bool HasConversionPredicate(ISourceTreeResolver resolver, IElement srcType, IElement srcExpr, IElement destType);

		// PRIVATE

		private static Hashtable _NumericTypesTable;

		#region static init
		/// <summary>
		/// The type initializer runs before any static member is used, so the numeric table is
		/// always filled before TypeIsNumeric reads it.
		/// </summary>
		static TypeComparer()
		{
			DefineNumericTypesTable();
		}

		/// <summary>
		/// The class exposes only static members; the private constructor keeps other code from
		/// creating instances.
		/// </summary>
		private TypeComparer()
		{
		}

		private static void DefineNumericTypesTable()
		{
			// Only the keys matter: every value is an empty string, and TypeIsNumeric only calls
			// ContainsKey. Keys are CLR full names, so a language alias such as "int" is not found
			// here.
			_NumericTypesTable = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
			_NumericTypesTable.Add("System.Byte", string.Empty);
			_NumericTypesTable.Add("System.SByte", string.Empty);
			_NumericTypesTable.Add("System.Int16", string.Empty);
			_NumericTypesTable.Add("System.UInt16", string.Empty);
			_NumericTypesTable.Add("System.Int32", string.Empty);
			_NumericTypesTable.Add("System.UInt32", string.Empty);
			_NumericTypesTable.Add("System.Int64", string.Empty);
			_NumericTypesTable.Add("System.UInt64", string.Empty);
			// Single, Double and Decimal are listed along with the integer types, so
			// HasNarrowingConversion also lets floating-point and decimal sources narrow to an
			// enum.
			_NumericTypesTable.Add("System.Single", string.Empty);
			_NumericTypesTable.Add("System.Double", string.Empty);
			_NumericTypesTable.Add("System.Decimal", string.Empty);
		}
		#endregion

		#region type utils

		/// <summary>
		/// A null type is never built-in; otherwise the check works on the type's full name through
		/// the string overload.
		/// </summary>
		private static bool TypeIsBuiltIn(IElement start, IElement aType)
		{
			if (aType == null)
				return false;

			return TypeIsBuiltIn(start, aType.FullName);
		}

		private static bool TypeIsBuiltIn(IElement start, string aType)
		{
			if (String.IsNullOrEmpty(aType))
				return false;

			// The language of start chooses which set of built-in names applies. Without a
			// language ID nothing counts as built-in.
			string currentLanguageID = ParserServices.LanguageService.GetLanguageID(start);
			if (string.IsNullOrEmpty(currentLanguageID))
				return false;

			// The full name is translated into the language's own short spelling, and that
			// spelling is what the language service tests. An empty translation means the type has
			// no built-in form and yields false.
			string simpleTypeName = ParserServices.LanguageService.GetSimpleTypeName(aType, currentLanguageID, true);
			if (string.IsNullOrEmpty(simpleTypeName))
				return false;

			return ParserServices.LanguageService.IsBuiltInType(simpleTypeName, currentLanguageID);
		}

		/// <summary>
		/// True only for a type reference whose IsReferenceType flag is set.
		/// StripFromReferenceModifiers uses this test to peel such wrappers off, and
		/// HasImplicitModifiersConversion lets any pair that includes one through.
		/// </summary>
		private static bool IsReference(IElement first)
		{
			if (first == null)
				return false;

			ITypeReferenceExpression tref = first as ITypeReferenceExpression;
			return tref != null && tref.IsReferenceType;
		}

		private static bool IsPointer(IElement first)
		{
			if (first == null)
				return false;

			ITypeReferenceExpression tref = first as ITypeReferenceExpression;
			return tref != null && tref.IsPointerType;
		}

		/// <summary>
		/// A type reference answers with its own array flag. Any other element counts as an array
		/// only when it is an IArrayTypeElement.
		/// </summary>
		private static bool IsArray(IElement first)
		{
			if (first == null)
				return false;

			ITypeReferenceExpression tref = first as ITypeReferenceExpression;
			if (tref != null)
				return tref.IsArrayType;

			return (first as IArrayTypeElement) != null;
		}
		
		/// <summary>
		/// Resolves an enum's underlying type to a type element in the scope of start. The name
		/// goes through PrimitiveType because resolver.Resolve takes a primitive kind.
		/// ResolveBinaryOperatorWithEnumsType uses the result as the arithmetic type of enum
		/// operands, and any null argument yields null.
		/// </summary>
		private static IElement GetUnderlyingType(ISourceTreeResolver resolver, IElement start, IEnumerationElement enumElement) {
			if (resolver == null || start == null || enumElement == null) return null;
			string underlyingTypeName = GetUnderlyingTypeName(enumElement);
			if (String.IsNullOrEmpty(underlyingTypeName)) return null;
			PrimitiveType primType = PrimitiveTypeUtils.ToPrimitiveType(underlyingTypeName);
			return resolver.Resolve(start, primType);
		}

		private static string GetUnderlyingTypeName(IEnumerationElement type) {
			if(type == null) return string.Empty;
			// An enum with no declared underlying type is treated as Int32. A declared name is
			// expanded to a full name, so callers can look it up in conversion tables keyed by
			// full names.
			string underlyingTypeName = "System.Int32"; //by default = int
			if (type.UnderlyingType != null && type.UnderlyingType != String.Empty)
				underlyingTypeName = DefaultValueGenerator.GetFullTypeName(type.UnderlyingType);
			return underlyingTypeName;
		}

		/// <summary>
		/// True when first equals the enum's underlying type as resolved in the enum's own scope.
		/// HasNarrowingConversion uses it to let, for example, an int[] narrow to MyEnum[] when
		/// MyEnum's underlying type is Int32.
		/// </summary>
		private static bool IsUnderlyingType(ISourceTreeResolver resolver, IElement first, IEnumerationElement second)
		{
			if (first == null || second == null)
				return false;

			string underlyingTypeName = GetUnderlyingTypeName(second);

			IElement firstType = resolver.ResolveType(second, underlyingTypeName);
			if (firstType == null)
				return false;

			return TypesAreEqual(resolver, first, firstType);
		}

		/// <summary>
		/// Both names must pass the language-specific built-in test. If either side is empty or
		/// unmapped, the result is false.
		/// </summary>
		private static bool TypesAreBuiltIn(IElement start, string first, string second)
		{
			return TypeIsBuiltIn(start, first) && TypeIsBuiltIn(start, second);
		}

		private static bool TypesAreBuiltIn(IElement start, IElement srcType, IElement destType)
		{
			if (srcType == null || destType == null)
				return false;

			return TypesAreBuiltIn(start, srcType.FullName, destType.FullName);
		}

		private static bool TypeIsEnum(IElement aType)
		{
			return aType != null && aType is IEnumerationElement;
		}

		/// <summary>
		/// Membership is by exact full name, so "System.Int32" is numeric, while enums, System.Char
		/// and System.Boolean are not.
		/// </summary>
		private static bool TypeIsNumeric(IElement aType)
		{
			if (aType == null || aType.FullName == null || aType.FullName == String.Empty)
				return false;

			string fullTypeName = aType.FullName;

			return _NumericTypesTable.ContainsKey(fullTypeName);
		}

		private static bool TypeIsIntPtr(IElement type)
		{
			if (type == null || type.FullName == null || type.FullName == String.Empty)
				return false;

			return type.FullName == "System.IntPtr";
		}

		/// <summary>
		/// Used only in the IntPtr rule of HasNarrowingConversion, where either side may be Int32
		/// or Int64.
		/// </summary>
		private static bool TypeIsInt32OrInt64(IElement type)
		{
			if (type == null || type.FullName == null || type.FullName == String.Empty)
				return false;

			string fullName = type.FullName;
			return fullName == "System.Int32" || fullName == "System.Int64";
		}

		/// <summary>
		/// An array element counts when its base type is named System.Array. Otherwise only a type
		/// element whose full name is exactly "System.Array" counts, which covers the System.Array
		/// class itself.
		/// </summary>
		private static bool IsSystemArrayType(IElement element)
		{
			if (element is IArrayTypeElement) {
				IArrayTypeElement ate = (IArrayTypeElement) element;
				return ate.BaseType != null && ate.BaseType.FullName == "System.Array";			
			}
			return element is ITypeElement && element.FullName == "System.Array";
		}

		/// <summary>
		/// The array must have rank 1 and its innermost element type must resolve to System.Char.
		/// For example, char[] passes and char[,] fails. An IArrayTypeElement casts to a null type
		/// reference, ResolveBaseType returns null for it, and so only type references can pass.
		/// </summary>
		private static bool IsCharArray(ISourceTreeResolver resolver, IElement element)
		{
			if (!IsArrayType(element))
				return false;

			if (GetArrayTypeElementRank(element) != 1)
				return false;

			ITypeElement tElem = ResolveBaseType(resolver, element as ITypeReferenceExpression) as ITypeElement;
			return tElem != null && tElem.FullName == "System.Char";
		}

		/// <summary>
		/// Broader than IsArray: it also counts the System.Array type itself as an array through
		/// IsSystemArrayType.
		/// </summary>
		private static bool IsArrayType(IElement element)
		{
			if (element == null)
				return false;

			if (element is IArrayTypeElement)
				return true;

			if (element is ITypeReferenceExpression)
				return ((ITypeReferenceExpression)element).IsArrayType;

			return IsSystemArrayType(element);
		}

		private static bool IsArrayTypeReference(IElement element)
		{
			return element is ITypeReferenceExpression && ((ITypeReferenceExpression)element).IsArrayType;
		}
		
		/// <summary>
		/// Only a type element named "System.Object" qualifies. A type reference to object must be
		/// resolved to its declaration first.
		/// </summary>
		private static bool IsObjectType(IElement element)
		{
			if (element == null)
				return false;

			if (element is ITypeElement && element.FullName == "System.Object")
				return true;

			return false;
		}

		/// <summary>
		/// The null literal's type is represented by System.Void here. The conversion rules treat a
		/// source of this type as "null" and a void pointer as a separate case.
		/// </summary>
		private static bool IsNullType(IElement element)
		{
			return element != null && element.FullName == "System.Void";
		}

		/// <summary>
		/// An array type reference is always a reference type. Everything else is judged by
		/// DefaultValueGenerator, which receives null when the element is not a type element.
		/// </summary>
		private static bool IsReferenceType(IElement element)
		{
			if (IsArrayTypeReference(element))
				return true;

			return DefaultValueGenerator.IsReferenceType(element as ITypeElement);
		}

		private static bool IsValueType(IElement element)
		{
			return DefaultValueGenerator.IsValueType(element as ITypeElement);
		}

		/// <summary>
		/// Everything that is not a struct or an interface counts as a class here, including enums,
		/// delegates and elements that are not type declarations at all.
		/// </summary>
		private static bool IsClassType(IElement element)
		{
			return !(element is IStructElement) && !(element is IInterfaceElement);
		}

		/// <summary>
		/// Walks down every array level before resolving, so int[][] and int[,] both resolve to the
		/// declaration of int. An array chain that ends in null yields null.
		/// </summary>
		private static IElement ResolveBaseType(ISourceTreeResolver resolver, ITypeReferenceExpression type)
		{
			while (type != null && type.IsArrayType)
				type = type.BaseType;

			if (type == null)
				return null;

			return resolver.ResolveType(type);
		}

		/// <summary>
		/// Compares ranks level by level down two nested array references, for example int[,][]
		/// against int[,][], and then requires both chains to leave array types at the same depth.
		/// </summary>
		private static bool HasEqualRanks(ITypeReferenceExpression first, ITypeReferenceExpression second)
		{
			while (first != null && first.IsArrayType && second != null && second.IsArrayType) {
				if (first.Rank != second.Rank) return false;
				first = first.BaseType;
				second = second.BaseType;
			}
			return first.IsArrayType == second.IsArrayType;
		}

		/// <summary>
		/// An array element always has an element type. A type reference reports it through its own
		/// flag, and any other element has none.
		/// </summary>
		private static bool HasElementType(IElement element)
		{
			if (element == null)
				return false;

			if (element is IArrayTypeElement)
				return true;

			if (!(element is ITypeReferenceExpression))
				return false;

			ITypeReferenceExpression tref = (ITypeReferenceExpression) element;
			return tref.HasElementType;
		}

		/// <summary>
		/// Peels exactly one level: for int[][] it returns the int[] reference, not int. Elements
		/// that are neither kind yield null.
		/// </summary>
		private static IElement GetElementBaseType(IElement element)
		{
			ITypeReferenceExpression tre = element as ITypeReferenceExpression;
			if (tre != null)
				return tre.BaseType;

			IArrayTypeElement ate = element as IArrayTypeElement;
			if (ate != null)
				return ate.BaseType;

			return null;
		}

		/// <summary>
		/// Returns -1 for anything that is not an array, so two non-arrays compare as equal ranks
		/// in CompareArrayTypeElementRanks.
		/// </summary>
		private static int GetArrayTypeElementRank(IElement element)
		{
			ITypeReferenceExpression tre = element as ITypeReferenceExpression;
			if (tre != null && tre.IsArrayType) return tre.Rank;

			IArrayTypeElement ate = element as IArrayTypeElement;
			if (ate != null) return ate.Rank;

			return -1;
		}

		/// <summary>
		/// A reference modifier on either side passes immediately, and so does a pointer paired
		/// with an array in either direction. Any other pair must have matching modifiers.
		/// HasWideningConversion calls this before it compares element types.
		/// </summary>
		private static bool HasImplicitModifiersConversion(IElement first, IElement second)
		{
			bool firstIsPointer			= IsPointer(first);
			bool firstIsReference		= IsReference(first);
			bool firstIsArray			= IsArray(first);

			bool secondIsPointer		= IsPointer(second);
			bool secondIsReference		= IsReference(second);
			bool secondIsArray			= IsArray(second);

			if (firstIsReference || secondIsReference)
				return true;

			if ((firstIsPointer && secondIsArray) || (firstIsArray && secondIsPointer))
				return true;

			return CompareModifiers(first, second);
		}

		/// <summary>
		/// Two nulls match and one null does not. When neither element has an element type, there
		/// is nothing further to compare and the result is true.
		/// </summary>
		private static bool CompareModifiers(IElement first, IElement second)
		{
			if (first == null && second == null)
				return true;

			if (first == null || second == null)
				return false;

			bool firstHasElementType = HasElementType(first);
			bool secondHasElementType = HasElementType(second);

			if (firstHasElementType != secondHasElementType)
				return false;

			if (!firstHasElementType)
				return true;

			// When either side is an IArrayTypeElement, only ranks are compared, because such an
			// element carries no reference-kind flags.
			if (first is IArrayTypeElement || second is IArrayTypeElement)
				return CompareArrayTypeElementRanks(first, second);

			ITypeReferenceExpression firstRef = first as ITypeReferenceExpression;
			ITypeReferenceExpression secondRef = second as ITypeReferenceExpression;

			// Arrays match on rank alone. Other wrappers must agree on reference kind and on the
			// volatile and managed flags. For example, two pointer references with different
			// volatile flags do not match.
			if (firstRef.IsArrayType)
				return secondRef.IsArrayType && firstRef.Rank == secondRef.Rank;

			return firstRef.TypeReferenceType	== secondRef.TypeReferenceType &&
					firstRef.IsVolatile			== secondRef.IsVolatile &&
					firstRef.IsManaged	== secondRef.IsManaged;
		}

		private static bool CompareArrayTypeElementRanks(IElement first, IElement second)
		{
			if (first == null || second == null)
				return false;

			int firstRank = GetArrayTypeElementRank(first);
			int secondRank = GetArrayTypeElementRank(second);

			return firstRank == secondRank;
		}

		/// <summary>
		/// Type references and type elements pass through unchanged. Any other element is handed to
		/// the resolver's element-type lookup, so callers can pass elements that are not types
		/// themselves.
		/// </summary>
		private static IElement ReduceType(ISourceTreeResolver resolver, IElement type)
		{
			if (type == null || type is ITypeReferenceExpression || type is ITypeElement) return type;
			return resolver.ResolveElementType(type);
		}

		private static void ReduceTypes(ISourceTreeResolver resolver, ref IElement first, ref IElement second)
		{
			first = ReduceType(resolver, first);
			second = ReduceType(resolver, second);
		}

		/// <summary>
		/// A type reference is resolved to its declaration and a type element is used as it is. Any
		/// other element yields null, which the callers treat as "unresolved".
		/// </summary>
		private static void ResolveTypes(ISourceTreeResolver resolver, IElement element, out IElement type)
		{
			type = null;

			if (element is ITypeReferenceExpression)
				type = resolver.ResolveType((ITypeReferenceExpression) element);
			else
				type = element as ITypeElement;
		}

		/// <summary>
		/// Type-references can have 'true' modifiers of types (ChildModifiers),
		/// type-references and elements can have 'ref/out' modifiers of parent
		/// (VarRef or ParameterRef keyword). This method strip them.
		/// </summary>
		public static void ResolveTypes(ISourceTreeResolver resolver, IElement first, IElement second, out IElement firstType, out IElement secondType)
		{
			// The two sides resolve independently, so either out value can be null while the other
			// is set, and callers check each one.
			ResolveTypes(resolver, first, out firstType);
			ResolveTypes(resolver, second, out secondType);
		}

		/// <summary>
		/// Follows BaseType while the reference flag stays set, so a reference wrapper around int
		/// reduces to the int reference. Elements that are not type references are returned
		/// unchanged. A chain that ends inside wrappers returns null.
		/// </summary>
		private static IElement StripFromReferenceModifiers(IElement type)
		{
			if (!(type is ITypeReferenceExpression))
				return type;

			ITypeReferenceExpression tref = (ITypeReferenceExpression) type;
			while (tref != null)
			{
				if (!IsReference(tref))
					break;

				tref = tref.BaseType;
			}

			return tref;
		}
		
		/// <summary>
		/// Only a brace initializer with no items that is not part of an array creation counts, and
		/// a null Initializers collection counts as empty. HasTopLevelImplicitConversion then
		/// accepts it for any single-dimension array interface, whatever the element type.
		/// </summary>
		private static bool IsEmptyArrayInitializer(IElement element)
		{
		  IArrayInitializerExpression arrayInit = element as IArrayInitializerExpression;
		  if(arrayInit == null) return false;
		  if (arrayInit.Initializers != null && arrayInit.Initializers.Count != 0)
			return false;
		  if (((IElement)arrayInit).Parent is IArrayCreateExpression)
			return false;

		  return true;
		}

		/// <summary>
		/// Determines whether the specified type is an interface of an array, such as IList or ICollection or IEnumerable.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns>
		/// 	<c>true</c> if the specified type is an interface of an array, such as IList or ICollection or IEnumerable; otherwise, <c>false</c>.
		/// </returns>
		private static bool IsArrayInterface(ITypeElement type)
		{
		  // The comparison uses the full name and ignores case. It does not look at the generic
		  // argument; callers check that separately.
		  if (type == null) return false;
		  string path = type.FullName;
		  return (string.Compare(path, STR_ListPath, true) == 0)
			|| (string.Compare(path, STR_CollectionPath, true) == 0)
			|| (string.Compare(path, STR_EnumerablePath, true) == 0);
		}

	  /// <summary>
	  /// GetNullableElementType returns the wrapped type or null. When the destination is not
	  /// nullable, only a reference destination reached by a reference conversion from the source's
	  /// wrapped type qualifies. Otherwise the source is unwrapped if it is nullable, a null
	  /// literal converts to any nullable, and the wrapped types are checked, so int to long?
	  /// checks int to long.
	  /// </summary>
	  private static bool HasImplicitNullableConversion(ISourceTreeResolver resolver, IElement srcTypeDec, IElement srcExpr, IElement dstTypeDec)
		{
			if (resolver == null || srcTypeDec == null || dstTypeDec == null)
				return false;

			IElement srcElemType = LiteModelUtils.GetNullableElementType(resolver, srcTypeDec);
			IElement dstElemType = LiteModelUtils.GetNullableElementType(resolver, dstTypeDec);
			bool srcIsNullable = (srcElemType != null);
			bool dstIsNullable = (dstElemType != null);

			if (!dstIsNullable)
				return IsReferenceType(dstTypeDec) && HasImplicitReferenceConversion(resolver, srcElemType, dstTypeDec);

			if (srcElemType == null)
				srcElemType = srcTypeDec;

			if (!srcIsNullable && IsNullType(srcTypeDec))
				return true;

			return HasImplicitConversion(resolver, srcElemType, srcExpr, dstElemType);
		}

		/// <summary>
		/// At least one side must be nullable, or the result is false. Both sides are then
		/// unwrapped and compared by explicit conversion, so long? to int checks long to int and
		/// int? to long? checks int to long. A null literal converts to any nullable.
		/// </summary>
		private static bool HasExplicitNullableConversion(ISourceTreeResolver resolver, IElement srcTypeDec, IElement dstTypeDec)
		{
			if (resolver == null || srcTypeDec == null || dstTypeDec == null)
				return false;

			IElement srcElemType = LiteModelUtils.GetNullableElementType(resolver, srcTypeDec);
			IElement dstElemType = LiteModelUtils.GetNullableElementType(resolver, dstTypeDec);
			bool srcIsNullable = (srcElemType != null);
			bool dstIsNullable = (dstElemType != null);

			if (!srcIsNullable && !dstIsNullable)
				return false;

			if (srcElemType == null)
				srcElemType = srcTypeDec;

			if (dstElemType == null)
				dstElemType = dstTypeDec;

			if (!dstIsNullable)
				return HasExplicitConversion(resolver, srcElemType, dstElemType);

			if (!srcIsNullable && IsNullType(srcTypeDec))
				return true;

			return HasExplicitConversion(resolver, srcElemType, dstElemType);
		}

		/// <summary>
		/// The comparison is case-sensitive and covers string type spellings from several
		/// languages, including basic_string with and without its arity suffix.
		/// </summary>
		private static bool IsStringType(string typeName)
		{
			if(String.IsNullOrEmpty(typeName))
				return false;

			return string.Compare(typeName, "String", false) == 0 ||
				string.Compare(typeName, "string", false) == 0 ||
				string.Compare(typeName, "wstring", false) == 0 ||
				string.Compare(typeName, "basic_string", false) == 0 ||
				string.Compare(typeName, "basic_string`3", false) == 0;
		}

		/// <summary>
		/// Matches only a type element whose full name is exactly "std.string".
		/// </summary>
		private static bool IsStdStringTypeElement(IElement element)
		{
			ITypeElement typeElement = element as ITypeElement;
			if(typeElement == null)
				return false;

			string fullName = typeElement.FullName;
			if(string.IsNullOrEmpty(fullName))
				return false;

			return string.Compare(fullName, "std.string", false) == 0;
		}

		/// <summary>
		/// Only an interpolated string literal converts this way, and only to
		/// System.FormattableString. The type name comparison ignores case, and the source type
		/// argument is not consulted.
		/// </summary>
		private static bool HasInterpolatedStringConversion(IElement srcExpr, IElement srcType, IElement destType)
		{
		  IPrimitiveExpression primitiveExpression = srcExpr as IPrimitiveExpression;
			if (primitiveExpression == null || !primitiveExpression.IsInterpolatedString) return false;
			ITypeElement destType2 = destType as ITypeElement;
			return (destType2 != null) && (string.Compare(destType2.FullName, "System.FormattableString", true) == 0);
		}

	  /// <summary>
	  /// Applies only inside C++ code. A pointer to char converts to std.string. Any other pointer
	  /// is unwrapped one level, and then both the source reference name and the destination
	  /// element name must be string spellings recognized by IsStringType.
	  /// </summary>
	  private static bool HasCppStringsConversion(IElement start, IElement srcType, IElement destType)
		{
			if (srcType == null || destType == null)
				return false;

			if (!ParserServices.IsInCPlusPlus(start))
				return false;
			
			ITypeReferenceExpression srcTypeRefExp = srcType as ITypeReferenceExpression;
			if(srcTypeRefExp != null && srcTypeRefExp.IsPointerType)
			{
				ITypeReferenceExpression baseType = srcTypeRefExp.BaseType;
				if(string.Compare(baseType.Name, "char", false) == 0 && IsStdStringTypeElement(destType))
					return true;

				srcTypeRefExp = srcTypeRefExp.BaseType as ITypeReferenceExpression;
			}

			if(srcTypeRefExp == null || !IsStringType(srcTypeRefExp.Name))
				return false;

			ITypeElement destTypeElement = destType as ITypeElement;
			if(destTypeElement == null || !IsStringType(destTypeElement.Name))
				return false;

			return true;
		}

	/// <summary>
	///		Checks whether types have implicit conversion. If this method returns true
	///		then you should not call it with explicit cast ever.
    ///
    ///		Note: this method will not raise exception if srcType or destType are both null.
	/// </summary>
	/// <param name="resolver">Symbol resolver object</param>
	/// <param name="srcType">srcType</param>
	/// <param name="destType">destType</param>
	public static bool HasTopLevelImplicitConversion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
	{
	  // The expression is passed as null, so rules that inspect the source expression get no
	  // input: VB enum values, zero-to-enum and empty array initializers.
	  return HasTopLevelImplicitConversion(resolver, srcType, null, destType);
	}

	/// <summary>
	/// Accepts a direct element reference, or the target of one cast around it. Any deeper nesting
	/// yields null.
	/// </summary>
	private static IElementReferenceExpression GetElementReferenceExpression(IElement srcExpr)
	{
		IElementReferenceExpression result = srcExpr as IElementReferenceExpression;
		if (result != null) return result;
		ITypeCastExpression typeCast = srcExpr as ITypeCastExpression;
		if (typeCast == null) return result;
		result = typeCast.Target as IElementReferenceExpression;
		return result;
	}

	/// <summary>
	/// Lists the integer and floating-point primitive kinds plus Decimal that VB lets an enum
	/// constant convert to. Char and Boolean are absent, so they return false.
	/// </summary>
	private static bool IsValidTypeForEnumCasting(PrimitiveType destPrimitiveType)
	{
		switch (destPrimitiveType)
		{
			case PrimitiveType.SByte:
			case PrimitiveType.Byte:
			case PrimitiveType.Int16:
			case PrimitiveType.Int32:
			case PrimitiveType.Int64:
			case PrimitiveType.UInt16:
			case PrimitiveType.UInt32:
			case PrimitiveType.UInt64:
			case PrimitiveType.Float:
			case PrimitiveType.Double:
			case PrimitiveType.Decimal:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Value-based rather than type-based: the source must reference an enum member whose value is
	/// a primitive literal that fits the destination's range. For example, a member whose value is
	/// 300 converts to Int16 but not to Byte, whose range is 0 to 255. Members with a computed
	/// value fail.
	/// </summary>
	private static bool HasVBEnumConversion(ISourceTreeResolver resolver, IElement srcExpr,
															IElement destType)
	{
		ITypeElement typeElement = destType as ITypeElement;
		if (typeElement == null) return false;
		PrimitiveType destPrimitiveType = PrimitiveTypeUtils.ToPrimitiveType(typeElement.FullName);
		if (destPrimitiveType == PrimitiveType.Unknown) return false;
		if (!IsValidTypeForEnumCasting(destPrimitiveType)) return false;
		IElementReferenceExpression elementRef = GetElementReferenceExpression(srcExpr);
		if (elementRef == null) return false;
		IElement declaration = resolver.FindFirstElementDeclaration(elementRef);
		IEnumElement enumElement = declaration as IEnumElement;
		if (enumElement == null) return false;
		IPrimitiveExpression expr = ArgumentsHelper.GetEnumElementValueExpression(enumElement) as IPrimitiveExpression;
		if (expr == null) return false;
		if (expr.Value == null) return false;
		decimal maxValue, minValue;
		PrimitiveTypeUtils.GetMinAndMaxValues(destPrimitiveType, out minValue, out maxValue);
		decimal enumValue = System.Convert.ToDecimal(expr.Value);
		return enumValue >= minValue && enumValue <= maxValue;
	}

	/// <summary>
	///		Checks whether types have implicit conversion. If this method returns true
	///		then you should not call it with explicit cast ever.
	/// </summary>
	/// <param name="resolver">Type resolver object.</param>
	/// <param name="srcType">Source type.</param>
	/// <param name="srcExpr">Expression used inside srcType.</param>
	/// <param name="destType">Destination type.</param>
	private static bool HasTopLevelImplicitConversion(ISourceTreeResolver resolver, IElement srcType, IElement srcExpr, IElement destType)
	{
		// User-defined implicit operators are included. The overload with a false flag is used
		// while matching an operator's parameter, which stops the search from chaining operators.
		return HasTopLevelImplicitConversion(resolver, srcType, srcExpr, destType, true);
	}

	/// <summary>
	///		Checks whether types have implicit conversion. If this method returns true
	///		then you should not call it with explicit cast ever.
	///
	///		Note: this method will not raise exception if srcType or destType are both null.
	/// </summary>
	/// <param name="resolver">Type resolver object.</param>
	/// <param name="srcType">Source type.</param>
	/// <param name="srcExpr">Expression used inside srcType.</param>
	/// <param name="destType">Destination type.</param>
	/// <param name="checkImplicitOperators">Indicates if implicit operators should be checked</param>
	private static bool HasTopLevelImplicitConversion(ISourceTreeResolver resolver, IElement srcType, IElement srcExpr, IElement destType, bool checkImplicitOperators)
	{
		// Rules run in a fixed order and the first one that matches wins, so a new rule's position
		// decides which earlier shortcuts take precedence. A null resolver or type gives false.
		if (resolver == null || srcType == null || destType == null)
			return false;

		IElement firstType, secondType;

		ResolveTypes(resolver, srcType, destType, out firstType, out secondType);

		// Two unresolved sides give true and one unresolved side gives false.
		if (firstType == null && secondType == null)
			return true;

		if (firstType == null || secondType == null)
			return false;

		// dynamic on either side always converts.
		if (firstType is IDynamicTypeElement || secondType is IDynamicTypeElement)
			return true;

		if (TypesAreEqual(resolver, firstType, secondType))
			return true;

		// This flag gates the VB-only rules below: enum constant values, System.Array to arrays,
		// char arrays to String, and the null literal to anything.
		bool isInVB = ParserServices.IsInVisualBasic(srcExpr);
		if (isInVB && HasVBEnumConversion(resolver, srcExpr, secondType))
			return true;

		// The unresolved srcType is examined here because array shape lives on the type reference,
		// not on the resolved declaration.
		if (IsArrayType(srcType))
		{
			if (IsObjectType(secondType) || IsSystemArrayType(secondType))
				return true;

			if(!IsSystemArrayType(srcType))
			{
			  // A non-System.Array array also converts to whatever System.Array converts to, such
			  // as the interfaces it implements.
			  ITypeElement systemArray = resolver.ResolveSystemArray(srcExpr);
			  if(systemArray != null && HasImplicitConversion(resolver, systemArray, srcExpr, secondType))
				return true;
			}

			if (isInVB && IsSystemArrayType(srcType) && IsArrayType(destType))
			  return true;

			int arrayRank = GetArrayTypeElementRank(srcType);
			ITypeElement destTypeElement = secondType as ITypeElement;
			// Single-dimension arrays convert to IList<T>, ICollection<T> and IEnumerable<T> only
			// through a reference conversion of the element type. For example, string[] to
			// IEnumerable<object> passes, while int[] to IEnumerable<object> fails because int is
			// not a reference type. The result is returned directly, without falling through to
			// the later rules.
			if (arrayRank == 1 && destTypeElement != null && IsArrayInterface(destTypeElement))
			{
				if (IsEmptyArrayInitializer(srcExpr))
					return true;
				IElement arrayElementType = GetElementBaseType(srcType);
				ITypeParameterCollection genericParams = destTypeElement.TypeParameters;
				if (genericParams != null && genericParams.Count == 1)
				{
					ITypeParameter genericArgument = genericParams[0];
					if(genericArgument != null)
						return HasImplicitReferenceConversion(resolver, arrayElementType, genericArgument.ActivatedType);
				}
			}
		}

		// VB only: a rank-1 char array converts to String.
		if (isInVB && (secondType.FullName == "System.String") && IsCharArray(resolver, firstType))
			return true;

		// Any source converts to object, including value types, unlike
		// HasImplicitReferenceConversion.
		if (IsObjectType(secondType))
			return true;

		// A built-in source converts to an enum only as a zero literal. Otherwise the language's
		// widening table decides, with language mapping skipped, because full names are passed.
		if (TypeIsBuiltIn(srcExpr, firstType))
		{
			if (TypeIsEnum(secondType))
				return IsZeroExpression(srcExpr);

			if (BuildInTypeHasWideningConversion(firstType.FullName, secondType.FullName, ParserServices.LanguageService.GetLanguageID(srcExpr), true))
				return true;
		}

		if (TypeIsDerivedFrom(resolver, firstType, secondType))
			return true;

		// An enum source converts through VB widening of its underlying type, then through a
		// nullable conversion, and finally through user-defined operators when they are allowed.
		// Otherwise, for example in C#, MyEnum to int is rejected.
		if (TypeIsEnum(firstType))
		{
			if ((!isInVB || !EnumTypeHasWideningConversion(srcExpr, firstType as IEnumerationElement, secondType)) && !HasImplicitNullableConversion(resolver, firstType, srcExpr, secondType))
				return checkImplicitOperators && HasImplicitOperatorConversion(resolver, firstType, srcExpr, secondType);
			return true;
		}

		// In VB a null literal converts to anything. Elsewhere it converts only to reference types
		// and pointers, and value types fall through to the nullable rule.
		if (IsNullType(firstType))
		{
			if (isInVB)
				return true;

			if (IsReferenceType(secondType) || IsPointer(secondType))
				return true;
		}

		if (HasInterpolatedStringConversion(srcExpr, firstType, secondType))
			return true;

		if (HasCppStringsConversion(srcExpr, firstType, secondType))
			return true;

		// Covers nullable wrappers that the earlier rules did not catch, for example int to long?.
		if (HasImplicitNullableConversion(resolver, firstType, srcExpr, secondType))
			return true;

		// The last rule accepts two constructions of the same generic type whose arguments
		// convert.
		if (HasImplicitGenericConversion(resolver, firstType, secondType))
			return true;

		return false;
	}

	/// <summary>
	/// Operators are searched in the destination type first and then in the source type, each
	/// including the type's base types. The first matching implicit operator wins.
	/// </summary>
	internal static bool HasImplicitOperatorConversion(ISourceTreeResolver resolver, IElement srcType, IElement srcExpr, IElement destType)
	{
		if (resolver == null || srcType == null || destType == null)
			return false;

		IElement firstType, secondType;
		ResolveTypes(resolver, srcType, destType, out firstType, out secondType);

		// Here firstType is the type a matching operator must accept. For inherited operators,
		// CheckImplicitConversionOperators receives the base type in its place instead.
		if (HasImplicitConversionOperator(resolver, srcExpr, secondType, secondType, firstType)) return true;
		if (HasImplicitConversionOperator(resolver, srcExpr, firstType, secondType, firstType)) return true;
		return false;
	}

	/// <summary>
	/// Scans every member, and the first implicit operator that matches ends the scan with true.
	/// </summary>
	private static bool CheckImplicitConversionOperators(IMemberElementCollection members, ISourceTreeResolver resolver, IElement expr, IElement destType, IElement paramType)
	{
		foreach (IMemberElement member in members)
			if (IsImplicitConversionOperator(resolver, expr, member, destType, paramType))
				return true;
		return false;
	}

	/// <summary>
	/// Only direct members and the types returned by GetBaseTypes are searched. When an operator is
	/// declared on a base type, the base type itself must convert to the operator's parameter.
	/// </summary>
	private static bool HasImplicitConversionOperator(ISourceTreeResolver resolver, IElement expr, IElement type, IElement destType, IElement paramType)
	{
		ITypeElement typeElement = type as ITypeElement;
		if (typeElement == null) return false;

		if (CheckImplicitConversionOperators(typeElement.Members, resolver, expr, destType, paramType)) return true;

		ITypeElement[] baseTypes = typeElement.GetBaseTypes();
		if (baseTypes != null)
			foreach (ITypeElement baseType in baseTypes)
				if (baseType != null && CheckImplicitConversionOperators(baseType.Members, resolver, expr, destType, baseType))
					return true;

		return false;
	}

	/// <summary>
	/// The destination is searched before the source. Unlike the implicit search, base types are
	/// not consulted.
	/// </summary>
	private static bool HasExplicitOperatorConversion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
	{
		if (resolver == null || srcType == null || destType == null)
			return false;

		if (HasExplicitOperatorConversion(resolver, destType, destType, srcType)) return true;
		if (HasExplicitOperatorConversion(resolver, srcType, destType, srcType)) return true;
		return false;
	}

	private static bool HasExplicitOperatorConversion(ISourceTreeResolver resolver, IElement type, IElement destType, IElement paramType)
	{
		ITypeElement typeElement = type as ITypeElement;
		if (typeElement == null) return false;

		foreach (IMemberElement member in typeElement.Members)
			if (IsExplicitConversionOperator(resolver, member, destType, paramType))
				return true;

		return false;
	}

	/// <summary>
	/// The operator must be implicit and take exactly one parameter, and its return type must equal
	/// or derive from the destination. The source must reach the parameter by top-level implicit
	/// conversion. Passing false there keeps that check from looking for another user-defined
	/// operator, so operators never chain and the recursion with HasTopLevelImplicitConversion
	/// ends.
	/// </summary>
	private static bool IsImplicitConversionOperator(ISourceTreeResolver resolver, IElement expr, IMemberElement member, IElement destType, IElement paramType)
	{
		IMethodElement method = member as IMethodElement;
		if (method == null) return false;
		if (!method.IsClassOperator || !method.IsImplicitCast) return false;
		IParameterElementCollection parameters = method.Parameters;
		if (parameters == null || parameters.Count != 1) return false;
		if (!TypesAreEqual(resolver, method.Type, destType) && !TypeIsDerivedFrom(resolver, method.Type, destType)) return false;
		IParameterElement param = parameters[0];
		if (param == null) return false;
		if (!HasTopLevelImplicitConversion(resolver, paramType, expr, param.Type, false)) return false;
		return true;
	}

	/// <summary>
	/// Stricter than the implicit match: after declaration lookup the parameter type must equal
	/// paramType exactly, so an explicit operator taking a base class does not accept a derived
	/// source.
	/// </summary>
	private static bool IsExplicitConversionOperator(ISourceTreeResolver resolver, IMemberElement member, IElement destType, IElement paramType)
	{
		IMethodElement method = member as IMethodElement;
		if (method == null) return false;
		if (!method.IsClassOperator) return false;
		if (!method.IsExplicitCast) return false;
		if (!TypesAreEqual(resolver, method.Type, destType) && !TypeIsDerivedFrom(resolver, method.Type, destType)) return false;
		if (method.Parameters == null || method.Parameters.Count != 1) return false;
		IParameterElement param = method.Parameters[0];
		IElement paramTypeDec = resolver.GetDeclaration(param.Type);
		if (!TypesAreEqual(resolver, paramType, paramTypeDec)) return false;
		return true;
	}

		private static bool IsVoidPointerTypeReference(IElement element)
		{
			ITypeReferenceExpression tref = element as ITypeReferenceExpression;
			if (tref == null)
				return false;

			if (!IsPointer(tref))
				return false;

			return IsVoidTypeReference(tref.BaseType);
		}

		/// <summary>
		/// Types from referenced assemblies carry the CLR name "System.Void", while source code
		/// spells the keyword "void", case-sensitively.
		/// </summary>
		private static bool IsVoidTypeReference(ITypeReferenceExpression typeRef)
		{
			if (typeRef == null)
				return false;

			if (typeRef.InReferencedAssembly)
				return typeRef.Name == "System.Void";

			return string.Compare(typeRef.Name, "void", false) == 0;
		}

		/// <summary>
		/// Boolean, null, string and char literals never count as zero. Any other literal is
		/// converted to decimal, so 0, 0L and 0.0 all count. A value that fails to convert gives
		/// false.
		/// </summary>
		private static bool IsZeroPrimitiveExpression(IExpression expr)
		{
			IPrimitiveExpression pe = expr as IPrimitiveExpression;
			if (pe == null)
				return false;
			if (pe.PrimitiveType == PrimitiveType.Boolean || pe.PrimitiveType == PrimitiveType.Null || pe.PrimitiveType == PrimitiveType.String || pe.PrimitiveType == PrimitiveType.Char)
				return false;

			bool result = false;
			try {
				decimal value = System.Convert.ToDecimal(pe.Value);
				result = (value == System.Convert.ToDecimal(0));
			} catch {
				result = false;
			}
			return result;
		}

		private static bool IsZeroExpression(IElement element)
		{
			return IsZeroPrimitiveExpression(element as IExpression);
		}

		/// <summary>
		/// Each language supplies its own widening table, which maps a source type name to a string
		/// that lists its destinations.
		/// </summary>
		private static Hashtable GetBuidInTypeImplicitConversionTable(string languageID, bool skipLanguageMapping)
		{
			return ParserServices.LanguageService.GetBuiltInTypeWideningConversionTable(languageID, skipLanguageMapping);
		}

		private static Hashtable GetBuidInTypeExplicitConversionTable(string languageID)
		{
			return ParserServices.LanguageService.GetBuiltInTypeNarrowingConversionTable(languageID);
		}

		#endregion

		// PUBLIC

		/// <summary>
		/// Checks if two types are of the same category, e.g. both built-in or enumerations.
		/// </summary>
		/// <param name="first">Type to check.</param>
		/// <param name="second">Another type to check.</param>
		public static bool TypesHaveDifferentKinds(IElement first, IElement second)
		{
			if (first == null || second == null)
				return true;

			// A null start takes the active language's ID; enums also count as built-in here.
			bool firstIsBuiltInType = TypeIsBuiltIn(null, first.FullName) || TypeIsEnum(first);
			bool secondIsBuiltInType = TypeIsBuiltIn(null, second.FullName) || TypeIsEnum(second);

			return firstIsBuiltInType != secondIsBuiltInType;
		}

		/// <summary>
		/// Checks if the first type is derived from the second one.
		/// </summary>
		/// <param name="resolver">Symbol resolver.</param>
		/// <param name="first">First type.</param>
		/// <param name="second">Second type.</param>
		public static bool TypeIsDerivedFrom(ISourceTreeResolver resolver, IElement first, IElement second)
		{
			if (resolver == null || first == null || second == null)
				return false;

			if (first is ITypeElement && second is ITypeElement)
			{
				// optimization. to avoid recursive calls in case of
				// base types are "plain"
				ITypeElement firstType = (ITypeElement)first;
				ITypeElement secondType = (ITypeElement)second;
				return firstType.DescendsFrom(resolver, secondType);
			}

			IElement firstElement, secondElement;
			ResolveTypes(resolver, first, second, out firstElement, out secondElement);

			ITypeElement srcBase = firstElement as ITypeElement;
			ITypeElement destBase = secondElement as ITypeElement;

			if (srcBase == null || destBase == null)
				return false;

			return srcBase.DescendsFrom(resolver, destBase);
		}

		/// <summary>
		/// Checks if the first type has the second one in the interface list.
		/// </summary>
		/// <param name="resolver">Symbol resolver.</param>
		/// <param name="first">First type.</param>
		/// <param name="second">Second type.</param>
		public static bool TypeHasInterface(ISourceTreeResolver resolver, IElement first, IElement second)
		{
			return TypeIsDerivedFrom(resolver, first, second);
		}

		/// <summary>
		/// Checks if an enumeration can be implicitly casted to the specified type.
		/// </summary>
		/// <param name="enumType"></param>
		/// <param name="destType"></param>
		[Obsolete("Use EnumTypeHasWideningConversion instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool EnumTypeHasImplicitConversion(IEnumerationElement enumType, IElement destType)
		{
			return EnumTypeHasWideningConversion(null, enumType, destType);
		}

		[Obsolete("Use BuildInTypeHasWideningConversion instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool BuildInTypeHasImplicitConversion(IElement srcType, IElement destType)
		{
			return BuildInTypeHasWideningConversion(srcType, destType);
		}

		[Obsolete("Use BuildInTypeHasWideningConversion instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool BuildInTypeHasImplicitConversion(string srcType, string destType)
		{
			return BuildInTypeHasWideningConversion(srcType, destType);
		}

		[Obsolete("Use BuildInTypesHasNarrowingConversion instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool BuildInTypesHasExplicitConversion(IElement srcType, IElement destType)
		{
			return BuildInTypesHasNarrowingConversion(srcType, destType);
		}

		[Obsolete("Use BuildInTypesHasNarrowingConversion instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool BuildInTypesHasExplicitConversion(string srcType, string destType)
		{
			return BuildInTypesHasNarrowingConversion(srcType, destType);
		}

		[Obsolete("Use BuildInTypeHasNarrowingConversion instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool BuildInTypeHasExplicitConversion(IElement srcType, IElement destType)
		{
			return BuildInTypeHasNarrowingConversion(srcType, destType);
		}

		/// <summary>
		/// Checks if an enumeration can be implicitly casted to the specified type.
		/// </summary>
		/// <param name="enumType">Enumeration to convert.</param>
		/// <param name="destType">Type to which is needed to convert.</param>
		public static bool EnumTypeHasWideningConversion(IEnumerationElement enumType, IElement destType)
		{
			return EnumTypeHasWideningConversion(null, enumType, destType);
		}

		/// <summary>
		/// Checks if an enumeration can be implicitly casted to the specified type.
		/// </summary>
		/// <param name="enumType">Enumeration to convert.</param>
		/// <param name="destType">Type to which is needed to convert.</param>
		/// <param name="start">Any language element to calculate language id.</param>
		public static bool EnumTypeHasWideningConversion(IElement start, IEnumerationElement enumType, IElement destType)
		{
			if (enumType == null)
				return false;

			string underlyingTypeName = GetUnderlyingTypeName(enumType);
			string destTypeName = destType.FullName;

			if (!TypesAreBuiltIn(start, underlyingTypeName, destTypeName))
				return false;

			// The table is always the C# one, whatever language start belongs to; start only
			// affects the built-in test above.
			if (!BuildInTypeHasWideningConversion(underlyingTypeName, destTypeName, ParserServices.LanguageService.GetLanguageID(DotNetLanguageType.CSharp)))
				return false;

			return true;
		}

		/// <summary>
		/// Checks if one built-in type can be implicitly converted to another one.
		/// </summary>
		/// <param name="srcType">Source built-in type.</param>
		/// <param name="destType">Destination built-in type.</param>
		public static bool BuildInTypeHasWideningConversion(IElement srcType, IElement destType)
		{
			if (srcType == null || destType == null)
				return false;

			string languageID = ParserServices.LanguageService.GetLanguageID(srcType);
			// The language comes from the source element, and the full names are looked up in that
			// language's table.
			return BuildInTypeHasWideningConversion(srcType.FullName, destType.FullName, languageID);
		}

		/// <summary>
		/// Checks if one built-in type can be implicitly converted to another one.
		/// </summary>
		/// <param name="srcType">Source built-in type.</param>
		/// <param name="destType">Destination built-in type.</param>
		public static bool BuildInTypeHasWideningConversion(string srcType, string destType)
		{
			return BuildInTypeHasWideningConversion(srcType, destType, ParserServices.LanguageService.Active);
		}

		/// <summary>
		/// Checks if one built-in type can be implicitly converted to another one.
		/// </summary>
		/// <param name="srcType">Source built-in type.</param>
		/// <param name="destType">Destination built-in type.</param>
		/// <param name="languageID">Code language ID.</param>
		public static bool BuildInTypeHasWideningConversion(string srcType, string destType, string languageID) {
			return BuildInTypeHasWideningConversion(srcType, destType, languageID, false);
		}

		/// <summary>
		/// Checks if one built-in type can be implicitly converted to another one.
		/// </summary>
		/// <param name="srcType">Source built-in type.</param>
		/// <param name="destType">Destination built-in type.</param>
		/// <param name="languageID">Code language ID.</param>
		/// <param name="skipLanguageMapping">True if language mapping should be skipped, otherwise false.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool BuildInTypeHasWideningConversion(string srcType, string destType, string languageID, bool skipLanguageMapping)
		{
			if (string.IsNullOrEmpty(srcType) || string.IsNullOrEmpty(destType))
				return false;

			if (srcType == destType)
				return true;

			Hashtable conversionTable = GetBuidInTypeImplicitConversionTable(languageID, skipLanguageMapping);
			if (conversionTable == null || !conversionTable.ContainsKey(srcType))
				return false;

			string conversion = (string) conversionTable[srcType];
			if (conversion == null || conversion.Length == 0)
				return false;

			// The table value is a string listing destinations by full name, tested by substring.
			return conversion.IndexOf(destType) >= 0;
		}

		/// <summary>
		/// Checks whether one built-in type can be explicitly converted to another one.
		/// </summary>
		/// <param name="srcType">Source built-in type.</param>
		/// <param name="destType">Destination built-in type.</param>
		public static bool BuildInTypesHasNarrowingConversion(IElement srcType, IElement destType)
		{
			if (srcType == null || destType == null)
				return false;

			string languageID = ParserServices.LanguageService.GetLanguageID(srcType);
			return BuildInTypesHasNarrowingConversion(srcType.FullName, destType.FullName, languageID);
		}

		/// <summary>
		/// Checks whether one built-in type can be explicitly converted to another one.
		/// </summary>
		/// <param name="srcType">Source built-in type.</param>
		/// <param name="destType">Destination built-in type.</param>
		public static bool BuildInTypesHasNarrowingConversion(string srcType, string destType)
		{
			return BuildInTypesHasNarrowingConversion(srcType, destType, ParserServices.LanguageService.Active);
		}

		/// <summary>
		/// Checks whether one built-in type can be explicitly converted to another one.
		/// </summary>
		/// <param name="srcType">Source built-in type.</param>
		/// <param name="destType">Destination built-in type.</param>
		/// <param name="languageID">Code language ID.</param>
		public static bool BuildInTypesHasNarrowingConversion(string srcType, string destType, string languageID)
		{
			if (string.IsNullOrEmpty(srcType) || string.IsNullOrEmpty(destType))
				return false;

			if (srcType == destType)
				return true;

			Hashtable conversionTable = GetBuidInTypeExplicitConversionTable(languageID);
			if (conversionTable == null || !conversionTable.ContainsKey(srcType))
				return false;

			string conversion = (string) conversionTable[srcType];
			if (conversion == null || conversion.Length == 0)
				return false;

			return conversion.IndexOf(destType) >= 0;
		}

		/// <summary>
		/// Checks whether one built-in type can be explicitly converted to another one.
		/// </summary>
		/// <param name="srcType">Source built-in type.</param>
		/// <param name="destType">Destination built-in type.</param>
		public static bool BuildInTypeHasNarrowingConversion(IElement srcType, IElement destType)
		{
			if (srcType == null || destType == null || !TypeIsBuiltIn(null, srcType))
				return false;

			if (TypeIsBuiltIn(null, destType) && !BuildInTypesHasNarrowingConversion(srcType, destType))
				return false;

			if (!TypeIsNumeric(srcType) && TypeIsEnum(destType))
				return false;

			return true;
		}

		/// <summary>
		/// Finds a method element that match to the delegate.
		/// </summary>
		/// <param name="resolver">Symbol resolver.</param>
		/// <param name="methods">Set of methods to check.</param>
		/// <param name="delegateType">Delegate element.</param>
		/// <param name="extension">Indicates if method have extension.</param>
		[Obsolete("Use SignatureHelper.FindMatchingMethod instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IMethodElement FindMatchingMethod(ISourceTreeResolver resolver, IElementCollection methods, IDelegateElement delegateType, bool extension)
		{
			return SignatureHelper.FindMatchingMethod(resolver, null, methods, delegateType, extension);
		}

		// SAME TYPE

	/// <summary>
	/// Checks whether one type can be widly casted to another.
	/// </summary>
	/// <param name="resolver">Symbol resolver instance.</param>
	/// <param name="srcType">TypeDeclarationDOM object.</param>
	/// <param name="destType">TypeDeclarationDOM object.</param>
	public static bool HasWideningConversion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
	{
		return HasWideningConversion(resolver, srcType, null, destType);
	}

	/// <summary>
	/// Checks whether one type can be widly casted to another.
	/// </summary>
	/// <param name="resolver">Symbol resolver instance.</param>
	/// <param name="srcType">TypeDeclarationDOM object.</param>
	/// <param name="srcExpr">Expression used inside srcType.</param>
	/// <param name="destType">TypeDeclarationDOM object.</param>
	public static bool HasWideningConversion(ISourceTreeResolver resolver, IElement srcType, IElement srcExpr, IElement destType)
	{
		if (resolver == null)
			return false;

		if (srcType == null && destType == null)
			return true;

		if (srcType == null || destType == null)
			return false;

		// Non-type elements are first reduced to their types, and reference wrappers are removed,
		// so a ref string parameter compares like string.
		ReduceTypes(resolver, ref srcType, ref destType);

		srcType = StripFromReferenceModifiers(srcType);
		destType = StripFromReferenceModifiers(destType);

		bool srcHasElementType = HasElementType(srcType);
		bool destHasElementType = HasElementType(destType);
		// When both sides wrap an element type, the wrappers must be compatible and the check
		// recurses on the element types only. For example, string[] to object[] checks matching
		// rank and then string to object. Top-level rules are not consulted for such pairs.
		if (srcHasElementType && destHasElementType)
		{
			if (!HasImplicitModifiersConversion(srcType, destType))
				return false;

			IElement firstElementType	= GetElementBaseType(srcType);
			IElement secondElementType = GetElementBaseType(destType);
			return HasImplicitConversion(resolver, firstElementType, srcExpr, secondElementType);
		}

		if (HasTopLevelImplicitConversion(resolver, srcType, srcExpr, destType))
			return true;

		// User-defined implicit operators are checked here for all sources. Inside the top-level
		// chain they are checked only for enum sources.
		return HasImplicitOperatorConversion(resolver, srcType, srcExpr, destType);
	}

	/// <summary>
	/// Checks whether one type can be narrow casted to another.
	/// </summary>
	/// <param name="resolver">Symbol resolver instance.</param>
	/// <param name="srcType">TypeDeclarationDOM object.</param>
	/// <param name="destType">TypeDeclarationDOM object.</param>
	public static bool HasNarrowingConversion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
	{
		return HasNarrowingConversion(resolver, srcType, null, destType);
	}

	/// <summary>
	/// Checks whether first type can be narrow casted to second.
	/// </summary>
	/// <param name="resolver">Symbol resolver instance.</param>
	/// <param name="srcType">TypeDeclarationDOM object.</param>
	/// <param name="srcExpr">Expression used inside srcType.</param>
	/// <param name="destType">TypeDeclarationDOM object.</param>
	public static bool HasNarrowingConversion(
	  ISourceTreeResolver resolver,
	  IElement srcType,
	  IElement srcExpr,
	  IElement destType)
	{
	  // A null resolver or type gives false. Both types unresolved gives true and one unresolved
	  // gives false.
	  if (resolver == null || srcType == null || destType == null)
		return false;

	  IElement firstType, secondType;
	  ResolveTypes(resolver, srcType, destType, out firstType, out secondType);

	  if (firstType == null && secondType == null)
		return true;

	  if (firstType == null || secondType == null)
		return false;

	  IGenericElement srcGenElement = srcType as IGenericElement;
	  IGenericElement destGenElement = destType as IGenericElement;
	  // When neither original element is generic, equal full names are enough. Otherwise the types
	  // must also be equal, so two constructions of the same generic type with different arguments
	  // are not treated as identical.
	  bool onlyGenericParams =
		(srcGenElement == null || !srcGenElement.IsGeneric) &&
		(destGenElement == null || !destGenElement.IsGeneric);

	  string firstFullName = firstType.FullName;
	  string secondFullName = secondType.FullName;

	  if (firstFullName == secondFullName &&
		(onlyGenericParams || TypesAreEqual(resolver, firstType, secondType)))
		return true;

	  // Downcast: the destination derives from the source. A base class narrows to a subclass, and
	  // an interface narrows to a type implementing it.
	  if (TypeIsDerivedFrom(resolver, secondType, firstType))
		return true;

	  // object narrows to anything.
	  if (firstFullName == "System.Object")
		return true;

	  if (TypeIsBuiltIn(srcExpr, firstType) && BuildInTypesHasNarrowingConversion(firstType, secondType))
		return true;

	  // Numeric, Boolean and String sources narrow to any enum.
	  if (TypeIsNumeric(firstType) || (firstFullName == "System.Boolean") || (firstFullName == "System.String"))
	  {
		if (TypeIsEnum(secondType))
		  return true;
	  }

	  // An enum narrows wherever its underlying type narrows. For example, an Int32-backed enum to
	  // Byte checks Int32 to Byte in the enum's language.
	  if (TypeIsEnum(firstType))
	  {
		IEnumerationElement firstEnum = (IEnumerationElement) firstType;
		string underlyingTypeName = GetUnderlyingTypeName(firstEnum);
		string languId = ParserServices.LanguageService.GetLanguageID(firstEnum);
		if (BuildInTypesHasNarrowingConversion(underlyingTypeName, secondType.FullName, languId))
		  return true;
	  }

	  // IntPtr pairs with Int32 or Int64, with the null type or with a void pointer in either
	  // direction.
	  if (TypeIsIntPtr(firstType) || TypeIsIntPtr(secondType))
	  {
		if (TypeIsInt32OrInt64(firstType) || TypeIsInt32OrInt64(secondType))
		  return true;

		if (IsNullType(firstType) || IsNullType(secondType))
		  return true;

		if (IsVoidPointerTypeReference(firstType) || IsVoidPointerTypeReference(secondType))
		  return true;
	  }

	  if (TypeIsEnum(firstType) && TypeIsEnum(secondType))
		return true;

		// A class narrows to any interface it does not implement, because a derived type might.
		if (IsClassType(firstType) && secondType is IInterfaceElement && !TypeHasInterface(resolver, firstType, secondType))
		  return true;

	  // An interface source narrows to any class, to a value type implementing it, or to an
	  // unrelated interface.
	  if (firstType is IInterfaceElement)
	  {
		if (IsClassType(secondType))
		  return true;

		if (IsValueType(secondType) && TypeHasInterface(resolver, secondType, firstType))
		  return true;

		if (secondType is IInterfaceElement && !TypeHasInterface(resolver, firstType, secondType) &&
		  !TypeHasInterface(resolver, secondType, firstType))
		  return true;
	  }

	  // Arrays of equal rank narrow when both element types are reference types that narrow, for
	  // example object[] to string[]. They also narrow when the destination elements are an enum
	  // whose underlying type equals the source elements.
	  if (IsArrayType(firstType) && IsArrayType(secondType))
	  {
		IElement firstElementType = GetElementBaseType(firstType);
		IElement secondElementType = GetElementBaseType(secondType);
		IElement firstElemType = null;
		IElement secondElemType = null;
		ResolveTypes(resolver, firstElementType, secondElementType, out firstElemType, out secondElemType);
		if (GetArrayTypeElementRank(firstType) == GetArrayTypeElementRank(secondType) &&
		  IsReferenceType(firstElemType) && IsReferenceType(secondElemType) &&
		  HasNarrowingConversion(resolver, firstElemType, srcExpr, secondElemType))
		  return true;
		if (GetArrayTypeElementRank(firstType) == GetArrayTypeElementRank(secondType) &&
		  TypeIsEnum(secondElemType) && IsUnderlyingType(resolver, firstElemType, secondElemType as IEnumerationElement))
		  return true;
	  }

	  // String narrows to a rank-1 char array.
	  if (firstFullName == "System.String" && IsCharArray(resolver, secondType))
		return true;

	  if (HasExplicitNullableConversion(resolver, firstType, secondType))
		return true;

	  // User-defined explicit operators are the last resort.
	  if (HasExplicitOperatorConversion(resolver, firstType, secondType))
		return true;

	  return false;
	}

		/// <summary>
		/// Widening is tried first on the given type and then on each alternative type of the
		/// source expression.
		/// </summary>
		internal static bool HasImplicitConversion(ISourceTreeResolver resolver, IElement srcType, IElement srcExpr, IElement destType)
		{
			return HasConversion(resolver, srcType, srcExpr, destType, new HasConversionPredicate(HasWideningConversion));
		}

		/// <summary>
		/// The first success wins. ArgumentsHelper supplies alternative source types for the
		/// expression, and each one is tested with the same predicate. A null or empty set means
		/// false once the declared type has failed.
		/// </summary>
		private static bool HasConversion(ISourceTreeResolver resolver, IElement srcType, IElement srcExpr,
							  IElement destType, HasConversionPredicate predicate)
		{
		    if (predicate(resolver, srcType, srcExpr, destType))
		        return true;
		    IElementCollection minimumArgumentTypes = ArgumentsHelper.GetMinimumArgumentTypes(resolver, srcExpr, srcType);
		    if (minimumArgumentTypes == null || minimumArgumentTypes.Count == 0) return false;
		    foreach (IElement argType in minimumArgumentTypes)
		        if (predicate(resolver, argType, srcExpr, destType))
		            return true;

		    return false;
		}

		/// <summary>
		/// Checks whether one type can be implicitly converted to another one.
		/// </summary>
		/// <param name="resolver">Symbol resolver instance.</param>
		/// <param name="srcType">Source type declaration.</param>
		/// <param name="destType">Destination type declaration.</param>
		public static bool HasImplicitConversion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
		{
			// No source expression is passed, so expression-dependent rules such as zero-to-enum
			// cannot fire.
			return HasImplicitConversion(resolver, srcType, null, destType);
		}

		/// <summary>
		/// Checks whether one type can be explicitly converted to another one.
		/// </summary>
		/// <param name="resolver">Symbol resolver instance.</param>
		/// <param name="srcType">Source type declaration.</param>
		/// <param name="destType">Destination type declaration.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool HasExplicitConversion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
		{
			// Calls HasNarrowingConversion directly, bypassing the retry over alternative argument
			// types.
			return HasNarrowingConversion(resolver, srcType, null, destType);
		}


		/// <summary>
		/// Checks whether one type can be explicitly converted to another one.
		/// </summary>
		/// <param name="resolver">Symbol resolver instance.</param>
		/// <param name="srcType">Source type declaration.</param>
		/// <param name="srcExpr">Expression used inside srcType.</param>
		/// <param name="destType">Destination type declaration.</param>
		public static bool HasExplicitConversion(ISourceTreeResolver resolver, IElement srcType, IElement srcExpr, IElement destType)
		{
			return HasConversion(resolver, srcType, srcExpr, destType, new HasConversionPredicate(HasNarrowingConversion));
		}

	/// <summary>
	/// Checks whether a type can be converted to another one by implicit or
	/// explicit or both rules.
	/// </summary>
	/// <param name="resolver">Symbol resolver instance.</param>
	/// <param name="first">Source type declaration.</param>
	/// <param name="second">Destination type declaration.</param>
	/// <param name="argument">Expression used inside first.</param>
	/// <param name="mode">Conversion mode flags.</param>
	public static bool HasConversion(ISourceTreeResolver resolver, IElement first, IElement second, IElement argument, TypeConversionMode mode)
	{
		if (resolver == null)
			return false;

		if (argument != null && IsVoidPointerTypeReference(second))
			return IsZeroExpression(argument) || IsPointer(first);

		bool result = true;
		// ImplicitConversion mode skips the explicit check and None skips the implicit check. With
		// None no case below matches, so the result stays true.
		bool implicitConvertible = (mode == TypeConversionMode.None) ? false : HasImplicitConversion(resolver, first, argument, second);
		bool explicitConvertible = (mode == TypeConversionMode.ImplicitConversion) ? false : HasExplicitConversion(resolver, first, argument, second);

		switch (mode)
		{
			case TypeConversionMode.ExplicitConversion:
				result = explicitConvertible;
				break;
			case TypeConversionMode.ImplicitConversion:
				result = implicitConvertible;
				break;
			case TypeConversionMode.ImplicitAndExplicitConversion:
				result = explicitConvertible && implicitConvertible;
				break;
			case TypeConversionMode.ImplicitOrExplicitConversion:
				result = explicitConvertible || implicitConvertible;
				break;
		}

		return result;
	}

	/// <summary>
	/// Checks whether a type can be converted to another one by implicit or
	/// explicit or both rules.
	/// </summary>
	public static bool HasConversion(ISourceTreeResolver resolver, IElement first, IElement second, TypeConversionMode mode)
	{
		return HasConversion(resolver, first, second, null, mode);
	}

		public static bool TypesAreEqual(ISourceTreeResolver resolver,
												ITypeReferenceExpressionCollection firstTypeRefs, ITypeReferenceExpressionCollection secondTypeRefs)
		{
			// Each public call starts with a fresh visited table, so results never depend on
			// earlier comparisons.
			Hashtable typesChecked = new Hashtable();
			return TypesAreEqual(resolver, firstTypeRefs, secondTypeRefs, typesChecked);
		}

		public static bool TypesAreEqual(ISourceTreeResolver resolver, IElement first, IElement second)
		{
		  Hashtable typesChecked = new Hashtable();
		  return TypesAreEqual(resolver, first, second, typesChecked);
		}

		/// <summary>
		/// Compares references pairwise by index with a shared visited table. Different counts or a
		/// null collection give false.
		/// </summary>
		private static bool TypesAreEqual(ISourceTreeResolver resolver,
						  ITypeReferenceExpressionCollection firstTypeRefs,
						  ITypeReferenceExpressionCollection secondTypeRefs,
						  Hashtable typesChecked)
		{
			if (resolver == null)
				return false;

			if (firstTypeRefs == null || secondTypeRefs == null)
				return false;

			if (firstTypeRefs.Count != secondTypeRefs.Count)
				return false;

			int firstCount = firstTypeRefs.Count;
			for (int typeIndex = 0; typeIndex < firstCount; typeIndex++)
			{
				ITypeReferenceExpression firstTypeRef = firstTypeRefs[typeIndex];
				ITypeReferenceExpression secondTypeRef = secondTypeRefs[typeIndex];

				if (!TypesAreEqual(resolver, firstTypeRef, secondTypeRef, typesChecked))
					return false;
			}

			return true;
		}

		/// <summary>
		/// True for null, and otherwise only when the type has neither a primary ancestor nor any
		/// secondary ancestor.
		/// </summary>
		private static bool HasNoBaseTypes(ITypeElement type)
		{
			if (type == null)
				return true;

			if (type.PrimaryAncestor != null)
				return false;

			ITypeReferenceExpressionCollection secAnces = type.SecondaryAncestors;
			return secAnces == null || secAnces.Count == 0;
		}

		/// <summary>
		/// Checks reference identity, then compares type references directly, then reduces and
		/// resolves to declarations. The final checks are type parameters, anonymous types,
		/// generics and nullables, in that order.
		/// </summary>
		private static bool TypesAreEqual(ISourceTreeResolver resolver, IElement first, IElement second, Hashtable typesChecked)
		{
			if (resolver == null)
				return false;

			if (first == null || second == null)
				return false;

			if (first == second)
				return true;

			// For optimization purpose
			ITypeReferenceExpression firstTypeRef = first as ITypeReferenceExpression;
			ITypeReferenceExpression secondTypeRef = second as ITypeReferenceExpression;
			// Comparing references directly avoids resolving: two nullables compare their wrapped
			// types, and two arrays compare rank and then base types. References under the same
			// parent with the same full name match. Any other pair falls through.
			if (firstTypeRef != null && secondTypeRef != null)
			{
				if (firstTypeRef.IsNullable && secondTypeRef.IsNullable)
				  return TypesAreEqual(resolver, firstTypeRef.BaseType, secondTypeRef.BaseType, typesChecked);

				if (firstTypeRef.IsArrayType && secondTypeRef.IsArrayType)
				{
				  if (firstTypeRef.Rank != secondTypeRef.Rank)
					return false;

				  return TypesAreEqual(resolver, firstTypeRef.BaseType, secondTypeRef.BaseType, typesChecked);
				}

				if (first.Parent == second.Parent && first.FullName == second.FullName)
				  return true;
			}

			ReduceTypes(resolver, ref first, ref second);

			bool firstHasElementType = HasElementType(first);
			bool secondHasElementType = HasElementType(second);
			if (firstHasElementType != secondHasElementType)
				return false;

			// Wrapped types must have matching modifiers, and then the check recurses on one level
			// of element type.
			if (firstHasElementType && secondHasElementType)
			{
				if (!CompareModifiers(first, second))
					return false;

				IElement firstElementType = GetElementBaseType(first);
				IElement secondElementType = GetElementBaseType(second);

				return TypesAreEqual(resolver, firstElementType, secondElementType, typesChecked);
			}

			IElement firstType, secondType;
			ResolveTypes(resolver, first, second, out firstType, out secondType);

			ITypeElement firstTypeElement = firstType as ITypeElement;
			ITypeElement secondTypeElement = secondType as ITypeElement;

			if (firstTypeElement != null && secondTypeElement != null)
			{
				bool isFirstTypeParameter = firstTypeElement.IsTypeParameter;
				bool isSecondTypeParameter = secondTypeElement.IsTypeParameter;

				// A type parameter never equals a concrete type.
				if (isFirstTypeParameter != isSecondTypeParameter)
					return false;

				if (isFirstTypeParameter && isSecondTypeParameter)
				{
					// A name already in the table counts as equal. This breaks cycles such as a T
					// constrained by IComparable<T>, whose constraint comparison reaches T again.
					if (typesChecked.ContainsKey(firstTypeElement.Name))
						return true;

					if (typesChecked.ContainsKey(secondTypeElement.Name))
						return true;

					// Both names are recorded before the constraints are compared, so any
					// recursion that reaches either parameter stops at the checks above.
					typesChecked.Add(firstTypeElement.Name, firstTypeElement);
					if (secondTypeElement.Name != firstTypeElement.Name)
						typesChecked.Add(secondTypeElement.Name, isSecondTypeParameter);

					return TypesHasEqualTypeContraints(resolver, firstTypeElement, secondTypeElement, typesChecked);
				}
			}

			// if at least one type is lost it needs to skip FullName comparison
			// because full names may be equal for lost types (for example, "System.String" both)
			if (firstType == null || secondType == null)
				return false;

			// Anonymous types compare member by member. Generic types compare their arguments, and
			// non-generic pairs compare full names inside GenericTypesAreEqual.
			if (AnonymousTypesAreEqual(resolver, firstType, secondType, typesChecked))
			  return true;

			if (GenericTypesAreEqual(resolver, typesChecked, firstType, secondType))
			  return true;

			return NullableTypesAreEqual(resolver, typesChecked, firstType, secondType);
		}

		/// <summary>
		/// Primary ancestor first, then non-null secondary ancestors. For type parameters,
		/// TypesHasEqualTypeContraints treats this list as the constraint list. The result is never
		/// null.
		/// </summary>
		private static IElementCollection GetAncestors(ITypeElement typeElement)
		{
			IElementCollection result = new IElementCollection();
			if (typeElement == null) return result;

			if (typeElement.PrimaryAncestor != null)
				result.Add(typeElement.PrimaryAncestor);

			ITypeReferenceExpressionCollection secondaryAncestors = typeElement.SecondaryAncestors;
			if (secondaryAncestors == null || secondaryAncestors.Count == 0)
				return result;

			foreach (IElement element in secondaryAncestors)
				if (element != null)
					result.Add(element);

			return result;
		}

		/// <summary>
		/// The name is lower-cased before comparison, so "New" and "new" both match.
		/// </summary>
		private static bool IsContraint(IElement contraint, string contraintName)
		{
			return contraint != null && contraint.Name != null && contraint.Name.ToLower() == contraintName;
		}

		private static bool IsNewContraint(IElement contraint)
		{
			return IsContraint(contraint, "new");
		}

		private static bool IsClassContraint(IElement contraint)
		{
			return IsContraint(contraint, "class");
		}

		private static bool IsStructureContraint(IElement contraint)
		{
			return IsContraint(contraint, "structure");
		}

		/// <summary>
		/// Keyword constraints must match the same keyword, and any other constraint must be an
		/// equal type under the shared visited table.
		/// </summary>
		private static bool IsEqualTypeContraints(ISourceTreeResolver resolver, IElement firstContraint, IElement secondContraint, Hashtable typesChecked)
		{
			if (firstContraint == null || secondContraint == null)
				return false;

			if (IsNewContraint(firstContraint))
				return IsNewContraint(secondContraint);

			if (IsClassContraint(firstContraint))
				return IsClassContraint(secondContraint);

			if (IsStructureContraint(firstContraint))
				return IsStructureContraint(secondContraint);

			return TypesAreEqual(resolver, firstContraint, secondContraint, typesChecked);
		}

		/// <summary>
		/// Constraints are compared by position, so the same constraints listed in a different
		/// order compare unequal.
		/// </summary>
		private static bool IsEqualTypeContraints(ISourceTreeResolver resolver, IElementCollection firstContraints, IElementCollection secondContraints, Hashtable typesChecked)
		{
			if (resolver == null || firstContraints == null || secondContraints == null)
				return false;

			int count = firstContraints.Count;
			if (secondContraints.Count != count)
				return false;

			for (int i = 0; i < count; i++)
				if (!IsEqualTypeContraints(resolver, firstContraints[i], secondContraints[i], typesChecked))
					return false;

			return true;
		}

		private static bool TypesHasEqualTypeContraints(ISourceTreeResolver resolver, ITypeElement firstType, ITypeElement secondType, Hashtable typesChecked)
		{
			if (resolver == null || firstType == null || secondType == null)
				return false;

			IElementCollection firstAncestors = GetAncestors(firstType);
			IElementCollection secondAncestors = GetAncestors(secondType);

			if (firstAncestors == null || secondAncestors == null)
				return true;

			return IsEqualTypeContraints(resolver, firstAncestors, secondAncestors, typesChecked);
		}

		/// <summary>
		/// Members must have matching names and equal types. A member that has no type never
		/// matches.
		/// </summary>
		private static bool AreSameMembers(ISourceTreeResolver resolver, IMemberElement firstMember, IMemberElement secondMember, Hashtable typesChecked)
		{
			if (resolver == null || typesChecked == null || firstMember == null || secondMember == null)
				return false;

			if (!LiteModelUtils.NamesMatch(firstMember, secondMember))
				return false;

			IHasType firstHasType = firstMember as IHasType;
			IHasType secondHasType = secondMember as IHasType;
			if (firstHasType == null || secondHasType == null)
				return false;

			return TypesAreEqual(resolver, firstHasType.Type, secondHasType.Type, typesChecked);
		}

		/// <summary>
		/// Two null collections match, and members are compared by position with no reordering.
		/// </summary>
		private static bool AreSameMembers(ISourceTreeResolver resolver, IMemberElementCollection firstMembers, 
			IMemberElementCollection secondMembers, Hashtable typesChecked)
		{
			if (firstMembers == null && secondMembers == null)
				return true;

			if (firstMembers.Count != secondMembers.Count)
				return false;

			int memberCount = firstMembers.Count;

			if (memberCount == 0)
				return true;

			for (int memberIndex = 0; memberIndex < memberCount; memberIndex++)
				if (!AreSameMembers(resolver, firstMembers[memberIndex], secondMembers[memberIndex], typesChecked))
					return false;

			return true;
		}

		/// <summary>
		/// Only two anonymous types qualify, and they are equal when their members match in name,
		/// order and type.
		/// </summary>
		private static bool AnonymousTypesAreEqual(ISourceTreeResolver resolver, IElement firstType, IElement secondType, Hashtable typesChecked)
		{
			if (resolver == null || typesChecked == null || firstType == null || secondType == null)
				return false;

			IAnonymousTypeElement firstDelType = firstType as IAnonymousTypeElement;
			IAnonymousTypeElement secondDelType = secondType as IAnonymousTypeElement;
			if (firstDelType == null || secondDelType == null)
				return false;

			return AreSameMembers(resolver, firstDelType.Members, secondDelType.Members, typesChecked);
		}

		/// <summary>
		/// Argument directions are used only when both sides declare one and they agree;
		/// disagreeing directions give false. Positive requires a reference conversion from the
		/// second argument to the first, and Negative from the first to the second. With no
		/// direction the arguments must be equal, or the second must convert implicitly to the
		/// first. A missing generic template on either side gives true.
		/// </summary>
		internal static bool HasImplicitGenericTypeParametersConversion(ISourceTreeResolver resolver, IGenericElement firstGenericElement,
				IGenericElement secondGenericElement)
		{
			if (resolver == null || firstGenericElement == null || secondGenericElement == null)
				return false;
			if (firstGenericElement.GenericTemplate == null || secondGenericElement.GenericTemplate == null)
				return true;
			ITypeParameterCollection firstGenericParams = firstGenericElement.TypeParameters;
			ITypeParameterCollection secondGenericParams = secondGenericElement.TypeParameters;
			if (firstGenericParams == null || secondGenericParams == null || firstGenericParams.Count != secondGenericParams.Count)
				return false;
			int firstCount = firstGenericParams.Count;
			for (int i = 0; i < firstCount; i++)
			{
				ITypeParameter firstTypeParam = firstGenericParams[i];
				ITypeParameter secondTypeParam = secondGenericParams[i];
				if (firstTypeParam == null || secondTypeParam == null)
					return false;
				ITypeReferenceExpression firstTypeRef = firstTypeParam.ActivatedType;
				ITypeReferenceExpression secondTypeRef = secondTypeParam.ActivatedType;
				if (firstTypeRef == null || secondTypeRef == null)
					return false;
				TypeParameterDirection firstDirection = firstTypeParam.Direction;
				TypeParameterDirection secondDirection = secondTypeParam.Direction;
				TypeParameterDirection direction = TypeParameterDirection.None;
				if (firstDirection != TypeParameterDirection.None && secondDirection != TypeParameterDirection.None)
				{
					if (firstDirection != secondDirection)
						return false;
					direction = firstDirection;
				}
				switch (direction)
				{
					case TypeParameterDirection.Positive:
						if (!HasImplicitReferenceConversion(resolver, secondTypeRef, firstTypeRef))
							return false;
						break;
					case TypeParameterDirection.Negative:
						if (!HasImplicitReferenceConversion(resolver, firstTypeRef, secondTypeRef))
							return false;
						break;
					default:
						if (!TypesAreEqual(resolver, firstTypeRef, secondTypeRef) && !HasImplicitConversion(resolver, secondTypeRef, firstTypeRef))
							return false;
						break;
				}
			}

			return true;
		}

		/// <summary>
		/// Directions must match exactly, and a dynamic argument on either side matches any
		/// argument. A missing generic template gives true.
		/// </summary>
		internal static bool GenericTypeParametersAreEqual(ISourceTreeResolver resolver, IGenericElement firstGenericElement,
			IGenericElement secondGenericElement, Hashtable checkedTypes)
		{
		  if (firstGenericElement == null || secondGenericElement == null)
			return false;
		  if (firstGenericElement.GenericTemplate == null || secondGenericElement.GenericTemplate == null)
			return true;
		  ITypeParameterCollection firstGenericParams = firstGenericElement.TypeParameters;
		  ITypeParameterCollection secondGenericParams = secondGenericElement.TypeParameters;
		  if (firstGenericParams == null || secondGenericParams == null || firstGenericParams.Count != secondGenericParams.Count)
			return false;
		  int firstCount = firstGenericParams.Count;
		  for (int i = 0; i < firstCount; i++)
		  {
			ITypeParameter firstTypeParam = firstGenericParams[i];
			ITypeParameter secondTypeParam = secondGenericParams[i];
			if (firstTypeParam == null || secondTypeParam == null)
			  return false;
			ITypeReferenceExpression firstTypeRef = firstTypeParam.ActivatedType;
			ITypeReferenceExpression secondTypeRef = secondTypeParam.ActivatedType;
			if (firstTypeRef == null || secondTypeRef == null)
			  return false;
			if (firstTypeParam.Direction != secondTypeParam.Direction)
			  return false;
			if (!firstTypeRef.IsDynamic && !secondTypeRef.IsDynamic && !TypesAreEqual(resolver, firstTypeRef, secondTypeRef, checkedTypes))
			  return false;
		  }
		  return true;
		}

	/// <summary>
	/// Both sides must be generic constructions with the same full name. For example, two
	/// constructions of the same generic interface are then compared argument by argument.
	/// </summary>
	private static bool HasImplicitGenericConversion(ISourceTreeResolver resolver, IElement firstType, IElement secondType)
	{
	  IGenericElement firstGenericElement = firstType as IGenericElement;
	  IGenericElement secondGenericElement = secondType as IGenericElement;
	  if (firstGenericElement == null || secondGenericElement == null)
		return false;
	  bool firstIsGeneric = (firstGenericElement != null && firstGenericElement.IsGeneric);
	  bool secondIsGeneric = (secondGenericElement != null && secondGenericElement.IsGeneric);
	  if (!firstIsGeneric || !secondIsGeneric)
		return false;
	  if (firstGenericElement.FullName != secondGenericElement.FullName)
		return false;
	  return HasImplicitGenericTypeParametersConversion(resolver, firstGenericElement, secondGenericElement);
	}

		/// <summary>
		/// Two generic types need the same full name and equal arguments. Two non-generic types are
		/// equal by full name alone, and a generic type never equals a non-generic one.
		/// </summary>
		private static bool GenericTypesAreEqual(ISourceTreeResolver resolver, Hashtable typesChecked, IElement firstType, IElement secondType)
		{
			IGenericElement firstGenericElement = firstType as IGenericElement;
			IGenericElement secondGenericElement = secondType as IGenericElement;
			bool firstIsGeneric = firstGenericElement != null && firstGenericElement.IsGeneric;
			bool secondIsGeneric = secondGenericElement != null && secondGenericElement.IsGeneric;
			if (firstIsGeneric != secondIsGeneric)
				return false;
			if (firstIsGeneric && secondIsGeneric)
			{
				if (firstType.FullName != secondType.FullName)
					return false;
				return GenericTypeParametersAreEqual(resolver, firstGenericElement, secondGenericElement, typesChecked);
			}
			return firstType.FullName == secondType.FullName;
		}

		/// <summary>
		/// Both types must be nullable, and they are then equal exactly when their wrapped types
		/// are equal. Otherwise the result is false.
		/// </summary>
		private static bool NullableTypesAreEqual(ISourceTreeResolver resolver, Hashtable typesChecked, IElement firstType, IElement secondType)
		{
			IElement firstElemType = LiteModelUtils.GetNullableElementType(resolver, firstType);
			IElement secondElemType = LiteModelUtils.GetNullableElementType(resolver, secondType);
			if (firstElemType != null && secondElemType != null)
				return TypesAreEqual(resolver, firstElemType, secondElemType, typesChecked);
			else if (firstElemType == null || secondElemType == null)
				return false;

			return firstType.FullName == secondType.FullName;
		}
		
		/// <summary>
		/// Stricter than the top-level check: no built-in widening, boxing or user-defined
		/// operators are considered. Both sides are reduced and resolved first, and dynamic
		/// destinations always pass.
		/// </summary>
		public static bool HasImplicitReferenceConversion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
		{
			if (resolver == null || srcType == null || destType == null)
				return false;

			ReduceTypes(resolver, ref srcType, ref destType);
			ResolveTypes(resolver, srcType, destType, out srcType, out destType);

			if (destType is IDynamicTypeElement)
				return true;

			// object and the null type accept only reference types, so string to object passes
			// while int to object fails.
			if (IsObjectType(destType) || IsNullType(destType))
				return IsReferenceType(srcType);

			if (TypesAreEqual(resolver, srcType, destType))
				return true;

			if (TypeIsDerivedFrom(resolver, srcType, destType))
				return true;

			// An array converts to System.Array. A rank-1 array converts to a generic array
			// interface when its element converts to the interface's argument. An array converts
			// to another array when the element types convert recursively.
			if (IsArrayType(srcType))
			{
				if (IsSystemArrayType(destType))
					return true;
				ITypeElement destTypeElement = destType as ITypeElement;
				if (destTypeElement != null && IsArrayInterface(destTypeElement))
				{
					int rank = GetArrayTypeElementRank(srcType);
					if (rank != 1)
						return false;
					IElement arrayElementType = GetElementBaseType(srcType);
					IElement destGenericArgument = null;
					if (destTypeElement.TypeParameters != null && destTypeElement.TypeParameters.Count == 1)
						destGenericArgument = ((IGenericElement) destTypeElement).TypeParameters[0].ActivatedType as ITypeReferenceExpression;
					if (arrayElementType == null || destGenericArgument == null)
						return false;
					return HasImplicitReferenceConversion(resolver, arrayElementType, destGenericArgument);
				}
				if (IsArrayType(destType))
				{
					IElement srcElementType = GetElementBaseType(srcType);
					IElement destElementType = GetElementBaseType(destType);
					if (srcElementType == null || destElementType == null)
						return false;
					return HasImplicitReferenceConversion(resolver, srcElementType, destElementType);
				}
			}

			if (HasImplicitGenericConversion(resolver, srcType, destType))
				return true;

			return false;
		}

		/// <summary>
		/// Finds the result type of + or - when an enum is involved. The result is the enum
		/// element, the underlying type, or null for disallowed combinations and every other
		/// operator.
		/// </summary>
		internal static IElement ResolveBinaryOperatorWithEnumsType(
		  ISourceTreeResolver resolver,
		  BinaryOperatorType binaryOperator,
		  IExpression leftSide,
		  IExpression rightSide)
		{
		  if (resolver == null || leftSide == null || rightSide == null)
			return null;

		  switch (binaryOperator)
		  {
			case BinaryOperatorType.Add:
			case BinaryOperatorType.Subtract:
			{
				IElement leftResolved = leftSide.Resolve(resolver);
				IElement rightResolved = rightSide.Resolve(resolver);
				if (leftResolved == null || rightResolved == null)
					return null;
				bool leftIsEnum = leftResolved is IEnumerationElement;
				bool rightIsEnum = rightResolved is IEnumerationElement;

				// Enum can participate only with numeric types
				if (!leftIsEnum && !rightIsEnum)
				  return null;

				IEnumerationElement enumElement = leftIsEnum ? (IEnumerationElement) leftResolved : (IEnumerationElement) rightResolved;
				IElement enumType = GetUnderlyingType(resolver, leftIsEnum ? leftSide : rightSide, enumElement);
				if (enumType == null)
				  return null;
				IElement other = leftIsEnum ? rightSide : leftSide;

				// operator Sub can be applied to items of the same type
				if (leftIsEnum && (binaryOperator == BinaryOperatorType.Subtract))
				{
				  if (rightIsEnum && leftResolved.FullName == rightResolved.FullName)
					return enumType;
				  if (IsZeroPrimitiveExpression(rightSide) && enumType.FullName != "System.Int32")
					return enumType;
				}

				// operators Add, Sub can not be applied to an enums with the same type
				if (rightIsEnum && leftIsEnum)
				  return null;

			  IElementCollection args;
				// For a literal operand, each alternative literal type is tried, so MyEnum + 1
				// gives MyEnum when any of them converts to the underlying type. Other operands
				// use their resolved type. No conversion gives null.
				if(other is IPrimitiveExpression)
				  {
					args = ArgumentsHelper.GetMinimumArgumentTypesForPrimitive(resolver, (IPrimitiveExpression) other);
					if (args == null || args.Count == 0) return null;
						foreach (IElement arg in args)
						{
							if (HasImplicitConversion(resolver, arg, enumType)) return enumElement;
						}
				  }
				else {
				  IElement otherType = leftIsEnum ? rightResolved : leftResolved;
				  if (HasImplicitConversion(resolver, otherType, enumType)) return enumElement;
				}

				return null;
			}
		  }

		  return null;
		}
	}
}
