                        
namespace DevExpress.ZenmeRix.MetaData {
    #region IFileInfo
    ///<summary>
    ///Represents a file table entry.
    ///</summary>
    public interface IFileInfo : IMetaDataInfo, IAssemblyItem {
        ///<summary>
        ///Resolves the module this file references. If implemented.
        ///</summary>
        ///<returns>The resolved IModuleInfo, else null.</returns>
        IModuleInfo     Resolve();
        ///<summary>
        ///Whether or not this file has metadata.
        ///</summary>
        bool            IsMetaData      { get; }
        ///<summary>
        ///Gets the hash bytes for this file.
        ///</summary>
        byte[]          HashValue       { get; }
    }
    #endregion
	
}
