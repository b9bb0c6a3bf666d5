using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.UI.CodeView {
	/// <summary>Code a code view shows as it stands in a document: its tree, the tree's semantic model and their workspace.</summary>
	public class SyntaxContent : ISyntaxData {
		public SyntaxContent(SemanticModel semanticModel, SyntaxTree tree, Workspace workspace) {
			SemanticModel = semanticModel;
			Tree = tree;
			Workspace = workspace;
		}
		public SyntaxTree Tree { get; }
		public SemanticModel SemanticModel { get; }
		public Workspace Workspace { get; }
	}
}
