using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Configuration.Assemblies;
using System.Globalization;
using DevExpress.ZenmeRix.AssemblyResolver;
using DevExpress.ZenmeRix.MetaData;
                        
namespace DevExpress.ZenmeRix.MetaData {
                        

                        
    #region IAssemblyInfo
    ///<summary>
    ///Represents a .NET Assembly.
    ///Can built from either an actual Assembly or MetaData.
    ///</summary>
    public interface IAssemblyInfo : IMetaDataInfo, IAssemblyItem, IAttributeSupporter {
        ///<summary>
        ///Find a TypeInfo by predicate.
        ///</summary>
        ///<param name="predicate">A TypePredicate representing the signature of the search pattern.</param>
        ///<returns>The ITypeInfo representing TypeDefRow, or null.</returns>
        ITypeInfo               FindType(TypePredicate predicate);
        ///<summary>
        ///Find a set of types by predicate.
        ///</summary>
        ///<param name="predicate">A TypePredicate representing the signature of the search pattern.</param>
        ///<returns>An array of ITypeInfo representing TypeDefRows.</returns>
        ITypeInfo[]             FindAllTypes(TypePredicate predicate);
        ///<summary>
        ///Find a TypeInfo by predicate. If more than one match, return the last row.
        ///</summary>
        ///<param name="predicate">A TypePredicate representing the signature of the search pattern.</param>
        ///<returns>The ITypeInfo representing TypeDefRow, or null.</returns>
        ITypeInfo               FindLastType(TypePredicate predicate);
        ///<summary>
        ///Get a TypeInfo by name.
        ///</summary>
        ///<param name="name">Search text representing matchable TypeDefRow.</param>
        ///<returns>The ITypeInfo representing TypeDefRow, or null.</returns>
        ITypeInfo               GetType(string name);
        ///<summary>
        ///Get a TypeInfo by name and match options.
        ///</summary>
        ///<param name="name">Search text representing matchable TypeDefRow.</param>
        ///<param name="options">Options representing search.</param>
        ///<returns>The ITypeInfo representing TypeDefRow, or null.</returns>
        ITypeInfo               GetType(string name, TypeMatchOptions options);
        ///<summary>
        ///Get all types.
        ///</summary>
        ///<returns>An array of ITypeInfo representing TypeDefRows, or null.</returns>
        ITypeInfo[]             GetTypes();
        ///<summary>
        ///Get a set of types by options.
        ///</summary>
        ///<param name="options">Options representing search.</param>
        ///<returns>An array of ITypeInfo representing TypeDefRows, or null.</returns>
        ITypeInfo[]             GetTypes(TypeMatchOptions options);
        /// <summary>
        /// Get exported type by name
        /// </summary>
        /// <param name="name">Exported type full name.</param>
        /// <returns>The ITypeInfo representing exported type, or null.</returns>
        ITypeInfo               GetExportedType(string name);
        /// <summary>
        /// Get all exported types
        /// </summary>
        /// <returns>An array of ITypeInfo representing exported types, or null.</returns>
        ITypeInfo[]             GetExportedTypes();
        ///<summary>
        ///Get a ModuleInfo by name.
        ///</summary>
        ///<param name="name">Search text representing the ModuleDefRow.</param>
        ///<returns>The ModuleInfo if found or null.</returns>
        IModuleInfo             GetModule(string name);
        ///<summary>
        ///Resolve the assembly reference.
        ///</summary>
        ///<returns>The current instance.</returns>
        IAssemblyInfo           Resolve();
        ///<summary>
        ///Gets the version number of this assembly.
        ///</summary>
        System.Version           Version             { get; }
        ///<summary>
        ///Gets culture information to govern bindings performed using this reference.
        ///</summary>
        System.Globalization.CultureInfo    Culture             { get; }
        ///<summary>
        ///Gets the public key token to govern bindings performed using this reference.
        ///</summary>
        byte[]                  PublicKeyToken      { get; }
        ///<summary>
        ///Gets a string containing a concise description of this reference.
        ///</summary>
        string                  FullName            { get; }
        ///<summary>
        ///Gets the HashAlgorithm used.
        ///</summary>
        AssemblyHashAlgorithm   HashAlgorithm       { get; }
        ///<summary>
        ///Gets the public key of this assembly.
        ///</summary>
        byte[]                  PublicKey           { get; }
        ///<summary>
        ///Gets the modules in this assembly.
        ///</summary>
        IModuleInfo[]           Modules             { get; }
        ///<summary>
        ///Gets the files in the file table of an assembly manifest.
        ///</summary>
        IFileInfo[]             Files               { get; }
        ///<summary>
        ///Gets the resources in the resource table of an assembly manifest.
        ///</summary>
        IManifestResourceInfo[] ManifestResources   { get; }
		///<summary>
		///Sets the current module.
		///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        void SetModule(byte[] bytes, ScopeOptions options, IAssemblyResolver assemblyResolver, bool hasInternalVisibleAttribute);
        ///<summary>
        ///Returns true if this is a resolving context assembly.
        ///</summary>
        bool IsUnresolved
        {
            get;
        }
        ///<summary>
        ///FindInfoByToken
        ///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        IMetaDataInfo FindInfoByToken(int token, ITypeInfo ownerType = null, int parentTypeToken = 0);
        ///<summary>
        ///GetToken
        ///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        int GetToken(ref IMetaDataInfo info, bool refShouldBeResolved);
        ///<summary>
        ///GetMetaDataFlags
        ///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        int GetMetaDataFlags(int token);
        ///<summary>
        ///FindReferenceToken
        ///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        int FindReferenceToken(IMetaDataInfo defInfo);
        ///<summary>
        ///EnumerateMethodsWithInstructions
        ///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        IEnumerable<KeyValuePair<int, IEnumerable<Instruction>>> EnumerateMethodsWithInstructions();
        ///<summary>
        ///EnumerateExtensionMethods
        ///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        IEnumerable<IMethodInfo> EnumerateExtensionMethods();
        ///<summary>
        ///EnumeratePInvokes
        ///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        IEnumerable<IMethodInfo> EnumerateDllImports();
		///<summary>
		///EnumeratePossibleOverrides
		///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        IEnumerable<IMethodInfo> EnumeratePossibleOverrides(IMethodInfo method);
		///<summary>
		///EnumerateAllMethods
		///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        IEnumerable<IMethodInfo> EnumerateAllMethods();
		///<summary>
		///EnumerateAllFields
		///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        IEnumerable<IFieldInfo> EnumerateAllFields();
    }
    #endregion

    #region IAssemblyItem
    ///<summary>
    ///An item that belongs to an assembly.
    ///</summary>
    public interface IAssemblyItem {
        ///<summary>
        ///The AssemblyInfo that owns this item.
        ///</summary>
        IAssemblyInfo   Assembly    { get; }
    }
    #endregion

    #region IAssemblyReferenceInfo
    ///<summary>
    ///Represents an assembly reference within another assembly.
    ///</summary>
    public interface IAssemblyReferenceInfo : IMetaDataInfo, IAssemblyItem {
        ///<summary>
        ///Resolve this assembly reference.
        ///</summary>
        ///<returns>The IAssemblyInfo representing this reference. Null on fail.</returns>
        IAssemblyInfo       Resolve();
        ///<summary>
        ///Gets the version number of the assembly.
        ///</summary>
        System.Version       Version             { get; }
        ///<summary>
        ///Gets culture information to govern bindings performed using this reference.
        ///</summary>
        System.Globalization.CultureInfo Culture         { get; }
        ///<summary>
        ///Gets the public key token to govern bindings performed using this reference.
        ///</summary>
        byte[]              PublicKeyToken  { get; }
        ///<summary>
        ///Gets a string containing a concise description of this reference.
        ///</summary>
        string              FullName        { get; }
    }
    #endregion

    #region IAssemblyResolver
	/// <summary>
	/// Represents an assembly resolver.
	/// </summary>
	public interface IAssemblyResolver
	{
		/// <summary>
		/// Resolves the IAssemblyInfo object given this reference
		/// </summary>
		/// <param name="fullName">The full name of the assembly to resolve</param>
		/// <param name="context">An IResolvingContext object</param>
		/// <returns>An IAssemblyInfo object or null depending on whether the load was successful</returns>
        IAssemblyInfo Resolve(string fullName, IResolvingContext context);

		/// <summary>
		/// Resolves the IAssemblyInfo object given this reference
		/// </summary>
		/// <param name="fullName">The full name of the assembly to resolve</param>
		/// <param name="context">An IResolvingContext object</param>
		/// <param name="options">A bitwise operation combination of ScopeOptions</param>
		/// <returns>An IAssemblyInfo object or null depending on whether the load was successful</returns>
        IAssemblyInfo Resolve(string fullName, IResolvingContext context, ScopeOptions options);

		/// <summary>
		/// Resolves the IAssemblyInfo object given this reference
		/// </summary>
		/// <param name="partialName">The partial name of the assembly to resolve</param>
		/// <param name="context">An IResolvingContext object</param>
		/// <returns>An IAssemblyInfo object or null depending on whether the load was successful</returns>
        IAssemblyInfo ResolvePartial(string partialName, IResolvingContext context);

		/// <summary>
		/// Resolves the IAssemblyInfo object given this reference
		/// </summary>
		/// <param name="partialName">The partial name of the assembly to resolve</param>
		/// <param name="context">An IResolvingContext object</param>
		/// <param name="options">A bitwise operation combination of ScopeOptions</param>
		/// <returns>An IAssemblyInfo object or null depending on whether the load was successful</returns>
        IAssemblyInfo ResolvePartial(string partialName, IResolvingContext context, ScopeOptions options);

		/// <summary>
		/// Resolves the IAssemblyInfo object given this reference
		/// </summary>
		/// <param name="reference">A reference to an IAssemblyReferenceInfo object to resolve</param>
		/// <param name="options">A bitwise operation combination of ScopeOptions</param>
		/// <returns>An IAssemblyInfo object or null depending on whether the load was successful</returns>
        IAssemblyInfo Resolve(IAssemblyReferenceInfo reference, ScopeOptions options);

		/// <summary>
		/// Resolves the IAssemblyInfo object given this reference
		/// </summary>
		/// <param name="reference">A reference to an IAssemblyReferenceInfo object to resolve</param>
		/// <param name="options">A bitwise operation combination of ScopeOptions</param>
		/// <returns>An IAssemblyInfo object or null depending on whether the load was successful</returns>
        IAssemblyInfo ResolvePartial(IAssemblyReferenceInfo reference, ScopeOptions options);
	}
    #endregion

}
