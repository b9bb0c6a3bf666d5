/*
 * Stands for a TypeRef metadata row, which names a type defined outside this row's own type
 * definition, and forwards most questions to the type it points at. Name, namespace, nested name,
 * full name, IsGeneric and the generic argument count come straight from the row's name and its
 * chain of ResolutionScope tokens, with no resolution. Other members resolve lazily through two
 * getters that share the m_ResolvedType cache. ResolvedType never forces assembly loading and may
 * cache an UnresolvedTypeInfo placeholder. FullResolvedType forces loading whenever the cache is
 * null or reports IsUnresolved, and it overwrites the cache, so later ResolvedType reads see the
 * loaded type.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	internal class TypeRefInfo : TypeInfo {
		#region Variables
		/// <summary>
		/// The TypeRef row behind this object; both constructors set the row's ParentInfo back to
		/// this instance, so row and info point at each other.
		/// </summary>
		private MetaDataTypeRefRow m_Row;
		/// <summary>
		/// Shared cache for ResolvedType and FullResolvedType. A null result is not remembered as a
		/// failure, so every later access tries resolution again.
		/// </summary>
		private ITypeInfo m_ResolvedType;
		// ResolutionScope can be one of the following
		// AssemblyRef	In this case, this TypeRef indicates a type defined in a different assembly.
		// ModuleRef	In this case, this TypeRef indicates a type defined in a different module of the same assembly
		// Module		In this case, the type is defined in another module of the current assembly. This case arises only as part of "EnC".
		// TypeRef		In this case, the TypeRef is nested.It extends the typeRef in the ResolutionScope column. In this case, TypeName is the simple type name and TypeNamespace is interpreted as a '/'.Nested types don't have namespaces.
		//				Deprecated. Prefer explicit nested TypeRef. TypeName indicates the full type name, including the '.' character. It refers to an ExportedType in another file in the assembly manifest's File table. The type cannot be found using an AssemblyRef token as the ResolutionScope, because the implementation is known to be a type defined in a multifile assembly. TypeNamespace is formed using standard type-naming rules. Avoid this form in your new metadata. It exists solely to maintain backwards compatibility with the original design of the Common Language Runtime.
		// TypeSpec		Not allowed.
		// NIL			This is allowed, and it has special meaning. It indicates that there must be an ExportedType record with the textual name that matches the textual name of this TypeRef (exactly, including the full namespace)
		#endregion
		#region Constructors
		public TypeRefInfo(MetaDataScope scope, UInt32 token, ModuleInfo module) : base(scope, token, module) {
			// The cast throws InvalidCastException if the token does not name a TypeRef row.
			m_Row = (MetaDataTypeRefRow)Scope.FindRowByToken(token);
			m_Row.ParentInfo = this;
		}
		public TypeRefInfo(MetaDataScope scope, MetaDataTableRow row, ModuleInfo module) : base(scope, row, module) {
			m_Row = (MetaDataTypeRefRow)row;
			m_Row.ParentInfo = this;
		}
		#endregion
		#region Implementation
		#region Private
		/// <summary>
		/// Keeps the text after the last dot, e.g. "A.B.List" gives "List"; a name without a dot is
		/// returned whole.
		/// </summary>
		string GetName() {
			int index = m_Row.Name.LastIndexOf('.');
			return (index >= 0) ? m_Row.Name.Substring(index + 1) : m_Row.Name;
		}
		/// <summary>
		/// A nested TypeRef carries no namespace of its own, so it borrows the parent's. Otherwise
		/// it keeps the text before the last dot, e.g. "A.B.List" gives "A.B", and a name without a
		/// dot gives an empty string.
		/// </summary>
		string GetNamespace() {
			if(IsNested && ParentType != null) return ParentType.Namespace;
			int index = m_Row.Name.LastIndexOf('.');
			return (index >= 0) ? m_Row.Name.Substring(0, index) : String.Empty;
		}
		/// <summary>
		/// Walks outward while ResolutionScope points at another TypeRef row and prefixes each
		/// enclosing name with '+'. Example: row "Inner" scoped to TypeRef "Outer", which is scoped
		/// to an AssemblyRef, gives "Outer+Inner".
		/// </summary>
		string GetNestedName() {
			string name = m_Row.Name;
			UInt32 resolutionScope = m_Row.ResolutionScope;
			while(MetaDataToken.TypeFromToken(resolutionScope) == MetaDataToken.mdtTypeRef) {
				MetaDataTypeRefRow parentRow = (MetaDataTypeRefRow)Scope.FindRowByToken(resolutionScope);
				name = parentRow.Name + '+' + name;
				resolutionScope = parentRow.ResolutionScope;
			}
			return name;
		}
		string GetFullName() {
			UInt32 baseScope;
			return GetFullNameAndBaseScope(m_Row, out baseScope, Scope);
		}
		/// <summary>
		/// Does the same walk as GetNestedName, and also reports through baseScope the first
		/// non-TypeRef token reached. ResolveType uses that outermost scope to decide where to
		/// search.
		/// </summary>
		static string GetFullNameAndBaseScope(MetaDataTypeRefRow row, out UInt32 baseScope, MetaDataScope scope) {
			if (row == null) throw new ArgumentNullException("row");
			string name = row.Name;
			UInt32 resolutionScope = row.ResolutionScope;
			while(MetaDataToken.TypeFromToken(resolutionScope) == MetaDataToken.mdtTypeRef) {
				MetaDataTypeRefRow parentRow = (MetaDataTypeRefRow)scope.FindRowByToken(resolutionScope);
				name = parentRow.Name + '+' + name;
				resolutionScope = parentRow.ResolutionScope;
			}
			baseScope = resolutionScope;
			return name;
		}
		#endregion
		/// <summary>
		/// Goes through FullResolvedType, so calling Resolve may load referenced assemblies.
		/// </summary>
		public override ITypeInfo Resolve() {
			return FullResolvedType;
		}
		private ITypeInfo ResolveType() {
			return ResolveType(false);
		}
		/// <summary>
		/// Chooses where to look from the kind of the outermost scope token. With
		/// loadAssemblyAlways false and references not yet loaded, an AssemblyRef scope yields a
		/// placeholder rather than loading anything. A ModuleRef scope yields null in that case,
		/// whatever the flag says.
		/// </summary>
		private ITypeInfo ResolveType(bool loadAssemblyAlways) {
			UInt32 baseScope;
			var fullName = GetFullNameAndBaseScope(m_Row, out baseScope, Scope);
			// Every visibility level is matched, so non-public types in the target are found as
			// well.
			var matches = new TypeMatchOptions { Assembly = true, Family = true, FamilyAndAssembly = true, FamilyOrAssembly = true, Private = true };
			var type = MetaDataToken.TypeFromToken(baseScope);
			var assRefsLoaded = Scope.IsAssemblyReferencesLoaded;
			if(type == MetaDataToken.mdtAssemblyRef) {
				// Row ids in a token are 1-based while AssemblyReferences is 0-based, e.g. rid 3
				// reads index 2.
				UInt32 rid = MetaDataToken.RidFromToken(baseScope) - 1;
				var assemblyRef = Scope.Module.AssemblyReferences[(int)rid];
				if(assRefsLoaded || loadAssemblyAlways) {
					var realAss = assemblyRef.Resolve();
					if(realAss == null) return null;
					// Exported types are checked first; the normal type lookup is used only when
					// no exported type has that full name.
					var exportedType = realAss.GetExportedType(fullName);
					if(exportedType != null) return exportedType;
					return realAss.GetType(fullName, matches);
				} else {
					// The placeholder stays cached until a FullResolvedType access sees it
					// reporting IsUnresolved and replaces it.
					return new UnresolvedTypeInfo(assemblyRef, this);
				}
			} else if(type == MetaDataToken.mdtModuleRef) {
				// This branch ignores loadAssemblyAlways, and a module that cannot be resolved
				// throws instead of returning null.
				if(assRefsLoaded) {
					UInt32 rid = MetaDataToken.RidFromToken(baseScope) - 1;
					var moduleRef = Scope.Module.ModuleReferences[(int)rid];
					var resolvedModule = moduleRef.Resolve();
					if(resolvedModule == null) throw new MetaDataException("Could not resolve module, '{0}'", moduleRef.Name);
					return resolvedModule.GetType(fullName, matches);
				}
			} else if(type == MetaDataToken.mdtModule) {
				return Scope.Module.GetType(fullName, matches);
			} else if(assRefsLoaded)
				throw new MetaDataException(String.Format("Expected assembly reference token but was '0x{0}'", baseScope.ToString("x8")));
			// Reached for a ModuleRef scope before references are loaded, or for an unexpected
			// scope in that same state.
			return null;
		}
		#endregion
		#region Abstraction
		protected override IAssemblyInfo GetAssembly() {
			return ResolvedType == null ? null : ResolvedType.Assembly;
		}
		protected override IModuleInfo GetModule() {
			return ResolvedType == null ? null : ResolvedType.Module;
		}
		/// <summary>
		/// Non-forcing lazy resolution, used by display text, attributes, member lists and the
		/// other cheaper queries.
		/// </summary>
		private ITypeInfo ResolvedType {
			get {
				if(m_ResolvedType == null) m_ResolvedType = ResolveType();
				return m_ResolvedType;
			}
		}
		/// <summary>
		/// Forcing lazy resolution, used by member searches, generic arguments and the type-kind
		/// flags so they can see into other assemblies.
		/// </summary>
		private ITypeInfo FullResolvedType {
			get {
				if ((m_ResolvedType == null) || m_ResolvedType.IsUnresolved) m_ResolvedType = ResolveType(true);
				return m_ResolvedType;
			}
		}
		/// <summary>
		/// Writes nothing when resolution fails or the resolved object is not a TypeInfo.
		/// </summary>
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			if(ResolvedType == null) return;
			var typeInfo = ResolvedType as TypeInfo;
			if(typeInfo == null) return;
			typeInfo.BuildDisplayText(builder, options);
		}
		/// <summary>
		/// Every search returns null when forced resolution fails, so callers cannot tell a missing
		/// member from an unresolvable type.
		/// </summary>
		public override IEventInfo FindEvent(EventPredicate predicate) {
			if (FullResolvedType == null) return null;
			return FullResolvedType.FindEvent(predicate);
		}
		public override IEventInfo[] FindAllEvents(EventPredicate predicate) {
			if (FullResolvedType == null) return null;
			return FullResolvedType.FindAllEvents(predicate);
		}
		public override IEventInfo FindLastEvent(EventPredicate predicate) {
			if (FullResolvedType == null) return null;
			return FullResolvedType.FindLastEvent(predicate);
		}
		public override IFieldInfo FindField(FieldPredicate predicate) {
			if(FullResolvedType == null) return null;
			return FullResolvedType.FindField(predicate);
		}
		public override IFieldInfo[] FindAllFields(FieldPredicate predicate) {
			if (FullResolvedType == null) return null;
			return FullResolvedType.FindAllFields(predicate);
		}
		public override IFieldInfo FindLastField(FieldPredicate predicate) {
			if (FullResolvedType == null) return null;
			return FullResolvedType.FindLastField(predicate);
		}
		public override IMethodInfo FindMethod(MethodPredicate predicate) {
			if (FullResolvedType == null) return null;
			return FullResolvedType.FindMethod(predicate);
		}
		public override IMethodInfo[] FindAllMethods(MethodPredicate predicate) {
			if (FullResolvedType == null) return null;
			return FullResolvedType.FindAllMethods(predicate);
		}
		public override IMethodInfo FindLastMethod(MethodPredicate predicate) {
			if (FullResolvedType == null) return null;
			return FullResolvedType.FindLastMethod(predicate);
		}
		public override IPropertyInfo FindProperty(PropertyPredicate predicate) {
			if (FullResolvedType == null) return null;
			return FullResolvedType.FindProperty(predicate);
		}
		public override IPropertyInfo[] FindAllProperties(PropertyPredicate predicate) {
			if (FullResolvedType == null) return null;
			return FullResolvedType.FindAllProperties(predicate);
		}
		public override IPropertyInfo FindLastProperty(PropertyPredicate predicate) {
			if (FullResolvedType == null) return null;
			return FullResolvedType.FindLastProperty(predicate);
		}
		public override ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			if(ResolvedType == null) return null;
			return ResolvedType.GetCustomAttributes(inherited);
		}
		/// <summary>
		/// Only a resolved TypeInfo can supply generic parameters; any other ITypeInfo
		/// implementation gives null.
		/// </summary>
		public override ITypeInfo GetGenericParameter(int index) {
			if(ResolvedType == null) return null;
			var ti = ResolvedType as TypeInfo;
			if(ti == null) return null;
			return ti.GetGenericParameter(index);
		}
		public override ITypeInfo[] GetInterfaces() {
			if(ResolvedType == null) return null;
			return ResolvedType.GetInterfaces();
		}
		public override bool IsDefined(string attribute, bool inherited) {
			if(ResolvedType == null) return false;
			return ResolvedType.IsDefined(attribute, inherited);
		}
		public override bool IsSubclassOf(string typeName) {
			if(ResolvedType == null) return false;
			return ResolvedType.IsSubclassOf(typeName);
		}
		/// <summary>
		/// A TypeRef reports no struct layout data, even when the resolved type has some.
		/// </summary>
		public override CustomAttributeArgument[] GetStructLayoutArguments() {
			return null;
		}
		public override bool HasStructLayoutAttribute { get { return false; } }
		public override ITypeInfo GenericDefinition {
			get {
				if(ResolvedType == null) return null;
				return ResolvedType.GenericDefinition;
			}
		}
		/// <summary>
		/// Decided from a backtick in the row's own name, without resolving.
		/// </summary>
		public override bool IsGeneric {
			get { return m_Row.Name.LastIndexOf('`') >= 0; }
		}
		public override bool IsGenericDefinition {
			get {
				if(ResolvedType == null) return false;
				return ResolvedType.IsGenericDefinition;
			}
		}
		public override bool HasGenericParameters {
			get {
				if(ResolvedType == null) return false;
				return ResolvedType.HasGenericParameters;
			}
		}
		public override ITypeInfo[] GenericArguments {
			get {
				if(FullResolvedType == null) return null;
				return FullResolvedType.GenericArguments;
			}
		}
		/// <summary>
		/// Parses the digits after the last backtick in FullName, e.g. "Outer+Dictionary`2" gives
		/// 2. A non-digit after the backtick gives 0. An empty suffix, as in "List`", or a number
		/// too large for Int32 makes Parse throw, and the catch turns that into 0.
		/// </summary>
		public override int GenericArgumentsCount {
			get {
				var fullName = FullName;
				if(String.IsNullOrEmpty(fullName)) return 0;
				var index = fullName.LastIndexOf('`');
				if(index < 0) return 0;
				var countStr = fullName.Substring(index + 1);
				foreach(var ch in countStr) {
					if(!Char.IsDigit(ch)) return 0;
				}
				try {
					return Int32.Parse(fullName.Substring(index + 1));
				}
				catch {
					return 0;
				}
			}
		}
		public override string Name { get { return GetName(); } }
		public override string Namespace { get { return GetNamespace(); } }
		public override string FullName { get { return GetFullName(); } }
		public override string FullyQualifiedName {
			get {
				if(ResolvedType == null) return null;
				return ResolvedType.FullyQualifiedName;
			}
		}
		public override ITypeInfo BaseType {
			get {
				if(ResolvedType == null) return null;
				return ResolvedType.BaseType;
			}
		}
		public override ITypeInfo[] Interfaces {
			get {
				if(ResolvedType == null) return null;
				return ResolvedType.Interfaces;
			}
		}
		/// <summary>
		/// True exactly when the row's scope is another TypeRef row.
		/// </summary>
		public override bool IsNested {
			get { return MetaDataToken.TypeFromToken(m_Row.ResolutionScope) == MetaDataToken.mdtTypeRef; }
		}
		public override ITypeInfo ParentType {
			get {
				return MetaDataToken.TypeFromToken(m_Row.ResolutionScope) != MetaDataToken.mdtTypeRef ? null : Module.GetType(m_Row.ResolutionScope);
			}
		}
		public override string NestedName { get { return GetNestedName(); } }
		/// <summary>
		/// NotReferenceable is returned when the type cannot be resolved.
		/// </summary>
		public override Visibility Visibility {
			get {
				if(ResolvedType == null) return DevExpress.ZenmeRix.MetaData.Visibility.NotReferenceable;
				return ResolvedType.Visibility;
			}
		}
		/// <summary>
		/// A TypeRef always names a plain type, so the array, by-ref, pointer and element-type
		/// answers are fixed.
		/// </summary>
		public override bool IsArray {
			get { return false; }
		}
		public override bool IsByRef {
			get { return false; }
		}
		public override bool IsPointer {
			get { return false; }
		}
		public override bool HasElementType {
			get { return false; }
		}
		public override ITypeInfo ElementType {
			get { return null; }
		}
		/// <summary>
		/// The type-kind flags all use forced resolution and answer false when it fails.
		/// </summary>
		public override bool IsClass {
			get {
				if(FullResolvedType == null) return false;
				return FullResolvedType.IsClass;
			}
		}
		public override bool IsDelegate {
			get {
				if(FullResolvedType == null) return false;
				return FullResolvedType.IsDelegate;
			}
		}
		public override bool IsEnum {
			get {
				if(FullResolvedType == null) return false;
				return FullResolvedType.IsEnum;
			}
		}
		public override bool IsInterface {
			get {
				if(FullResolvedType == null) return false;
				return FullResolvedType.IsInterface;
			}
		}
		public override bool IsValueType {
			get {
				if(FullResolvedType == null) return false;
				return FullResolvedType.IsValueType;
			}
		}
		public override bool IsVBModule {
			get {
				if(FullResolvedType == null) return false;
				return FullResolvedType.IsVBModule;
			}
		}
		public override bool IsAbstract {
			get {
				if(FullResolvedType == null) return false;
				return FullResolvedType.IsAbstract;
			}
		}
		public override bool IsSealed {
			get {
				if(FullResolvedType == null) return false;
				return FullResolvedType.IsSealed;
			}
		}
		public override bool IsSerializable {
			get {
				if(FullResolvedType == null) return false;
				return FullResolvedType.IsSerializable;
			}
		}
		public override bool IsImport {
			get {
				if(FullResolvedType == null) return false;
				return FullResolvedType.IsImport;
			}
		}
		/// <summary>
		/// Member lists use the non-forcing getter and can therefore come from an unresolved
		/// placeholder.
		/// </summary>
		public override IFieldInfo[] Fields {
			get {
				if(ResolvedType == null) return null;
				return ResolvedType.Fields;
			}
		}
		/// <summary>
		/// Does nothing when resolution fails.
		/// </summary>
		public override void LoadMethodsForced() {
			if(ResolvedType != null)
				ResolvedType.LoadMethodsForced();
		}
		public override void LoadFieldsForced() {
			if(ResolvedType != null)
				ResolvedType.LoadFieldsForced();
		}
		public override IMethodInfo[] Methods {
			get {
				if(ResolvedType == null) return null;
				return ResolvedType.Methods;
			}
		}
		public override IPropertyInfo[] Properties {
			get {
				if(ResolvedType == null) return null;
				return ResolvedType.Properties;
			}
		}
		public override IEventInfo[] Events {
			get {
				if(ResolvedType == null) return null;
				return ResolvedType.Events;
			}
		}
		/// <summary>
		/// A TypeRef is never a generic parameter, so the index is -1.
		/// </summary>
		public override bool IsGenericParameter { get { return false; } }
		public override int GenericParameterIndex { get { return -1; } }
		public override bool DeclaresExtensionMethods {
			get {
				if(ResolvedType == null) return false;
				return ResolvedType.DeclaresExtensionMethods;
			}
		}
		/// <summary>
		/// Gives false when resolution returns null, so only a cached placeholder or a resolved
		/// type that itself reports unresolved gives true.
		/// </summary>
		public override bool IsUnresolved { get { return ResolvedType == null ? false : ResolvedType.IsUnresolved; } }
		#endregion
	}
}
