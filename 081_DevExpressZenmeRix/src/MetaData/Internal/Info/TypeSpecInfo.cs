/*
 * Stands for a TypeSpec row, whose blob holds a type signature such as a generic instantiation,
 * array or pointer. The blob is parsed only on the first read of Signature, and almost every query
 * forwards to the parsed TypeElement. Owners set from outside through SetOwner and SetMethodOwner
 * are asked for generic parameters before the signature itself is. BaseType and Interfaces are
 * cached after the first non-null read, and custom attributes are always an empty array.
 */
using System.Text;

using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	internal class TypeSpecInfo : TypeInfo {
		#region Variables
		private MetaDataTypeSpecRow m_Row;
		/// <summary>
		/// Null until Signature is first read. It stays null if parsing throws, so the next read
		/// parses again.
		/// </summary>
		private TypeElement m_Signature;
		/// <summary>
		/// Enclosing type and method, checked in that order by GetGenericParameter before falling
		/// back to the signature.
		/// </summary>
		private TypeInfo m_Owner;
		private IMethodInfo m_MethodOwner;
		/// <summary>
		/// Caches for BaseType and Interfaces; a null answer from the signature is not cached and
		/// is asked for again.
		/// </summary>
		private ITypeInfo m_BaseType;
		private ITypeInfo[] m_Interfaces;
		#endregion
		#region Constructors
		public TypeSpecInfo(MetaDataScope scope, uint token, ModuleInfo module) : base(scope, token, module) {
			// The row is looked up through the base Token property, which the base constructor
			// sets from the token argument.
			m_Row = (MetaDataTypeSpecRow)Scope.FindRowByToken(Token);
		}
		public TypeSpecInfo(MetaDataScope scope, MetaDataTableRow row, ModuleInfo module) : base(scope, row, module) {
			m_Row = (MetaDataTypeSpecRow)row;
		}
		#endregion
		#region Implementation
		#region Private
		/// <summary>
		/// The parser is taken from a pool and must be released after use. If ReadTypeSpec throws,
		/// the parser is still returned.
		/// </summary>
		void LoadSignature() {
			var parser = SignatureParser.New(m_Row.Blob);
			try {
				m_Signature = parser.ReadTypeSpec(this);
			} finally {
				SignatureParser.Release(parser);
			}
		}
		internal void SetOwner(TypeInfo owner) { m_Owner = owner; }
		/// <summary>
		/// Reads the field rather than Signature, so measuring memory never triggers a parse; an
		/// unparsed signature adds nothing.
		/// </summary>
		internal override int GetTotalMemory() {
			var result = base.GetTotalMemory();
			if (m_Signature != null) result += m_Signature.GetTotalMemory();
			return result;
		}
		internal void SetMethodOwner(IMethodInfo methodOwner) { m_MethodOwner = methodOwner; }
		#endregion
		internal TypeInfo Owner { get { return m_Owner; } }
		internal IMethodInfo MethodOwner { get { return m_MethodOwner; } }
		/// <summary>
		/// Every forwarding member below goes through this getter, so the first of them to run pays
		/// for the parse.
		/// </summary>
		internal TypeElement Signature {
			get {
				if(m_Signature == null) LoadSignature();
				return m_Signature;
			}
		}
		/// <summary>
		/// The cast throws InvalidCastException if the parsed element does not implement
		/// IDisplayableItem.
		/// </summary>
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			((IDisplayableItem)Signature).BuildDisplayText(builder, options);
		}
		#region Finds
		/// <summary>
		/// Member searches go straight to the parsed element, with no null checks and no caching.
		/// </summary>
		public override IEventInfo FindEvent(EventPredicate predicate) { return Signature.FindEvent(predicate); }
		public override IEventInfo[] FindAllEvents(EventPredicate predicate) { return Signature.FindAllEvents(predicate); }
		public override IEventInfo FindLastEvent(EventPredicate predicate) { return Signature.FindLastEvent(predicate); }
		public override IFieldInfo FindField(FieldPredicate predicate) { return Signature.FindField(predicate); }
		public override IFieldInfo[] FindAllFields(FieldPredicate predicate) { return Signature.FindAllFields(predicate); }
		public override IFieldInfo FindLastField(FieldPredicate predicate) { return Signature.FindLastField(predicate); }
		public override IMethodInfo FindMethod(MethodPredicate predicate) { return Signature.FindMethod(predicate); }
		public override IMethodInfo[] FindAllMethods(MethodPredicate predicate) { return Signature.FindAllMethods(predicate); }
		public override IMethodInfo FindLastMethod(MethodPredicate predicate) { return Signature.FindLastMethod(predicate); }
		public override IPropertyInfo FindProperty(PropertyPredicate predicate) { return Signature.FindProperty(predicate); }
		public override IPropertyInfo[] FindAllProperties(PropertyPredicate predicate) { return Signature.FindAllProperties(predicate); }
		public override IPropertyInfo FindLastProperty(PropertyPredicate predicate) { return Signature.FindLastProperty(predicate); }
		#endregion
		/// <summary>
		/// Returns a shared empty array rather than null, unlike TypeRefInfo, which returns null
		/// when resolution fails.
		/// </summary>
		public override ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			return MemoryHelper.EmptyCustomAttributeArray;
		}
		/// <summary>
		/// Takes the first resolver found among the owning type, the owning method and the
		/// signature; returns null if none of them implements IGenericResolver.
		/// </summary>
		public override ITypeInfo GetGenericParameter(int index) {
			IGenericResolver owner = this.Owner;
			if (owner == null) owner = this.MethodOwner as IGenericResolver;
			if (owner == null) owner = this.Signature as IGenericResolver;
			if (owner == null) return null;
			return owner.GetGenericParameter(index);
		}
		public override ITypeInfo[] GetInterfaces() { return Signature.GetInterfaces(); }
		public override bool IsDefined(string attribute, bool inherited) { return Signature.IsDefined(attribute, inherited); }
		public override bool IsSubclassOf(string typeName) { return Signature.IsSubclassOf(typeName); }
		/// <summary>
		/// Resolution is left entirely to the parsed signature.
		/// </summary>
		public override ITypeInfo Resolve() { return Signature.Resolve(); }
		public override CustomAttributeArgument[] GetStructLayoutArguments() { return null; }
		public override bool HasStructLayoutAttribute { get { return false; } }
		public override ITypeInfo GenericDefinition { get { return Signature.GenericDefinition; } }
		public override bool IsGeneric { get { return Signature.IsGeneric; } }
		public override bool IsGenericDefinition { get { return Signature.IsGenericDefinition; } }
		public override bool HasGenericParameters { get { return Signature.HasGenericParameters; } }
		public override ITypeInfo[] GenericArguments { get { return Signature.GenericArguments; } }
		public override int GenericArgumentsCount { get { return Signature.GenericArgumentsCount; } }
		public override string Name { get { return Signature.Name; } }
		public override string Namespace { get { return Signature.Namespace; } }
		public override string FullName { get { return Signature.FullName; } }
		public override string FullyQualifiedName { get { return Signature.FullyQualifiedName; } }
		/// <summary>
		/// The first non-null base type is kept for later reads.
		/// </summary>
		public override ITypeInfo BaseType {
			get {
				if (m_BaseType == null) m_BaseType = Signature.BaseType;
				return m_BaseType;
			}
		}
		public override ITypeInfo[] Interfaces {
			get {
				if (m_Interfaces == null) m_Interfaces = Signature.Interfaces;
				return m_Interfaces;
			}
		}
		public override bool IsNested { get { return Signature.IsNested; } }
		public override ITypeInfo ParentType { get { return Signature.ParentType; } }
		public override string NestedName { get { return Signature.NestedName; } }
		public override Visibility Visibility { get { return Signature.Visibility; } }
		/// <summary>
		/// The element-type questions are answered by the signature, so a TypeSpec can be an array,
		/// by-ref or pointer type.
		/// </summary>
		public override bool IsArray { get { return Signature.IsArray; } }
		public override bool IsByRef { get { return Signature.IsByRef; } }
		public override bool IsPointer { get { return Signature.IsPointer; } }
		public override bool HasElementType { get { return Signature.HasElementType; } }
		public override ITypeInfo ElementType { get { return Signature.ElementType; } }
		public override bool IsClass { get { return Signature.IsClass; } }
		public override bool IsDelegate { get { return Signature.IsDelegate; } }
		public override bool IsEnum { get { return Signature.IsEnum; } }
		public override bool IsInterface { get { return Signature.IsInterface; } }
		public override bool IsValueType { get { return Signature.IsValueType; } }
		public override bool IsVBModule { get { return Signature.IsVBModule; } }
		public override bool IsAbstract { get { return Signature.IsAbstract; } }
		public override bool IsSealed { get { return Signature.IsSealed; } }
		public override bool IsSerializable { get { return Signature.IsSerializable; } }
		public override bool IsImport { get { return Signature.IsImport; } }
		public override IFieldInfo[] Fields { get { return Signature.Fields; } }
		public override void LoadMethodsForced() { Signature.LoadMethodsForced(); }
		public override void LoadFieldsForced() { Signature.LoadFieldsForced(); }
		public override IMethodInfo[] Methods { get { return Signature.Methods; } }
		public override IPropertyInfo[] Properties { get { return Signature.Properties; } }
		public override IEventInfo[] Events { get { return Signature.Events; } }
		public override bool IsGenericParameter { get { return Signature.IsGenericParameter; } }
		public override int GenericParameterIndex { get { return Signature.GenericParameterIndex; } }
		public override bool DeclaresExtensionMethods { get { return Signature.DeclaresExtensionMethods; } }
		/// <summary>
		/// Resolution state also comes from the signature, so a TypeSpec is unresolved when its
		/// parsed element is.
		/// </summary>
		public override bool IsUnresolved { get { return Signature.IsUnresolved; } }
		#endregion
	}
}
