                        
namespace DevExpress.ZenmeRix.MetaData {
    #region IManifestResourceInfo
    ///<summary>
    /// Represents a file or assembly that is part of this assembly.
    ///</summary>
    public interface IManifestResourceInfo : IMetaDataInfo, IAssemblyItem {
        ///<summary>
        ///File data.
        ///</summary>
        byte[]      FileData    { get; }
    }
    #endregion
	
}
