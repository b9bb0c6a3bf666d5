using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.LineTransformations {
	/// <summary>Animated changes of the space around lines of a view, one animation per view and feature (its tag).</summary>
	public interface ILineTransformationServices {
		ILineTransformationAnimation GetLineTransformationAnimation(ITextView textView, object featureTag, int anchorLine);
		void ClearLineTransformationAnimation(ITextView textView, object featureTag);
	}
}
