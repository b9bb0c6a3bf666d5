namespace DevExpress.CodeRush.Core {
	#region DelegateMethodGeneratedEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the generation arguments.
	/// </summary>
	public delegate void DelegateMethodGeneratedEventHandler(DelegateMethodGeneratedEventArgs ea);
	#endregion
}
