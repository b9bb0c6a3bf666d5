/*
 * Builds default-value initializer expressions, and null-or-empty check expressions, for types
 * found in the parsed source tree, and can render them as source text. The public entry points
 * accept a type name, a type reference or a resolved type element. Each one first tries a built-in
 * literal, then resolves the type and routes it through GetInitializerForType, which sends it
 * either to the type-parameter path or to the type-declaration path. When a language service and
 * element builder are available, they shape the produced syntax; otherwise plain syntax nodes are
 * built. Two hashtables, filled once by the static constructor, hold lowercase member names that
 * are matched case-insensitively. GetEmptyExpressionCheck joins a null check with an optional
 * "count or length equals 0" check.
 */
using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis {
	public class DefaultValueGenerator {
		const string STR_SystemIntPtr = "System.IntPtr";
		const string STR_IntPtrZero = "System.IntPtr.Zero";
		const string STR_System = "System";
		const string STR_Dot = ".";
		/// <summary>
		/// Lowercase names that mark an enum element or a static member as a type's default value.
		/// Keys equal values and only ContainsKey is used, so the table acts as a set.
		/// </summary>
		static Hashtable _DefaultNames;
		/// <summary>
		/// Lowercase names of instance members whose zero value means "empty", used by
		/// MemberCanBeEmpty.
		/// </summary>
		static Hashtable _EmptyNames;
		/// <summary>
		/// Runs once before any static member is used. Every lookup lowercases the name before
		/// searching, so new entries must be added in lowercase or they will never match.
		/// </summary>
		static DefaultValueGenerator() {
			_DefaultNames = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
			_DefaultNames.Add("default", "default");
			_DefaultNames.Add("empty", "empty");
			_DefaultNames.Add("zero", "zero");
			_DefaultNames.Add("none", "none");
			_DefaultNames.Add("undefined", "undefined");
			_DefaultNames.Add("minvalue", "minvalue");
			_EmptyNames = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
			_EmptyNames.Add("count", "count");
			_EmptyNames.Add("length", "length");
		}
		/// <summary>
		/// Private constructor: everything is static and the class is never instantiated.
		/// </summary>
		DefaultValueGenerator() {
		}
		/// <summary>
		/// Follows BaseType while the current reference has an element type, removing one wrapper
		/// per step until a type without an element type remains. Returns null if the chain reaches
		/// null.
		/// </summary>
		static TypeReferenceExpression GetBaseType(TypeReferenceExpression expression) {
			TypeReferenceExpression baseType = expression;
			while(baseType != null && baseType.HasElementType) {
				baseType = baseType.BaseType;
			}
			return baseType;
		}
		/// <summary>
		/// Used when there is no source context. It expands the name with GetFullTypeName, then
		/// searches the referenced assemblies in list order and returns the first type element
		/// found. It returns null when there are no assemblies or no match; case sensitivity comes
		/// from the language of start.
		/// </summary>
		static ITypeElement FindTypeInAssemblies(IElement start, string typeName) {
			AssemblyReferenceCollection assemblies = AssemblyReferenceManager.Instance.Assemblies;
			if(assemblies == null || assemblies.Count == 0)
				return null;
			bool caseSensitive = ParserServices.IsCaseSensitiveLanguage(start);
			string fullTypeName = GetFullTypeName(typeName);
			int count = assemblies.Count;
			for(int i = 0; i < count; i++) {
				ITypeElement result = assemblies[i].FindElementByFullName(fullTypeName, true, caseSensitive, true) as ITypeElement;
				if(result != null)
					return result;
			}
			return null;
		}
		static IElement ResolveType(string typeName) {
			return ResolveType(null, typeName);
		}
		/// <summary>
		/// Without a start element only assembly metadata is searched. With a start element the
		/// name is resolved in that element's scope by the source-tree resolver, and the result is
		/// null if no resolver is registered. The "as" cast also gives null when the name resolves
		/// to something other than a type.
		/// </summary>
		static ITypeElement ResolveType(IElement start, string typeName) {
			if(start == null) {
				return FindTypeInAssemblies(start, typeName);
			} else {
				if(!ParserServices.HasSourceTreeResolver)
					return null;
				ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
				return resolver.ResolveType(start, typeName) as ITypeElement;
			}
		}
		static bool HasInEmptyNames(string name) {
			if(_EmptyNames == null || name == null)
				return false;
			return _EmptyNames.ContainsKey(name.ToLower());
		}
		/// <summary>
		/// Compares exact full names of the eight integer types only. Alias spellings such as
		/// "int", and also floating-point, decimal and char types, return false.
		/// </summary>
		static bool TypeIsNumbered(string typeName) {
			if(typeName == null || typeName.Length == 0)
				return false;
			return (typeName == "System.Byte"  || typeName == "System.SByte" ||
					typeName == "System.Int16" || typeName == "System.UInt16" ||
					typeName == "System.Int32" || typeName == "System.UInt32" ||
					typeName == "System.Int64" || typeName == "System.UInt64");
		}
		/// <summary>
		/// Accepts an instance property or field that is public or internal, named count or length
		/// in any case, and whose resolved type is an integer type. For example, String.Length
		/// passes: it is instance, public, matches "length" and is System.Int32.
		/// </summary>
		static bool MemberCanBeEmpty(IMemberElement member) {
			if(member == null || member.IsStatic)
				return false;
			if(member.Visibility != MemberVisibility.Public && 
			   member.Visibility != MemberVisibility.Internal)
				return false;
			if(!HasInEmptyNames(member.Name))
				return false;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			IElement type = resolver.ResolveElementType(member);
			if(type == null)
				return false;
			return TypeIsNumbered(type.FullName);
		}
		/// <summary>
		/// Predicate that GetPropertyOrField applies to each candidate member.
		/// </summary>
		delegate bool MemberCheckProc(IMemberElement member);
		/// <summary>
		/// Scans members in collection order and skips everything that is not a property or field.
		/// It returns the first one the predicate accepts, so when several qualify, declaration
		/// order decides.
		/// </summary>
		static IMemberElement GetPropertyOrField(ITypeElement type, MemberCheckProc proc) {
			if(type == null)
				return null;
			IMemberElementCollection members = type.Members;
			if(members == null)
				return null;
			int count = members.Count;
			for(int i = 0; i < count; i++) {
				IMemberElement member = members[i];
				if(!((member is IPropertyElement) ||
					(member is IFieldElement)))
					continue;
				if(proc(member))
					return member;
			}
			return null;
		}
		static IMemberElement GetDefaultPropertyOrField(ITypeElement type) {
			return GetPropertyOrField(type, new MemberCheckProc(MemberCanBeDefault));
		}
		static IMemberElement GetEmptyPropertyOrField(ITypeElement type) {
			return GetPropertyOrField(type, new MemberCheckProc(MemberCanBeEmpty));
		}
		/// <summary>
		/// Matches the element name case-insensitively against the default-name set, so "None",
		/// "Zero" or "Default" all qualify.
		/// </summary>
		static bool EnumElementCanBeDefault(IEnumElement element) {
			if(element == null)
				return false;
			string value = element.Name;
			return value != null && 
				   value != string.Empty && 
				   _DefaultNames != null && 
				   _DefaultNames.ContainsKey(value.ToLower());
		}
		/// <summary>
		/// Picks the member with the smallest integer value among members whose value is a
		/// primitive literal. The guard skips any member whose literal value is not an int.
		/// </summary>
		static bool EnumsHaveValue(IElementCollection enums, out IEnumElement minElement) {
			minElement = null;
			// The 0 is only a placeholder: the minElement == null test lets the first int literal
			// seed the minimum, so all-negative values still work.
			int minValue = 0;
			int count = enums.Count;
			for(int i = 0; i < count; i++) {
				IEnumElement element = enums[i] as IEnumElement;
				if(element == null || element.ValueExpression == null)
					continue;
				if(!(element.ValueExpression is PrimitiveExpression))
					continue;
				PrimitiveExpression expression = (PrimitiveExpression) element.ValueExpression;
				if(!(expression.PrimitiveValue is int))
					continue;
				// A strict comparison keeps the earlier member on ties. For example, values 3, -1,
				// -1 select the first -1.
				if (minElement == null || minValue > (int)expression.PrimitiveValue) {
					minValue = (int) expression.PrimitiveValue;
					minElement = element;
				}
			}
			return minElement != null;
		}
		/// <summary>
		/// Uses three tiers. First, the first element whose name is a default name; otherwise, the
		/// element with the smallest explicit int literal; otherwise, the first element. For
		/// example, {A=5, B=2, None} gives None, {A=5, B=2} gives B, and {A, B} with no explicit
		/// values gives A.
		/// </summary>
		static IEnumElement GetDefaultEnumElement(IEnumerationElement type) {
			if(type == null)
				return null;
			IElementCollection enums = type.Children;
			if(enums == null)
				return null;
			IEnumElement result = null;
			int count = enums.Count; 
			for(int i = 0; i < count; i++) {
				IEnumElement enumeration = enums[i] as IEnumElement;
				if(enumeration == null)
					continue;
				// Remembers the first enum element as the last-resort answer.
				if(result == null)
					result = enumeration;
				if(EnumElementCanBeDefault(enumeration))
					return enumeration;
			}
			IEnumElement minElement;
			// Reached only when no name matched; scans the whole child collection a second time
			// for explicit values.
			if(EnumsHaveValue(enums, out minElement))
				return minElement;
			return result;
		}
		/// <summary>
		/// Wraps a boxed default value in a literal node; null input gives null, which callers
		/// treat as "no literal".
		/// </summary>
		static PrimitiveExpression GetPrimitiveExpression(object obj) {
			if(obj == null) {
				return null;
			}
			PrimitiveExpression expression = new PrimitiveExpression((string)null);
			expression.PrimitiveValue = obj;
			return expression;
		}
		static ObjectCreationExpression GetObjectCreationExpression(string typeName) {
			return GetObjectCreationExpression(typeName, GetActiveLanguageID());
		}
		/// <summary>
		/// With a language service, a non-empty language ID and a builder, the builder produces a
		/// language-specific creation with no arguments. Otherwise a plain ObjectCreationExpression
		/// over a TypeReferenceExpression of the name is built.
		/// </summary>
		static ObjectCreationExpression GetObjectCreationExpression(string typeName, string languageID) {
			if(typeName == null || typeName.Length == 0)
				return null;
			TypeReferenceExpression typeReference;
			if(ParserServices.HasLanguageService && !string.IsNullOrEmpty(languageID)) {
				ElementBuilder builder = ParserServices.LanguageService.GetElementBuilder(languageID);
				if(builder != null) {
					return builder.BuildManagedObjectCreationExpression(typeName, new string[0]);
				}
			}
			typeReference = new TypeReferenceExpression(typeName);
			return new ObjectCreationExpression(typeReference);
		}
		/// <summary>
		/// True only when every bit of flag is set in options; a zero flag is always contained.
		/// </summary>
		static bool OntionsContain(InitialzeOptions options, InitialzeOptions flag) {
			return (options & flag) == flag;
		}
		/// <summary>
		/// A null from GetDefaultValue means the type has no literal default. The result is then
		/// the null expression only when UseNullInitializer is set; otherwise it is null, so
		/// callers move on to other strategies.
		/// </summary>
		static Expression GetInitializerForPrimitiveType(string fullName, InitialzeOptions options) {
			if(fullName == null || fullName.Length == 0)
				return null;
			object defaultValue = PrimitiveTypeUtils.GetDefaultValue(fullName);
			if(defaultValue == null) {
				if(!OntionsContain(options, InitialzeOptions.UseNullInitializer))
					return null;
				return GetNullExpression();
			}
			PrimitiveExpression expression = GetPrimitiveExpression(defaultValue);
			// UseLiteralInitializer returns the raw literal; without it, the language service
			// rewrites the literal into its own default-value form.
			if(OntionsContain(options, InitialzeOptions.UseLiteralInitializer))
				return expression;
			return ParserServices.LanguageService.GetDefaultValueExpression(expression);
		}
		/// <summary>
		/// Falls back to the null expression when the type is not an enumeration or has no usable
		/// element; otherwise it builds a reference qualified by sourceName to the chosen element.
		/// </summary>
		static Expression GetInitializerForEnumType(ITypeElement type, string sourceName) {
			Expression result = GetNullExpression();
			IEnumerationElement enumeration = type as IEnumerationElement;
			if(enumeration == null)
				return result;
			IEnumElement defaultEnum = GetDefaultEnumElement(enumeration);
			if(defaultEnum == null)
				return result;
			return GetDefaultMemberReference(sourceName, defaultEnum.Name);
		}
		static bool IsNativeCPlusPlus() {
			return ParserServices.HasLanguageService && ParserServices.LanguageService.IsNativeCPlusPlus;
		}
		/// <summary>
		/// Native C++ has no managed heap: its value is created in place, T().
		/// </summary>
		static Expression GetInitializerForValueType(string sourceName) {
			if(IsNativeCPlusPlus())
				return new MethodCallExpression(new ElementReferenceExpression(sourceName));
			return GetObjectCreationExpression(sourceName);
		}
		/// <summary>
		/// Null when there is no language service, which sends GetObjectCreationExpression down its
		/// plain-node path.
		/// </summary>
		static string GetActiveLanguageID() {
			string result = null;
			if (ParserServices.HasLanguageService)
				result = ParserServices.LanguageService.Active;
			return result;
		}
		static Expression GetEmptyInitializerForReferenceType(ITypeElement type, string sourceName, InitialzeOptions options) {
			return GetEmptyInitializerForReferenceType(type, sourceName, options, GetActiveLanguageID());
		}
		/// <summary>
		/// Produces the fallback initializer. If no name is given, the name is taken from the type.
		/// With no name, or with UseNullInitializer set, the result is the null expression;
		/// otherwise it is an object creation. For example, name "Foo" without UseNullInitializer
		/// gives a creation of Foo.
		/// </summary>
		static Expression GetEmptyInitializerForReferenceType(ITypeElement type, string sourceName, InitialzeOptions options, string languageID) {
			if(type != null) {
				if(sourceName == null || sourceName.Length == 0)
					sourceName = GetSourceNameFromType(type);
			}
			Expression result = GetNullExpression();
			if(sourceName == null || sourceName.Length == 0)
				return result;
			if(OntionsContain(options, InitialzeOptions.UseNullInitializer))
				return result;
			return GetObjectCreationExpression(sourceName, languageID);
		}
		/// <summary>
		/// When a builder is available it gets DoubleColon as the access operator. Without one, a
		/// QualifiedElementReference is built from a type reference of the qualifier, using an
		/// empty source range.
		/// </summary>
		static Expression GetDefaultMemberReference(string qualifierName, string memberName) {
			if(ParserServices.HasLanguageService) {
				ElementBuilder builder = ParserServices.LanguageService.GetActiveElementBuilder();
				if(builder != null)
					return builder.BuildMemberAccessReference(qualifierName, memberName, MemberAccesOperatorType.DoubleColon);
			}
			TypeReferenceExpression typeReference = new TypeReferenceExpression(qualifierName);
			return new QualifiedElementReference(typeReference, memberName, SourceRange.Empty);
		}
		static Expression GetInitializerForTypeDeclaration(ITypeElement type, string sourceName, InitialzeOptions options) {
			return GetInitializerForTypeDeclaration(type, sourceName, options, GetActiveLanguageID());
		}
		/// <summary>
		/// Order matters here: built-in literal, then enum member, then a static Default-style
		/// member, then struct creation (a class's too in native C++, where a class is a value), then
		/// the reference-type fallback. A built-in type without a literal default falls through to
		/// the later checks.
		/// </summary>
		static Expression GetInitializerForTypeDeclaration(ITypeElement type, string sourceName, InitialzeOptions options, string languageID) {
			// The fallback is computed before the null check on type, so a null type still yields
			// null or a creation of the given sourceName.
			Expression result = GetEmptyInitializerForReferenceType(type, sourceName, options, languageID);
			if(type == null)
				return result;
			if(sourceName == null || sourceName.Length == 0)
				sourceName = GetSourceNameFromType(type);
			if(IsBuiltInType(type.FullName)) {
				Expression expression = GetInitializerForPrimitiveType(type.FullName, options);
				if(expression != null)
					return expression;
			}
			if(IsEnum(type))
				return GetInitializerForEnumType(type, sourceName);
			// Succeeds only for a static public or internal member with a default name whose type
			// equals the declaring type, such as a static field Empty of type Foo, which yields a
			// reference to Foo's Empty.
			IMemberElement member = GetDefaultPropertyOrField(type);
			if(member != null)
				return GetDefaultMemberReference(sourceName, member.Name);
			// && binds tighter than ||: the condition is a value type, or a class in native C++.
			if(IsValueType(type) || type is IClassElement && IsNativeCPlusPlus())
				return GetInitializerForValueType(sourceName);
			return result;
		}
		/// <summary>
		/// The language service may supply an initializer keyed by the parameter's name. Otherwise
		/// the reference-type fallback applies: null or a creation of the parameter name, depending
		/// on options.
		/// </summary>
		static Expression GetInitializerForTypeParameter(IElement param, InitialzeOptions options) {
			Expression result = null;
			if(ParserServices.HasLanguageService)
				result = ParserServices.LanguageService.GetTypeParameterInitializer(param.Name);
			if(result == null)
				result = GetEmptyInitializerForReferenceType(null, param.Name, options);
			return result;
		}
		static Expression GetInitializerForArtrayType(TypeReferenceExpression type) {
			Expression result = GetNullExpression();
			// An array gets the null expression unless there is no active project or the project
			// has native compile options.
			ProjectElement activeProject = ParserServices.SourceModelService.ActiveProject;
			if(activeProject != null && !activeProject.HasNativeCompileOptions)
				return result;
			// All element-type wrappers are removed first, so the list element is initialized as
			// the innermost type, with UseNullInitializer.
			TypeReferenceExpression baseType = GetBaseType(type);
			Expression defaultInitializer = GetDefaultInitializerForType(baseType, InitialzeOptions.UseNullInitializer);
			ExpressionCollection expressions = new ExpressionCollection();
			expressions.Add(defaultInitializer);
			// Builds a one-element initializer list, for example for int[] a list holding whatever
			// this generator produces for int.
			ArrayInitializerExpression result1 = new ArrayInitializerExpression(expressions);
			return result1;
		}
		static Expression GetInitializerForType(IElement type, string sourceName, InitialzeOptions options) {
			return GetInitializerForType(type, sourceName, options, GetActiveLanguageID());
		}
		/// <summary>
		/// The fallback is computed first. A type element flagged IsTypeParameter, or an
		/// ITypeParameter, takes the type-parameter path; any other type element takes the
		/// declaration path; anything else keeps the fallback.
		/// </summary>
		static Expression GetInitializerForType(IElement type, string sourceName, InitialzeOptions options, string languageID) {
			Expression result = GetEmptyInitializerForReferenceType(type as ITypeElement, sourceName, options, languageID);
			if(type == null)
				return result;
			if(type is ITypeElement) {
				ITypeElement te = (ITypeElement)type;
				if(te.IsTypeParameter)
					result =  GetInitializerForTypeParameter(te, options);
				else
					result = GetInitializerForTypeDeclaration(type as ITypeElement, sourceName, options, languageID);
			} else if(type is ITypeParameter) {
				result = GetInitializerForTypeParameter(type as ITypeParameter, options);
			}
			return result;
		}
		/// <summary>
		/// Prefers the language service's null check; otherwise builds valueName == null. Both are
		/// parenthesized so they can be joined safely by the Or in GetEmptyExpressionCheck.
		/// </summary>
		static Expression GetNullCheck(string valueName) {
			Expression emptyExpression = null;
			if(ParserServices.HasLanguageService) {
				emptyExpression = ParserServices.LanguageService.GetNullCheck(valueName);
				if(emptyExpression != null)
					return new ParenthesizedExpression(emptyExpression);
			}
			ElementReferenceExpression left = new ElementReferenceExpression(valueName);
			Expression right = GetNullExpression();
			emptyExpression = new RelationalOperation(left, RelationalOperator.CompareEQ, right);
			return new ParenthesizedExpression(emptyExpression);
		}
		/// <summary>
		/// Removes only one pointer or reference level; a doubly indirect type keeps its inner
		/// level.
		/// </summary>
		static ITypeReferenceExpression StripFromFirstModifier(ITypeReferenceExpression type) {
			if(type == null)
				return null;
			if(type.IsPointerType || type.IsReferenceType)
				return type.BaseType;
			return type;
		}
		/// <summary>
		/// Arrays use Length directly, except in C++ when the reference's GCType is None. Otherwise
		/// the type is resolved after stripping one modifier. Only types matching System.String or
		/// System.Array through Is are searched for an instance count or length member of integer
		/// type.
		/// </summary>
		static bool NeedCheckForEmptyValue(ITypeReferenceExpression type, out string emptyMemberName) {
			emptyMemberName = null;
			if(type == null) {
				return false;
			}
			if(type.IsArrayType) {
				if(ParserServices.HasLanguageService && ParserServices.LanguageService.IsCPlusPlus) {
					TypeReferenceExpression typeReference = type as TypeReferenceExpression;
					if(typeReference != null) {
						if( typeReference.GCType == GCReferenceType.None)
							return false;
					}
				}
				emptyMemberName = "Length";
				return true;
			}
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			type = StripFromFirstModifier(type);
			ITypeElement element = resolver.ResolveType(type) as ITypeElement;
			if(element != null) {
				if(element.Is("System.String") || element.Is("System.Array")) {
					IMemberElement member = GetEmptyPropertyOrField(element);
					if(member == null)
						return false;
					emptyMemberName = member.Name;
					// A member with a null or empty name counts as no empty check.
					return !(emptyMemberName == null || emptyMemberName.Length <= 0);
				}
			}
			return false;
		}
		/// <summary>
		/// Arrow is chosen for references that have an element type and for resolved reference
		/// types; Dot for value types, unresolved types or a missing resolver. For example, a
		/// resolved class gives Arrow and a struct gives Dot.
		/// </summary>
		static MemberAccesOperatorType GetMemberAccesOperatorType(ITypeReferenceExpression type) {
			MemberAccesOperatorType result = MemberAccesOperatorType.Dot;
			if(type == null)
				return result;
			if(type.HasElementType) {
				result = MemberAccesOperatorType.Arrow;
			} else {
				ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
				if(resolver == null)
					return result;
				ITypeElement element = resolver.ResolveType(type) as ITypeElement;
				if(IsReferenceType(element)) result = MemberAccesOperatorType.Arrow;
			}
			return result;
		}
		/// <summary>
		/// Builds (member access == 0) with an integer literal 0. For example, value "s" with
		/// member "Length" compares the builder's access of s.Length against 0. Returns null when
		/// the name or member is missing.
		/// </summary>
		static Expression GetCheckForEmptyValue(string valueName, ITypeReferenceExpression valueType, string emptyMemberName) {
			if(valueName == null || emptyMemberName == null || emptyMemberName.Length == 0) {
				return null;
			}
			MemberAccesOperatorType operatorType = GetMemberAccesOperatorType(valueType);
			ElementBuilder builder = ParserServices.LanguageService.GetActiveElementBuilder();
			Expression emptyExpression = builder.BuildMemberAccessReference(valueName, emptyMemberName, operatorType);
			PrimitiveExpression right = new PrimitiveExpression((string)null);
			right.PrimitiveValue = 0;
			right.PrimitiveType = PrimitiveType.Integer;
			Expression result = new RelationalOperation(emptyExpression, RelationalOperator.CompareEQ, right);
			return new ParenthesizedExpression(result);
		}
		/// <summary>
		/// Falls back to the bare Name when no type reference can be built from the element.
		/// </summary>
		static string GetSourceNameFromType(ITypeElement type) {
			TypeReferenceExpression typeReference = SourceModelUtils.CreateTypeReference(type);
			if(typeReference == null)
				return type.Name;
			return GenerateSignature(typeReference);
		}
		/// <summary>
		/// Works on a clone so simplification cannot change the caller's tree. SetParent gives the
		/// clone the original's context, so FileNode points to the original's file. A null type
		/// gives an empty string.
		/// </summary>
		static string GenerateSignature(TypeReferenceExpression type) {
			if(type == null)
				return string.Empty;
			TypeReferenceExpression clone = ((TypeReferenceExpression)type.Clone());
			clone.SetParent(type.Parent);
			clone = SourceModelUtils.SimplifyTypeReference(clone.FileNode, clone);
			return GenerateElement(clone);
		}
		static string GenerateElement(LanguageElement element) {
			return ParserServices.GenerateElement(element);
		}
		public static string GetFullTypeName(string simpleName) {
			return ParserServices.GetFullTypeName(simpleName);
		}
		public static string GetSimpleTypeName(string fullName) {
			return ParserServices.GetSimpleTypeName(fullName);
		}
		public static bool IsBuiltInType(string typeName) {
			return ParserServices.IsBuiltInType(typeName);
		}
		public static bool IsReferenceType(string fullName) {
			return IsReferenceType(null, fullName);
		}
		public static bool IsReferenceType(LanguageElement start, string typeName) {
			bool dummy;
			return IsReferenceType(start, typeName, out dummy);
		}
		/// <summary>
		/// couldMakeResolving tells apart "false because unresolved" from "false because resolved
		/// to a value type".
		/// </summary>
		public static bool IsReferenceType(LanguageElement start, string typeName, out bool couldMakeResolving) {
			couldMakeResolving = false;
			if(typeName == null || typeName.Length == 0)
				return false;
			ITypeElement type = ResolveType(start, typeName);
			couldMakeResolving = type != null;
			return IsReferenceType(type);
		}
		public static bool IsValueType(string fullName) {
			return IsValueType(null, fullName);
		}
		public static bool IsValueType(LanguageElement start, string typeName) {
			if(typeName == null || typeName.Length == 0)
				return false;
			ITypeElement type = ResolveType(start, typeName);
			return IsValueType(type);
		}
		public static bool IsSealedType(string fullName) {
			return IsSealedType(null, fullName);
		}
		public static bool IsSealedType(LanguageElement start, string typeName) {
			if(typeName == null || typeName.Length == 0)
				return false;
			ITypeElement type = ResolveType(start, typeName);
			return IsSealedType(type);
		}
		public static bool IsEnum(ITypeElement type) {
			return type != null && type is IEnumerationElement;
		}
		public static bool IsStructure(ITypeElement type) {
			return type != null && type is IStructElement;
		}
		/// <summary>
		/// Only enums and structs count as value types. IsReferenceType below treats every other
		/// resolved type element as a reference type.
		/// </summary>
		public static bool IsValueType(ITypeElement type) {
			return IsEnum(type) || IsStructure(type);
		}
		public static bool IsSealedType(ITypeElement type) {
			return type != null && type.IsSealed;
		}
		public static bool IsReferenceType(ITypeElement type) {
			return type != null && !IsValueType(type);
		}
		/// <summary>
		/// Requires a static, public or internal member with a default name whose type equals its
		/// parent type. For example, a static Foo Empty on Foo qualifies, but a static int Zero on
		/// Foo does not.
		/// </summary>
		public static bool MemberCanBeDefault(IMemberElement member) {
			if(member == null || !member.IsStatic)
				return false;
			if(member.Visibility != MemberVisibility.Public && 
			   member.Visibility != MemberVisibility.Internal)
				return false;
			string name = member.Name;
			if(name == null ||
			   name == string.Empty ||
			   _DefaultNames == null ||
			   !_DefaultNames.ContainsKey(name.ToLower()))
				return false;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			return TypeComparer.TypesAreEqual(resolver, member, member.ParentType);
		}
		/// <summary>
		/// Prefers the language's own null expression; without a language service, builds a literal
		/// node of type Null.
		/// </summary>
		public static Expression GetNullExpression() {
			if(ParserServices.HasLanguageService)
				return ParserServices.LanguageService.GetNullReferenceExpression();
			Expression result = new PrimitiveExpression((string)null);
			((PrimitiveExpression)result).PrimitiveType = PrimitiveType.Null;
			return result;
		}
		public static Expression GetDefaultInitializerForType(string fullName) {
			return GetDefaultInitializerForType(fullName, InitialzeOptions.UseNullInitializer);
		}
		public static Expression GetDefaultInitializerForType(string fullName, InitialzeOptions options) {
			return GetDefaultInitializerForType(null, fullName, options);
		}
		public static Expression GetDefaultInitializerForType(string fullName, InitialzeOptions options, string languageID) {
			return GetDefaultInitializerForType(null, fullName, options, languageID);
		}
		public static Expression GetDefaultInitializerForType(IElement start, string typeName) {
			return GetDefaultInitializerForType(start, typeName, InitialzeOptions.UseNullInitializer);
		}
		public static Expression GetDefaultInitializerForType(IElement start, string typeName, InitialzeOptions options) {
			return GetDefaultInitializerForType(start, typeName, options, GetActiveLanguageID());
		}
		/// <summary>
		/// The result starts as null, then becomes the fallback once a name exists. The built-in
		/// literal shortcut applies only without a start element, using the full name; with a start
		/// element the name goes through the scoped resolver instead. An unresolved name keeps the
		/// fallback.
		/// </summary>
		public static Expression GetDefaultInitializerForType(IElement start, string typeName, InitialzeOptions options, string languageID) {
			Expression result = GetNullExpression();
			if(typeName == null || typeName == string.Empty)
				return result;
			result = GetEmptyInitializerForReferenceType(null, typeName, options, languageID);
			if(start == null && IsBuiltInType(typeName)) {
				Expression expression = GetInitializerForPrimitiveType(GetFullTypeName(typeName), options);
				if(expression != null)
					return expression;
			}
			ITypeElement type = ResolveType(start, typeName);
			if(type == null)
				return result;
			return GetInitializerForType(type, typeName, options, languageID);
		}
		public static Expression GetDefaultInitializerForType(TypeReferenceExpression type) {
			return GetDefaultInitializerForType(type, InitialzeOptions.UseNullInitializer);
		}
		public static Expression GetDefaultInitializerForType(TypeReferenceExpression type, InitialzeOptions options) {
			Expression result = GetNullExpression();
			if(type == null)
				return result;
			// The generated signature serves both as the creation name in the fallback and for the
			// built-in name check below.
			string sourceName = GenerateSignature(type);
			result = GetEmptyInitializerForReferenceType(null, sourceName, options);
			if(type.IsArrayType)
				return GetInitializerForArtrayType(type);
			// A pointer is empty with null, whatever it points to.
			if(type.IsPointerType)
				return GetNullExpression();
			if(!ParserServices.HasSourceTreeResolver)
				return result;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			IElement element = resolver.FindFirstElementDeclaration(type);
			// A built-in type the resolver doesn't find (no framework assembly is at hand) takes its literal, as by name.
			if(element == null && IsBuiltInType(sourceName)) {
				Expression expression = GetInitializerForPrimitiveType(GetFullTypeName(sourceName), options);
				if(expression != null)
					return expression;
			}
			// The element may still be null here, in which case GetInitializerForType returns the
			// fallback built from sourceName.
			return GetInitializerForType(element, sourceName, options);
		}
		public static Expression GetDefaultInitializerForType(ITypeElement type) {
			return GetDefaultInitializerForType(type, InitialzeOptions.UseNullInitializer);
		}
		public static Expression GetDefaultInitializerForType(ITypeElement type, InitialzeOptions options) {
			// An empty source name makes the declaration path derive it from the type element.
			return GetInitializerForTypeDeclaration(type, string.Empty, options);
		}
		public static string GenerateDefaultValueForType(string fullName) {
			return GenerateDefaultValueForType(fullName, InitialzeOptions.UseNullInitializer);
		}
		public static string GenerateDefaultValueForType(string fullName, InitialzeOptions options) {
			return GenerateDefaultValueForType(null, fullName, options);
		}
		public static string GenerateDefaultValueForType(IElement start, string typeName) {
			return GenerateDefaultValueForType(start, typeName, InitialzeOptions.UseNullInitializer);
		}
		/// <summary>
		/// Renders the expression to source text with ParserServices.GenerateElement.
		/// </summary>
		public static string GenerateDefaultValueForType(IElement start, string typeName, InitialzeOptions options) {
			Expression defaultValue = GetDefaultInitializerForType(start, typeName, options);
			return GenerateElement(defaultValue);
		}
		public static string GenerateDefaultValueForType(TypeReferenceExpression type) {
			return GenerateDefaultValueForType(type, InitialzeOptions.UseNullInitializer);
		}
		public static string GenerateDefaultValueForType(TypeReferenceExpression type, InitialzeOptions options) {
			Expression defaultValue = GetDefaultInitializerForType(type, options);
			return GenerateElement(defaultValue);
		}
		public static string GenerateDefaultValueForType(ITypeElement type) {
			return GenerateDefaultValueForType(type, InitialzeOptions.UseNullInitializer);
		}
		public static string GenerateDefaultValueForType(ITypeElement type, InitialzeOptions options) {
			Expression defaultValue = GetDefaultInitializerForType(type, options);
			return GenerateElement(defaultValue);
		}
		public static Expression GetEmptyExpressionCheck(string valueName, ITypeReferenceExpression type) {
			bool dummy;
			return GetEmptyExpressionCheck(valueName, type, out dummy);
		}
		/// <summary>
		/// The null check is always built. Building the empty check is guarded, so an exception is
		/// logged and only the null check is kept. When an empty check exists, the two are joined
		/// with Or and simplified. For example, a string variable s gives the null check Or
		/// (s.Length == 0), with hasEmptyCheck set to true.
		/// </summary>
		public static Expression GetEmptyExpressionCheck(string valueName, ITypeReferenceExpression type, out bool hasEmptyCheck) {
			hasEmptyCheck = false;
			Expression result = GetNullCheck(valueName);
			Expression emptyCheck = null;
			try {
				string emptyCheckMemberName;
				if(NeedCheckForEmptyValue(type, out emptyCheckMemberName))
					emptyCheck = GetCheckForEmptyValue(valueName, type, emptyCheckMemberName);
			}catch(Exception e) {
				DevExpress.CodeRush.Diagnostics.General.Log.SendException("Exception is thrown in DefaultValueGenerator", e);
				emptyCheck = null;
			}
			if(emptyCheck != null) {
				hasEmptyCheck = true;
				result = new LogicalOperation(result, LogicalOperator.Or, emptyCheck);
			}
			return result.Simplify();
		}
	}
}
