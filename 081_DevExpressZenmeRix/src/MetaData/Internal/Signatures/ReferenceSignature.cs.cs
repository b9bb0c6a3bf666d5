/*
 * Builds the type-shaped signature elements. TypeElement implements ITypeInfo with empty, false or
 * null defaults, predicate searches and clone helpers, and derived kinds override only what they
 * describe. TypeInfoProxyElement gets a real type once through GetRealType and forwards most
 * members to it, with fallbacks when that type is null. TypeWithMods parses custom modifiers and
 * an inner type, then reports that inner type as its base and element type. ValueTypeElement finds
 * its real type from a metadata token read while parsing, and VoidElement finds it in the scope's
 * void type.
 */
using System;
using DevExpress.ZenmeRix.MetaData.Internal.Info;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	/// <summary>
	/// Every ITypeInfo member here is virtual with a neutral default, so a bare element behaves as
	/// an unnamed type with no members.
	/// </summary>
	abstract class TypeElement : SignatureElement, ITypeInfo {
		public TypeElement(IMetaDataScopeItem owner, SignatureParser parser) : base (owner, parser) {
		}
#region postparse
		protected TypeElement() {
		}
		/// <summary>
		/// Forced loading of the described type's members; proxies and modifier wrappers pass the
		/// call on to the type they stand for.
		/// </summary>
		public abstract void LoadMethodsForced();
		public abstract void LoadFieldsForced();
#endregion
		/// <summary>
		/// With QualifyNames the assembly's display text comes first in square brackets, as in
		/// "[asm]Name". FullNames then picks FullName over Name. Each flag is tested by full-mask
		/// equality, so the two work independently.
		/// </summary>
		protected override void BuildDisplayText(System.Text.StringBuilder builder, DisplayTextOptions options) {
			if((options & DisplayTextOptions.QualifyNames) == DisplayTextOptions.QualifyNames) {
				builder.Append('[');
				((IDisplayableItem)Assembly).BuildDisplayText(builder, options);
				builder.Append(']');
			}
			if((options & DisplayTextOptions.FullNames) == DisplayTextOptions.FullNames) {
				builder.Append(this.FullName);
			} else {
				builder.Append(this.Name);
			}
		}
#region clone (for tscripts)
		/// <summary>
		/// Builds new TypeInfo objects from each interface's scope, token and module instead of
		/// reusing the originals. Every entry must be an Info.TypeInfo or the cast throws, and no
		/// interfaces give an empty array.
		/// </summary>
		internal Info.TypeInfo[] CloneInterfaces(Info.TypeInfo owner) {
			ITypeInfo[] si = Interfaces;
			int n = si.Length;
			Info.TypeInfo[] d = new DevExpress.ZenmeRix.MetaData.Internal.Info.TypeInfo[n];
			for(int i = 0; i < n; i++) {
				Info.TypeInfo si_i = (Info.TypeInfo)si[i];
				d[i] = Info.TypeInfo.New(si_i.Scope, si_i.Token, si_i.Module);
				// Only TypeSpecInfo results get the new owner; other kinds stay as New created
				// them.
				if(d[i] is TypeSpecInfo)
					((TypeSpecInfo)d[i]).SetOwner(owner);
			}
			return d;
		}
		/// <summary>
		/// Rebuilds the single base type the same way. BaseType must be a non-null Info.TypeInfo,
		/// and the default null here would throw.
		/// </summary>
		internal Info.TypeInfo CloneBaseType(Info.TypeInfo owner) {
			Info.TypeInfo b = (Info.TypeInfo)BaseType;
			Info.TypeInfo type = Info.TypeInfo.New(b.Scope, b.Token, b.Module);
			if(type is TypeSpecInfo)
				((TypeSpecInfo)type).SetOwner(owner);
			return type;
		}
		/// <summary>
		/// Each field is cloned with the new declaring type passed to Clone, keeping the order of
		/// Fields.
		/// </summary>
		internal Info.FieldInfo[] CloneFields(Info.TypeInfo type) {
			IFieldInfo[] fields = this.Fields;
			int n = fields.Length;
			Info.FieldInfo[] d = new Info.FieldInfo[n];
			for(int i = 0; i < n; i++) {
				d[i] = (Info.FieldInfo)((Info.FieldInfo)fields[i]).Clone(type);
			}
			return d;
		}
		/// <summary>
		/// Method counterpart of CloneFields, in the order of Methods.
		/// </summary>
		internal Info.MethodInfo[] CloneMethods(Info.TypeInfo type) {
			IMethodInfo[] methods = Methods;
			int n = methods.Length;
			Info.MethodInfo[] d = new Info.MethodInfo[n];
			for(int i = 0; i < n; i++) {
				d[i] = (Info.MethodInfo)((Info.MethodInfo)methods[i]).Clone(type);
			}
			return d;
		}
		/// <summary>
		/// Property counterpart of CloneFields.
		/// </summary>
		internal Info.PropertyInfo[] CloneProperties(Info.TypeInfo type) {
			IPropertyInfo[] props = this.Properties;
			int n = props.Length;
			Info.PropertyInfo[] d = new Info.PropertyInfo[n];
			for(int i = 0; i < n; i++) {
				d[i] = (Info.PropertyInfo)((Info.PropertyInfo)props[i]).Clone(type);
			}
			return d;
		}
		/// <summary>
		/// Event counterpart of CloneFields.
		/// </summary>
		internal Info.EventInfo[] CloneEvents(Info.TypeInfo type) {
			IEventInfo[] evs = this.Events;
			int n = evs.Length;
			Info.EventInfo[] d = new Info.EventInfo[n];
			for(int i = 0; i < n; i++) {
				d[i] = (Info.EventInfo)((Info.EventInfo)evs[i]).Clone(type);
			}
			return d;
		}
#endregion
#region ITypeInfo Members
		/// <summary>
		/// Assembly and module come from the scope the element was parsed in; proxies override them
		/// to take the real type's instead.
		/// </summary>
		public virtual IAssemblyInfo Assembly { get { return base.Scope.Assembly; } }
		public virtual IModuleInfo Module { get { return base.Scope.Module; } }
		/// <summary>
		/// By default there are no attributes and none are defined; the proxy forwards both calls.
		/// </summary>
		public virtual ICustomAttributeInfo[] GetCustomAttributes(bool inherited) { return MemoryHelper.EmptyCustomAttributeArray; }
		public virtual bool IsDefined(string attribute, bool inherited) { return false; }
		public virtual bool HasDependencyMembers { get { return false; } }
		/// <summary>
		/// A plain element resolves to itself; proxies return their real type's Resolve instead.
		/// </summary>
		public virtual ITypeInfo Resolve() { return this; }
		/// <summary>
		/// Linear search from the first event that skips null entries. The first match wins, and
		/// the result is null when nothing matches or Events is empty.
		/// </summary>
		public virtual IEventInfo FindEvent(EventPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");
			IEventInfo[] events = this.Events;
			for(int i = 0; i < events.Length; i++) {
				IEventInfo mi = events[i];
				if(mi == null)
					continue;
				if(predicate(events[i]))
					return events[i];
			}
			return null;
		}
		public virtual IEventInfo[] FindAllEvents(EventPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");
			// The list is borrowed from MemoryHelper. The finally block returns it even if the
			// predicate throws, and ToArray copies the matches out first, so the result does not
			// share the pooled list.
			System.Collections.ArrayList list = MemoryHelper.RequestArrayList();
			try {
				foreach(IEventInfo ev in this.Events) {
					if(ev == null)
						continue;
					if(predicate(ev))
						list.Add(ev);
				}
				return (IEventInfo[])list.ToArray(typeof(IEventInfo));
			} finally {
				MemoryHelper.ReleaseArrayList(list);
			}
		}
		/// <summary>
		/// Same as FindEvent but scans from the end, so with events [a, b] both matching it returns
		/// b.
		/// </summary>
		public virtual IEventInfo FindLastEvent(EventPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");
			IEventInfo[] events = this.Events;
			for(int i = events.Length - 1; i >= 0; i--) {
				IEventInfo mi = events[i];
				if(mi == null)
					continue;
				if(predicate(events[i]))
					return events[i];
			}
			return null;
		}
		/// <summary>
		/// Field counterpart of FindEvent: forward scan, null entries skipped, first match or null.
		/// </summary>
		public virtual IFieldInfo FindField(FieldPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");
			IFieldInfo[] fields = this.Fields;
			for(int i = 0; i < fields.Length; i++) {
				IFieldInfo mi = fields[i];
				if(mi == null)
					continue;
				if(predicate(fields[i]))
					return fields[i];
			}
			return null;
		}
		/// <summary>
		/// Collects the matching non-null fields through the same borrow-and-release pattern as
		/// FindAllEvents.
		/// </summary>
		public virtual IFieldInfo[] FindAllFields(FieldPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");
			System.Collections.ArrayList list = MemoryHelper.RequestArrayList();
			try {
				foreach(IFieldInfo ev in this.Fields) {
					if(ev == null)
						continue;
					if(predicate(ev))
						list.Add(ev);
				}
				return (IFieldInfo[])list.ToArray(typeof(IFieldInfo));
			} finally {
				MemoryHelper.ReleaseArrayList(list);
			}
		}
		/// <summary>
		/// Backward field scan; the last matching non-null field wins.
		/// </summary>
		public virtual IFieldInfo FindLastField(FieldPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");
			IFieldInfo[] fields = this.Fields;
			for(int i = fields.Length - 1; i >= 0; i--) {
				IFieldInfo mi = fields[i];
				if(mi == null)
					continue;
				if(predicate(fields[i]))
					return fields[i];
			}
			return null;
		}
		/// <summary>
		/// Method entries go to the predicate as they are, with no null filtering, so the predicate
		/// sees every slot.
		/// </summary>
		public virtual IMethodInfo FindMethod(MethodPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");
			// The local shadows the property, so Methods is read once rather than on each
			// iteration.
			IMethodInfo[] Methods = this.Methods;
			for(int i = 0; i < Methods.Length; i++) {
				if(predicate(Methods[i]))
					return Methods[i];
			}
			return null;
		}
		/// <summary>
		/// Collects every method the predicate accepts, in order, and returns the pooled list to
		/// MemoryHelper in finally.
		/// </summary>
		public virtual IMethodInfo[] FindAllMethods(MethodPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");
			System.Collections.ArrayList list = MemoryHelper.RequestArrayList();
			try {
				foreach(IMethodInfo method in this.Methods) {
					if(predicate(method))
						list.Add(method);
				}
				return (IMethodInfo[])list.ToArray(typeof(IMethodInfo));
			} finally {
				MemoryHelper.ReleaseArrayList(list);
			}
		}
		/// <summary>
		/// Backward method scan, so the last matching method wins.
		/// </summary>
		public virtual IMethodInfo FindLastMethod(MethodPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");
			IMethodInfo[] Methods = this.Methods;
			for(int i = Methods.Length - 1; i >= 0; i--) {
				if(predicate(Methods[i]))
					return Methods[i];
			}
			return null;
		}
		/// <summary>
		/// Forward property scan; like the method searches it passes every entry, null or not.
		/// </summary>
		public virtual IPropertyInfo FindProperty(PropertyPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");
			IPropertyInfo[] properties = this.Properties;
			for(int i = 0; i < properties.Length; i++) {
				if(predicate(properties[i]))
					return properties[i];
			}
			return null;
		}
		/// <summary>
		/// Collects the accepted properties in order through the pooled list.
		/// </summary>
		public virtual IPropertyInfo[] FindAllProperties(PropertyPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");
			System.Collections.ArrayList list = MemoryHelper.RequestArrayList();
			try {
				foreach(IPropertyInfo property in this.Properties) {
					if(predicate(property))
						list.Add(property);
				}
				return (IPropertyInfo[])list.ToArray(typeof(IPropertyInfo));
			} finally {
				MemoryHelper.ReleaseArrayList(list);
			}
		}
		/// <summary>
		/// Backward property scan returning the last match or null.
		/// </summary>
		public virtual IPropertyInfo FindLastProperty(PropertyPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");
			IPropertyInfo[] properties = this.Properties;
			for(int i = properties.Length - 1; i >= 0; i--) {
				if(predicate(properties[i]))
					return properties[i];
			}
			return null;
		}
		/// <summary>
		/// Both GetInterfaces and Interfaces default to MemoryHelper's empty type array.
		/// </summary>
		public virtual ITypeInfo[] GetInterfaces() { return MemoryHelper.EmptyTypeArray; }
				public virtual bool IsSubclassOf(string typeName) { return false; }
		/// <summary>
		/// Null, not an empty array, is the default result here.
		/// </summary>
		public virtual CustomAttributeArgument[] GetStructLayoutArguments() { return null; }
		
		/// <summary>
		/// Names default to null here, while TypeInfoProxyElement returns string.Empty when its
		/// real type is missing.
		/// </summary>
		public virtual string Name { get { return null; } }
		public virtual string Namespace { get { return null; } }
		public virtual string FullName { get { return null; } }
		public virtual string FullyQualifiedName { get { return null; } }
		public virtual ITypeInfo BaseType { get { return null; } }
		public virtual ITypeInfo[] Interfaces { get { return MemoryHelper.EmptyTypeArray; } }
		public virtual bool IsNested { get { return false; } }
		public virtual ITypeInfo ParentType { get { return null; } }
		public virtual string NestedName { get { return string.Empty; } }
		/// <summary>
		/// Defaults to Assembly; the proxy instead reports NotReferenceable when it has no real
		/// type.
		/// </summary>
		public virtual Visibility Visibility { get { return Visibility.Assembly; } }

	#region Array Members
		public virtual bool HasElementType { get { return false; } }
		public virtual ITypeInfo ElementType { get { return null; } }
		public virtual bool IsArray { get { return false; } }
	#endregion
	#region ByRef & Pointer Members
		public virtual bool IsByRef { get { return false; } }
		public virtual bool IsPointer { get { return false; } }
	#endregion
	#region Type Classification
		public virtual bool IsClass { get { return false; } }
		public virtual bool IsDelegate { get { return false; } }
		public virtual bool IsEnum { get { return false; } }
		public virtual bool IsInterface { get { return false; } }
		public virtual bool IsValueType { get { return false; } }
		public virtual bool IsVBModule { get { return false; } }
	#endregion
	#region Type Modifiers
		public virtual bool IsAbstract { get { return false; } }
		public virtual bool IsSealed { get { return false; } }
		public virtual bool IsSerializable { get { return false; } }
		public virtual bool IsImport { get { return false; } }
	#endregion
		/// <summary>
		/// Member lists default to empty arrays, so every Find method on a bare element returns
		/// null or an empty array.
		/// </summary>
		public virtual IFieldInfo[] Fields { get { return MemoryHelper.EmptyFieldArray; } }
		public virtual IMethodInfo[] Methods { get { return MemoryHelper.EmptyMethodArray; } }
		public virtual IPropertyInfo[] Properties { get { return MemoryHelper.EmptyPropertyArray; } }
		public virtual IEventInfo[] Events { get { return MemoryHelper.EmptyEventArray; } }
	#region Generics
		public virtual ITypeInfo GenericDefinition { get { return null; } }
		public virtual int GenericParameterIndex { get { return -1; } }
		public virtual	bool IsGeneric { get { return false; } }
		public virtual	bool IsGenericDefinition { get { return false; } }
		public virtual	bool IsGenericParameter { get { return false; } }
		public virtual	bool HasGenericParameters { get { return false; } }
		public virtual ITypeInfo[] GenericArguments { get { return MemoryHelper.EmptyTypeArray; } }
		/// <summary>
		/// A null GenericArguments from an override counts as zero; otherwise the length is used,
		/// e.g. 2 for two arguments.
		/// </summary>
		public virtual int GenericArgumentsCount {
			get {
				ITypeInfo[] ga = this.GenericArguments;
				if(ga == null)
					return 0;
				return ga.Length;
			}
		}
	#endregion
 #region MetaDataInfo specific
		public virtual bool DeclaresExtensionMethods { get { return false; } }
		public virtual bool IsUnresolved { get { return false; } }
		public virtual bool HasStructLayoutAttribute { get { return false; } }
#endregion
#endregion
	}
	/// <summary>
	/// Stands for a type obtained through GetRealType and forwards ITypeInfo members to it. When
	/// that type is null, names fall back to string.Empty, Visibility to NotReferenceable, and most
	/// other members to the TypeElement default.
	/// </summary>
	abstract class TypeInfoProxyElement : TypeElement, ITypeInfoProxyElement, IGenericResolver {
		public TypeInfoProxyElement(IMetaDataScopeItem owner, SignatureParser parser) : base(owner, parser) {
		}
#region postparse
		protected TypeInfoProxyElement() {
		}
#endregion
		/// <summary>
		/// Display text comes entirely from the real type, so this needs a non-null real type.
		/// </summary>
		protected override void BuildDisplayText(System.Text.StringBuilder builder, DisplayTextOptions options) {
			((IDisplayableItem)this.RealType).BuildDisplayText(builder, options);
		}
		ITypeInfo ITypeInfoProxyElement.RealType { get { return this.RealType; } }
		ITypeInfo m_RealType;
		/// <summary>
		/// The value is cached after the first non-null result. A null result is not cached, so
		/// GetRealType runs again on the next access. A real type equal to the proxy itself throws,
		/// which stops the forwarding members from calling back into themselves.
		/// </summary>
		internal ITypeInfo RealType {
			get {
				if(m_RealType == null)
					m_RealType = GetRealType();
				if(m_RealType == this)
					throw new InvalidOperationException("RealType == this");
				return m_RealType;
			}
		}
		/// <summary>
		/// Each derived proxy decides where the real type comes from: a module lookup by token, or
		/// the scope's void type.
		/// </summary>
		protected abstract ITypeInfo GetRealType();
#region ITypeInfo Members
		public override IAssemblyInfo Assembly { get { if(this.RealType == null) return null; return this.RealType.Assembly; } }
		public override IModuleInfo Module { get { if(this.RealType == null) return null; return this.RealType.Module; } }
		/// <summary>
		/// Falls back to base.Interfaces, an empty array, when unresolved. Interfaces routes
		/// through this method, so both always agree.
		/// </summary>
		public override ITypeInfo[] GetInterfaces() { if(this.RealType == null) return base.Interfaces; return this.RealType.Interfaces; }
		public override bool IsSubclassOf(string typeName) { if(this.RealType == null) return false; return this.RealType.IsSubclassOf(typeName); }
		public override bool IsDefined(string attribute, bool inherited) { if(this.RealType == null) return false; return this.RealType.IsDefined(attribute, inherited); }
		/// <summary>
		/// Delegates only when the real type also implements IGenericResolver. A null real type
		/// also yields null, because 'as' on null gives null.
		/// </summary>
		public ITypeInfo GetGenericParameter(int index) {
			IGenericResolver tiParent = this.RealType as IGenericResolver;
			if(tiParent == null) return null;
			return tiParent.GetGenericParameter(index);
		}
		public override ICustomAttributeInfo[] GetCustomAttributes(bool inherited) { if(this.RealType == null) return base.GetCustomAttributes(inherited); return this.RealType.GetCustomAttributes(inherited); }
		
		/// <summary>
		/// The string members return string.Empty when unresolved, unlike the null defaults of
		/// TypeElement.
		/// </summary>
		public override string Name { get { if(this.RealType == null) return string.Empty; return this.RealType.Name; } }
		public override string Namespace { get { if(this.RealType == null) return string.Empty; return this.RealType.Namespace; } }
		public override string FullName { get { if(this.RealType == null) return string.Empty; return this.RealType.FullName; } }
		public override string FullyQualifiedName { get { if(this.RealType == null) return string.Empty; return this.RealType.FullyQualifiedName; } }
		public override ITypeInfo BaseType { get { if(this.RealType == null) return null; return this.RealType.BaseType; } }
		public override ITypeInfo[] Interfaces { get { return GetInterfaces(); } }
		public override bool IsNested { get { if(this.RealType == null) return false; return this.RealType.IsNested; } }
		public override ITypeInfo ParentType { get { if(this.RealType == null) return null; return this.RealType.ParentType; } }
		public override string NestedName { get { if(this.RealType == null) return string.Empty; return this.RealType.NestedName; } }
		public override Visibility Visibility { get { if(this.RealType == null) return Visibility.NotReferenceable; return this.RealType.Visibility; } }

	#region Array Members
		public override bool HasElementType { get { if(this.RealType == null) return false; return this.RealType.HasElementType; } }
		public override ITypeInfo ElementType { get { if(this.RealType == null) return null; return this.RealType.ElementType; } }
		public override bool IsArray { get { if(this.RealType == null) return false; return this.RealType.IsArray; } }
	#endregion
	#region ByRef & Pointer Members
		public override bool IsByRef { get { if(this.RealType == null) return false; return this.RealType.IsByRef; } }
		public override bool IsPointer { get { if(this.RealType == null) return false; return this.RealType.IsPointer; } }
	#endregion
	#region Type Classification
		public override bool IsClass { get { if(this.RealType == null) return false; return this.RealType.IsClass; } }
		public override bool IsDelegate { get { if(this.RealType == null) return false; return this.RealType.IsDelegate; } }
		public override bool IsEnum { get { if(this.RealType == null) return false; return this.RealType.IsEnum; } }
		public override bool IsInterface { get { if(this.RealType == null) return false; return this.RealType.IsInterface; } }
		public override bool IsValueType { get { if(this.RealType == null) return false; return this.RealType.IsValueType; } }
	#endregion
	#region Type Modifiers
		public override bool IsAbstract { get { if(this.RealType == null) return false; return this.RealType.IsAbstract; } }
		public override bool IsSealed { get { if(this.RealType == null) return false; return this.RealType.IsSealed; } }
		public override bool IsImport { get { if(this.RealType == null) return false; return this.RealType.IsImport; } }
	#endregion
		public override IFieldInfo[] Fields { get { if(this.RealType == null) return base.Fields; return this.RealType.Fields; } }
		/// <summary>
		/// Both forced loads do nothing when there is no real type.
		/// </summary>
		public override void LoadMethodsForced() { if(this.RealType != null) this.RealType.LoadMethodsForced(); }
		public override void LoadFieldsForced() { if(this.RealType != null) this.RealType.LoadFieldsForced(); }
		public override IMethodInfo[] Methods { get { if(this.RealType == null) return base.Methods; return this.RealType.Methods; } }
		public override IPropertyInfo[] Properties { get { if(this.RealType == null) return base.Properties; return this.RealType.Properties; } }
		public override IEventInfo[] Events { get { if(this.RealType == null) return base.Events; return this.RealType.Events; } }
	#region Generics
		public override int GenericParameterIndex { get { if(this.RealType == null) return base.GenericParameterIndex; return this.RealType.GenericParameterIndex; } }
		public override	bool IsGeneric { get { if(this.RealType == null) return base.IsGeneric; return this.RealType.IsGeneric; } }
		public override	bool IsGenericParameter { get { if(this.RealType == null) return base.IsGenericParameter; return this.RealType.IsGenericParameter; } }
		public override	bool HasGenericParameters { get { if(this.RealType == null) return base.HasGenericParameters; return this.RealType.HasGenericParameters; } }
		public override ITypeInfo[] GenericArguments { get { if(this.RealType == null) return base.GenericArguments; return this.RealType.GenericArguments; } }
		public override int GenericArgumentsCount { get { if(this.RealType == null) return base.GenericArgumentsCount; return this.RealType.GenericArgumentsCount; } }
	#endregion
		/// <summary>
		/// Members not overridden here keep the TypeElement defaults instead of reflecting the real
		/// type. These include IsSerializable, IsVBModule, IsGenericDefinition, GenericDefinition
		/// and DeclaresExtensionMethods.
		/// </summary>
		public override bool IsUnresolved { get { if(this.RealType == null) return base.IsUnresolved; return this.RealType.IsUnresolved; } }
		/// <summary>
		/// Resolution continues through the real type, so a chain of proxies ends at whatever the
		/// innermost type returns; null when unresolved.
		/// </summary>
		public override ITypeInfo Resolve() {
			if(this.RealType == null) return null;
			return this.RealType.Resolve();
		}
#endregion
	}
	/// <summary>
	/// Wraps an inner element type together with its custom modifiers. Names are the inner names
	/// plus the single TypeChar each derived kind supplies.
	/// </summary>
	abstract class TypeWithMods : TypeElement {
		public TypeWithMods(IMetaDataScopeItem owner, SignatureParser parser) : base(owner, parser) {
		}
#region postparse
		CustomModifierInfo[] m_Modifiers;
		public CustomModifierInfo[] CustomModifiers { get { return m_Modifiers; } }
		TypeElement m_Type;
		public TypeElement Type { get { return m_Type; } }
#endregion
		/// <summary>
		/// Reads in signature order: first the leading element-type value, which is discarded, then
		/// the custom modifiers, then the inner type. PeekValue looks ahead without consuming, so a
		/// VOID value goes to ReadVoid and anything else to ReadType.
		/// </summary>
		protected override void Parse(SignatureParser parser) {
			parser.ReadValue(); // type 
			this.m_Modifiers = parser.ReadCustomMods(Owner);
			uint v = parser.PeekValue();
			if(v == Interop.CorElementType.VOID) {
				this.m_Type = parser.ReadVoid(this.Owner);
			} else {
				this.m_Type = parser.ReadType(Owner);
			}
		}
		protected abstract char TypeChar { get; }
		/// <summary>
		/// With IncludeCustomModifiers each modifier is written followed by a space before the
		/// name. For example, one modifier on Int32 with TypeChar '&amp;' gives "&lt;modifier&gt;
		/// Int32&amp;".
		/// </summary>
		protected override void BuildDisplayText(System.Text.StringBuilder builder, DisplayTextOptions options) {
			if((options & DisplayTextOptions.IncludeCustomModifiers) == DisplayTextOptions.IncludeCustomModifiers) {
				foreach(CustomModifierInfo c in m_Modifiers) {
					((IDisplayableItem)c).BuildDisplayText(builder, options);
					builder.Append(' ');
				}
			}
			base.BuildDisplayText(builder, options);
		}
		/// <summary>
		/// The inner name plus TypeChar, so "Int32" with '*' gives "Int32*".
		/// </summary>
		public override string Name { get { return Type.Name + TypeChar; } }

#region IUtilityType Members
		public override bool IsArray { get { if(Type != null) return Type.IsArray; return base.IsArray; } }
		public override bool IsGeneric { get { if(Type != null) return Type.IsGeneric; return base.IsGeneric; } }
		public override bool IsNested { get { if(Type != null) return Type.IsNested; return base.IsNested; } }

		/// <summary>
		/// BaseType and ElementType both report the wrapped inner type.
		/// </summary>
		public override ITypeInfo BaseType { get { return Type; } }
		public override ITypeInfo ParentType { get { if(Type != null) return Type.ParentType; return base.ParentType; } }
		public override ITypeInfo[] GenericArguments { get { if(Type != null) return Type.GenericArguments; return base.GenericArguments; } }
		public override int GenericArgumentsCount { get { if(Type != null) return Type.GenericArgumentsCount; return base.GenericArgumentsCount; } }

		public override string Namespace { get { return m_Type.Namespace; } }
		/// <summary>
		/// IsGenericDefinition is not overridden here and stays false. The result is therefore null
		/// whenever the inner type has generic parameters, and otherwise the inner full name plus
		/// TypeChar.
		/// </summary>
		public override string FullName { get { if(!IsGenericDefinition && HasGenericParameters) return null; return m_Type.FullName + TypeChar; } }
		/// <summary>
		/// Joins FullName, ", " and the assembly's full name, as in "System.Int32*,
		/// &lt;assembly&gt;". The assembly comes from the parse scope through TypeElement.
		/// </summary>
		public override string FullyQualifiedName { get { if(!IsGenericDefinition && HasGenericParameters) return null; return this.FullName + ", " + this.Assembly.FullName; } }
		
		public override bool HasElementType { get { return true; } }
		public override ITypeInfo ElementType { get { return m_Type; } }
#endregion
#region Generics
		/// <summary>
		/// Generic-parameter questions go straight to the wrapped type.
		/// </summary>
		public override bool IsGenericParameter { get { return m_Type.IsGenericParameter; } }
		public override	bool HasGenericParameters { get { return m_Type.HasGenericParameters; } }
#endregion
		/// <summary>
		/// Forced loading applies to the wrapped type, since the wrapper declares no members of its
		/// own.
		/// </summary>
		public override void LoadMethodsForced() {
			m_Type.LoadMethodsForced();
		}
		public override void LoadFieldsForced() {
			m_Type.LoadFieldsForced();
		}
	}
	/// <summary>
	/// Names a type by metadata token; the real type is looked up by that token in the scope's
	/// module.
	/// </summary>
	class ValueTypeElement : TypeInfoProxyElement {
		public ValueTypeElement(IMetaDataScopeItem owner, SignatureParser parser) : base(owner, parser) {
		}
		protected override ITypeInfo GetRealType() {
			return this.Scope.Module.GetType(this.m_Token);
		}
		uint m_Token;
		/// <summary>
		/// Skips the element-type value and keeps the token that follows. GetRealType reads
		/// m_Token, so it gets a usable token only after Parse has run.
		/// </summary>
		protected override void Parse(SignatureParser parser) {
			parser.ReadValue();
			m_Token = parser.ReadToken();
		}
		public uint Token { get { return m_Token; } }
	}
	/// <summary>
	/// Its real type is the scope's VoidType, and Name and FullName are fixed strings that do not
	/// depend on resolution.
	/// </summary>
	class VoidElement : CoreTypeElement {
		public VoidElement(IMetaDataScopeItem owner, SignatureParser parser) : base(owner, parser) {
		}
		protected override ITypeInfo GetRealType() {
			return this.Scope.VoidType;
		}
		protected override void Parse(SignatureParser parser) {
			parser.ReadValue();
		}
		/// <summary>
		/// Display text comes from the scope's core-type formatter, given both the qualified and
		/// short names, not from the real type.
		/// </summary>
		protected override void BuildDisplayText(System.Text.StringBuilder builder, DisplayTextOptions options) {
			Scope.BuildCoreTypeDisplayText(builder, options, STR_SystemVoid, STR_Void);
		}
		public const string STR_SystemVoid = "System.Void";
		const string STR_Void = "Void";
		public override string Name { get { return STR_Void; } }
		public override string FullName { get { return STR_SystemVoid; } }
		/// <summary>
		/// With no void type in the scope, the scope's MscorlibAssembly is reported instead.
		/// </summary>
		public override IAssemblyInfo Assembly { get { if(this.RealType == null) return this.Scope.MscorlibAssembly; return this.RealType.Assembly; } }
	}
}
