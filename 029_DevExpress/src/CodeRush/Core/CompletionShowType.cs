namespace DevExpress.CodeRush.Core {
	#region CompletionShowType Enumeration
	/// <summary>
	/// Above is zero and is the value of an unset field. Explicit (initialize variable's completions):
	/// listed after the others, as Below.
	/// </summary>
	public enum CompletionShowType { Above, Below, Explicit }
	#endregion
}
