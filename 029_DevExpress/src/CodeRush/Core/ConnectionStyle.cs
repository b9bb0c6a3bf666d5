namespace DevExpress.CodeRush.Core {
	#region CustomConnectionTool Support
	#region ConnectionStyleEnum
	/// <summary>
	/// Inside is zero, so it is the default value of an unset field.
	/// </summary>
	public enum ConnectionStyle { Inside, Outside, Middle,
		// the structural highlighting's styles: a straight line, a line with a corner, a bracket round the block, a line beside it
		Simple, Elbow, Rectangle, Side };
	#endregion
	#endregion
}
