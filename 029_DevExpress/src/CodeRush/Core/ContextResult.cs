namespace DevExpress.CodeRush.Core {
	#region ContextResult Enumeration
	/// <summary>
	/// Satisfied is zero, so an unset ContextResult reads as satisfied.
	/// </summary>
	public enum ContextResult { Satisfied, NotSatisfied, DoesNotExist,
		// The context resolver's (105) names for the same answers.
		Available = Satisfied, Unavailable = NotSatisfied, Unknown = DoesNotExist,
		// The text field engine's (138) name.
		Yes = Satisfied,
		// The extractions' names.
		True = Satisfied, No = Satisfied,
		// Create method stub's name.
		False = NotSatisfied }
	#endregion
	#region ContextSatisfiedEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the event arguments.
	/// </summary>
	public delegate void ContextSatisfiedEventHandler(ContextSatisfiedEventArgs ea);
	#endregion
}
