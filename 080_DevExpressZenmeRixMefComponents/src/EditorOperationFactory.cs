/*
 * Builds a CodeRush editor-operations wrapper for a CodeRush text view. It maps the view to the
 * Visual Studio ITextView, gets the Visual Studio editor operations for it and copies their ZoomTo
 * delegate and the view's zoom level into an EditorOperations. Any missing piece along the way
 * yields null.
 */
using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Operations;

namespace DevExpress.ZenmeRix.MefComponents {
	class EditorOperationFactory : IEditorOperationsFactory {
		#region IEditorOperationsFactory Members
		public DevExpress.CodeRush.Core.IEditorOperations GetEditorOperations(DevExpress.CodeRush.Core.TextView textView) {
			if (textView == null) return null;

			ITextView vsTextView = Helpers.TextViewHelper.Instance.GetTextView(textView);
			if (vsTextView == null) return null;

			IEditorOperationsFactoryService eofs = VisualStudioServices.EditorOperationsFactoryService;
			if (eofs == null) return null;
			Microsoft.VisualStudio.Text.Operations.IEditorOperations editorOps = eofs.GetEditorOperations(vsTextView);
			if (editorOps == null) return null;
			EditorOperations result = new EditorOperations();

			result.SetZoomToAction(editorOps.ZoomTo);
			// A non-WPF view has no ZoomLevel, so the wrapper falls back to 100.
			double zoomLevel = 100d;
			IWpfTextView wpfTextView = vsTextView as IWpfTextView;
			if (wpfTextView != null)
				zoomLevel = wpfTextView.ZoomLevel;
			result.SetZoomLevel(zoomLevel);
			return result;
		}
		#endregion
	}
}
