using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.VisualBasic {
	/// <summary>Visual Basic has no embedded statements: every statement can be removed.</summary>
	public class DocumentChangeManager : DevExpress.CodeAnalysis.DocumentChangeManager {
		protected override SyntaxNode EmptyStatement(SyntaxNode removedNode) => null;
	}
}
