/*
 * Deletes a local declaration when its single variable's name never appears as an identifier
 * anywhere under root. Declarations whose initializer could do work are kept, and ChangeManager
 * only records the deletion.
 */
using System.Linq;
using System.Threading;
using DevExpress.CodeRush.Decompiler.VisualBasic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    class RemoveUnusedVariablesRule : VisualBasicNormalizeRule {
        /// <summary>
        /// Yields a name only for declarations with exactly one declarator holding exactly one
        /// name. "Dim a, b As Integer" or "Dim a As Integer, b As Long" returns null, and the rule
        /// is skipped.
        /// </summary>
        string GetVariableName(LocalDeclarationStatementSyntax declaration) {
            if(declaration == null)
                return null;
            if(declaration.Declarators.Count != 1)
                return null;
            var declarator = declaration.Declarators.First();
            if(declarator == null || declarator.Names.Count != 1)
                return null;
            var identifier = declarator.Names.First();
            if(identifier == null)
                return null;
            return identifier.Identifier.Text;
        }
        protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
            var declaration = node as LocalDeclarationStatementSyntax;
            string name = GetVariableName(declaration);
            if(declaration == null || string.IsNullOrEmpty(name))
                return false;
            // Any identifier with the same text anywhere under root keeps the declaration, even
            // outside the variable's scope. A cancellation check runs for each visited node.
            foreach(SyntaxNode n in root.DescendantNodesAndSelf(descendIntoTrivia: false)) {
                cancelationToken.ThrowIfCancellationRequested();
                var identifierName = n as IdentifierNameSyntax;
                if(identifierName != null) {
                    if(identifierName.Identifier.Text == name)
                        return false;
                }
            }
            var declarator = declaration.Declarators.First();
            // "As New" clauses and initializers that are not literals are kept because removing
            // them would drop a constructor call or evaluated expression. "Dim x As Integer = 5"
            // is deleted when x is unused, but "Dim x = GetValue()" is not.
            if(declarator.AsClause is AsNewClauseSyntax || (declarator.Initializer != null && !(declarator.Initializer.Value is LiteralExpressionSyntax)))
                return false;
            ChangeManager.RegisterDeletion(declaration, false);
            return true;
        }
        public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
            return node is LocalDeclarationStatementSyntax;
        }
    }
}
