using System.ComponentModel;
                        
namespace DevExpress.ZenmeRix.MetaData {
    #region ITypeInfo
    /// <summary>
    /// Type metadata for definitions, references, arrays, pointers, by-ref types and generic
    /// parameters. Its search methods follow the same first, all and last convention as
    /// IModuleInfo.
    /// </summary>
    public interface ITypeInfo : IMetaDataInfo, IAssemblyItem, IModuleItem, IGenericsSupporter, IAttributeSupporter {
		/// <summary>
		/// FindEvent by EventPredicate
		/// </summary>
		IEventInfo FindEvent(EventPredicate predicate);
		/// <summary>
		/// Find EventRow rows by EventPredicate
		/// </summary>
		IEventInfo[] FindAllEvents(EventPredicate predicate);
		/// <summary>
		/// Find last EventRow row by EventPredicate
		/// </summary>
		IEventInfo FindLastEvent(EventPredicate predicate);

        /// <summary>
        /// Find FieldDef row by FieldPredicate
        /// </summary>
        IFieldInfo      FindField(FieldPredicate predicate);

        /// <summary>
        /// Find FieldDef rows by FieldPredicate
        /// </summary>
        IFieldInfo[]    FindAllFields(FieldPredicate predicate);

        /// <summary>
        /// Find last FieldDef row by FieldPredicate
        /// </summary>
        IFieldInfo      FindLastField(FieldPredicate predicate);
        /// <summary>
        /// Find MethodDef row by MethodPredicate
        /// </summary>
        IMethodInfo     FindMethod(MethodPredicate predicate);

        /// <summary>
        /// Find MethodDef rows by MethodPredicate
        /// </summary>
        IMethodInfo[]   FindAllMethods(MethodPredicate predicate);

        /// <summary>
        /// Find last MethodDef row by MethodPredicate
        /// </summary>
        IMethodInfo     FindLastMethod(MethodPredicate predicate);
        /// <summary>
        /// Find PropertyDef row by PropertyPredicate
        /// </summary>
        IPropertyInfo   FindProperty(PropertyPredicate predicate);

        /// <summary>
        /// Find PropertyDef rows by PropertyPredicate
        /// </summary>
        IPropertyInfo[] FindAllProperties(PropertyPredicate predicate);

        /// <summary>
        /// Find last PropertyDef row by PropertyPredicate
        /// </summary>
        IPropertyInfo   FindLastProperty(PropertyPredicate predicate);

        /// <summary>
        /// The method form of Interfaces.
        /// </summary>
        ITypeInfo[]     GetInterfaces();
        /// <summary>
        /// Turns a type reference into the definition held by the owning assembly.
        /// </summary>
        ITypeInfo       Resolve();
        /// <summary>
        /// Compares base types by name, so the base type does not need to be loaded as an
        /// ITypeInfo.
        /// </summary>
        bool            IsSubclassOf(string typeName);
        string          Namespace               { get; }
        /// <summary>
        /// FullName includes the namespace, and FullyQualifiedName adds the assembly on top of
        /// that.
        /// </summary>
        string          FullName                { get; }
        string          FullyQualifiedName      { get; }
        ITypeInfo       BaseType                { get; }
        ITypeInfo[]            Interfaces              { get; }
        /// <summary>
        /// For nested types, ParentType is the enclosing type and NestedName is the name within it.
        /// </summary>
        bool            IsNested                { get; }
        ITypeInfo       ParentType              { get; }
        string          NestedName              { get; }
        Visibility      Visibility              { get; }
        bool            IsArray                 { get; }
        bool            IsByRef                 { get; }
        bool            IsPointer               { get; }
        /// <summary>
        /// ElementType is the underlying type of an array, by-ref or pointer type. For example,
        /// int[] has the element type int.
        /// </summary>
        bool            HasElementType          { get; }
        ITypeInfo       ElementType             { get; }
        bool            HasDependencyMembers    { get; }
        bool            IsClass                 { get; }
        bool            IsDelegate              { get; }
        bool            IsEnum                  { get; }
        bool            IsInterface             { get; }
        bool            IsValueType             { get; }
        /// <summary>
        /// True for a Visual Basic Module, whose members are all static.
        /// </summary>
        bool            IsVBModule              { get; }
        bool            IsAbstract              { get; }
        bool            IsSealed                { get; }
        bool            IsSerializable          { get; }
        bool            IsImport                { get; }
        IFieldInfo[]       Fields                  { get; }
        IMethodInfo[]      Methods                 { get; }
        IPropertyInfo[]    Properties              { get; }
        ///<summary>
        /// EventRows
        ///</summary>
        IEventInfo[]       Events                  { get; }
        /// <summary>
        /// GenericDefinition is the open type behind a constructed generic. GenericParameterIndex
        /// is the zero-based position of a generic parameter, so the T in Dictionary&lt;K,T&gt; has
        /// index 1.
        /// </summary>
        ITypeInfo       GenericDefinition       { get; }
        bool            IsGenericParameter      { get; }
        int             GenericParameterIndex   { get; }
        /// <summary>
        /// True when the type contains extension methods.
        /// </summary>
        bool            DeclaresExtensionMethods{ get; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool IsUnresolved { get; }
        bool            HasStructLayoutAttribute    { get; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        CustomAttributeArgument[] GetStructLayoutArguments();
        /// <summary>
        /// The forced loaders fill the fields and methods immediately instead of waiting for first
        /// access.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void            LoadMethodsForced();
        [EditorBrowsable(EditorBrowsableState.Never)]
        void            LoadFieldsForced();
    }
	#endregion
	
	#region ITypeInfoProxyElement
	/// <summary>
	/// Wraps another type. RealType is the wrapped type that the proxy stands for.
	/// </summary>
	public interface ITypeInfoProxyElement : ITypeInfo {
		ITypeInfo		RealType		{ get; }
	}
	#endregion
	
}
