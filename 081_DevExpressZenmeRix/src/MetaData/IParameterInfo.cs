/*
 * Describes one parameter of a method or property: its type, the member that owns it, direction,
 * optional and params-array flags, a signature and a private Value.
 */
using System;
using System.ComponentModel;
using DevExpress.ZenmeRix.MetaData.Signatures;
                        
namespace DevExpress.ZenmeRix.MetaData {
    #region IParameterInfo
    public interface IParameterInfo : IAssemblyItem, IModuleItem, IMetaDataInfo, IAttributeSupporter, IDynamicSupporter {
        ITypeInfo           Type            { get; }
		IMemberInfo         ParentMember	{ get; }
		/// <summary>
		/// IsIn and IsOut are separate flags, so one parameter can report both, either or neither.
		/// </summary>
		bool                IsIn            { get; }
		bool                IsOut           { get; }
		bool                IsOptional      { get; }
		bool                IsParamArray    { get; }
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        IParameterSignature Signature       { get; }
        ///<summary>
        /// PRIVATE!!
        ///</summary>
        object              Value           { get; }
    }	
    #endregion
}
