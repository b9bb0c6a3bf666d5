using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Adornments {
	public interface IHaveWidth {
		double CalculateWidth(ITextView view);
	}
}
