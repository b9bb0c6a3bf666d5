/*
 * Represents a generic parameter by position only, as a type-info object whose real data are the
 * owning metadata scope and an index. Assembly, module and scope queries go to the stored scope.
 * Display text is built from Name, which is the index prefixed with an exclamation mark. Member
 * lookups, attribute queries and generics queries answer with null, false, an empty string or
 * arrays from MemoryHelper, so a caller walking this as a type finds no members, base type or
 * interfaces.
 */
using System;
using System.Text;
using System.Reflection;
using DevExpress.ZenmeRix.MetaData.Internal;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	class DefaultGenericParamInfo : IDisplayableItem, IMetaDataScopeItem, ITypeInfo, IMetaDataInfo, IAssemblyItem, IModuleItem, IGenericsSupporter, IAttributeSupporter {
		MetaDataScope m_Scope;
		int m_Index;
		/// <summary>
		/// A null scope is rejected here because Assembly, Module and Scope dereference it without
		/// checks. The index is stored without validation, so any int, negative included, flows
		/// into Name and GenericParameterIndex.
		/// </summary>
		public DefaultGenericParamInfo(MetaDataScope scope, int index) {
			if(scope == null) {
				throw new ArgumentNullException("scope");
			}
			this.m_Scope = scope;
			m_Index = index;
		}
		#region IDisplayableItem Members
		/// <summary>
		/// Options are ignored and the text is always Name; index 3 appends "!3" to the builder.
		/// </summary>
		public void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append(Name);
		}
		public string GetDisplayText() {
			return GetDisplayText(DisplayTextOptions.None);
		}
		/// <summary>
		/// The builder is requested from MemoryHelper and released in finally, so it is handed back
		/// even if BuildDisplayText throws. The string is taken before release.
		/// </summary>
		public string GetDisplayText(DisplayTextOptions options) {
			StringBuilder b = MemoryHelper.RequestStringBuilder();
			try {
				BuildDisplayText(b, options);
				return b.ToString();
			}
			finally {
				MemoryHelper.ReleaseStringBuilder(b);
			}
		}
		#endregion
		#region IMetaDataInfo Members
		public IAssemblyInfo Assembly {
			get { return m_Scope.Assembly; }
		}
		public IModuleInfo Module {
			get { return m_Scope.Module; }
		}
		public IMetaDataScope Scope {
			get { return m_Scope; }
		}
		public string Name {
			// Built on each read from the index; index 0 gives "!0" and index 12 gives "!12".
			get { return "!" + m_Index.ToString(); }
		}
		#endregion
		#region IAttributeSupporter Members
		/// <summary>
		/// No attributes are ever reported, so IsDefined below answers false for any name, whatever
		/// the inherited flag.
		/// </summary>
		public ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			return MemoryHelper.EmptyCustomAttributeArray;
		}
		public bool IsDefined(string attribute, bool inherited) {
			return false;
		}
		#endregion
		#region IGenericsSupporter Members
		public ITypeInfo GenericDefinition { get { return null; } }
		public bool IsGeneric { get { return false; } }
		public bool IsGenericDefinition { get { return false; } }
		public bool HasGenericParameters { get { return false; } }
		public ITypeInfo[] GenericArguments { get { return MemoryHelper.EmptyTypeArray; } }
		public int GenericArgumentsCount {
			get { return 0; }
		}
		#endregion
		#region ITypeInfo Members
		/// <summary>
		/// There is nothing to load, so both forced-load calls do nothing and can be called in any
		/// order.
		/// </summary>
		public void LoadMethodsForced() {
		}
		public void LoadFieldsForced() {
		}
		/// <summary>
		/// Every Find and FindLast lookup returns null, whatever the predicate. The FindAll
		/// variants return MemoryHelper arrays instead of null.
		/// </summary>
		public IEventInfo FindEvent(EventPredicate predicate) {
			return null;
		}
		public IEventInfo[] FindAllEvents(EventPredicate predicate) {
			return MemoryHelper.EmptyEventArray;
		}
		public IEventInfo FindLastEvent(EventPredicate predicate) {
			return null;
		}
		public IFieldInfo FindField(FieldPredicate predicate) {
			return null;
		}
		public IFieldInfo[] FindAllFields(FieldPredicate predicate) {
			return MemoryHelper.EmptyFieldArray;
		}
		public IFieldInfo FindLastField(FieldPredicate predicate) {
			return null;
		}
		public IMethodInfo FindMethod(MethodPredicate predicate) {
			return null;
		}
		public IMethodInfo[] FindAllMethods(MethodPredicate predicate) {
			return MemoryHelper.EmptyMethodArray;
		}
		public IMethodInfo FindLastMethod(MethodPredicate predicate) {
			return null;
		}
		public IPropertyInfo FindProperty(PropertyPredicate predicate) {
			return null;
		}
		public IPropertyInfo[] FindAllProperties(PropertyPredicate predicate) {
			return MemoryHelper.EmptyPropertyArray;
		}
		public IPropertyInfo FindLastProperty(PropertyPredicate predicate) {
			return null;
		}
		public ITypeInfo[] GetInterfaces() {
			return MemoryHelper.EmptyTypeArray;
		}
		public bool IsSubclassOf(string typeName) {
			return false;
		}
		/// <summary>
		/// Returns the same instance, so resolving never moves to another type and never yields
		/// null.
		/// </summary>
		public ITypeInfo Resolve() {
			return this;
		}
		public CustomAttributeArgument[] GetStructLayoutArguments() {
			return null;
		}
		public bool HasStructLayoutAttribute { get { return false; } }
		/// <summary>
		/// Namespace and both full names are empty strings, so only Name distinguishes one
		/// parameter from another in text.
		/// </summary>
		public string Namespace { get { return string.Empty; } }
		public string FullName { get { return string.Empty; } }
		public string FullyQualifiedName { get { return string.Empty; } }
		public ITypeInfo BaseType { get { return null; } }
		public ITypeInfo[] Interfaces { get { return MemoryHelper.EmptyTypeArray; } }
		public bool IsNested { get { return false; } }
		public ITypeInfo ParentType { get { return null; } }
		public string NestedName { get { return string.Empty; } }
		/// <summary>
		/// Reported as not referenceable rather than with an access level.
		/// </summary>
		public Visibility Visibility { get { return Visibility.NotReferenceable; } }
		public bool IsArray { get { return false; } }
		public bool IsByRef { get { return false; } }
		public bool IsPointer { get { return false; } }
		public bool HasElementType { get { return false; } }
		public ITypeInfo ElementType { get { return null; } }
		public bool HasDependencyMembers { get { return false; } }
		public bool IsClass { get { return false; } }
		public bool IsDelegate { get { return false; } }
		public bool IsEnum { get { return false; } }
		public bool IsInterface { get { return false; } }
		public bool IsValueType { get { return false; } }
		public bool IsVBModule { get { return false; } }
		public bool IsAbstract { get { return false; } }
		public bool IsSealed { get { return false; } }
		public bool IsSerializable { get { return false; } }
		public bool IsImport { get { return false; } }
		public IFieldInfo[] Fields { get { return MemoryHelper.EmptyFieldArray; } }
		public IMethodInfo[] Methods { get { return MemoryHelper.EmptyMethodArray; } }
		public IPropertyInfo[] Properties { get { return MemoryHelper.EmptyPropertyArray; } }
		public IEventInfo[] Events { get { return MemoryHelper.EmptyEventArray; } }
		public bool IsGenericParameter { get { return false; } }
		/// <summary>
		/// Exposes the constructor's index unchanged, the same number that Name prints after the
		/// "!".
		/// </summary>
		public int GenericParameterIndex { get { return m_Index; } }
		public bool DeclaresExtensionMethods { get { return false; } }
		public bool IsUnresolved { get { return false; } }
		#endregion
	}
}
