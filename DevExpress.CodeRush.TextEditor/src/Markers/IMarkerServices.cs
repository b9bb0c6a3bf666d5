namespace DevExpress.CodeRush.Foundation.Markers {
	/// <summary>The markers dropped in the open files: the last one dropped is the first collected.</summary>
	public interface IMarkerServices {
		void Drop(IMarker marker);
		/// <summary>Takes the last marker dropped and moves the caret to it (opening its file); nothing without markers.</summary>
		void Collect();
	}
}
