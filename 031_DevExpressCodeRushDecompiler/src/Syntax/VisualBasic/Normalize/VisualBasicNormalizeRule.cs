/*
 * Shared base for the Visual Basic normalize rules, with helpers for finding statements and
 * references and for swapping a reference for a value. Rules use GetPreviousStatement to walk back
 * through sibling statements, and GetReferences with CheckCommonParentStatements to find and vet
 * uses of a name. ChangeReference registers a replacement through the Visual Basic
 * DocumentChangeManager that CreateChangeManager supplies.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.VisualBasic;
using DevExpress.CodeAnalysis.VisualBasic.Refactorings;
using System.Threading;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    abstract class VisualBasicNormalizeRule : NormalizeRule {
        /// <summary>
        /// AncestorsAndSelf walks upward from element, so the last ExpressionSyntax found is the
        /// outermost expression that contains element, or null if there is none.
        /// </summary>
        private ExpressionSyntax GetTopExpression(SyntaxNode element) {
            return element.AncestorsAndSelf(true)
                .Where(x => x is ExpressionSyntax).LastOrDefault() as ExpressionSyntax;
        }

        protected bool CheckCommonParentStatements(IEnumerable<SyntaxNode> references, SyntaxNode firstReference) {
            // The parent of the statement holding firstReference is the node that every reference
            // must pass IsParentedBy for. A reference in an Else part also fails when
            // firstReference is not in that same Else part.
            var parentStatemrnt = firstReference.GetParent<StatementSyntax>().Parent;
            foreach(var reference in references) {
                if(!reference.IsParentedBy(parentStatemrnt))
                    return false;
                var ifStatement = parentStatemrnt as MultiLineIfBlockSyntax;
                if(ifStatement != null && reference.IsParentedBy(ifStatement.ElseBlock) && !firstReference.IsParentedBy(ifStatement.ElseBlock))
                    return false;
            }
            return true;
        }

        protected override DevExpress.CodeAnalysis.DocumentChangeManager CreateChangeManager() {
            return new DevExpress.CodeAnalysis.VisualBasic.DocumentChangeManager();
        }

        /// <summary>
        /// Scans node's direct children in order and returns the one just before statement. The
        /// result is null when statement is the first child, is not a child, or follows a child
        /// that is not a statement.
        /// </summary>
        protected StatementSyntax GetPreviousStatement(SyntaxNode node, StatementSyntax statement) {
            StatementSyntax prev = null;
            foreach(var childNode in node.ChildNodes()) {
                if(childNode == statement)
                    return prev;
                prev = childNode as StatementSyntax;
            }
            return null;
        }

        /// <summary>
        /// Lazily yields every IdentifierNameSyntax under node whose ValueText equals name
        /// ordinally, skipping one whose parent is a variable declarator. Cancellation is checked
        /// per descendant, so it surfaces while the result is being enumerated.
        /// </summary>
        internal static IEnumerable<SyntaxNode> GetReferences(SyntaxNode node, string name
                    , CancellationToken cancelationToken) {
            var descendants = node.DescendantNodesAndSelf();
            foreach(var descendant in descendants) {
                cancelationToken.ThrowIfCancellationRequested();
                var identifierName = descendant as IdentifierNameSyntax;
                if(identifierName == null || identifierName.Parent is VariableDeclaratorSyntax)
                    continue;
                if(identifierName.Identifier.ValueText == name)
                    yield return identifierName;
            }
        }

        /// <summary>
        /// The registered replacement covers the whole outermost expression around reference, so
        /// the rebuilt expression can be simplified as one piece.
        /// </summary>
        protected void ChangeReference(SyntaxNode reference, ExpressionSyntax value) {
            var expression = GetTopExpression(reference);
            var newExpression = ReplaceReferenceOnValue(reference, expression, value);
            ChangeManager.RegisterReplacement(expression, newExpression, true);
        }

        /// <summary>
        /// Inside a larger expression the reference becomes (value) and the result is simplified;
        /// for example, x + 1 with value a * b gives (a * b) + 1 before Simplify runs. A reference
        /// that is the whole expression but has an expression parent becomes (value). Otherwise
        /// value goes in bare.
        /// </summary>
        protected ExpressionSyntax ReplaceReferenceOnValue(SyntaxNode reference, ExpressionSyntax expression, ExpressionSyntax value) {
            if(expression != reference)
                return expression.ReplaceNode(reference, SyntaxFactory.ParenthesizedExpression(value)).Simplify();
            if(reference?.Parent is ExpressionSyntax)
                return SyntaxFactory.ParenthesizedExpression(value);
            return value;
        }

        /// <summary>
        /// Returns the text of the only name in declarator, or null when declarator is null or
        /// holds zero or several names; callers treat null or empty as no match.
        /// </summary>
        protected string GetDeclarationName(VariableDeclaratorSyntax declarator) {
            if(declarator == null || declarator.Names.Count !=1)
                return null;
            var comparedName = declarator.Names.First();
            if(comparedName == null)
                return null;
            return comparedName.Identifier.Text;
        }
    }
}
