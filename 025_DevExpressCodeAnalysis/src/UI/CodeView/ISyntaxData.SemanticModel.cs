using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.UI.CodeView {
	public partial interface ISyntaxData {
		/// <summary>The syntax tree shown (the code view's links find their nodes in it).</summary>
		SyntaxTree Tree { get; }
		/// <summary>The semantic model of Tree (the links resolve their symbols through it).</summary>
		SemanticModel SemanticModel { get; }
	}
}
