namespace DevExpress.CodeRush.Core {
	#region AnimationSpeed Enumeration
	/// <summary>
	/// Normal is zero and is the value of an unset field.
	/// </summary>
	public enum AnimationSpeed { Normal,
    /// <summary>The normal speed, under the name the designers of some plug-ins write.</summary>
    Slow = Normal, Fast, None,
    /// <summary>The extractions' designers' names: no animation, and the fast one.</summary>
    Instant = None, Fastest = Fast,
    /// <summary>The move members' designers' name: the normal speed.</summary>
    Default = Normal,
    /// <summary>The table picker's (011) name: no animation.</summary>
    DoNotAnimate = None,
    /// <summary>Property to method's designer's name: the normal speed.</summary>
    Medium = Normal }
	#endregion
}
