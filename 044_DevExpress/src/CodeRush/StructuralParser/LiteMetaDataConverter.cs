/*
 * Two metadata converters turn assembly metadata (type, member, attribute and constant info) into
 * code-model elements by overriding the factory and post-processing hooks of
 * MetaDataConverterBase. LiteMetaDataConverter builds lightweight LiteMetaData* elements: it drops
 * private or internal constructors when the owning scope does not load them, recognizes
 * System.Windows dependency-property and routed-event fields, and stamps array type references
 * with an assembly cookie. LanguageElementMetaDataConverter builds full LanguageElement nodes
 * instead. It renders primitive values as source-like text, adapts type names to the target
 * language, and records in its Cache which metadata item each created node came from.
 */
using System;
using System.Collections.Generic;

using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.CodeRush.StructuralParser {
#region LiteMetaDataConverter

	/// <summary>
	/// Factory that produces the lightweight LiteMetaData* element family; most overrides cast
	/// their inputs to the Lite types with "as", so an argument from another element family arrives
	/// as null in the new element.
	/// </summary>
	class LiteMetaDataConverter : MetaDataConverterBase {
		/// <summary>
		/// Both constructors only forward to the base; this one hands the string storage to
		/// MetaDataConverterBase.
		/// </summary>
		public LiteMetaDataConverter(GlobalStringStorage storage) : base(storage){}
		public LiteMetaDataConverter() : base() { }

		/// <summary>
		/// Creates a getter (method) for property
		/// </summary>
		protected internal override IMethodElement CreateGetter(string name, ITypeReferenceExpression type) {
			// A property getter is modelled as a function whose return type is the property type.
			return CreateFunction(name, type);
		}

		/// <summary>
		/// Creates a setter (method) for property
		/// </summary>
		protected internal override IMethodElement CreateSetter(string name) {
			// Setters, event add accessors and event remove accessors all become plain procedures,
			// since none of them returns a value here.
			return CreateProcedure(name);
		}
		/// <summary>
		/// Creates an event subscriber (add method) for event
		/// </summary>
		protected override IMethodElement CreateEventAdd(string name) {
			return CreateProcedure(name);
		}
		/// <summary>
		/// Creates an event unsubscriber (remove method) for event
		/// </summary>
		protected override IMethodElement CreateEventRemove(string name) {
			return CreateProcedure(name);
		}

		protected override IMethodElement CreateConstructor(IMethodInfo method, string name) {
			// The visibility filter applies only when the method info is also a scope item with a
			// non-null scope; otherwise every constructor is created.
			IMetaDataScopeItem scopeItem = method as IMetaDataScopeItem;
			if (scopeItem != null && scopeItem.Scope != null) {
				// Returning null instead of an element means, for example, that a private
				// constructor is not materialized when the scope has LoadPrivateMembers off;
				// internal constructors follow LoadInternalMembers the same way.
				if (!scopeItem.Scope.LoadPrivateMembers && method.Visibility == Visibility.Private)
					return null;
				if (!scopeItem.Scope.LoadInternalMembers && method.Visibility == Visibility.Internal)
					return null;
			}
			return new LiteMetaDataConstructorElement(name);
		}

		/// <summary>
		/// Creates Procedure (method without return value)
		/// </summary>
		protected internal override IMethodElement CreateProcedure(string name) {
			return new LiteMetaDataProcedureElement(name);
		}
	    
		/// <summary>
		/// Creates Function (method with return value)
		/// </summary>
		protected internal override IMethodElement CreateFunction(string name, ITypeReferenceExpression type) {
			// A return type that is not a LiteMetaDataTypeReferenceExpression is passed to the
			// element as null.
			return new LiteMetaDataFunctionElement(name, type as LiteMetaDataTypeReferenceExpression);
		}

		protected override IMethodElement CreateDestructor(string name) {
			return new LiteMetaDataDestructorElement(name);
		}

		protected override IDelegateElement CreateDelegate(string name, ITypeReferenceExpression type) {
			return new LiteMetaDataDelegateElement(name, type as LiteMetaDataTypeReferenceExpression);
		}

		protected override ITypeParameter CreateTypeParameter(string name) {
			return new LiteMetaDataTypeParameterElement(name);
		}

		protected override IEnumerationElement CreateEnumeration(string name) {
			return new LiteMetaDataEnumerationElement(name);
		}

		protected override IInterfaceElement CreateInterface(string name) {
			return new LiteMetaDataInterfaceElement(name);
		}

		protected override IClassElement CreateClass(string name) {
			return new LiteMetaDataClassElement(name);
		}

		protected override IModuleElement CreateModule(string name) {
			return new LiteMetaDataModuleElement(name);
		}

		protected override IStructElement CreateStruct(string name) {
			return new LiteMetaDataStructElement(name);
		}

		protected override IEnumElement CreateEnumElement(string name, IPrimitiveExpression value) {
			// The enum member value is accepted only as a LiteMetaDataExpression; other expression
			// kinds become null.
			return new LiteMetaDataEnumElement(name, value as LiteMetaDataExpression);
		}

		/// <summary>
		/// Builds a dependency-property field from the looked-up dependency info, attaching the
		/// property type, the owner type and the default value only when each is present.
		/// </summary>
		private IFieldElement CreateDependencyProperty(IFieldInfo field, IMetaDataDependencyPropertyInfo dependencyInfo, ITypeReferenceExpression type) {
			LiteMetaDataDependencyProperty result = new LiteMetaDataDependencyProperty(dependencyInfo, type);
			// The presence checks use MemberType and OwnerType, while the references are built
			// from MemberTypeInfo and OwnerTypeInfo through NewTypeReference.
			if (dependencyInfo.MemberType != null)
				result.SetPropertyType(this.NewTypeReference(dependencyInfo.MemberTypeInfo));
			if (dependencyInfo.OwnerType != null)
				result.SetOwnerType(this.NewTypeReference(dependencyInfo.OwnerTypeInfo));
			if (dependencyInfo.DefaultValue != null) {
				// The default value arrives as a LanguageElement tree, so a new LiteConverter
				// converts it into the lite element family before it is stored as an expression.
				LiteConverter converter = new LiteConverter();
				IElement resultElement = converter.ConvertElement(dependencyInfo.DefaultValue as LanguageElement);
				result.SetDefaultValue(resultElement as IExpression);
			}
			return result;
		}
		/// <summary>
		/// Same as CreateDependencyProperty but for routed events, which carry an event type and an
		/// owner type and no default value.
		/// </summary>
		private IFieldElement CreateRoutedEvent(IFieldInfo field, IMetaDataRoutedEventInfo dependencyInfo, ITypeReferenceExpression type) {
			LiteMetaDataRoutedEvent result = new LiteMetaDataRoutedEvent(dependencyInfo, type);
			if (dependencyInfo.MemberType != null)
				result.SetEventType(this.NewTypeReference(dependencyInfo.MemberTypeInfo));
			if (dependencyInfo.OwnerType != null)
				result.SetOwnerType(this.NewTypeReference(dependencyInfo.OwnerTypeInfo));
			return result;
		}
		/// <summary>
		/// Decides whether a field is a dependency property or a routed event and, if so, builds
		/// the matching special element; null means the caller should build an ordinary field.
		/// </summary>
		private IFieldElement TryCreateDependencyMember(IFieldInfo field, ITypeReferenceExpression type) {
			if (field.Type == null)
				return null;
			string id = field.Type.FullName;
			// Only fields whose declared type is exactly one of these three full names are
			// considered; a field of type System.Windows.DependencyObject, for example, returns
			// null here.
			if (id != "System.Windows.DependencyProperty" && id != "System.Windows.DependencyPropertyKey" && id != "System.Windows.RoutedEvent")
				return null;
			try {
				// Without the optional service on ParserServices there is no way to obtain
				// dependency info, so the field is treated as ordinary.
				if (!ParserServices.HasDecompilerService) return null;
				ITypeInfo type1 = ((IMemberInfo)field).ParentType;
				// Looks up dependency info by the declaring type and the field name; a null result
				// means the field is not registered as a dependency member.
				IDependencyInfo dependencyInfo = ParserServices.DecompilerService.GetDependencyInfo(type1, ((IMetaDataInfo)field).Name);
				if (dependencyInfo == null)
					return null;
				if (dependencyInfo is IMetaDataDependencyPropertyInfo) {
					IFieldElement result = this.CreateDependencyProperty(field, dependencyInfo as IMetaDataDependencyPropertyInfo, type);
					if (result != null) return result;
				}
				else if(dependencyInfo is IMetaDataRoutedEventInfo) {
					IFieldElement result = this.CreateRoutedEvent(field, dependencyInfo as IMetaDataRoutedEventInfo, type);
					if (result != null) return result;
				}
			}
			catch (Exception) {
			}
			// Reached when the info is of neither recognized kind or when anything inside the try
			// throws, because the catch swallows every exception; the field then falls back to a
			// plain element.
			return null;
		}
		/// <summary>
		/// Dependency-member detection runs first, so a DependencyProperty field that resolves
		/// becomes a LiteMetaDataDependencyProperty even if it is also const.
		/// </summary>
		protected override IFieldElement CreateField(IFieldInfo field, ITypeReferenceExpression type) {
			IFieldElement result = this.TryCreateDependencyMember(field, type);
			if (result != null)
				return result;
			// Const fields keep their compile-time value, converted by CreatePrimitiveExpression;
			// that call returns null for value types it does not list.
			if (field.IsConst)
				return new LiteMetaDataFieldConstElement(((IMetaDataInfo)field).Name, (ITypeReferenceExpression)type, (IExpression)this.CreatePrimitiveExpression(field.Value));
			return new LiteMetaDataFieldElement(((IMetaDataInfo)field).Name, type);
		}

		protected override IEventElement CreateEvent(string name, ITypeReferenceExpression type) {
			return new LiteMetaDataEventElement(name, type as LiteMetaDataTypeReferenceExpression);
		}

		/// <summary>
		/// Indexers get their own element type and require a lite type reference; ordinary
		/// properties receive the type reference uncast.
		/// </summary>
		protected internal override IPropertyElement CreateProperty(string name, ITypeReferenceExpression type, bool isIndexer) {
			if (isIndexer)
				return new LiteMetaDataIndexerPropertyElement(name, type as LiteMetaDataTypeReferenceExpression);
			return new LiteMetaDataPropertyElement(name, type);
		}

		protected internal override IParameterElement CreateParameter(string name, ITypeReferenceExpression type) {
			return new LiteMetaDataParameterElement(name, type as LiteMetaDataTypeReferenceExpression);
		}

		protected override IParameterElement CreateOptionalParameter(string name, ITypeReferenceExpression type, IExpression expression) {
			// Unlike CreateParameter, the type is passed uncast, and the default value is assigned
			// after construction.
			LiteMetaDataOptionalParameterElement result = new LiteMetaDataOptionalParameterElement(name, type);
			result.DefaultValue = expression;
			return result;
		}

		protected override IAttributeElement CreateAttribute(string name, ITypeReferenceExpression typeRef, AttributeTargetType targetType) {
			// The target type is stored so the attribute remembers what it was applied to.
			LiteMetaDataAttributeElement attribute = new LiteMetaDataAttributeElement(name, typeRef as LiteMetaDataTypeReferenceExpression);
			attribute.TargetType = targetType;
			return attribute;
		}

		//We cannot create type at once so we create a "stub" which will be promoted later.
		protected internal override ITypeReferenceExpression CreateSimpleTypeReferenceExpression(string name) {
			return new LiteMetaDataSimpleTypeReferenceExpression(name);
		}

		//We cannot create type at once so we create a "stub" which will be promoted later.
		protected internal override ITypeReferenceExpression CreateSimpleGenericTypeReferenceExpression(string name, ITypeReferenceExpressionCollection typeArguments) {
			LiteMetaDataSimpleGenericTypeReferenceExpression result = new LiteMetaDataSimpleGenericTypeReferenceExpression(name);
			// Each type argument is cast to the lite type, so a non-lite argument is added as null
			// but still occupies its position.
			for (int i = 0; i < typeArguments.Count; i++)
				result.AddTypeArgument(typeArguments[i] as LiteMetaDataTypeReferenceExpression);
			return result;
		}

		protected override ITypeReferenceExpression CreateQualifiedTypeReferenceExpression(string name, ITypeReferenceExpression source) {
			return new LiteMetaDataQualifiedTypeReferenceExpression(name, source as LiteMetaDataTypeReferenceExpression);
		}

		protected override ITypeReferenceExpression CreateQualifiedGenericTypeReferenceExpression(string name, ITypeReferenceExpression source, ITypeReferenceExpressionCollection typeArguments) {
			// Here the type arguments are added without casting, unlike the simple generic case
			// above.
			LiteMetaDataTypeReferenceExpression result = new LiteMetaDataQualifiedGenericTypeReferenceExpression(name, source as LiteMetaDataTypeReferenceExpression);
			for (int i = 0; i < typeArguments.Count; i++)
				result.AddTypeArgument(typeArguments[i]);
			return result;
		}

		protected override ITypeOfExpression CreateTypeOfExpression(ITypeInfo typeInfo) {
			// NewTypeReference is expected to yield a LiteTypeReferenceExpression; the explicit
			// cast to LiteExpression throws if the object is not one, while a null from the "as"
			// passes through.
			LiteTypeReferenceExpression typeRef = this.NewTypeReference(typeInfo) as LiteTypeReferenceExpression;
			return new LiteTypeOfExpression((LiteExpression)typeRef);
		}
		protected internal override ITypeReferenceExpression CreateArrayTypeReferenceExpression(ITypeReferenceExpression type, ushort rank) {
			// The rank is kept as given, so a rank of 2 describes a two-dimensional array such as
			// int[,].
			return new LiteMetaDataArrayTypeReferenceExpression(type as LiteMetaDataTypeReferenceExpression, rank);
		}

		protected override ITypeReferenceExpression CreatePointerTypeReferenceExpression(ITypeReferenceExpression baseType) {
			return new LiteMetaDataPointerTypeReferenceExpression(baseType as LiteMetaDataTypeReferenceExpression);
		}

		/// <summary>
		/// Maps a boxed constant to a lite primitive, checking the exact runtime type; a null value
		/// becomes a Null primitive.
		/// </summary>
		protected override IPrimitiveExpression CreatePrimitiveExpression(object value) {
			if (value == null) {
				return new LiteMetaDataPrimitiveExpression(PrimitiveType.Null, null);
			}
			if(value is bool) {
				// Booleans use dedicated true and false element classes instead of a generic
				// primitive with a value.
				if ((bool)value)
					return new LiteMetaDataTruePrimitiveExpression();
				else
					return new LiteMetaDataFalsePrimitiveExpression();
			}
			if(value is string)
				return new LiteMetaDataPrimitiveExpression(PrimitiveType.String, Intern((string)value));
			if(value is char)
				return new LiteMetaDataPrimitiveExpression(PrimitiveType.Char, value);
			if(value is byte)
				return new LiteMetaDataPrimitiveExpression(PrimitiveType.UI1, value);
			if(value is sbyte)
				return new LiteMetaDataPrimitiveExpression(PrimitiveType.I1, value);
			if(value is short)
				return new LiteMetaDataPrimitiveExpression(PrimitiveType.I2, value);
			if(value is ushort)
				return new LiteMetaDataPrimitiveExpression(PrimitiveType.UI2, value);
			if(value is int)
				return new LiteMetaDataPrimitiveExpression(PrimitiveType.I4, value);
			if(value is uint)
				return new LiteMetaDataPrimitiveExpression(PrimitiveType.UI4, value);
			if(value is long)
				return new LiteMetaDataPrimitiveExpression(PrimitiveType.I8, value);
			if(value is ulong)
				return new LiteMetaDataPrimitiveExpression(PrimitiveType.UI8, value);
			if(value is float)
				return new LiteMetaDataPrimitiveExpression(PrimitiveType.R4, value);
			if(value is double)
				return new LiteMetaDataPrimitiveExpression(PrimitiveType.R8, value);
			// Any other runtime type, such as decimal, produces no expression, which leaves a
			// const field's value or an enum member's value null.
			return null;
		}

		protected override ITypeParameterConstraint CreateTypeParameterConstraint(ITypeReferenceExpression type) {
			return new LiteMetaDataNamedTypeParameterConstraintElement(type as LiteMetaDataTypeReferenceExpression);
		}

		protected override IElementReferenceExpression CreateElementReferenceExpression(string name) {
			return new LiteMetaDataElementReferenceExpression(name);
		}

		/// <summary>
		/// The qualifier is built from the field's own type (field.Type), and the reference is
		/// named by the field name.
		/// </summary>
		protected override IQualifiedElementReferenceExpression CreateQualifiedElementReferenceExpression(IFieldInfo field) {
			if (field == null) return null;
			return new LiteMetaDataQualifiedElementReferenceExpression(this.NewTypeReference(field.Type) as LiteMetaDataExpression, ((IMetaDataInfo)field).Name);
		}

		protected override IAssignmentExpression CreateAssignmentExpression(IExpression leftSide, IExpression rightSide) {
			return new LiteMetaDataAssignmentExpression(leftSide as LiteMetaDataExpression, rightSide as LiteMetaDataExpression);
		}

		protected override IBinaryOperatorExpression CreateBinaryOperatorExpression(IExpression leftSide, IExpression rightSide, BinaryOperatorType binaryOperator) {
			return new LiteMetaDataBinaryOperatorExpression(leftSide as LiteMetaDataExpression, rightSide as LiteMetaDataExpression, binaryOperator);
		}
		protected override ITypeReferenceExpression CreateDynamicTypeReference() {
			return new LiteMetaDataDynamicTypeReferenceExpression();
		}
		protected override NodeList CreateTypeReferenceExpressionCollection() {
			return new LiteTypeReferenceExpressionCollection();
		}
		protected override NodeList CreateTypeParameterCollection() {
			return new LiteTypeParameterCollection();
		}
		protected override void PostProcessTypeReferenceExpression(ITypeReferenceExpression typeReference, ITypeInfo typeInfo) {
			// Only array type references are post-processed; every other reference, or a missing
			// type info or assembly, leaves the reference unchanged.
			LiteMetaDataTypeReferenceExpression arrayType = typeReference as LiteMetaDataArrayTypeReferenceExpression;
			if (arrayType == null || typeInfo == null) return;

			IAssemblyInfo assemblyInfo = typeInfo.Assembly;
			if (assemblyInfo == null) return;

			// The cookie is looked up by assembly name in the shared AssemblyReferenceManager and
			// stored on the array reference so its element type can be tied to that assembly.
			int assemblyCookie = AssemblyReferenceManager.Instance.GetAssemblyModelCookie(assemblyInfo.Name);
			arrayType.TypeAssemblyCookie = assemblyCookie;
		}
		/// <summary>
		/// The lite model records nothing for attributes or element references, so both hooks are
		/// empty.
		/// </summary>
		protected override void PostProcessAttribute(IAttributeElement attribute, ICustomAttributeInfo attributeInfo) {}
		protected override void PostProcessElementReferenceExpression(IElementReferenceExpression elementReference, CustomAttributeArgument argument) {}
		protected override bool NeedAddPrimaryAncestor(IElement element, ITypeInfo baseType) {
			// The lite converter always asks for the primary ancestor to be added, including for
			// structs and System.Object.
			return true;
		}
		protected override bool NeedSkipType(ITypeInfo type) {
			// Null types and types marked with TypeIdentifierAttribute, which denotes embedded
			// interop type equivalence, are skipped.
			return type == null || type.IsDefined("System.Runtime.InteropServices.TypeIdentifierAttribute", false);
		}
	}

#endregion

#region LanguageElementMetaDataConverter

	/// <summary>
	/// Factory that produces full LanguageElement nodes (Method, Class, TypeReferenceExpression and
	/// so on) and keeps a map from created nodes back to the metadata they came from.
	/// </summary>
	class LanguageElementMetaDataConverter : MetaDataConverterBase {
		/// <summary>
		/// Maps created nodes to their source metadata; filled by AddToCache and read through the
		/// Cache property.
		/// </summary>
		Dictionary<LanguageElement, IMetaDataInfo> _Cache;
		/// <summary>
		/// Selects the language whose type-name simplification SimplifyTypeNameIfNeeded applies.
		/// </summary>
		ParserLanguageID _LanguageID;
		public LanguageElementMetaDataConverter(ParserLanguageID languageID)
			: base() {
			this._LanguageID = languageID;
		}

		/// <summary>
		/// The dictionary is created on first access, so a converter that never caches allocates
		/// nothing.
		/// </summary>
		internal Dictionary<LanguageElement, IMetaDataInfo> Cache {
			get {
				if(_Cache == null)
					_Cache = new Dictionary<LanguageElement, IMetaDataInfo>();
				return _Cache;
			}
		}

		/// <summary>
		/// Records or updates the metadata for a node; a null element is ignored and a null info
		/// never adds a new entry.
		/// </summary>
		void AddToCache(LanguageElement element, IMetaDataInfo info) {
			if (element == null) return;
			ITypeInfo type = info as ITypeInfo;
			if (type != null) {
				// Array and pointer types are never cached, so only the underlying named type
				// references map to metadata.
				if (type.IsArray || type.IsPointer) return;
				if (type.IsGeneric) {
					// Nullable is excluded whether it is the open definition or a closed type: for
					// int? the generic definition is System.Nullable`1, so nothing is cached,
					// while List<int> with definition List`1 is cached.
					ITypeInfo definition = type.IsGenericDefinition ? type : type.GenericDefinition;
					if (definition != null && definition.FullName == "System.Nullable`1")
						return;
				}
			}
			// An existing entry is replaced by a non-null info or removed by a null info, so a
			// stub reference can later be remapped or unmapped.
			if(Cache.ContainsKey(element)) {
				//allow override, for example while promote type reference stubs to true values
				if(info == null)
					Cache.Remove(element);
				else
					Cache[element] = info;
				return;
			}
			if(info != null)
				Cache.Add(element, info);
		}

		/// <summary>
		/// Creates a getter (method) for property
		/// </summary>
		protected internal override IMethodElement CreateGetter(string name, ITypeReferenceExpression type) {
			// The type argument is not used; the getter is created with only a name.
			Get getter = new Get();
			getter.Name = name;
			return getter;
		}

		/// <summary>
		/// Creates a setter (method) for property
		/// </summary>
		protected internal override IMethodElement CreateSetter(string name) {
			Set setter = new Set();
			setter.Name = name;
			return setter;
		}

		/// <summary>
		/// Creates an event subscriber (add method) for event
		/// </summary>
		protected override IMethodElement CreateEventAdd(string name) {
			// Add and remove accessors get their dedicated node types rather than generic Method
			// nodes.
			return new EventAdd() { Name = name };
		}

		/// <summary>
		/// Creates an event unsubscriber (remove method) for event
		/// </summary>
		protected override IMethodElement CreateEventRemove(string name) {
			return new EventRemove() { Name = name };
		}

		protected override IMethodElement CreateConstructor(IMethodInfo methodInfo, string name) {
			// Every constructor becomes a Method of kind Constructor; unlike the lite converter,
			// no visibility filtering happens here.
			Method result = new Method(name);
			result.MethodType = MethodTypeEnum.Constructor;
			return result;
		}

		/// <summary>
		/// Creates Procedure (method without return value)
		/// </summary>
		protected internal override IMethodElement CreateProcedure(string name) {
			Method result = new Method(name);
			result.MethodType = MethodTypeEnum.Procedure;
			return result;
		}

		/// <summary>
		/// Creates Function (method with return value)
		/// </summary>
		protected internal override IMethodElement CreateFunction(string name, ITypeReferenceExpression type) {
			// Functions carry the return type as their member type reference, which is null when
			// the type is not a TypeReferenceExpression.
			Method result = new Method(name);
			result.MethodType = MethodTypeEnum.Function;
			result.SetMemberTypeReference(type as TypeReferenceExpression);
			// The operator kind is derived from the method name with the C# helper, whatever the
			// converter's language ID is.
			result.OverloadsOperator = DevExpress.CodeRush.StructuralParser.CSharp.CSharpOperatorHelper.GetOperatorTypeByMethodName(name);
			return result;
		}
		
		protected override IMethodElement CreateDestructor(string name) {
			Method result = new Method(name);
			result.MethodType = MethodTypeEnum.Destructor;
			return result;
		}

		protected override IDelegateElement CreateDelegate(string name, ITypeReferenceExpression type) {
			// The delegate's return type is stored as its member type reference.
			DelegateDefinition result = new DelegateDefinition(name);
			result.SetMemberTypeReference(type as TypeReferenceExpression);
			return result;
		}

		protected override ITypeParameter CreateTypeParameter(string name) {
			return new TypeParameter(name);
		}

		protected override IEnumerationElement CreateEnumeration(string name) {
			return new Enumeration(name);
		}

		protected override IInterfaceElement CreateInterface(string name) {
			return new Interface(name);
		}

		protected override IClassElement CreateClass(string name) {
			return new Class(name);
		}

		protected override IModuleElement CreateModule(string name) {
			return new Module(name);
		}

		protected override IStructElement CreateStruct(string name) {
			return new Struct(name);
		}

		protected override IEnumElement CreateEnumElement(string name, IPrimitiveExpression value) {
			// The enum member value is kept only when it is an Expression node.
			return new EnumElement(name, value as Expression);
		}

		protected override IFieldElement CreateField(IFieldInfo field, ITypeReferenceExpression type) {
			Variable result;
			// Const fields become Const nodes holding the converted value; the value is null when
			// the conversion result is not an Expression.
			if (field.IsConst) {
				Const resultConst = new Const(((IMetaDataInfo)field).Name);
				resultConst.Value = this.CreatePrimitiveExpression(field.Value) as Expression;
				result = resultConst;
			} else {
				result = new Variable(((IMetaDataInfo)field).Name);
			}
			// Both branches share this step, so consts and ordinary fields get their type
			// reference the same way.
			result.SetMemberTypeReference(type as TypeReferenceExpression);
			return result;
		}

		protected override IEventElement CreateEvent(string name, ITypeReferenceExpression type) {
			Event result = new Event(name);
			result.SetMemberTypeReference(type as TypeReferenceExpression);
			return result;
		}

		/// <summary>
		/// The same Property node is built for indexers and ordinary properties; isIndexer does not
		/// change the result.
		/// </summary>
		protected internal override IPropertyElement CreateProperty(string name, ITypeReferenceExpression type, bool isIndexer) {
			Property result = new Property(name);
			result.SetMemberTypeReference(type as TypeReferenceExpression);
			return result;
		}

		protected internal override IParameterElement CreateParameter(string name, ITypeReferenceExpression type) {
			Param result = new Param(name);
			result.SetMemberTypeReference(type as TypeReferenceExpression);
			return result;
		}

		/// <summary>
		/// An optional parameter is a Param with IsOptional set and the default value attached as
		/// an expression.
		/// </summary>
		protected override IParameterElement CreateOptionalParameter(string name, ITypeReferenceExpression type, IExpression expression) {
			Param result = new Param(name);
			result.SetMemberTypeReference(type as TypeReferenceExpression);
			result.IsOptional = true;
			result.DefaultValueExpression = expression as Expression;
			return result;
		}

		protected override IAttributeElement CreateAttribute(string name, ITypeReferenceExpression typeRef, AttributeTargetType targetType) {
			Attribute result = new Attribute();
			// A trailing "Attribute" suffix of nine characters is removed, so "ObsoleteAttribute"
			// becomes "Obsolete"; the full reference is kept as the qualifier.
			result.Name = (name.EndsWith("Attribute")) ? name.Substring(0, name.Length - 9) : name;
			result.Qualifier = typeRef as TypeReferenceExpression;
			result.TargetType = targetType;
			return result;
		}
		/// <summary>
		/// Passes the name through the token table of C# or Visual Basic; for any other language ID
		/// the full name is returned unchanged.
		/// </summary>
		string SimplifyTypeNameIfNeeded(string fullName) {
			if(_LanguageID == ParserLanguageID.CSharp)
				return DevExpress.CodeRush.StructuralParser.CSharp.CSharp20Tokens.Instance.GetSimpleTypeName(fullName);
			if(_LanguageID == ParserLanguageID.VisualBasic)
				return ((DevExpress.CodeRush.StructuralParser.VB.VBTokensBase)DevExpress.CodeRush.StructuralParser.VB.VB90Tokens.Instance).GetSimpleTypeName(fullName);
			return fullName;
		}
		//We cannot create type at once so we create a "stub" which will be promoted later.
		protected internal override ITypeReferenceExpression CreateSimpleTypeReferenceExpression(string name) {
			// Null or empty names produce no reference at all.
			if(String.IsNullOrEmpty(name))
				return null;
			name = SimplifyTypeNameIfNeeded(name);
			// The name is split at the last dot only, so "System.Collections.Generic.List" becomes
			// type "List" with one qualifier node named "System.Collections.Generic".
			int index = name.LastIndexOf('.');
			if(index < 0)
				return new TypeReferenceExpression(name);
			string qualifier = name.Substring(0, index);
			string typeName = name.Substring(index + 1);
			return new TypeReferenceExpression(typeName, SourceRange.Empty, new TypeReferenceExpression(qualifier));
		}

		//We cannot create type at once so we create a "stub" which will be promoted later.
		protected internal override ITypeReferenceExpression CreateSimpleGenericTypeReferenceExpression(string name, ITypeReferenceExpressionCollection typeArguments) {
			// System.Nullable with exactly one type argument is rebuilt from that argument instead
			// of as a generic reference, provided the argument is a TypeReferenceExpression;
			// otherwise the generic path below is taken.
			if(name == "System.Nullable" && typeArguments != null && typeArguments.Count == 1) {
				TypeReferenceExpression result = typeArguments[0] as TypeReferenceExpression;
				if(result != null)
					return new TypeReferenceExpression(result, true);
			}
			TypeReferenceExpression typeRef = new TypeReferenceExpression(name);
			// A collection that is not a TypeReferenceExpressionCollection leaves TypeArguments
			// null.
			typeRef.TypeArguments = typeArguments as TypeReferenceExpressionCollection;
			return typeRef;
		}

		protected override ITypeReferenceExpression CreateQualifiedTypeReferenceExpression(string name, ITypeReferenceExpression source) {
			// Qualified references keep the given source reference as their qualifier and have an
			// empty source range.
			return new TypeReferenceExpression(name, SourceRange.Empty, source as TypeReferenceExpression);
		}

		protected override ITypeReferenceExpression CreateQualifiedGenericTypeReferenceExpression(string name, ITypeReferenceExpression source, ITypeReferenceExpressionCollection typeArguments) {
			TypeReferenceExpression result = new TypeReferenceExpression(name, SourceRange.Empty, source as TypeReferenceExpression);
			result.TypeArguments = typeArguments as TypeReferenceExpressionCollection;
			return result;
		}

		protected override ITypeOfExpression CreateTypeOfExpression(ITypeInfo typeInfo) {
			TypeReferenceExpression typeRef = this.NewTypeReference(typeInfo) as TypeReferenceExpression;
			return new TypeOfExpression(typeRef);
		}

		protected internal override ITypeReferenceExpression CreateArrayTypeReferenceExpression(ITypeReferenceExpression type, ushort rank) {
			// Array and pointer references wrap the element reference; a
			// non-TypeReferenceExpression element becomes null.
			return new TypeReferenceExpression(type as TypeReferenceExpression, rank);
		}

		protected override ITypeReferenceExpression CreatePointerTypeReferenceExpression(ITypeReferenceExpression baseType) {
			return new TypeReferenceExpression(baseType as TypeReferenceExpression, TypeReferenceType.Pointer);
		}

		/// <summary>
		/// Reports whether a string contains a NUL, tab, newline, carriage return, backslash or a
		/// Unicode line or paragraph separator; null or empty strings report false.
		/// </summary>
		bool IsEscapedString(string value) {
			if(string.IsNullOrEmpty(value))
				return false;
			foreach(char ch in value)
				switch(ch) {
					case '\0': case '\t':
					case '\n': case '\r':
					case '\\': case '\u2028': 
					case '\u2029':
						return true;
				}
			return false;
		}

		/// <summary>
		/// Produces the display text of a value; non-strings use ToString, so 42 gives "42" and
		/// true gives "True".
		/// </summary>
		private string GetPrimitiveExpressionName(object value) {
			string result = value as string;
			if(result == null)
				return value.ToString();
			bool isEscaped = IsEscapedString(result);
			// Strings with special characters become verbatim literals with doubled quotes, so a\b
			// becomes @"a\b"; otherwise quotes are backslash-escaped, so say "hi" becomes "say
			// \"hi\"".
			result = result.Replace("\"", isEscaped ? "\"\"" : "\\\"");
			return string.Format(isEscaped ? "@\"{0}\"" : "\"{0}\"", result);
		}

		/// <summary>
		/// Unlike the lite converter, this never returns null: null yields a Null primitive with
		/// empty text.
		/// </summary>
		protected override IPrimitiveExpression CreatePrimitiveExpression(object value) {
			if (value == null) {
				return new PrimitiveExpression(string.Empty) { PrimitiveType = PrimitiveType.Null, PrimitiveValue = null };
			}
			// Types outside the list below, such as decimal, keep PrimitiveType.None but still get
			// a node with their ToString text and the original value.
			PrimitiveType primitiveType = PrimitiveType.None;
			if (value is bool)
				primitiveType = PrimitiveType.Boolean;
			else if(value is string)
				primitiveType = PrimitiveType.String;
			else if(value is char)
				primitiveType = PrimitiveType.Char;
			else if(value is byte)
				primitiveType = PrimitiveType.UI1;
			else if(value is sbyte)
				primitiveType = PrimitiveType.I1;
			else if(value is short)
				primitiveType = PrimitiveType.I2;
			else if(value is ushort)
				primitiveType = PrimitiveType.UI2;
			else if(value is int)
				primitiveType = PrimitiveType.I4;
			else if(value is uint)
				primitiveType = PrimitiveType.UI4;
			else if(value is long)
				primitiveType = PrimitiveType.I8;
			else if(value is ulong)
				primitiveType = PrimitiveType.UI8;
			else if(value is float)
				primitiveType = PrimitiveType.R4;
			else if(value is double)
				primitiveType = PrimitiveType.R8;
			return new PrimitiveExpression(GetPrimitiveExpressionName(value)) { PrimitiveType = primitiveType, PrimitiveValue = value };
		}

		protected override ITypeParameterConstraint CreateTypeParameterConstraint(ITypeReferenceExpression type) {
			return new NamedTypeParameterConstraint(type as TypeReferenceExpression);
		}

		protected override IElementReferenceExpression CreateElementReferenceExpression(string name) {
			return new ElementReferenceExpression(name);
		}

		/// <summary>
		/// Builds a reference qualified by the field's declaring type and named after the field;
		/// null input returns null.
		/// </summary>
		protected override IQualifiedElementReferenceExpression CreateQualifiedElementReferenceExpression(IFieldInfo field) {
			if (field == null) return null;
			QualifiedElementReference result = new QualifiedElementReference(
				this.NewTypeReference(field.ParentType) as Expression,
				((IMetaDataInfo)field).Name, SourceRange.Empty);
			// The new reference is mapped to the field info so later lookups can find the field.
			this.AddToCache(result, field);
			return result;
		}

		protected override IAssignmentExpression CreateAssignmentExpression(IExpression leftSide, IExpression rightSide) {
			AssignmentExpression result = new AssignmentExpression();
			result.LeftSide = leftSide as Expression;
			result.RightSide = rightSide as Expression;
			// Only plain assignment is produced; compound operators are never created here.
			result.AssignmentOperator = AssignmentOperatorType.Assign;
			return result;
		}
		protected override IBinaryOperatorExpression CreateBinaryOperatorExpression(IExpression leftSide, IExpression rightSide, BinaryOperatorType binaryOperator) {
			BinaryOperatorExpression result = new BinaryOperatorExpression();
			result.LeftSide = leftSide as Expression;
			result.RightSide = rightSide as Expression;
			result.BinaryOperator = binaryOperator;
			return result;
		}
		protected override ITypeReferenceExpression CreateDynamicTypeReference() {
			TypeReferenceExpression result = new TypeReferenceExpression();
			// The dynamic type is an unnamed reference flagged IsDynamic.
			result.IsDynamic = true;
			return result;
		}
		protected override NodeList CreateTypeReferenceExpressionCollection() {
			return new TypeReferenceExpressionCollection();
		}
		protected override NodeList CreateTypeParameterCollection() {
			return new TypeParameterCollection();
		}

		/// <summary>
		/// These hooks only record metadata in the cache: type references map to their type info,
		/// attributes to the attribute info's Method, and element references to the argument's
		/// field or property.
		/// </summary>
		protected override void PostProcessTypeReferenceExpression(ITypeReferenceExpression typeReference, ITypeInfo typeInfo) {
			AddToCache(typeReference as LanguageElement, typeInfo);
		}

		protected override void PostProcessAttribute(IAttributeElement attribute, ICustomAttributeInfo attributeInfo) {
			AddToCache(attribute as LanguageElement, attributeInfo.Method);
		}
		protected override void PostProcessElementReferenceExpression(IElementReferenceExpression elementReference, CustomAttributeArgument argument) {
			AddToCache(elementReference as ElementReferenceExpression, argument.FieldOrProperty);
		}

		/// <summary>
		/// The primary ancestor is added only for non-struct types whose base type is known and is
		/// not System.Object.
		/// </summary>
		protected override bool NeedAddPrimaryAncestor(IElement element, ITypeInfo baseType) {
			if(element is IStructElement)
				return false;
			if(baseType == null)
				return false;
			if(baseType.FullName == "System.Object")
				return false;
			return true;
		}

		/// <summary>
		/// This converter never skips a type.
		/// </summary>
		protected override bool NeedSkipType(ITypeInfo type) {
			return false;
		}
	}

#endregion
}
