/*
 * Represents a type that is known only by name from a type reference, with no definition behind
 * it. The constructor copies the naming data from a TypeRefInfo and wraps the assembly reference
 * in an UnresolvedAssemblyInfo. Every member that would need the type's definition returns null,
 * false, zero or an empty array, so callers can walk this object like any other type but find no
 * members, base type, interfaces or generic data. Callers can tell it apart from a real type by
 * checking IsUnresolved, which returns true.
 */
using System.Configuration.Assemblies;
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	internal class UnresolvedTypeInfo : TypeInfo {
		/// <summary>
		/// Created per instance from the assembly reference. Its name, version and culture are read
		/// through to that reference, and its type and module lookups return nothing.
		/// </summary>
		UnresolvedAssemblyInfo _UnresolvedAssembly;
		string _Name;
		string _FullName;
		string _Namespace;
		bool _IsNested;
		ITypeInfo _ParentType;
		string _NestedName;

		/// <summary>
		/// The naming values are read from typeRef only once, here. This object does not follow
		/// later changes to typeRef's properties, although ParentType still points to the same
		/// object typeRef returned.
		/// </summary>
		public UnresolvedTypeInfo(AssemblyReferenceInfo assemblyRef, TypeRefInfo typeRef) {
			_UnresolvedAssembly = new UnresolvedAssemblyInfo(assemblyRef);
			_Name = typeRef.Name;
			_FullName = typeRef.FullName;
			_Namespace = typeRef.Namespace;
			_IsNested = typeRef.IsNested;
			_ParentType = typeRef.ParentType;
			_NestedName = typeRef.NestedName;
		}


		protected override IAssemblyInfo GetAssembly() {
			return _UnresolvedAssembly;
		}
		protected override IModuleInfo GetModule() {
			return null;
		}
		/// <summary>
		/// The options are ignored and the type's full name is always appended.
		/// UnresolvedAssemblyInfo.GetDisplayText, by contrast, checks UseFullAssemblyNames.
		/// </summary>
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append(_FullName);
		}
		#region ITypeInfo Members
		public override ITypeInfo GetGenericParameter(int index) {
			return null;
		}
		public override ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			return MemoryHelper.EmptyCustomAttributeArray;
		}
		public override bool IsDefined(string attribute, bool inherited) {
			return false;
		}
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
		public override ITypeInfo[] GetInterfaces() {
			return MemoryHelper.EmptyTypeArray;
		}
		public override bool IsSubclassOf(string typeName) {
			return false;
		}
		/// <summary>
		/// This returns null, not an empty array as most array-returning members here do, so
		/// callers must check for null before using the result.
		/// </summary>
		public override CustomAttributeArgument[] GetStructLayoutArguments() {
			return null;
		}
		public override string Name {
			get { return _Name; }
		}
		public override string Namespace {
			get { return _Namespace; }
		}
		public override string FullName {
			get { return _FullName; }
		}
		public override bool HasStructLayoutAttribute {
			get { return false; }
		}
		/// <summary>
		/// Joins the type's full name with the assembly reference's full name. For example,
		/// "Ns.Outer" in an assembly whose full name is "Lib" gives "Ns.Outer, Lib".
		/// </summary>
		public override string FullyQualifiedName {
			get { return _FullName + ", " + _UnresolvedAssembly.FullName; }
		}
		public override string NestedName {
			get { return _NestedName; }
		}
		public override bool IsNested {
			get { return _IsNested; }
		}
		public override ITypeInfo ParentType {
			get { return _ParentType; }
		}
		public override ITypeInfo GenericDefinition {
			get { return null; }
		}
		public override bool IsGeneric {
			get { return false; }
		}
		public override bool IsGenericDefinition {
			get { return false; }
		}
		public override bool HasGenericParameters {
			get { return false; }
		}
		public override ITypeInfo[] GenericArguments {
			get { return MemoryHelper.EmptyTypeArray; }
		}
		public override int GenericArgumentsCount {
			get { return 0; }
		}
		public override ITypeInfo BaseType {
			get { return null; }
		}
		public override ITypeInfo[] Interfaces {
			get { return MemoryHelper.EmptyTypeArray; }
		}
		/// <summary>
		/// Every unresolved type reports Private, since no definition exists to read its real
		/// visibility from.
		/// </summary>
		public override Visibility Visibility {
			get { return Visibility.Private; }
		}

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
		public override bool IsClass {
			get { return false; }
		}
		public override bool IsDelegate {
			get { return false; }
		}
		public override bool IsEnum {
			get { return false; }
		}
		public override bool IsInterface {
			get { return false; }
		}
		public override bool IsValueType {
			get { return false; }
		}
		public override bool IsVBModule {
			get { return false; }
		}

		public override bool IsAbstract {
			get { return false; }
		}
		public override bool IsSealed {
			get { return false; }
		}
		public override bool IsSerializable {
			get { return false; }
		}
		public override bool IsImport {
			get { return false; }
		}

		public override IFieldInfo[] Fields {
			get { return MemoryHelper.EmptyFieldArray; }
		}
		/// <summary>
		/// Does nothing, because there is no metadata to load. Methods and Fields stay empty
		/// whether or not these are called.
		/// </summary>
		public override void LoadMethodsForced() {
		}
		public override void LoadFieldsForced() {
		}
		public override IMethodInfo[] Methods {
			get { return MemoryHelper.EmptyMethodArray; }
		}
		public override IPropertyInfo[] Properties {
			get { return MemoryHelper.EmptyPropertyArray; }
		}
		public override IEventInfo[] Events {
			get { return MemoryHelper.EmptyEventArray; }
		}
		public override bool IsGenericParameter {
			get { return false; }
		}
		public override int GenericParameterIndex {
			// Zero is not a real parameter index here. It only pairs with IsGenericParameter
			// returning false.
			get { return 0; }
		}
		public override bool DeclaresExtensionMethods {
			get { return false; }
		}
		public override bool IsUnresolved {
			get { return true; }
		}
		#endregion
	}
}
