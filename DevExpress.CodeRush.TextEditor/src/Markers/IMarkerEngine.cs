namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The markers' engine: it moves the markers of a file as its text changes. An edit that rewrites text in place
	/// (an embedding) suspends that for its own changes; each suppression is restored once.
	/// </summary>
	public interface IMarkerEngine {
		void SuppressProcessTextChanging();
		void RestoreProcessTextChanging();
	}
}
