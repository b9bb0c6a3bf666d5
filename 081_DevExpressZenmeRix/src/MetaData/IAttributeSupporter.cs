/*
 * Lets metadata items report custom attributes, either as attribute info objects or as a check by
 * attribute name, with or without inherited ones.
 */
namespace DevExpress.ZenmeRix.MetaData {
    #region IAttributeSupporter
	public interface IAttributeSupporter {
		ICustomAttributeInfo[] GetCustomAttributes(bool inherited);
		bool IsDefined(string attribute, bool inherited);
	}
    #endregion

    #region ICustomAttributeInfo
    public interface ICustomAttributeInfo : IMetaDataInfo {
        ITypeInfo               Type	    { get; }
        CustomAttributeArgument[]    Arguments	{ get; }
        IMetaDataInfo               Parent      { get; }
        /// <summary>
        /// Typed as IMetaDataInfo rather than IMethodInfo, so callers must test the concrete type
        /// before using it as a method.
        /// </summary>
        IMetaDataInfo           Method      { get; }
    }
    #endregion
	
}
