/*
 * Deletes parameterless `return;` statements that end a method or accessor body, and those that
 * end blocks nested as the final statement. Removing them changes nothing, because control reaches
 * the end of the member anyway. It descends into a trailing if's then-block and into a trailing
 * try's block and catch blocks.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
	using System.Linq;
	using System.Threading;
	using System.Collections.Generic;
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using DevExpress.CodeAnalysis;
	using DevExpress.CodeAnalysis.CSharp;

	class RemoveRedundantReturnRule : CSharpNormalizeRule {
		bool RemoveReturn(BlockSyntax block) {
			if(block == null)
				return false;
			return RemoveReturn(block.Statements);
		}
		/// <summary>
		/// If the last statement is a bare return, it is deleted and the statements before it are
		/// checked in turn, so `a(); return; return;` loses both returns. The else branch of a
		/// trailing if and the finally block of a trailing try are not examined. The method returns
		/// true when at least one deletion is registered.
		/// </summary>
		bool RemoveReturn(IEnumerable<StatementSyntax> statements) {
			int count = statements.Count();
			if(count == 0)
				return false;
			var statement = statements.Last();
			var returnStatement = statement as ReturnStatementSyntax;
			// `return x;` is kept because its value matters.
			if(returnStatement != null && returnStatement.Expression == null) {
				ChangeManager.RegisterDeletion(returnStatement, false);
				// The recursive result is ignored because a deletion has already been registered.
				RemoveReturn(statements.Take(count - 1));
				return true;
			}
			var ifStatement = statement as IfStatementSyntax;
			if(ifStatement != null)
				return this.RemoveReturn(ifStatement.Statement as BlockSyntax);
			var tryStatement = statement as TryStatementSyntax;
			if(tryStatement != null) {
				bool result = RemoveReturn(tryStatement.Block);
				foreach(var catchBlock in tryStatement.Catches)
					result |= RemoveReturn(catchBlock.Block);
				return result;
			}
			return false;
		}
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
			// Bodies of expression-bodied members are null, so RemoveReturn returns false for
			// them.
			BlockSyntax body = null;
			var method = node as BaseMethodDeclarationSyntax;
			if(method != null)
				body = method.Body;
			var accessor = node as AccessorDeclarationSyntax;
			if(accessor != null)
				body = accessor.Body;
			return RemoveReturn(body);
		}
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			return (node is BaseMethodDeclarationSyntax || node is AccessorDeclarationSyntax);
		}
	}
}
