using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Debugger {
	public abstract partial class CurrentStatementAnalyzer {
		/// <summary>The node (parentheses looked through) is the target an assignment writes to.</summary>
		internal abstract bool IsLeftSideOfAssignment(SyntaxNode node);
	}
}
