/*
 * Describes a property member: type, parameters, getter and setter methods, staticness, visibility
 * and signature.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.MetaData.Signatures;
                        
namespace DevExpress.ZenmeRix.MetaData {
    #region IPropertyInfo
    public interface IPropertyInfo : IMemberInfo {
        ITypeInfo               Type        { get; }
        IParameterInfo[]        Parameters  { get; }
        /// <summary>
        /// Access gives readability as one PropertyAccess value, while CanRead and CanWrite give
        /// the same kind of answer as two booleans.
        /// </summary>
        PropertyAccess          Access      { get; }
        bool            CanRead     { get; }
        bool            CanWrite    { get; }

        IMethodInfo             GetMethod   { get; }
        IMethodInfo             SetMethod   { get; }
        bool            IsStatic    { get; }
        Visibility              Visibility  { get; }
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        IPropertySignature      Signature   { get; }
    }
    #endregion

}
