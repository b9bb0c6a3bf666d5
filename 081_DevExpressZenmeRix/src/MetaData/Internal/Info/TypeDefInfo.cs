/*
 * Wraps one TypeDef metadata row as a type description and answers reflection-style questions
 * about it: names, base type, enclosing type, interfaces, members, attributes and kind.
 * Construction binds the row to this instance, and fields and methods are loaded at once when the
 * scope asks for method bodies. Otherwise each member list is built lazily from the row's token
 * lists the first time its property is read, then cached. Lookups go through the scope, which
 * returns a row, and through the module, which returns a type. A row that already has a ParentInfo
 * is reused rather than wrapped again.
 */
using System;
using System.Text;
using System.Collections.Generic;

using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Interop;
using System.Collections;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	#region TypeDefInfo
	internal abstract class TypeDefInfo : TypeInfo {
		/// <summary>
		/// The TypeDef row this instance describes; its ParentInfo points back here, so later
		/// lookups through the row find this object.
		/// </summary>
		MetaDataTypeDefRow m_Row;
		/// <summary>
		/// Cached member data; a null field means the matching Load method has not run yet, and the
		/// property getters use that to decide when to load.
		/// </summary>
		TypeInfo m_BaseType;
		CustomAttributeInfo[] m_CustomAttributes;
		EventInfo[] m_Events;
		FieldInfo[] m_Fields;
		TypeInfo[] m_Interfaces;
		MethodInfo[] m_Methods;
		TypeInfo m_ParentType;
		PropertyInfo[] m_Properties;
		#region C# 3.0 Extension Methods Support
		/// <summary>
		/// Full type names that mark a field as a WPF dependency property, dependency property key
		/// or routed event.
		/// </summary>
		const string STR_DependencyProperty = "System.Windows.DependencyProperty";
		const string STR_DependencyPropertyKey = "System.Windows.DependencyPropertyKey";
		const string STR_RoutedEvent = "System.Windows.RoutedEvent";
		/// <summary>
		/// Null until a LoadFields pass has run; after it, true when any field of this type has one
		/// of the three marker types.
		/// </summary>
		bool? _HasDependencyMembers;
		#endregion

		/// <summary>
		/// Cached result of GetName; the other name properties are recomputed on every read.
		/// </summary>
		string _Name;

		#region Init
		public TypeDefInfo(MetaDataScope scope, uint token, ModuleInfo module)
			: base(scope, token, module) {
			// The cast assumes the token resolves to a TypeDef row; setting ParentInfo makes the
			// row hand back this instance afterwards.
			m_Row = (MetaDataTypeDefRow)Scope.FindRowByToken(Token);
			m_Row.ParentInfo = this;

			// With method bodies requested, fields and methods are filled eagerly, so their
			// getters find arrays already cached.
			if(scope.LoadMethodBodies) {
				LoadFields();
				LoadMethods();
			}
		}

		public TypeDefInfo(MetaDataScope scope, MetaDataTableRow row, ModuleInfo module)
			: base(scope, row, module) {
			m_Row = (MetaDataTypeDefRow)row;
			m_Row.ParentInfo = this;

			if(scope.LoadMethodBodies) {
				LoadFields();
				LoadMethods();
			}
		}

		void LoadBaseType() {
			// A nil Extends token, as on interfaces or a root type, leaves m_BaseType null.
			if(MetaDataToken.IsNilToken(m_Row.Extends)) return;

			m_BaseType = Module.GetType(m_Row.Extends);

			// A TypeSpecInfo base is given this type as its owner; GetTotalMemory also counts such
			// bases against this type.
			if(m_BaseType is TypeSpecInfo)
				((TypeSpecInfo)m_BaseType).SetOwner(this);
		}

		void LoadCustomAttributes() {
			// One attribute is fetched per token and stored in token order, without filtering out
			// any result.
			IList<uint> array = m_Row.CustomAttributes;
			int count = array.Count;

			m_CustomAttributes = new CustomAttributeInfo[count];

			for(int i = 0; i < count; i++)
				m_CustomAttributes[i] = Module.GetCustomAttribute(array[i]);
		}

		void LoadEvents() {
			uint[] tokens = m_Row.Events;
			int count = tokens.Length;

			m_Events = new EventInfo[count];

			MetaDataScope scope = Scope;
			List<EventInfo> eventList = new List<EventInfo>();

			// Tokens whose row cannot be found are skipped, so the final array can be shorter than
			// the token list; rows already wrapped reuse their existing EventInfo.
			for(int i = 0; i < count; i++) {
				MetaDataTableRow eventRow = scope.FindRowByToken(tokens[i]);

				if(eventRow != null)
					eventList.Add(
						eventRow.ParentInfo == null
							? new EventInfo(scope, eventRow, this)
							: (EventInfo)eventRow.ParentInfo);
			}

			m_Events = eventList.ToArray();
		}

		void LoadFields() { LoadFields(false); }

		/// <summary>
		/// Each call rebuilds m_Fields from scratch and resets _HasDependencyMembers; with forced
		/// set, rows come from GetRowByTokenForced instead of FindRowByToken.
		/// </summary>
		void LoadFields(bool forced) {
			bool hasDepMembers = false;

			uint[] tokens = m_Row.Fields;
			int count = tokens.Length;

			MetaDataScope scope = Scope;
			List<FieldInfo> fieldList = new List<FieldInfo>();

			for(int i = 0; i < count; i++) {
				uint field = tokens[i];
				MetaDataTableRow fieldRow = forced
					? scope.GetRowByTokenForced(field)
					: scope.FindRowByToken(field);

				if(fieldRow != null) {
					FieldInfo info = fieldRow.ParentInfo != null
						? fieldRow.ParentInfo as FieldInfo
						: new FieldInfo(scope, fieldRow, this);

					#region C# 3.0 Extension Methods Support
					// The marker check reads each field's type, so loading fields also resolves
					// every field type.
					string fString = info.Type.FullName;
					// The or-assignment keeps the flag true once any field matches; for example,
					// one DependencyProperty field among ten plain fields gives true.
					hasDepMembers |= fString == STR_DependencyProperty
						|| fString == STR_DependencyPropertyKey
						|| fString == STR_RoutedEvent;
					#endregion //C# 3.0 Extension Methods Support

					fieldList.Add(info);
				}
			}

			m_Fields = fieldList.ToArray();
			#region C# 3.0 Extension Methods Support
			_HasDependencyMembers = hasDepMembers;
			#endregion //C# 3.0 Extension Methods Support
		}

		void LoadInterfaces() {
			uint[] tokens = m_Row.Interfaces;
			int count = tokens.Length;

			List<TypeInfo> infoList = new List<TypeInfo>();

			for(int i = 0; i < count; i++) {
				// Each token is assumed to resolve to an InterfaceImpl row; interfaces the module
				// cannot resolve to a type are left out of the result.
				MetaDataInterfaceImplRow interfaceRow
					= (MetaDataInterfaceImplRow)Scope.FindRowByToken(tokens[i]);

				TypeInfo info = Module.GetType(interfaceRow.Interface);

				if(info != null) {
					if(info is TypeSpecInfo)
						((TypeSpecInfo)info).SetOwner(this);

					infoList.Add(info);
				}
			}

			m_Interfaces = infoList.ToArray();
		}

		void LoadMethods() { LoadMethods(false); }

		/// <summary>
		/// Follows the same pattern as LoadFields: forced chooses the lookup, missing rows are
		/// skipped, and rows without a MethodInfo get one from MethodInfo.New.
		/// </summary>
		void LoadMethods(bool forced) {
			uint[] tokens = m_Row.Methods;
			int count = tokens.Length;

			m_Methods = new MethodInfo[count];

			MetaDataScope scope = Scope;
			List<MethodInfo> methodList = new List<MethodInfo>();

			for(int i = 0; i < count; i++) {
				uint methodToken = tokens[i];
				MetaDataTableRow methodRow = forced
					? scope.GetRowByTokenForced(methodToken)
					: scope.FindRowByToken(methodToken);

				if(methodRow != null) {
					MethodInfo method = methodRow.ParentInfo as MethodInfo;
					if(method == null)
						method = MethodInfo.New(scope, methodRow, this);

					methodList.Add(methodRow.ParentInfo as MethodInfo);
				}
			}

			m_Methods = methodList.ToArray();
		}

		void LoadParentType() {
			// A nil EnclosingClass token means a top-level type, and m_ParentType stays null.
			if(MetaDataToken.IsNilToken(m_Row.EnclosingClass))
				return;

			m_ParentType = Module.GetType(m_Row.EnclosingClass);
		}

		void LoadProperties() {
			uint[] tokens = m_Row.Properties;
			int count = tokens.Length;

			m_Properties = new PropertyInfo[count];

			MetaDataScope scope = Scope;
			List<PropertyInfo> propertyList = new List<PropertyInfo>();

			// As with events, rows that cannot be found are skipped and already wrapped rows reuse
			// their PropertyInfo.
			for(int i = 0; i < count; i++) {
				MetaDataTableRow propertyRow = scope.FindRowByToken(tokens[i]);

				if(propertyRow != null)
					propertyList.Add(
						propertyRow.ParentInfo == null
							? new PropertyInfo(scope, propertyRow, this)
							: (PropertyInfo)propertyRow.ParentInfo);
			}

			m_Properties = propertyList.ToArray();
		}
		#endregion Init

		/// <summary>
		/// Returns the text after the last '.' of the row name, for example "Foo.Bar" gives "Bar";
		/// a name without a dot is returned whole.
		/// </summary>
		string GetName() {
			string name = m_Row.Name;

			// The last "." sepatates the class name from the type name
			int index = name.LastIndexOf('.');

			if(index >= 0)
				return name.Substring(index + 1);

			return name;
		}

		/// <summary>
		/// Nested types take their namespace from the enclosing type. A top-level type takes the
		/// text before the last '.', so "Foo.Bar" gives "Foo", and a name without a dot gives an
		/// empty string.
		/// </summary>
		string GetNamespace() {
			// !! Not only the top level classes have a namespace in MetaData

			if(IsNested && ParentType != null)
				return ParentType.Namespace;

			string name = m_Row.Name;

			// The last . sepatates the class name from the namespace
			int index = name.LastIndexOf('.');

			if(index >= 0)
				return name.Substring(0, index);

			return String.Empty;
		}

		/// <summary>
		/// Works on FullName, so a nested type keeps its enclosing chain, for example
		/// "Foo.Outer+Inner" gives "Outer+Inner".
		/// </summary>
		string GetNestedName() {
			string name = FullName;

			// The last . sepatates the class name from the namespace
			int index = name.LastIndexOf('.');

			if(index >= 0)
				return name.Substring(index + 1);

			return name;
		}

		/// <summary>
		/// Nested names are built recursively from the enclosing type, for example "Foo.Outer" plus
		/// "Inner" gives "Foo.Outer+Inner".
		/// </summary>
		string GetFullName() {
			// BuildType.FullName + "+" + ClassType 
			if(ParentType != null)
				return ParentType.FullName + "+" + m_Row.Name;

			return m_Row.Name;
		}

		#region Properties
		protected MetaDataTypeDefRow Row { get { return m_Row; } }
		#endregion Properties

		#region Methods
		/// <summary>
		/// Only TypeSpecInfo base types and interfaces are counted, together with member arrays
		/// that are already loaded. Lists never loaded add nothing, so the total depends on which
		/// properties have been read.
		/// </summary>
		internal override int GetTotalMemory() {
			int baseSize = base.GetTotalMemory();

			if(m_BaseType is TypeSpecInfo) baseSize += ((TypeSpecInfo)m_BaseType).GetTotalMemory();

			if(m_Interfaces != null)
				foreach(TypeInfo info in m_Interfaces)
					if(info is TypeSpecInfo)
						baseSize += ((TypeSpecInfo)info).GetTotalMemory();

			if(m_Fields != null)
				foreach(FieldInfo info in m_Fields)
					baseSize += info.GetTotalMemory();

			if(m_Methods != null)
				foreach(MethodInfo info in m_Methods)
					baseSize += info.GetTotalMemory();

			if(m_Properties != null)
				foreach(PropertyInfo info in m_Properties)
					baseSize += info.GetTotalMemory();

			if(m_Events != null)
				foreach(EventInfo info in m_Events)
					baseSize += info.GetTotalMemory();

			return baseSize;
		}

		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			// With QualifyNames, the assembly's own display text comes first, wrapped in square
			// brackets.
			if((options & DisplayTextOptions.QualifyNames) == DisplayTextOptions.QualifyNames) {
				builder.Append('[');

				((IDisplayableItem)Assembly).BuildDisplayText(builder, options);

				builder.Append(']');
			}

			if((options & DisplayTextOptions.FullNames) == DisplayTextOptions.FullNames) {
				// With FullNames the enclosing type's display text is written before Name; a
				// top-level type writes FullName.
				if(ParentType != null) {
					builder.Append(((IMetaDataInfo)ParentType).GetDisplayText(options));
					builder.Append(".");
				}

				// A nested type writes its parent's display text, then '.', then its Name, so the
				// separator here is '.' rather than the '+' used by FullName.
				builder.Append(ParentType != null ? Name : FullName);
			} else
				builder.Append(Name);
		}
		#endregion Methods

		#region Implementation of ITypeInfo

		#region Methods
		/// <summary>
		/// The Find methods throw on a null predicate. Reading Events, Fields, Methods or
		/// Properties first triggers that list's lazy load. The plain variants return the first
		/// match in token order, or null when nothing matches.
		/// </summary>
		public override IEventInfo FindEvent(EventPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");

			foreach(IEventInfo eventInfo in Events)
				if(predicate(eventInfo))
					return eventInfo;

			return null;
		}

		public override IEventInfo[] FindAllEvents(EventPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");

			// The pooled list is always released in the finally block, even if the predicate
			// throws; the caller gets a new array and an empty one when nothing matches.
			ArrayList eventList = MemoryHelper.RequestArrayList();

			try {
				foreach(IEventInfo eventInfo in Events)
					if(predicate(eventInfo))
						eventList.Add(eventInfo);

				return (IEventInfo[])eventList.ToArray(typeof(IEventInfo));
			} finally {
				MemoryHelper.ReleaseArrayList(eventList);
			}
		}

		public override IEventInfo FindLastEvent(EventPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");

			IEventInfo[] eventList = Events;

			// Scans from the end, so the last matching entry in token order is returned.
			for(int i = eventList.Length - 1; i >= 0; i--) {
				IEventInfo eventInfo = eventList[i];

				if(predicate(eventInfo))
					return eventInfo;
			}

			return null;
		}

		public override IFieldInfo FindField(FieldPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");

			foreach(IFieldInfo fieldInfo in Fields)
				if(predicate(fieldInfo))
					return fieldInfo;

			return null;
		}

		public override IFieldInfo[] FindAllFields(FieldPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");

			ArrayList fieldList = MemoryHelper.RequestArrayList();

			try {
				foreach(IFieldInfo fieldInfo in Fields)
					if(predicate(fieldInfo))
						fieldList.Add(fieldInfo);

				return (IFieldInfo[])fieldList.ToArray(typeof(IFieldInfo));
			} finally {
				MemoryHelper.ReleaseArrayList(fieldList);
			}
		}

		public override IFieldInfo FindLastField(FieldPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");

			IFieldInfo[] fieldList = Fields;

			for(int i = fieldList.Length - 1; i >= 0; i--)
				if(predicate(fieldList[i]))
					return fieldList[i];

			return null;
		}

		public override IMethodInfo FindMethod(MethodPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");

			IMethodInfo[] methodList = Methods;

			for(int i = 0; i < methodList.Length; i++)
				if(predicate(methodList[i]))
					return methodList[i];

			return null;
		}

		public override IMethodInfo[] FindAllMethods(MethodPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");

			ArrayList methodList = MemoryHelper.RequestArrayList();

			try {
				foreach(IMethodInfo methodInfo in Methods)
					if(predicate(methodInfo))
						methodList.Add(methodInfo);

				return (IMethodInfo[])methodList.ToArray(typeof(IMethodInfo));
			} finally {
				MemoryHelper.ReleaseArrayList(methodList);
			}
		}

		public override IMethodInfo FindLastMethod(MethodPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");

			IMethodInfo[] methodList = Methods;

			for(int i = methodList.Length - 1; i >= 0; i--)
				if(predicate(methodList[i]))
					return methodList[i];

			return null;
		}

		public override IPropertyInfo FindProperty(PropertyPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");

			IPropertyInfo[] propertyList = Properties;

			for(int i = 0; i < propertyList.Length; i++)
				if(predicate(propertyList[i]))
					return propertyList[i];

			return null;
		}

		public override IPropertyInfo[] FindAllProperties(PropertyPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");

			ArrayList propertyList = MemoryHelper.RequestArrayList();

			try {
				foreach(IPropertyInfo propertyInfo in Properties)
					if(predicate(propertyInfo))
						propertyList.Add(propertyInfo);

				return (IPropertyInfo[])propertyList.ToArray(typeof(IPropertyInfo));
			} finally {
				MemoryHelper.ReleaseArrayList(propertyList);
			}
		}

		public override IPropertyInfo FindLastProperty(PropertyPredicate predicate) {
			if(predicate == null)
				throw new ArgumentNullException("predicate");

			IPropertyInfo[] propertyList = Properties;

			for(int i = propertyList.Length - 1; i >= 0; i--)
				if(predicate(propertyList[i]))
					return propertyList[i];

			return null;
		}

		public override CustomAttributeArgument[] GetStructLayoutArguments() {
			// Struct layout arguments are produced by the module from this row's ID and its flag
			// bits.
			return Module.GetStructLayoutArguments(m_Row.ID, m_Row.Flags);
		}

		public override ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			if(m_CustomAttributes == null)
				LoadCustomAttributes();

			// Without inheritance, or with no base type, the cached array itself is returned
			// rather than a copy.
			if(!inherited || BaseType == null)
				return m_CustomAttributes;


			ArrayList list = MemoryHelper.RequestArrayList();

			try {
				list.AddRange(m_CustomAttributes);
				// Passing inherited on to the base makes the call recurse up the whole base chain,
				// with this type's attributes first and then each base's attributes in turn.
				list.AddRange(BaseType.GetCustomAttributes(inherited));

				return (ICustomAttributeInfo[])list.ToArray(typeof(ICustomAttributeInfo));
			} finally {
				MemoryHelper.ReleaseArrayList(list);
			}
		}

		/// <summary>
		/// Unlike the Interfaces property, this rebuilds the list on every call. It recurses into
		/// each directly declared interface and into the base type, so inherited and indirectly
		/// implemented interfaces are included.
		/// </summary>
		public override ITypeInfo[] GetInterfaces() {
			ArrayList interfaceList = MemoryHelper.RequestArrayList();

			try {
				for(int i = 0, count = m_Row.Interfaces.Length; i < count; i++) {
					MetaDataInterfaceImplRow interfaceRow
						= (MetaDataInterfaceImplRow)Scope.FindRowByToken(m_Row.Interfaces[i]);

					TypeInfo info = Module.GetType(interfaceRow.Interface);

					if(info != null) {
						if(info is TypeSpecInfo)
							((TypeSpecInfo)info).SetOwner(this);

						interfaceList.Add(info);
						interfaceList.AddRange(info.GetInterfaces());
					}
				}

				if(BaseType != null)
					interfaceList.AddRange(BaseType.GetInterfaces());

				// Sorting by Name, then FullName, places entries with the same name next to each
				// other, so a single backward pass can remove the repeats.
				interfaceList.Sort(new TypeInfoFullNameComparer());

				// Remove duplicates
				for(int i = interfaceList.Count - 1; i >= 1; i--)
					if(((ITypeInfo)interfaceList[i]).FullName == ((ITypeInfo)interfaceList[i - 1]).FullName)
						interfaceList.RemoveAt(i);

				return (ITypeInfo[])interfaceList.ToArray(typeof(ITypeInfo));
			} finally {
				MemoryHelper.ReleaseArrayList(interfaceList);
			}
		}

		public override bool IsDefined(string attribute, bool inherited) {
			ICustomAttributeInfo[] attributes = GetCustomAttributes(inherited);

			// Attribute types are matched by exact full name, and attributes whose type is null
			// are ignored.
			foreach(ICustomAttributeInfo info in attributes)
				if(info.Type != null && info.Type.FullName == attribute)
					return true;

			return false;
		}

		public override bool IsSubclassOf(string typeName) {
			// The walk starts at the base type, so a type is never reported as a subclass of its
			// own name.
			ITypeInfo baseType = BaseType;

			while(baseType != null) {
				if(baseType.FullName == typeName)
					return true;

				baseType = baseType.BaseType;
			}

			return false;
		}
		#endregion Methods

		#region Properties
		public override string Name {
			get {
				if(_Name == null)
					_Name = GetName();

				return _Name;
			}
		}

		public override string Namespace { get { return GetNamespace(); } }

		public override string FullName { get { return GetFullName(); } }

		/// <summary>
		/// Appends the assembly's full name after a comma, for example "Foo.Bar, " followed by that
		/// name.
		/// </summary>
		public override string FullyQualifiedName { get { return FullName + ", " + Assembly.FullName; } }

		public override ITypeInfo BaseType {
			get {
				// The nil check stops types without a base from retrying the load on every read.
				if(m_BaseType == null && !MetaDataToken.IsNilToken(m_Row.Extends))
					LoadBaseType();

				return m_BaseType;
			}
		}

		public override ITypeInfo[] Interfaces {
			get {
				if(m_Interfaces == null)
					LoadInterfaces();

				return m_Interfaces;
			}
		}

		public override bool IsNested { get { return CorTypeAttr.IsTdNested(m_Row.Flags); } }

		public override ITypeInfo ParentType {
			get {
				// Loaded on first use; a top-level type keeps returning null without a lookup.
				if(m_ParentType == null && !MetaDataToken.IsNilToken(m_Row.EnclosingClass))
					LoadParentType();
				
				return m_ParentType;
			}
		}

		public override string NestedName { get { return GetNestedName(); } }

		public override Visibility Visibility { get { return CorTypeAttr.GetVisibility(m_Row.Flags); } }

		public override bool IsArray { get { return false; } }

		public override bool IsPointer { get { return false; } }

		public override bool IsByRef { get { return false; } }

		public override bool HasElementType { get { return false; } }

		public override ITypeInfo ElementType { get { return null; } }

		public override bool HasDependencyMembers {
			get {
				#region C# 3.0 Extension Methods Support
				if(!_HasDependencyMembers.HasValue)
					LoadFields();
				// Fields are loaded if the flag is unset. The result is true when this type or any
				// type up the base chain declares a marker field.
				return _HasDependencyMembers.Value || (BaseType != null ? BaseType.HasDependencyMembers : false);
				#endregion //C# 3.0 Extension Methods Support
			}
		}

		public override bool IsClass {
			get {
				// The class flag alone also covers enums, structs and VB modules, so these are
				// ruled out explicitly; that requires resolving the base type and reading
				// attributes.
				return CorTypeAttr.IsTdClass(m_Row.Flags)
					&& !IsEnum && !IsValueType && !IsVBModule;
			}
		}
		public override bool IsDelegate {
			get {
				// A delegate here is a sealed type whose direct base is MulticastDelegate or
				// Delegate; an unsealed type or one without a base is never treated as a delegate.
				if(!IsSealed)
					return false;

				ITypeInfo baseType = BaseType;

				if(baseType == null)
					return false;

				return baseType.FullName == "System.MulticastDelegate"
					|| baseType.FullName == "System.Delegate";
			}
		}
		public override bool IsEnum {
			get {
				// Only the direct base type is checked, so a sealed type deriving from System.Enum
				// counts as an enum.
				if(!IsSealed)
					return false;

				ITypeInfo baseType = BaseType;

				if(baseType == null)
					return false;

				return baseType.FullName == "System.Enum";
			}
		}

		public override bool IsInterface { get { return CorTypeAttr.IsTdInterface(m_Row.Flags); } }

		public override bool IsValueType {
			get {
				// An enum's direct base is System.Enum, not System.ValueType, so enums report
				// false here.
				if(!IsSealed)
					return false;

				ITypeInfo baseType = BaseType;

				if(baseType == null)
					return false;

				return baseType.FullName == "System.ValueType";
			}
		}
		public override bool IsVBModule {
			get {
				// Only attributes declared on this type are checked, not inherited ones.
				return IsDefined("Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute", false);
			}
		}

		public override bool IsAbstract { get { return CorTypeAttr.IsTdAbstract(m_Row.Flags); } }

		public override bool IsSealed { get { return CorTypeAttr.IsTdSealed(m_Row.Flags); } }

		public override bool IsSerializable { get { return CorTypeAttr.IsTdSerializable(m_Row.Flags); } }

		public override bool IsImport { get { return CorTypeAttr.IsTdImport(m_Row.Flags); } }

		public override IFieldInfo[] Fields {
			get {
				if(m_Fields == null)
					LoadFields();

				return m_Fields;
			}
		}
		public override void LoadMethodsForced() {
			// Reloads methods with forced row lookup and replaces any cached array.
			LoadMethods(true);
		}
		public override void LoadFieldsForced() {
			// Reloads fields with forced lookup, replacing m_Fields and refreshing the
			// dependency-member flag.
			LoadFields(true);
		}
		public override IMethodInfo[] Methods {
			get {
				if(m_Methods == null)
					LoadMethods();

				return m_Methods;
			}
		}

		public override IPropertyInfo[] Properties {
			get {
				if(m_Properties == null)
					LoadProperties();

				return m_Properties;
			}
		}

		public override IEventInfo[] Events {
			get {
				if(m_Events == null)
					LoadEvents();

				return m_Events;
			}
		}

		public override bool IsGenericParameter {
			get {
				return false;
			}
		}

		public override int GenericParameterIndex {
			get {
				// A type definition is never a generic parameter, so it reports -1 as its
				// position.
				return -1;
			}
		}
		public abstract override ITypeInfo GenericDefinition {
			get;
		}

		public abstract override bool IsGeneric {
			get;
		}

		public abstract override bool HasGenericParameters {
			get;
		}

		public override bool DeclaresExtensionMethods {
			get {
				// Checks for ExtensionAttribute declared directly on this type, without looking at
				// base types.
				return IsDefined("System.Runtime.CompilerServices.ExtensionAttribute", false);
			}
		}

		public override bool IsUnresolved {
			get {
				return false;
			}
		}

		public abstract override ITypeInfo[] GenericArguments {
			get;
		}

		sealed class TypeInfoFullNameComparer : IComparer {
			#region IComparer Members
			/// <summary>
			/// Null sorts before any type. Types are ordered by Name first and FullName second, so
			/// "B.Alpha" comes before "A.Beta".
			/// </summary>
			public int Compare(object x, object y) {
				if(x == null)
					return y == null ? 0 : -1;

				if(y == null)
					return 1;

				ITypeInfo xInfo = (ITypeInfo)x;
				ITypeInfo yInfo = (ITypeInfo)y;

				int result = String.Compare(xInfo.Name, yInfo.Name);

				if(result == 0)
					result = String.Compare(xInfo.FullName, yInfo.FullName);

				return result;
			}
			#endregion
		}
		#endregion Properties
		#endregion Implemenation of ITypeInfo
		public override bool HasStructLayoutAttribute {
			get {
				// True for sequential or explicit layout flags, or when the module has a class
				// layout row for this type.
				return CorTypeAttr.IsTdSequentialLayout(m_Row.Flags)
					|| CorTypeAttr.IsTdExplicitLayout(m_Row.Flags)
					|| Module.GetClassLayoutRow(m_Row.ID) != null;
			}
		}
	}
	#endregion TypeDefInfo
}
