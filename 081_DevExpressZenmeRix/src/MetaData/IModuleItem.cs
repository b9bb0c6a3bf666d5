using DevExpress.ZenmeRix.MetaData;
                        
namespace DevExpress.ZenmeRix.MetaData {
    #region IModuleItem
    ///<summary>
    ///An item that belongs to a module.
    ///</summary>
    public interface IModuleItem {
        ///<summary>
        ///The ModuleInfo that owns this item.
        ///</summary>
        IModuleInfo             Module      { get; }
    }
    #endregion
}
