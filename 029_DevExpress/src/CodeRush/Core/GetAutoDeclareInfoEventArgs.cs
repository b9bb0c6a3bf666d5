namespace DevExpress.CodeRush.Core {
	#region GetAutoDeclareInfoEventHandler Event Arguments
	/// <summary>
	/// Has no sender and takes AutoDeclareInfoEventArgs.
	/// </summary>
	public delegate void GetAutoDeclareInfoEventHandler(AutoDeclareInfoEventArgs ea);
	#endregion
}
