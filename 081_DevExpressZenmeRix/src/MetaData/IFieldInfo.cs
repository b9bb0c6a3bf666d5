/*
 * Describes a field member: its type, its visibility and the init-only, literal, not-serialized
 * and static flags, plus a field signature for low-level callers.
 */
using System;
using System.ComponentModel;
using DevExpress.ZenmeRix.MetaData.Signatures;
                        
namespace DevExpress.ZenmeRix.MetaData {
    #region IFieldInfo
    public interface IFieldInfo : IMemberInfo {
        ITypeInfo               Type            { get; }
        Visibility              Visibility      { get; }
        bool            IsInitOnly      { get; }
        bool            IsLiteral       { get; }
        bool            IsNotSerialized { get; }
        bool            IsStatic        { get; }
        /// <summary>
        /// EditorBrowsable only hides a member from code completion; Signature, IsConst and Value
        /// all stay public and callable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        IFieldSignature         Signature       { get; }
        ///<summary>
        ///PRIVATE!!
        ///</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool            IsConst         { get; }
        ///<summary>
        ///PRIVATE!!
        ///</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        object          Value           { get; }
    }
    #endregion
	
}
