using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.ZenmeRix.MetaData {

    #region IDynamicSupporter
    ///<summary>
    ///Can answer dynamic information.
    ///</summary>    
    public interface IDynamicSupporter {
        ///<summary>
        ///Indicates infomation came from a reflected Assembly.
        ///</summary>
        bool            IsDynamic       { get; }
    }
    #endregion
}
