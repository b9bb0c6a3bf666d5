namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
	/// <summary>The ways a part of the signature can move: its arrows.</summary>
	public enum MoveDirection {
		None,
		LeftOnly,
		RightOnly,
		BothDirections
	}
}
