/*
 * Moves an initializing assignment into the variable's declaration through the move-initialization
 * refactoring, paired with the first reference found by name. A `for` loop whose only initializer
 * assigns an existing variable, such as `for (i = 0; ...)`, is handled in two steps. CanApply
 * records the loop variable's name in the cache. A later declarator with that name is stored
 * instead of processed. When the `for` node is collected, the stored declarator is paired with the
 * first reference. The cache lives as long as the rule instance, so results depend on the order in
 * which nodes are offered.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using DevExpress.CodeAnalysis.CSharp.Refactorings.MoveInitializationToDeclaration;

	class MoveInitializationToDeclarationRule : CSharpNormalizeRule {
		/// <summary>
		/// Maps each loop variable name to its declarator; a null value means the loop has been
		/// seen but its declarator has not been recorded yet.
		/// </summary>
		Dictionary<string, VariableDeclaratorSyntax> loopIncrementorsCache = new Dictionary<string, VariableDeclaratorSyntax>();
		/// <summary>
		/// Returns the name only for a loop with no declaration and exactly one initializer that
		/// assigns a plain identifier. `for (i = 0; ...)` gives "i", while `for (int i = 0; ...)`
		/// gives null.
		/// </summary>
		string GetIncrementorName(ForStatementSyntax forStatement) {
			if(forStatement == null || forStatement.Declaration != null || forStatement.Initializers.Count != 1)
				return null;
			var initializer = forStatement.Initializers.Single() as AssignmentExpressionSyntax;
			if(initializer == null)
				return null;
			var identifier = initializer.Left as IdentifierNameSyntax;
			if(identifier == null)
				return null;
			return identifier.Identifier.Text;
		}
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			if(node is VariableDeclaratorSyntax)
				return true;
			var forStatement = node as ForStatementSyntax;
			var incrementorName = GetIncrementorName(forStatement);
			// Only the first loop for a given name is admitted; a later `for (i = 0; ...)` with
			// the same name makes CanApply return false. CanApply therefore changes rule state.
			if(!string.IsNullOrEmpty(incrementorName) && !loopIncrementorsCache.ContainsKey(incrementorName)) {
				loopIncrementorsCache.Add(incrementorName, null);
				return true;
			}
			return false;
		}
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
			var declarator = node as VariableDeclaratorSyntax;
			string name;
			if(declarator == null) {
				name = GetIncrementorName(node as ForStatementSyntax);
				if(string.IsNullOrEmpty(name))
					return false;
				// Fails until the declarator for this loop name has been stored by an earlier
				// call.
				if(!loopIncrementorsCache.TryGetValue(name, out declarator) || declarator == null)
					return false;
			} else {
				name = declarator.Identifier.Text;
				// A declarator named like a recorded loop variable is deferred to the loop's own
				// pass rather than handled here.
				if(loopIncrementorsCache.ContainsKey(name)) {
					loopIncrementorsCache[name] = declarator;
					return false;
				}
			}
			// Takes the first reference in document order anywhere under root.
			var reference = FindReferencesByName(root, name, cancelationToken).ToList().FirstOrDefault() as IdentifierNameSyntax;
			if(reference == null)
				return false;
			var pair = new Tuple<VariableDeclaratorSyntax, IdentifierNameSyntax>(declarator, reference);
			if(!MoveInitializationToDeclarationRefactoring.CanBeApplied(pair, null, cancelationToken))
				return false;
			MoveInitializationToDeclarationRefactoring.Apply(ChangeManager, pair);
			return true;
		}
		public override bool CheckRecursive { get { return true; } }
	}
}
