                        
/*
 * Base for event, field, method and property infos, adding the declaring ParentType.
 */
namespace DevExpress.ZenmeRix.MetaData {
    #region IMemberInfo
    public interface IMemberInfo : IMetaDataInfo, IAssemblyItem, IModuleItem, IAttributeSupporter, IDynamicSupporter {
    	ITypeInfo           ParentType		{ get; }
    }
    #endregion
}
