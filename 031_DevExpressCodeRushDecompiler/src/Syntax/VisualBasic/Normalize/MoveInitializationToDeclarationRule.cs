/*
 * Folds a later first assignment of a local into the local's own declaration. For each local
 * declarator, it takes the first reference to the declared name, which must be a bare identifier
 * that passes CheckCommonParentStatements together with the other references. The declared name
 * and that identifier are then passed to MoveInitializationToDeclarationRefactoring, which checks
 * and records the edit on ChangeManager.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.VisualBasic.Refactorings.MoveInitializationToDeclaration;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System.Linq;
using System.Threading;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    class MoveInitializationToDeclarationRule : VisualBasicNormalizeRule {
        public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
            return node is VariableDeclaratorSyntax;
        }

        protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
            var decl = node as VariableDeclaratorSyntax;
            if(decl == null) return false;

            var parentDecl = decl.GetParent<LocalDeclarationStatementSyntax>();
            if(parentDecl == null) return false;

            // Only the first name of a multi-name declarator is considered.
            var nameDecl = decl.Names.First();
            string name = nameDecl.Identifier.Text;

            var refs = GetReferences(root, name, cancelationToken).ToList();
            var assignment = refs.FirstOrDefault() as IdentifierNameSyntax;
            if(assignment == null || !CheckCommonParentStatements(refs, assignment)) return false;

            var condition = new System.Tuple<ModifiedIdentifierSyntax, IdentifierNameSyntax>(nameDecl, assignment);
            // The refactoring both decides whether the move is allowed and performs it; null is
            // passed as its second argument.
            if(!MoveInitializationToDeclarationRefactoring.CanBeApplied(condition, null, cancelationToken)) return false;
            MoveInitializationToDeclarationRefactoring.Apply(ChangeManager, condition);
            return true;
        }
    }
}
