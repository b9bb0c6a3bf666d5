namespace DevExpress.CodeRush.Core {
	#region ContextResult Enumeration
	/// <summary>
	/// Satisfied is zero, so an unset ContextResult reads as satisfied.
	/// </summary>
	public enum ContextResult { Satisfied, NotSatisfied, DoesNotExist }
	#endregion
	#region ContextSatisfiedEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the event arguments.
	/// </summary>
	public delegate void ContextSatisfiedEventHandler(ContextSatisfiedEventArgs ea);
	#endregion
}
