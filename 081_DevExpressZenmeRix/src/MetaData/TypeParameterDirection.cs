namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// The variance of a generic parameter, as its GenericParam row's flags give it.
	/// </summary>
	public enum TypeParameterDirection {
		None = 0,
		Covariant = 1,
		Contravariant = 2
	}
}
