                        
/*
 * Base most infos here extend: a Name plus display text, optionally shaped by DisplayTextOptions.
 */
namespace DevExpress.ZenmeRix.MetaData {
    #region IMetaDataInfo
    public interface IMetaDataInfo {
        string          GetDisplayText();
        string          GetDisplayText(DisplayTextOptions options);
        string          Name            { get; }
    }
    #endregion
}
