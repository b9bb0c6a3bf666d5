namespace DevExpress.CodeRush.Core {
	#region AfterTemplateExpandEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the expansion arguments.
	/// </summary>
	public delegate void AfterTemplateExpandEventHandler(AfterTemplateExpandEventArgs ea);
	#endregion
}
