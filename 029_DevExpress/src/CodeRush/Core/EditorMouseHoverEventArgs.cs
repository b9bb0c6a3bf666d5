namespace DevExpress.CodeRush.Core {
	#region EditorMouseHoverEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the hover arguments.
	/// </summary>
	public delegate void EditorMouseHoverEventHandler(EditorMouseHoverEventArgs ea);
	#endregion
}
