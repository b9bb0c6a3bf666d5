using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>The caret and selection in the editor of a Roslyn document.</summary>
	public interface ISelectionService {
		void SetCaret(Document document, int position);
		void SetSelection(Document document, int anchorPointPosition, int activePointPosition);
		void SetSelection(Document document, TextSpan span, bool isReversed = false);
		/// <summary>True while the caret is in a field of an expanded code snippet.</summary>
		bool CaretInCodeSnippetField();
	}
}
