using DevExpress.ZenmeRix.MetaData;
                        
namespace DevExpress.ZenmeRix.MetaData {
    #region IModuleReferenceInfo
    ///<summary>
    ///Represents a module reference within an assembly.
    ///</summary>
    public interface IModuleReferenceInfo : IMetaDataInfo, IModuleItem {
        ///<summary>
        ///Resolves this module reference.
        ///</summary>
        ///<returns>The resolved IModuleInfo if found, else null.</returns>
        IModuleInfo     Resolve();
    }
    #endregion
}
