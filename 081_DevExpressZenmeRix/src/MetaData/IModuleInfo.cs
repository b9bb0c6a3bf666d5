using System;

namespace DevExpress.ZenmeRix.MetaData {
    #region IModuleInfo
    /// <summary>
    /// A module inside an assembly. Find returns the first match, FindAll returns every match, and
    /// FindLast returns the last matching row in table order.
    /// </summary>
    public interface IModuleInfo : IMetaDataInfo, IAssemblyItem {
        #region FindField
        ///<summary>
        /// Find FieldDef row by FieldPredicate
        ///</summary>
        IFieldInfo      FindField(FieldPredicate predicate);
        ///<summary>
        /// Find FieldDef rows by FieldPredicate
        ///</summary>
        IFieldInfo[]    FindAllFields(FieldPredicate predicate);
        ///<summary>
        /// Find last FieldDef row by FieldPredicate
        ///</summary>
        IFieldInfo      FindLastField(FieldPredicate predicate);
        #endregion
        #region FindMethod
        ///<summary>
        /// Find MethodDef row by MethodPredicate
        ///</summary>
        IMethodInfo     FindMethod(MethodPredicate predicate);
        ///<summary>
        /// Find MethodDef rows by MethodPredicate
        ///</summary>
        IMethodInfo[]   FindAllMethods(MethodPredicate predicate);
        ///<summary>
        /// Find last MethodDef row by MethodPredicate
        ///</summary>
        IMethodInfo     FindLastMethod(MethodPredicate predicate);
        #endregion
        #region FindProperty
        ///<summary>
        /// Find PropertyDef row by PropertyPredicate
        ///</summary>
        IPropertyInfo   FindProperty(PropertyPredicate predicate);
        ///<summary>
        /// Find PropertyDef rows by PropertyPredicate
        ///</summary>
        IPropertyInfo[] FindAllProperties(PropertyPredicate predicate);
        ///<summary>
        /// Find last PropertyDef row by PropertyPredicate
        ///</summary>
        IPropertyInfo   FindLastProperty(PropertyPredicate predicate);
        #endregion
        #region FindType
        ///<summary>
        /// Find TypeDef row by TypePredicate
        ///</summary>
        ITypeInfo       FindType(TypePredicate predicate);
        ///<summary>
        /// Find TypeDef rows by TypePredicate
        ///</summary>
        ITypeInfo[]     FindAllTypes(TypePredicate predicate);
        ///<summary>
        /// Find last TypeDef row by TypePredicate
        ///</summary>
        ITypeInfo       FindLastType(TypePredicate predicate);
		///<summary>
		///Get a TypeInfo by name.
		///</summary>
		///<param name="name">Search text representing matchable TypeDefRow.</param>
		///<returns>The ITypeInfo representing TypeDefRow, or null.</returns>
		ITypeInfo GetType(string name);
		///<summary>
		///Get a TypeInfo by name and match options.
		///</summary>
		///<param name="name">Search text representing matchable TypeDefRow.</param>
		///<param name="options">Options representing search.</param>
		///<returns>The ITypeInfo representing TypeDefRow, or null.</returns>
		ITypeInfo GetType(string name, TypeMatchOptions options);
		///<summary>
		///Get all types.
		///</summary>
		///<returns>An array of ITypeInfo representing TypeDefRows, or null.</returns>
		ITypeInfo[] GetTypes();
		///<summary>
		///Get a set of types by options.
		///</summary>
		///<param name="options">Options representing search.</param>
		///<returns>An array of ITypeInfo representing TypeDefRows, or null.</returns>
		ITypeInfo[] GetTypes(TypeMatchOptions options);
		#endregion

		/// <summary>
		/// The module version identifier, which distinguishes one compiled build of the module from
		/// another.
		/// </summary>
		Guid            MVID            { get; }
        IAssemblyReferenceInfo[] AssemblyReferences     { get; }
        IModuleReferenceInfo[] ModuleReferences        { get; }
        /// <summary>
        /// GlobalFields and GlobalMethods are declared at module level, outside any type.
        /// </summary>
        IFieldInfo[]        GlobalFields        { get; }
        IMethodInfo[]   GlobalMethods       { get; }
        ITypeInfo[]     Types               { get; }
    }
    #endregion
}
