/*
 * Declares zoom and refresh operations on an editor, plus a factory that yields them for each
 * TextView.
 */
namespace DevExpress.CodeRush.Core {
	#pragma warning disable 1591
	public interface IEditorOperations {
		void ZoomTo(double zoomLevel);
		void RefreshView();
	}

	public interface IEditorOperationsFactory {
		IEditorOperations GetEditorOperations(TextView textView);
	}
	#pragma warning restore 1591
}
