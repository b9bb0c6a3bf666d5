/*
 * Turns a VB array creation that is filled element by element into one array literal.
 * CollectChanges starts from an assignment of the form "a = New T(n) {}" and calls GetAssignment
 * once per element. Each call moves the ref statement forward to the next consumed statement, so
 * the element assignments must come one after another. GetAssignment also accepts a single-use
 * temporary local in front of an element assignment and substitutes its value. Changes are
 * registered with ChangeManager only after every element and the self-reference check succeed, so
 * a failed match leaves nothing registered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    /// <summary>
    /// Folds "a = New T(n) {}" followed by assignments to a(0) through a(n), in that order, into
    /// one array literal, deleting the element assignments.
    /// </summary>
    class ArrayInitializerExpressionRule : VisualBasicNormalizeRule {
        /// <summary>
        /// Returns the element count (the declared bound literal plus one), or -1 when the creation has no single literal bound
        /// or it cannot convert to Int32.
        /// </summary>
        int GetSize(ArrayCreationExpressionSyntax arrayCreation) {
            if (arrayCreation == null)
                return -1;
            ArgumentListSyntax arrayBounds = arrayCreation.ArrayBounds;
            if (arrayBounds == null || arrayBounds.Arguments.Count != 1)
                return -1;
            SimpleArgumentSyntax argument = arrayBounds.Arguments[0] as SimpleArgumentSyntax;
            if (argument == null)
                return -1;
            LiteralExpressionSyntax expression = argument.Expression as LiteralExpressionSyntax;
            if (expression == null)
                return -1;
            try {
                // The VB bound is the upper index and this value is used as the element count, so
                // New T(2) {} is folded from a(0), a(1) and a(2).
                return System.Convert.ToInt32(expression.Token.Value) + 1;
            } catch {
                return -1;
            }
        }

        /// <summary>
        /// True only for "name(k)" where the callee is a plain identifier equal to name and the
        /// single argument is a literal that converts to Int32 and equals index. Any other shape,
        /// or a literal that fails to convert, gives false.
        /// </summary>
        bool IsCorrectElementAccessExpression(InvocationExpressionSyntax invocation, string name, int index) {
            if (invocation == null)
                return false;
            IdentifierNameSyntax nameSyntax = invocation.Expression as IdentifierNameSyntax;
            if (nameSyntax == null || nameSyntax.Identifier.Text != name)
                return false;
            ArgumentListSyntax argumentList = invocation.ArgumentList;
            if (argumentList == null || argumentList.Arguments.Count != 1)
                return false;
            SimpleArgumentSyntax argument = argumentList.Arguments[0] as SimpleArgumentSyntax;
            if (argument == null)
                return false;
            LiteralExpressionSyntax expression = argument.Expression as LiteralExpressionSyntax;
            if (expression == null)
                return false;
            try {
                return System.Convert.ToInt32(expression.Token.Value) == index;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Looks only at the statement immediately after the ref statement. On success, it adds
        /// every consumed statement to elementsToRemove and sets right to the element value. The
        /// ref parameter then points at the element assignment, so the next call continues after
        /// it.
        /// </summary>
        AssignmentStatementSyntax GetAssignment(ref AssignmentStatementSyntax statement, List<StatementSyntax> elementsToRemove, SyntaxNode root, CancellationToken cancelationToken, out ExpressionSyntax right) {
            right = null;
            SyntaxNode sibling = statement.NextSibling();
            if (sibling == null)
                return null;
            // The sibling is either a direct element assignment or the start of the
            // temporary-local pattern handled below.
            statement = sibling as AssignmentStatementSyntax;
            if (statement != null) {
                elementsToRemove.Add(statement);
                right = statement.Right;
                return statement;
            }
            LocalDeclarationStatementSyntax local = sibling as LocalDeclarationStatementSyntax;
            if (local == null)
                return null;
            // Only the first declarator of the local is considered.
            string localName = GetDeclarationName(local.Declarators.First());
            if (string.IsNullOrEmpty(localName))
                return null;
            IEnumerable<SyntaxNode> references = GetReferences(root, localName, cancelationToken);
            // The temporary must be referenced exactly twice in the whole root: once as the target
            // of the following assignment and once inside the element value.
            if (references == null || references.Count() != 2)
                return null;
            AssignmentStatementSyntax refsAssignment = local.NextSibling() as AssignmentStatementSyntax;
            // The local must be assigned by the very next statement, and that target must be the
            // first reference returned.
            if (refsAssignment == null || refsAssignment.Left != references.First())
                return null;
            statement = refsAssignment.NextSibling() as AssignmentStatementSyntax;
            if (statement == null)
                return null;
            SyntaxNode refToReplace = references.Last();
            // For example, with "Dim t", then "t = x + 1", then "a(0) = t", all three statements
            // are deleted and the element value becomes "x + 1".
            if (refToReplace.IsParentedBy(statement.Right)) {
                elementsToRemove.Add(local);
                elementsToRemove.Add(refsAssignment);
                elementsToRemove.Add(statement);
                right = ReplaceReferenceOnValue(refToReplace, statement.Right, refsAssignment.Right);
                return statement;
            }
            return null;
        }

        protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
            AssignmentStatementSyntax assignment = node as AssignmentStatementSyntax;
            if (assignment == null)
                return false;
            IdentifierNameSyntax left = assignment.Left as IdentifierNameSyntax;
            if (left == null)
                return false;
            string arrayName = left.Identifier.Text;
            if (string.IsNullOrEmpty(arrayName))
                return false;
            ArrayCreationExpressionSyntax creation = assignment.Right as ArrayCreationExpressionSyntax;
            int count = GetSize(creation);
            // Rejects both the -1 failure value and New T(-1) {}, which gives a count of 0.
            if (count < 1)
                return false;

            List<StatementSyntax> elementsToRemove = new List<StatementSyntax>();
            List<ExpressionSyntax> elements = new List<ExpressionSyntax>();

            // For New T(1) {}, the loop needs a(0) and then a(1) as the next consumed statements.
            // Any other statement or index in between returns false.
            for (int i = 0; i < count; ++i) {
                ExpressionSyntax value;
                assignment = GetAssignment(ref assignment, elementsToRemove, root, cancelationToken, out value);
                if (assignment == null)
                    return false;
                InvocationExpressionSyntax invocation = assignment.Left as InvocationExpressionSyntax;
                if (!IsCorrectElementAccessExpression(invocation, arrayName, i))
                    return false;
                elements.Add(value);
            }

            // A value that reads the array itself, such as "a(1) = a(0)", would refer to the array
            // before the folded literal creates it, so the rule refuses.
            IEnumerable<SyntaxNode> references = GetReferences(root, arrayName, cancelationToken);
            foreach (var value in elements)
                if (references.Any(r => r.IsParentedBy(value)))
                    return false;
            var initializer = SyntaxFactory.CollectionInitializer(SyntaxFactory.SeparatedList(elements));
            // Emptying the bounds yields New T() {v0, v1, ...}, whose length comes from the
            // initializer alone.
            var newBounds = creation.ArrayBounds.WithArguments(SyntaxFactory.SeparatedList<ArgumentSyntax>());
            ChangeManager.RegisterReplacement(creation, creation.WithArrayBounds(newBounds).WithInitializer(initializer), true);
            // Each collected statement is deleted, including the declarations and assignments of
            // any substituted temporaries.
            foreach (var statement in elementsToRemove)
                ChangeManager.RegisterDeletion(statement, false);


            return true;
        }

        /// <summary>
        /// Only a type filter; every structural check happens in CollectChanges.
        /// </summary>
        public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
            return node is AssignmentStatementSyntax;
        }
    }
}
