namespace DevExpress.CodeRush.Core {
	#region EditorHintShowOptions Enumeration
	/// <summary>
	/// Always is zero and is the value of an unset field.
	/// </summary>
	public enum EditorHintShowOptions { Always, NoEditorHintActive, ContainerChanged, HintTargetChanged, NewHint,
		// The flags the duplicate-code corner's hint passes.
		AllowEmptyHint = 8, StayOpenWithoutHotZone = 16 }
	#endregion
}
