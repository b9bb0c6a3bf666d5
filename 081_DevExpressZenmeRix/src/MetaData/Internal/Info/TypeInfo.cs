/*
 * Defines the abstract base for metadata type descriptions, adding token-based member lookup and
 * two static factories to the abstract ITypeInfo surface. Callers get instances through New, which
 * picks a concrete subclass from the table kind encoded in a metadata token. Type definitions are
 * built for the framework major version reported by ScopeManager. Type references reuse a TypeInfo
 * already attached to their row through ParentInfo, and type specs are always wrapped in a new
 * TypeSpecInfo. Member lookups by token scan the already loaded Fields, Methods, Properties or
 * Events arrays, and only properties and events fall back to the scope's row table on a miss.
 */
using System;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	#region TypeInfo
	internal abstract class TypeInfo: ModuleItem, ITypeInfo, IGenericResolver {
		#region ITypeInfo Members
		#region MetaDataInfo
		public abstract ICustomAttributeInfo[] GetCustomAttributes(bool inherited);
		public abstract bool IsDefined(string attribute, bool inherited);
		#endregion

		#region Generics
		public abstract ITypeInfo GenericDefinition { get; }
		public abstract bool IsGeneric { get; }
		public abstract bool IsGenericDefinition { get; }
		public abstract bool HasGenericParameters { get; }
		public abstract ITypeInfo[] GenericArguments { get; }
		public abstract int GenericArgumentsCount { get; }
		#endregion

		#region Events
		public abstract IEventInfo FindEvent(EventPredicate predicate);
		public abstract IEventInfo[] FindAllEvents(EventPredicate predicate);
		public abstract IEventInfo FindLastEvent(EventPredicate predicate);
		#endregion
		#region Fields
		public abstract IFieldInfo FindField(FieldPredicate predicate);
		public abstract IFieldInfo[] FindAllFields(FieldPredicate predicate);
		public abstract IFieldInfo FindLastField(FieldPredicate predicate);
		#endregion
		#region Methods
		public abstract IMethodInfo FindMethod(MethodPredicate predicate);
		public abstract IMethodInfo[] FindAllMethods(MethodPredicate predicate);
		public abstract IMethodInfo FindLastMethod(MethodPredicate predicate);
		#endregion
		#region Properties
		public abstract IPropertyInfo FindProperty(PropertyPredicate predicate);
		public abstract IPropertyInfo[] FindAllProperties(PropertyPredicate predicate);
		public abstract IPropertyInfo FindLastProperty(PropertyPredicate predicate);
		#endregion
		public abstract ITypeInfo[] GetInterfaces();
		public abstract bool IsSubclassOf(string typeName);
		public abstract CustomAttributeArgument[] GetStructLayoutArguments();

		public abstract string Namespace { get; }
		public abstract string FullName { get; }
		public abstract ITypeInfo BaseType { get; }
		public abstract ITypeInfo[] Interfaces { get; }
		public abstract string FullyQualifiedName { get; }
		public abstract bool IsNested { get; }
		public abstract ITypeInfo ParentType { get; }
		public abstract string NestedName { get; }
		public abstract Visibility Visibility { get; }
		public abstract bool IsArray { get; }
		public abstract bool IsByRef { get; }
		public abstract bool IsPointer { get; }
		public abstract bool HasElementType { get; }
		public abstract ITypeInfo ElementType { get; }
		public abstract bool IsClass { get; }
		public abstract bool IsDelegate { get; }
		public abstract bool IsEnum { get; }
		public abstract bool IsInterface { get; }
		public abstract bool IsValueType { get; }
		public abstract bool IsVBModule { get; }
		public abstract bool IsAbstract { get; }
		public abstract bool IsSealed { get; }
		public abstract bool IsSerializable { get; }
		public abstract bool IsImport { get; }
		public abstract IFieldInfo[] Fields { get; }
		public abstract void LoadMethodsForced();
		public abstract void LoadFieldsForced();
		public abstract IMethodInfo[] Methods { get; }
		public abstract IPropertyInfo[] Properties { get; }
		public abstract IEventInfo[] Events { get; }
		public abstract bool IsGenericParameter { get; }
		public abstract int GenericParameterIndex { get; }

		public abstract ITypeInfo GetGenericParameter(int index);

		public abstract bool DeclaresExtensionMethods { get; }
		public abstract bool IsUnresolved { get; }
		public abstract bool HasStructLayoutAttribute { get; }
		#endregion

		#region Constructors
		protected TypeInfo() {
		}

		public TypeInfo(MetaDataScope scope, uint token, ModuleInfo module) : base(scope, token, module) {
		}
		public TypeInfo(MetaDataScope scope, MetaDataTableRow row, ModuleInfo module) : base(scope, row, module) {
		}
		#endregion

		#region Methods
		/// <summary>
		/// Linear scan of Fields by token, returning null when nothing matches; there is no scope
		/// fallback here. The foreach casts every element to FieldInfo, so an element of another
		/// type would throw InvalidCastException.
		/// </summary>
		internal FieldInfo GetField(uint token) {
			foreach(FieldInfo field in Fields)
				if(field.Token == token) return field;
			return null;
		}
		/// <summary>
		/// Same scan as GetField over Methods, again returning null on a miss.
		/// </summary>
		internal MethodInfo GetMethod(uint token) {
			foreach(MethodInfo method in Methods)
				if(method.Token == token) return method;
			return null;
		}
		/// <summary>
		/// After a missed scan there are three outcomes. With no row for the token, a PropertyInfo
		/// is built from the bare token. If the row already carries a ParentInfo, that object is
		/// returned, and it becomes null if it is not a PropertyInfo. Otherwise a new PropertyInfo
		/// wraps the row with this type as its owner.
		/// </summary>
		internal PropertyInfo GetProperty(uint token) {
			foreach(PropertyInfo property in Properties)
				if(property.Token == token) return property;
			MetaDataTableRow row = Scope.GetRowByTokenForced(token);
			if(row == null)
				return new PropertyInfo(Scope, token, this);
			if(row.ParentInfo != null)
				return row.ParentInfo as PropertyInfo;
			return new PropertyInfo(Scope, row, this);
		}
		/// <summary>
		/// Mirrors GetProperty for events: scan Events, then fall back to the scope row, any
		/// existing ParentInfo, or a new EventInfo.
		/// </summary>
		internal EventInfo GetEvent(uint token) {
			foreach(EventInfo event1 in Events)
				if(event1.Token == token) return event1;
			MetaDataTableRow row = Scope.GetRowByTokenForced(token);
			if(row == null)
				return new EventInfo(Scope, token, this);
			if(row.ParentInfo != null)
				return row.ParentInfo as EventInfo;
			return new EventInfo(Scope, row, this);
		}
		#endregion

		#region Static
		public static TypeInfo New(MetaDataScope scope, uint token, ModuleInfo module) {
			// A nil token carries a table kind but no row, so it is rejected before dispatch.
			if(Interop.MetaDataToken.IsNilToken(token))
				throw new ArgumentException("Argument cannot be a nil token.", "token");
			// Per ECMA-335 the top byte of a token names the table. For example, 0x02000005 is row
			// 5 of TypeDef, and 0x01000003 is row 3 of TypeRef.
			switch(Interop.MetaDataToken.TypeFromToken(token)) {
				case Interop.MetaDataToken.mdtTypeDef:
					// Major version 1 selects TypeDefInfo1. Version 2, and any other value such as
					// 4, falls to the default and gets TypeDefInfo2.
					switch(ScopeManager.FrameworkVersion.Major) {
						case 1:
							return new TypeDefInfo1(scope, token, module);
						case 2:
						default:
							return new TypeDefInfo2(scope, token, module);
					}
				case Interop.MetaDataToken.mdtTypeRef:
					{
						MetaDataTableRow typeRefRow = scope.FindRowByToken(token);
						// resolve type
						TypeInfo baseTypeInfo = typeRefRow.ParentInfo as TypeInfo;
						if(baseTypeInfo != null)
							return baseTypeInfo;
						return new TypeRefInfo(scope, typeRefRow, module);
					}
				case Interop.MetaDataToken.mdtTypeSpec:
					return new TypeSpecInfo(scope, token, module);
				default:
					// Any other table kind ends here; a field token such as 0x04000001 is reported
					// as "0x04000001".
					throw new MetaDataException("0x{0} is not a mdtTypeDef, mdtTypeRef or mdtTypeSpec token.", token.ToString("x8"));
			}
		}
		public static TypeInfo New(MetaDataScope scope, MetaDataTableRow row, ModuleInfo module) {
			// The token comes from the row, so unlike the token overload there is no nil check.
			// Only a null row is rejected.
			if(row == null) throw new ArgumentException("Argument cannot be a null.", "row");
			switch(Interop.MetaDataToken.TypeFromToken(row.Token)) {
				case Interop.MetaDataToken.mdtTypeDef:
					switch(ScopeManager.FrameworkVersion.Major) {
						case 1:
							return new TypeDefInfo1(scope, row, module);
						case 2:
						default:
							return new TypeDefInfo2(scope, row, module);
					}
				case Interop.MetaDataToken.mdtTypeRef:
					// resolve type
					TypeInfo baseTypeInfo = row.ParentInfo as TypeInfo;
					if(baseTypeInfo != null)
						return baseTypeInfo;
					return new TypeRefInfo(scope, row, module);
				case Interop.MetaDataToken.mdtTypeSpec:
					return new TypeSpecInfo(scope, row, module);
				default:
					throw new MetaDataException("0x{0} is not a mdtTypeDef, mdtTypeRef or mdtTypeSpec token.", row.Token.ToString("x8"));
			}
		}
		#endregion

		/// <summary>
		/// The base returns this instance unchanged; subclasses can override it to return a
		/// different ITypeInfo.
		/// </summary>
		public virtual ITypeInfo Resolve() {
			return this;
		}
		/// <summary>
		/// Defaults to false for every subclass that does not override it.
		/// </summary>
		public virtual bool HasDependencyMembers {
			get { return false; }
		}
	}
	#endregion
}
