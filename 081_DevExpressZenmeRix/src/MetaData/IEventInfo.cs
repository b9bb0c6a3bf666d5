/*
 * Describes an event member: its type, its add, remove and fire accessor methods, and whether it
 * is static, plus its visibility.
 */
using System;
using DevExpress.ZenmeRix.MetaData;
                        
namespace DevExpress.ZenmeRix.MetaData {
    #region IEventInfo
    public interface IEventInfo : IMemberInfo {
        ITypeInfo               Type        { get; }
        IMethodInfo             AddMethod   { get; }
        IMethodInfo             RemoveMethod{ get; }
        IMethodInfo             FireMethod  { get; }
        bool            IsStatic        { get; }
        Visibility      Visibility      { get; }
    }
    #endregion
}
