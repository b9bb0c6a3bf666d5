namespace DevExpress.CodeRush.Core {
	#region AfterParseEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the parse arguments.
	/// </summary>
	public delegate void AfterParseEventHandler(AfterParseEventArgs ea);
	#endregion
}
