using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>The Roslyn project of an editor document.</summary>
	public static class TextDocumentProjectExt {
		/// <summary>The project of the Roslyn document the editor document stands for, or null.</summary>
		public static Project GetProject(this ITextDocument textDocument) {
			return textDocument.GetCodeAnalysisDocument()?.Project;
		}
	}
}
