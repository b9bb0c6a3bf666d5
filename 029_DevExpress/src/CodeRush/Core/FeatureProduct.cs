namespace DevExpress.CodeRush.Core {
	#region FeatureProduct Enumeration
	/// <summary>
	/// An unset field reads as ZenmeRix (0). All marks a feature of every product.
	/// </summary>
	public enum FeatureProduct { ZenmeRix, CodeRush, Refactor, Unknown, All, NonEditor, Suite_IDE_SingleLang_Free }
	#endregion
}
