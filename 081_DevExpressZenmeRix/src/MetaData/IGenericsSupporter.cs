                        
/*
 * Generic-shape queries that both ITypeInfo and IMethodInfo inherit: generic or not, open
 * definition or not, and the type arguments with their count.
 */
namespace DevExpress.ZenmeRix.MetaData {
    #region IGenericsSupporter
    public interface IGenericsSupporter {
        bool            IsGeneric               { get; }
        bool            IsGenericDefinition		{ get; }
        bool            HasGenericParameters	{ get; }
		ITypeInfo[]            GenericArguments		{ get; }
		int             GenericArgumentsCount	{ get; }
    }
    #endregion
}
