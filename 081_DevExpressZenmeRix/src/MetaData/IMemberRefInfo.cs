/*
 * A member reference with parent and signature, which turns into an IMemberInfo either directly or
 * against a given parent type.
 */
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData {
    #region IMemberRefInfo
    public interface IMemberRefInfo : IMetaDataInfo {
		IMetaDataInfo         Parent      { get; }
        IMetaDataSignature Signature   { get; }
		IMemberInfo   GetMemberInfo(ITypeInfo parentType);
		IMemberInfo   GetMemberInfo();
    }
    #endregion
}
