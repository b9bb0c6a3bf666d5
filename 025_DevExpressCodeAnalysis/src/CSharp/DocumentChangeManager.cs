using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.CSharp {
	/// <summary>C#: an embedded statement that is removed leaves an empty block.</summary>
	public class DocumentChangeManager : DevExpress.CodeAnalysis.DocumentChangeManager {
		protected override SyntaxNode EmptyStatement(SyntaxNode removedNode) => Microsoft.CodeAnalysis.CSharp.SyntaxFactory.Block();
	}
}
