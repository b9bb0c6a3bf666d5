namespace DevExpress.CodeRush.Core {
	#region CompletionShowType Enumeration
	/// <summary>
	/// Above is zero and is the value of an unset field.
	/// </summary>
	public enum CompletionShowType { Above, Below }
	#endregion
}
