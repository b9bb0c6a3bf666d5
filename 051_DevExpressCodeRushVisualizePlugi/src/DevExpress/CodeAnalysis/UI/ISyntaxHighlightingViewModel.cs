using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.Xpf.CodeView.ViewModel;

namespace DevExpress.CodeAnalysis.UI {
	/// <summary>
	/// A code view's model that colours its text as code: the services that give it the editor's colours and tab
	/// settings, and whether it takes the editor's font size and typeface.
	/// </summary>
	public interface ISyntaxHighlightingViewModel : IDocumentViewModel {
		ISyntaxViewOptionServices Services { get; }
		bool UseVSEditorFontSize { get; }
		bool UseVSEditorTypeFace { get; }
	}
}
