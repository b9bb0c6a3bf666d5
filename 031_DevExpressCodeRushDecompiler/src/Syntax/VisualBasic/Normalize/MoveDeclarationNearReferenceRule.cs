/*
 * Moves a Visual Basic local declaration next to the place where its variable is used, but only
 * when all uses sit under one enclosing block. CollectChanges takes a variable declarator inside a
 * local declaration statement and finds its references by name. It vets them with the base class's
 * CheckCommonParentStatements, then asks the move refactoring whether the move is allowed before
 * registering it through ChangeManager.
 */
using System.Linq;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.VisualBasic.Refactorings;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    class MoveDeclarationNearReferenceRule : VisualBasicNormalizeRule {
        protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
            var vDeclarator = node as VariableDeclaratorSyntax;
            if(vDeclarator == null)
                return false;
            var localStmt = vDeclarator.GetParent<LocalDeclarationStatementSyntax>();
            if(localStmt == null)
                return false;

            // Only the first name of the declarator is used, so for Dim a, b only references to a
            // are looked up and passed on.
            var identifier = vDeclarator.Names.First();
            var variableName = identifier.Identifier.Text;

            // References are looked up by name across the whole root, so a same-named variable in
            // another scope counts too. A declaration with no references is left as it is.
            var nodeReferences = GetReferences(root, variableName, cancelationToken).ToList();
            if(nodeReferences.Count == 0)
                return false;
            // The first reference decides the block that every other reference must sit under, so
            // the order of nodeReferences matters here.
            if(!CheckCommonParentStatements(nodeReferences, nodeReferences.First()))
                return false;

            // The refactoring's own check runs before the move, so a failing case returns false
            // without registering any change.
            if(!MoveDeclarationNearReferenceRefactoring.CanMoveDeclarationNearReference(localStmt, identifier, nodeReferences, null, true))
                return false;

            MoveDeclarationNearReferenceRefactoring.MoveDeclarationNearReference(ChangeManager, localStmt, identifier, nodeReferences, null, true);
            return true;
        }

        public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
            return node is VariableDeclaratorSyntax;
        }
    }
}
