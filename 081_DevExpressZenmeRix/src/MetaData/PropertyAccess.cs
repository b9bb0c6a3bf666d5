                        
/*
 * Plain enum valued 0 to 3, reported by IPropertyInfo.Access.
 */
namespace DevExpress.ZenmeRix.MetaData {
    #region PropertyAccess
	public enum PropertyAccess {
		None,
		ReadOnly,
		WriteOnly,
		ReadWrite,
	}
    #endregion

}
