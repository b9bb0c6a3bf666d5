/*
 * Rewrites a Try/Finally shape that disposes a local into a Visual Basic Using block.
 * CollectChanges expects a Try block preceded by an assignment and, before that, a single-variable
 * declaration of the same name. The Finally part must dispose that variable in one of three ways:
 * directly, behind an IsNot Nothing check, or through a copy into a second local that is then
 * checked and disposed. When every check passes, the declaration and assignment are deleted and
 * the Try block becomes a Using block with the declared type, name and assigned value around the
 * Try statements. CanApply limits the rule to Try blocks with a Finally part and no Catch blocks.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System.Threading;
using DevExpress.CodeAnalysis.VisualBasic;
using System.Linq;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    class TryFinallyToUsingRule : VisualBasicNormalizeRule {
        /// <summary>
        /// Matches name.Dispose() as an expression statement: the target must be a plain identifier
        /// equal to name under an ordinal, case-sensitive compare, and the member must be Dispose
        /// with no arguments. A missing argument list counts as no arguments.
        /// </summary>
        private bool IsDisposeMethodCall(StatementSyntax statement, string name) {
            var expressionStatement = statement as ExpressionStatementSyntax;
            if(expressionStatement == null)
                return false;
            var invocation = expressionStatement.Expression as InvocationExpressionSyntax;
            if(invocation == null)
                return false;
            var argumentList = invocation.ArgumentList;
            if(argumentList != null && argumentList.Arguments.Count != 0)
                return false;
            var memberAccess = invocation.Expression as MemberAccessExpressionSyntax;
            if(memberAccess == null)
                return false;
            var memberName = memberAccess.Name;
            if(memberName == null || memberName.Identifier.Text != "Dispose")
                return false;
            var identifierName = memberAccess.Expression as IdentifierNameSyntax;
            if(identifierName == null)
                return false;
            return string.CompareOrdinal(identifierName.Identifier.Text, name) == 0;
        }

        /// <summary>
        /// Matches If name IsNot Nothing Then name.Dispose(): the condition must be exactly an
        /// IsNot comparison with the identifier on the left and Nothing on the right, and the Then
        /// part must hold only that Dispose call.
        /// </summary>
        private bool IsCheckOnNullAndDisposeMethodCall(SyntaxNode node, string name) {
            var ifStatement = node as MultiLineIfBlockSyntax;
            if(ifStatement == null)
                return false;
            if(ifStatement.IfStatement == null)
                return false;
            var binary = ifStatement.IfStatement.Condition as BinaryExpressionSyntax;
            if(binary == null || !binary.IsKind(SyntaxKind.IsNotExpression) || !binary.Right.IsNothingLiteral())
                return false;
            var identifier = binary.Left as IdentifierNameSyntax;
            if(identifier == null || string.CompareOrdinal(identifier.Identifier.Text, name) != 0)
                return false;
            if(ifStatement.Statements.Count != 1)
                return false;
            return IsDisposeMethodCall(ifStatement.Statements.First(), name);
        }

        protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
            var tryBlock = node as TryBlockSyntax;
            if(tryBlock == null)
                return false;
            var blockParent = tryBlock.Parent;
            if(blockParent == null)
                return false;
            // GetPreviousStatement looks only at direct children of the parent, so the assignment
            // and the declaration must be the two statements right before the Try block, in that
            // order.
            var assigment = GetPreviousStatement(blockParent, tryBlock) as AssignmentStatementSyntax;
            if(assigment == null)
                return false;
            var declaration = GetPreviousStatement(blockParent, assigment) as LocalDeclarationStatementSyntax;
            if(declaration == null || declaration.Declarators.Count != 1)
                return false;
            var declarator = declaration.Declarators.First();
            if(declarator.Names.Count != 1)
                return false;
            var name = GetDeclarationName(declarator);
            if(string.IsNullOrEmpty(name))
                return false;
            // The names are compared ordinally, so a different casing of the same Visual Basic
            // name stops the rewrite.
            var assignedName = assigment.Left as IdentifierNameSyntax;
            if(assignedName == null || string.CompareOrdinal(assignedName.Identifier.Text, name) != 0)
                return false;
            var finallyBlock = tryBlock.FinallyBlock;
            if(finallyBlock == null)
                return false;
            var finallyStatements = finallyBlock.Statements;
            // Only Finally parts with one or three statements are accepted; any other count leaves
            // the Try block unchanged.
            switch(finallyStatements.Count) {
                case 1:
                    var m = finallyBlock.Statements.First();
                    if(!IsDisposeMethodCall(m, name) && !IsCheckOnNullAndDisposeMethodCall(m, name))
                        return false;
                    break;
                // Three statements: a declaration of a second local d, then d = x (or a cast of
                // x), then If d IsNot Nothing Then d.Dispose().
                case 3:
                    // Only the first declarator is checked; GetDeclarationName returns null when
                    // that declarator has several names, which ends the match here.
                    var modeAssigment = finallyStatements[0] as LocalDeclarationStatementSyntax;
                    if(modeAssigment == null || modeAssigment.Declarators.Count == 0)
                        return false;
                    var modeDeclarator = modeAssigment.Declarators.First();
                    var modeName = GetDeclarationName(modeDeclarator);
                    if(string.IsNullOrEmpty(modeName))
                        return false;
                    // The assignment must copy the declared variable, or a cast of it such as
                    // TryCast(x, IDisposable), into the second local.
                    var assignmentStatement = finallyStatements[1] as AssignmentStatementSyntax;
                    if(assignmentStatement == null)
                        return false;
                    var copyTarget = assignmentStatement.Left as IdentifierNameSyntax;
                    var copySource = ((assignmentStatement.Right as CastExpressionSyntax)?.Expression ?? assignmentStatement.Right) as IdentifierNameSyntax;
                    if(copyTarget == null || string.CompareOrdinal(copyTarget.Identifier.Text, modeName) != 0)
                        return false;
                    if(copySource == null || string.CompareOrdinal(copySource.Identifier.Text, name) != 0)
                        return false;
                    if(!IsCheckOnNullAndDisposeMethodCall(finallyStatements[2], modeName))
                        return false;
                    break;
                default:
                    return false;
            }
            // Both preceding statements are deleted because the Using block built below takes over
            // the declaration and uses the assigned value as its initializer.
            ChangeManager.RegisterDeletion(declaration, false);
            ChangeManager.RegisterDeletion(assigment, false);
            // The Finally statements are not carried over, since the Using block disposes the
            // variable itself; the Using variable's type comes from the declarator's As clause.
            ChangeManager.RegisterReplacement(tryBlock, SyntaxFactoryUtil.UsingBlock(declarator.AsClause.Type(), declarator.Names.First(), assigment.Right, tryBlock.Statements), true);
            return true;
        }

        /// <summary>
        /// Try blocks with Catch parts are excluded, since CollectChanges keeps only the Try
        /// statements and the Using block it builds has no place for Catch parts.
        /// </summary>
        public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
            var tryBlock = node as TryBlockSyntax;
            return tryBlock != null && tryBlock.CatchBlocks.Count == 0 && tryBlock.FinallyBlock != null;
        }

        public override bool CheckRecursive {
            get { return true; }
        }
    }
}
