namespace DevExpress.CodeRush.Foundation.Markers.Options {
	/// <summary>The markers' options.</summary>
	public interface IMarkersOptionsProvider {
		/// <summary>Whether a marker is dropped at the caret before Go To Definition or Go To Reference jumps.</summary>
		bool DropMarkerBeforeJump { get; }
	}
}
