namespace DevExpress.CodeRush.Core {
	#region AnimationSpeed Enumeration
	/// <summary>
	/// Smooth is zero and is the value of an unset field.
	/// </summary>
	public enum AnimationSpeed { Smooth, Fast, None }
	#endregion
}
