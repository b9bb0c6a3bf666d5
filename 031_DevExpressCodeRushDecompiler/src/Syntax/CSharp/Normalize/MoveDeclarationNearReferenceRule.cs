/*
 * Moves a local variable declaration closer to where the variable is used. The legality check and
 * the edit are both delegated to the move-declaration refactoring, which receives the references
 * found by name across the whole root.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
	using System.Threading;
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using DevExpress.CodeAnalysis;
	using DevExpress.CodeAnalysis.CSharp.Refactorings;

	class MoveDeclarationNearReferenceRule : CSharpNormalizeRule {
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken)  {
			var declarator = node as VariableDeclaratorSyntax;
			if(declarator == null)
				return false;
			// Declarators outside a local declaration statement, such as fields, are skipped.
			var declaration = declarator.GetParent<LocalDeclarationStatementSyntax>();
			if(declaration == null)
				return false;
			var name = declarator.Identifier.Text;
			// The sequence is lazy, so the check and the move each walk root again. Because
			// matching is by name, same-named identifiers elsewhere count as references.
			var references = FindReferencesByName(root, name, cancelationToken);
			if(!MoveDeclarationNearReferenceRefactoring.CanMoveDeclarationNearReference(declaration, declarator, references, null, true))
				return false;
			MoveDeclarationNearReferenceRefactoring.MoveDeclarationNearReference(ChangeManager, declaration, declarator, references, null, true);
			return true;
		}
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			return (node is VariableDeclaratorSyntax);
		}
	}
}
