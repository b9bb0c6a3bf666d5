using System.Windows;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>
	/// What a feature shows on a span of a document: the feature's name (its adornments are removed
	/// by it) and the visual it makes for each view that shows the span.
	/// </summary>
	public interface IDocumentAdornmentModel {
		string Feature { get; }
		FrameworkElement CreateVisualElement(ITextView view, TextViewAdornment viewAdornment);
	}
}
