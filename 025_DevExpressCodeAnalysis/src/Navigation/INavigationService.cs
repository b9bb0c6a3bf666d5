using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Navigation {
	/// <summary>Opens a source file in the editor and puts the caret at a line or a span.</summary>
	public interface INavigationService {
		/// <summary>Opens the file with the caret at the start of the line (1-based).</summary>
		void JumpToSourceLine(string filePath, int line, bool activate);
		/// <summary>Opens the file with the span selected (the caret at its start when it is empty).</summary>
		void JumpToSource(string filePath, TextSpan span, bool activate);
	}
}
