/*
 * Presents a generic parameter row through the TypeInfo interface. The parameter has no members,
 * base type, interfaces or attributes of its own, so the ITypeInfo queries answer null, false or
 * shared empty arrays. What it does carry is read from the row: the name, the position, the
 * variance flags, the owner and the constraint types. The owner is a type or method definition
 * found on first use, and the constraints are built once into an array.
 */
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using System;
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	internal class GenericParamInfo : TypeInfo, IGenericParamInfo {

		#region members
		MetaDataGenericParamRow m_Row;
		IMetaDataInfo m_Owner;
		ITypeInfo[] m_GenericParamConstraints;
		#endregion

		#region ctor
		public GenericParamInfo(MetaDataScope scope, uint token, ModuleInfo module) : base(scope, token, module) {
			m_Row = (MetaDataGenericParamRow)Scope.FindRowByToken(Token);
		}
		#endregion

		#region methods
		/// <summary>
		/// The owner token's table picks the lookup. A TypeDef owner is the type itself; a
		/// MethodDef owner is found on its declaring type through the method row's Parent. Any
		/// other token kind, or a method row that is not found, leaves the owner null, and the
		/// Owner getter then repeats this work on every read.
		/// </summary>
		void LoadOwner() {
			uint owner = m_Row.Owner;
			uint type = MetaDataToken.TypeFromToken(owner);
			switch (type) {
				case MetaDataToken.mdtTypeDef:
					m_Owner = Module.GetType(owner);
					break;
				case MetaDataToken.mdtMethodDef:
					MetaDataMethodDefRow methodDefRow = Scope.FindRowByToken(owner) as MetaDataMethodDefRow;
					if (methodDefRow != null) {
						uint typeDef = methodDefRow.Parent;
						TypeInfo parent = Module.GetType(typeDef);
						m_Owner = parent.GetMethod(owner);
					}
					break;
			}
		}
		/// <summary>
		/// An empty array, not null, marks the no-constraint case so the getter does not reload.
		/// Otherwise the array has one slot per constraint token, in token order.
		/// </summary>
		void LoadGenericParamConstraints() {
			uint[] constraintTokens = m_Row.GenericParamConstraints;
			if (constraintTokens == null || constraintTokens.Length == 0) {
				this.m_GenericParamConstraints = new ITypeInfo[0];
				return;
			}
			this.m_GenericParamConstraints = new ITypeInfo[constraintTokens.Length];
			for (int i = 0; i < constraintTokens.Length; i++) {
				uint constraintToken = constraintTokens[i];
				MetaDataGenericParamConstraintRow row = (MetaDataGenericParamConstraintRow)Scope.FindRowByToken(constraintToken);
				// Slots whose constraint row is missing, or whose constraint is neither a TypeDef
				// nor a TypeRef, stay null, keeping indexes aligned with the token list.
				if (row != null) {
					ITypeInfo constraint = null;
					uint constraintType = row.Constraint;
					uint constraintTypeToken = MetaDataToken.TypeFromToken(constraintType);
					// TypeRef and TypeDef constraints both go through Module.GetType, which is
					// given either kind of token here.
					switch (constraintTypeToken) {
						case MetaDataToken.mdtTypeRef:
						case MetaDataToken.mdtTypeDef:
							constraint = Module.GetType(constraintType);
							break;
					}
					this.m_GenericParamConstraints[i] = constraint;
				}
			}
		}
		#endregion

		#region properties
		internal IMetaDataInfo Owner {
			get {
				if (m_Owner == null)
					LoadOwner();
				return m_Owner;
			}
		}
		#endregion

		#region IDisplayableItem Members
		/// <summary>
		/// With UseGenericParameterNames, the source name such as T is written. Otherwise the ILAsm
		/// positional form is used: a type's parameter at index 0 becomes !0 and a method's
		/// parameter at index 1 becomes !!1, and an owner of any other token kind writes nothing.
		/// Since BaseInfo.ToString passes that option, ToString shows the name, while
		/// GetDisplayText() with no options shows the positional form.
		/// </summary>
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			if ((options & DisplayTextOptions.UseGenericParameterNames) == DisplayTextOptions.UseGenericParameterNames)
				builder.Append(m_Row.Name);
			else {
				uint ownerToken = MetaDataToken.TypeFromToken(m_Row.Owner);
				switch (ownerToken) {
					case MetaDataToken.mdtTypeDef:
						builder.Append('!');
						builder.Append(m_Row.Index);
						break;
					case MetaDataToken.mdtMethodDef:
						builder.Append("!!");
						builder.Append(m_Row.Index);
						break;
				}
			}
		}
		#endregion

		#region ITypeInfo methods
		/// <summary>
		/// A generic parameter is modelled with no members. Every event, field, method and property
		/// search finds nothing: single-result searches return null and FindAll returns the shared
		/// empty arrays from MemoryHelper.
		/// </summary>
		public override IEventInfo FindEvent(EventPredicate predicate) {
			return null;
		}

		public override IEventInfo[] FindAllEvents(EventPredicate predicate) {
			return MemoryHelper.EmptyEventArray;
		}

		public override IEventInfo FindLastEvent(EventPredicate predicate) {
			return null;
		}

		public override IFieldInfo FindField(FieldPredicate predicate) {
			return null;
		}

		public override IFieldInfo[] FindAllFields(FieldPredicate predicate) {
			return MemoryHelper.EmptyFieldArray;
		}

		public override IFieldInfo FindLastField(FieldPredicate predicate) {
			return null;
		}

		public override IMethodInfo FindMethod(MethodPredicate predicate) {
			return null;
		}

		public override IMethodInfo[] FindAllMethods(MethodPredicate predicate) {
			return MemoryHelper.EmptyMethodArray;
		}

		public override IMethodInfo FindLastMethod(MethodPredicate predicate) {
			return null;
		}

		public override IPropertyInfo FindProperty(PropertyPredicate predicate) {
			return null;
		}

		public override IPropertyInfo[] FindAllProperties(PropertyPredicate predicate) {
			return MemoryHelper.EmptyPropertyArray;
		}

		public override IPropertyInfo FindLastProperty(PropertyPredicate predicate) {
			return null;
		}

		/// <summary>
		/// The attribute list is always empty here, and IsDefined is false whatever the name.
		/// </summary>
		public override ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			return MemoryHelper.EmptyCustomAttributeArray;
		}

		public override bool IsDefined(string attribute, bool inherited) {
			return false;
		}

		/// <summary>
		/// The parameter has no generic parameters of its own, so any index gives null.
		/// </summary>
		public override ITypeInfo GetGenericParameter(int index) {
			return null;
		}

		public override ITypeInfo[] GetInterfaces() {
			return MemoryHelper.EmptyTypeArray;
		}

		public override bool IsSubclassOf(string typeName) {
			return false;
		}
		/// <summary>
		/// Returns null here rather than an empty array; HasStructLayoutAttribute is false as well.
		/// </summary>
		public override CustomAttributeArgument[] GetStructLayoutArguments() {
			return null;
		}
		#endregion

		#region properties
		/// <summary>
		/// The parameter reports IsGenericParameter and HasGenericParameters as true, while
		/// IsGeneric, IsGenericDefinition and the empty generic argument list say it is not a
		/// generic type itself.
		/// </summary>
		public override ITypeInfo GenericDefinition { get { return null; } }
		public override bool IsGeneric { get { return false; } }
		public override bool IsGenericDefinition { get { return false; } }
		public override bool HasGenericParameters { get { return true; } }
		public override ITypeInfo[] GenericArguments { get { return MemoryHelper.EmptyTypeArray; } }
		public override int GenericArgumentsCount { get { return 0; } }
		public override string Name { get { return m_Row.Name; } }
		/// <summary>
		/// Namespace and FullName are empty, while FullyQualifiedName falls back to the bare name,
		/// so a parameter named T shows T there and nothing in FullName.
		/// </summary>
		public override string Namespace { get { return string.Empty; } }
		public override string FullName { get { return string.Empty; } }
		public override string FullyQualifiedName { get { return m_Row.Name; } }
		public override ITypeInfo BaseType { get { return null; } }
		public override ITypeInfo[] Interfaces { get { return MemoryHelper.EmptyTypeArray; } }
		public override bool IsNested { get { return false; } }
		public override ITypeInfo ParentType { get { return null; } }
		public override string NestedName { get { return string.Empty; } }
		public override Visibility Visibility { get { return Visibility.NotReferenceable; } }
		public override bool IsArray { get { return false; } }
		public override bool IsByRef { get { return false; } }
		public override bool IsPointer { get { return false; } }
		public override bool HasElementType { get { return false; } }
		public override ITypeInfo ElementType { get { return null; } }
		public override bool IsClass { get { return false; } }
		public override bool IsDelegate { get { return false; } }
		public override bool IsEnum { get { return false; } }
		public override bool IsInterface { get { return false; } }
		public override bool IsValueType { get { return false; } }
		public override bool IsVBModule { get { return false; } }
		public override bool IsAbstract { get { return false; } }
		public override bool IsSealed { get { return false; } }
		public override bool IsSerializable { get { return false; } }
		public override bool IsImport { get { return false; } }
		public override IFieldInfo[] Fields { get { return MemoryHelper.EmptyFieldArray; } }
		/// <summary>
		/// Both forced loads do nothing, as there are no members to load.
		/// </summary>
		public override void LoadMethodsForced() { }
		public override void LoadFieldsForced() { }
		public override IMethodInfo[] Methods { get { return MemoryHelper.EmptyMethodArray; } }
		public override IPropertyInfo[] Properties { get { return MemoryHelper.EmptyPropertyArray; } }
		public override IEventInfo[] Events { get { return MemoryHelper.EmptyEventArray; } }
		public override bool IsGenericParameter { get { return true; } }
		/// <summary>
		/// The row's unsigned position cast to int; it is 0 for the first parameter of its owner.
		/// </summary>
		public override int GenericParameterIndex { get { return (int)m_Row.Index; } }
		public override bool DeclaresExtensionMethods { get { return false; } }
		#endregion

		#region IGenericParamInfo Members
		/// <summary>
		/// The variance bits of the row's flags; the constraint bits beside them are left out.
		/// </summary>
		public TypeParameterDirection TypeParameterDirection { get { return (TypeParameterDirection)(m_Row.Flags & 0x0003); } }
		/// <summary>
		/// Cached after the first read, since the loader always leaves a non-null array.
		/// </summary>
		public ITypeInfo[] GenericParamConstraints {
			get {
				if (m_GenericParamConstraints == null)
					LoadGenericParamConstraints();
				return m_GenericParamConstraints;
			}
		}
		#endregion

		public override bool IsUnresolved { get { return false; } }
		public override bool HasStructLayoutAttribute { get { return false; } }
	}
}
