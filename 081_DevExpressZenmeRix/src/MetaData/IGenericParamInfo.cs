using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.ZenmeRix.MetaData {
    #region IGenericParamInfo
    ///<summary>
    ///Generic type parameter.
    ///</summary>    
    public interface IGenericParamInfo {
        ///<summary>
        ///Access flags for the generic param. Read the ECMA spec or use Mono.Cecil.GenericParameter.
        ///</summary>
        TypeParameterDirection TypeParameterDirection          { get; }
        ///<summary>
        ///The constraints placed upon this type.
        ///</summary>
        ITypeInfo[]            GenericParamConstraints         { get; }
    }
    #endregion
}
