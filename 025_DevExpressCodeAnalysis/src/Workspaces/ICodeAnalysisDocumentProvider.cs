using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>Something that stands for a Roslyn document (an editor document, a menu's context).</summary>
	public interface ICodeAnalysisDocumentProvider {
		Document GetDocument();
		SyntaxNodeFacts GetSyntaxNodeFacts();
	}
}
