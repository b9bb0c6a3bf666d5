using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.Debugger.CSharp {
	public partial class CSharpCurrentStatementAnalyzer {
		internal override bool IsLeftSideOfAssignment(SyntaxNode node) {
			SyntaxNode target = node;
			while(target.Parent is ParenthesizedExpressionSyntax)
				target = target.Parent;
			return target.Parent is AssignmentExpressionSyntax assignment && assignment.Left == target;
		}
	}
}
