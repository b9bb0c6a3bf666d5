using System.ComponentModel;
using DevExpress.CodeRush.Common.Collections;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.MetaData.Signatures;
                        
namespace DevExpress.ZenmeRix.MetaData {
    #region IMetaDataScope
    ///<summary>
    ///Represents a parsed .cs file, .dll, .exe, .winmd.
    ///</summary>
    public interface IMetaDataScope {

        /// <summary>
        /// Retrieve table by table type.
        /// </summary>
        /// <param name="type">Kind of table to retrieve.</param>
        /// <returns>IMetaDataTable representing the table. Or null on a failure, or the table has not been found.</returns>
        IMetaDataTable GetTable(MetaDataTableType type);
        ///<summary>
        ///Load all elements and elements within elements.
        ///</summary>
        void			ForceLoad();
        ///<summary>
        ///Reselects the root row on the scope item that first created this scope.
        ///</summary>
        void            Reload();
        ///<summary>
        ///Reselects the root row on the scope item that first loaded this scope.
        ///Indicates what scope item scope and whether or not the file has been modified.
        ///</summary>
        bool            ReloadIfModified();
        /// <summary>
        /// Close(bool) lets the caller say whether the scope's underlying data is released as well.
        /// </summary>
        void            Close();
        void            Close(bool release);

        ///<summary>
        ///The path this scoped loaded from.
        ///</summary>
        string          Location        { get; }
        ///<summary>
        ///The AssemblyInfo table row of this scope.
        ///</summary>
        IAssemblyInfo   Assembly        { get; }
        ///<summary>
        ///The ModuleInfo table row of this scope.
        ///</summary>
        IModuleInfo     Module          { get; }
        ///<summary>
        ///The currently loaded tables.
        ///</summary>
        IMetaDataTable[]      Tables          { get; }
		/// <summary>
		/// The two-argument form narrows the lookup to the named assembly. The single-argument form
		/// applies no such restriction.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		ITypeInfo FindType(string typeName, string assemblyName);
		[EditorBrowsable(EditorBrowsableState.Never)]
		ITypeInfo FindType(string typeName);


        /// <summary>
        /// Records whether referenced assemblies have been loaded for this scope. See
        /// ScopeOptions.LoadAssemblyReferences.
        /// </summary>
        bool            IsAssemblyReferencesLoaded      { get; set; }
        ///<summary>
        /// Gets or sets the value indicating whether internal members will be loaded.
        ///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool LoadInternalMembers { get; set; }
        ///<summary>
        /// Gets or sets the value indicating whether private members will be loaded.
        ///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool LoadPrivateMembers { get; set; }
        ///<summary>
        ///An optimized common lookup for InternalsVisible.
        ///</summary>
		string[] FriendAssemblyNames { get; }
        XmlNamespaces   XmlNamespaces   { get; }
        XmlPrefixes     XmlPrefixes     { get; }
        ///<summary>
        /// Returns true if the field is required to represent an unresolved InvisibleInfo-type class.
        ///</summary>
        ///<param name="name">Full field name to look for.</param>
		bool IsInvisibleType(string name);
    }
    #endregion

    #region IMetaDataScopeItem
    ///<summary>
    ///An item that belongs to a scope.
    ///</summary>
    public interface IMetaDataScopeItem {
        ///<summary>
        ///The IMetaDataScope this item was created in.
        ///</summary>
        IMetaDataScope        Scope       { get; }
    }
    #endregion
	
    #region IMetaDataTable
    ///<summary>
    ///A remapped MetaDataTable class, written in C#.
    ///</summary>    
    public interface IMetaDataTable : IMetaDataScopeItem {
        ///<summary>
        /// The type of the table.
        ///</summary>
        int             ID      { get; }
        ///<summary>
        ///The rows in this tables.
        ///</summary>
        IMetaDataTableRow[]   Rows    { get; }
    }
    #endregion

    #region IMetaDataTableItem
    ///<summary>
    ///An item that belongs to a table.
    ///</summary>
    public interface IMetaDataTableItem : IMetaDataScopeItem {
        ///<summary>
        ///The table this item belongs.
        ///</summary>
        IMetaDataTable        Table       { get; }
        ///<summary>
        ///The ID property.
        ///</summary>
        int             ID          { get; }
    }
    #endregion
	
    #region IMetaDataTableRow
    ///<summary>
    ///An item that represents a table row.
    ///</summary>
    public interface IMetaDataTableRow : IMetaDataScopeItem {
        ///<summary>
        ///The table this row belongs.
        ///</summary>
        IMetaDataTable        Table   { get; }
        ///<summary>
        ///The ID property.
        ///</summary>
        int             ID      { get; }
    }
    #endregion
	
}
