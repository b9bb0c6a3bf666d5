namespace DevExpress.CodeRush.Foundation.Markers {
	/// <summary>Makes the marker that is dropped before a jump, at the active view's caret.</summary>
	public interface IDropMarkerBeforeJumpService {
		IMarker CreateMarkerForActiveDocument(bool tabInserting = false);
	}
}
