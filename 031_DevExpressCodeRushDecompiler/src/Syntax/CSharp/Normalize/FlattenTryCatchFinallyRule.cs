/*
 * Merges a try/finally whose try block holds only a try/catch without its own finally into one
 * try/catch/finally statement. CanApply admits only try statements that have no catches and do
 * have a finally; CollectChanges then checks the shape of the inner statement.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
	using System.Threading;
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.CSharp;
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using DevExpress.CodeAnalysis.CSharp;

	class FlattenTryCatchFinallyRule : CSharpNormalizeRule {
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
			var @try = node as TryStatementSyntax;
			if(@try == null)
				return false;
			var innerBlock = @try.Block;
			if(innerBlock == null || innerBlock.Statements.Count != 1)
				return false;
			var innerTry = innerBlock.Statements.First() as TryStatementSyntax;
			// An inner finally would leave two finally blocks to merge, so the statement is left
			// as it is.
			if(innerTry == null || innerTry.Finally != null)
				return false;
			// The outer catches are not copied; CanApply accepts only outer statements that have
			// none.
			var result = SyntaxFactory.TryStatement(
				innerTry.Block, 
				innerTry.Catches,
				@try.Finally);
			ChangeManager.RegisterReplacement(@try, result, true);
			return true;
		}
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			var tryStatement = node as TryStatementSyntax;
			if(tryStatement != null) {
				if(tryStatement.Catches.Count == 0)
					return (tryStatement.Finally != null);
			}
			return false;
		}
		public override bool CheckRecursive { get { return true; } }
	}
}
