namespace DevExpress.CodeRush.Core {
	#region AnimationSpeed Enumeration
	/// <summary>
	/// Normal is zero and is the value of an unset field.
	/// </summary>
	public enum AnimationSpeed { Normal, Fast, None }
	#endregion
}
