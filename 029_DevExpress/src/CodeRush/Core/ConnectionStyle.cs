namespace DevExpress.CodeRush.Core {
	#region CustomConnectionTool Support
	#region ConnectionStyleEnum
	/// <summary>
	/// Inside is zero, so it is the default value of an unset field.
	/// </summary>
	public enum ConnectionStyle { Inside, Outside, Middle };
	#endregion
	#endregion
}
