namespace DevExpress.CodeRush.Core {
	#region AfterTextExpansionEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the expansion arguments.
	/// </summary>
	public delegate void AfterTextExpansionEventHandler(AfterTextExpansionEventArgs ea);
	#endregion
}
