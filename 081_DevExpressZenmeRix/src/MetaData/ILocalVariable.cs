/*
 * A local variable slot: its type and whether it is pinned.
 */
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.ZenmeRix.MetaData {

    #region ILocalVariable
    public interface ILocalVariable {
        ITypeInfo   Type    { get; }
        bool            Pinned  { get; }
    }
    #endregion
}
