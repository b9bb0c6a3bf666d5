namespace DevExpress.ZenmeRix.MetaData {

    #region TypePredicate
    ///<summary>
    ///Type predicate.
    ///</summary>    
	public delegate bool TypePredicate(ITypeInfo type);
    #endregion
	
}
