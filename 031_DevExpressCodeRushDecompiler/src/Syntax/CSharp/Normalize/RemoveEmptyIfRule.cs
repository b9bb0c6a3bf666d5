/*
 * Removes empty branches from if statements. An empty else block is dropped. An empty then-block
 * with a non-empty else block becomes `if ((inverted condition)) { else body }`. Both branches
 * must be braced blocks for any change.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
	using System.Threading;
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.CSharp;
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using DevExpress.CodeAnalysis.Annotations.CodeStyle;
	using DevExpress.CodeAnalysis.CSharp;

	class RemoveEmptyIfRule : CSharpNormalizeRule {
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
			var ifStatement = node as IfStatementSyntax;
			if(ifStatement == null)
				return false;
			var @else = ifStatement.Else;
			if(@else == null)
				return false;
			var elseBlock = @else.Statement as BlockSyntax;
			// Leaves `else if` chains and unbraced else statements unchanged.
			if(elseBlock == null)
				return false;
			if(elseBlock.Statements.Count == 0) {
				ChangeManager.RegisterReplacement(node, ifStatement.WithElse(null), true);
				return true;
			}
			var block = ifStatement.Statement as BlockSyntax;
			// The then-branch must be a braced block with no statements; otherwise nothing is
			// changed.
			if(block == null || block.Statements.Count != 0)
				return false;
			// The new statement carries the code-style annotation.
			var condition = SyntaxFactory.ParenthesizedExpression(ifStatement.Condition.Invert(false));
			ChangeManager.RegisterReplacement(
				node, 
				SyntaxFactory.IfStatement(condition, elseBlock).WithAdditionalAnnotations(ApplyCodeStyleAnnotation.Annotation),
				true
			);
			return true;
		}
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			return (node is IfStatementSyntax);
		}
		public override bool CheckRecursive { get { return true; } }
	}
}
