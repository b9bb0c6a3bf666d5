                        
/*
 * Each name spells the stack slots an IL instruction pushes; VarPush means the count varies.
 */
namespace DevExpress.ZenmeRix.MetaData {
    #region PushStackData
    public enum PushStackData {
        Push0,
        Push1,
        Push1Push1,
        PushI,
        PushI8,
        PushR4,
        PushR8,
        PushRef,
        VarPush,
    }
    #endregion
	
}
