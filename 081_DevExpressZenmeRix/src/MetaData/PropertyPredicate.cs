namespace DevExpress.ZenmeRix.MetaData {

	#region PropertyPredicate
	///<summary>
	///Property predicate.
	///</summary>
    public delegate bool PropertyPredicate(IPropertyInfo property);
	#endregion
}
