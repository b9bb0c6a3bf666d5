namespace DevExpress.ZenmeRix.MetaData {

	#region MethodPredicate
	///<summary>
	///Method predicate.
	///</summary>    
    public delegate bool MethodPredicate(IMethodInfo method);
	#endregion
	
}
