using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Adornments {
	public interface IHaveHeight {
		double CalculateHeight(ITextView view);
	}
}
