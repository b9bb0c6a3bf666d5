/*
 * Turns the enumerator pattern Using e = source.GetEnumerator() with While e.MoveNext() and a read
 * of e.Current back into a Visual Basic For Each loop. CollectChanges checks that the Using block
 * holds only that While loop and that e.Current appears exactly once. It replaces that use with
 * the loop variable and builds For Each e In source around the While body. The nested Rewriter
 * then turns Continue While and Exit While into their For forms. Finally, RemoveRedundantContinue
 * drops a trailing Continue For before the result replaces the Using block.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System.Threading;
using System.Linq;
using System;
using DevExpress.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    class UsingToForEachRule : VisualBasicNormalizeRule {
        /// <summary>
        /// Matches qualifier.name() with an argument list that is present and empty, and reports
        /// the qualifier; a missing argument list fails here. qualifier is null on every false
        /// result.
        /// </summary>
        private bool IsParameterlessMethodInvocation(InvocationExpressionSyntax invocation, out ExpressionSyntax qualifier, string name) {
            qualifier = null;
            if(invocation == null)
                return false;
            var argumentList = invocation.ArgumentList;
            if(argumentList == null || argumentList.Arguments.Count != 0)
                return false;
            var memberAccess = invocation.Expression as MemberAccessExpressionSyntax;
            if(memberAccess == null)
                return false;
            if(memberAccess.Name.GetName() != name)
                return false;
            qualifier = memberAccess.Expression;
            return true;
        }

        /// <summary>
        /// Drops a Continue For that is the last statement of the loop body, also when it ends the
        /// innermost of nested Using blocks, because it changes nothing there.
        /// </summary>
        private SyntaxNode RemoveRedundantContinue(SyntaxNode root, SyntaxList<StatementSyntax> statements) {
            if(statements.Count == 0)
                return root;
            var statement = statements.Last();
            var innerUsing = statement as UsingBlockSyntax;
            // Recursion only follows a Using block that is itself the last statement, so a
            // Continue For earlier in the body or inside an If is kept.
            if(innerUsing != null)
                return RemoveRedundantContinue(root, innerUsing.Statements);
            if(statement.IsKind(SyntaxKind.ContinueForStatement))
                return root.RemoveNode(statement, SyntaxRemoveOptions.AddElasticMarker);
            return root;
        }

        protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
            var usingBlock = node as UsingBlockSyntax;
            if(usingBlock == null || usingBlock.Statements.Count != 1)
                return false;

            var usingStatement = usingBlock.UsingStatement;
            if(usingStatement == null || usingStatement.Variables.Count != 1)
                return false;
            var enumerator = usingStatement.Variables.First();
            if(enumerator == null || enumerator.Names.Count != 1)
                return false;
            ExpressionSyntax enumerable;
            // The Using variable must be initialized by source.GetEnumerator() with no arguments;
            // source becomes the For Each collection.
            var enumerableInvocation = enumerator.Initializer?.Value as InvocationExpressionSyntax;
            if(!IsParameterlessMethodInvocation(enumerableInvocation, out enumerable, "GetEnumerator"))
                return false;
            // The enumerator's name is reused as the loop variable, e.g. Using e =
            // list.GetEnumerator() gives For Each e In list.
            var enumeratorName = enumerator.Names.First()?.Identifier.Text;

            var whileBlock = usingBlock.Statements.First() as WhileBlockSyntax;
            if(whileBlock == null)
                return false;
            ExpressionSyntax enumerableToCheck;
            var spinInvocation = whileBlock.WhileStatement?.Condition as InvocationExpressionSyntax;
            if(!IsParameterlessMethodInvocation(spinInvocation, out enumerableToCheck, "MoveNext"))
                return false;
            var idEnumerableToCheck = enumerableToCheck as IdentifierNameSyntax;
            // MoveNext must be called on that same enumerator, compared by exact text.
            if(idEnumerableToCheck == null || idEnumerableToCheck.Identifier.Text != enumeratorName)
                return false;
            // Collects every e.Current member access anywhere in the loop. Exactly one must exist,
            // so a loop that reads Current twice, or never, is left as it is.
            var currentVariableAssigments = whileBlock.DescendantNodesAndSelf().Where(descendant => {
                var memberAccess = descendant as MemberAccessExpressionSyntax;
                var memberName = memberAccess?.Name;
                if(memberAccess == null || memberName?.Identifier.Text != "Current")
                    return false;
                var id = memberAccess.Expression as IdentifierNameSyntax;
                return id != null && id.Identifier.Text == enumeratorName;
            }).ToList();
            if(currentVariableAssigments == null || currentVariableAssigments.Count != 1)
                return false;
            var currentAssigment = currentVariableAssigments.Single();
            // That single e.Current is replaced by e itself, so x = e.Current becomes x = e. Only
            // the While body's statements are kept, dropping the While and End While lines.
            var newBlockStatements = whileBlock.ReplaceNode(currentAssigment, SyntaxFactory.IdentifierName(enumeratorName)).Statements;
            // The loop variable gets no As clause, and the collection is the GetEnumerator
            // qualifier taken as it stands.
            var forEachStatement = SyntaxFactory.ForEachBlock(SyntaxFactory.ForEachStatement(SyntaxFactory.VariableDeclarator(
                SyntaxFactory.ModifiedIdentifier(enumeratorName)), enumerable), newBlockStatements, SyntaxFactory.NextStatement());
            // Continue While and Exit While become Continue For and Exit For here, outside nested
            // While loops; the old statements now sit in a For Each loop, not a While loop.
            forEachStatement = ContinueRewriter.Visit(forEachStatement) as ForEachBlockSyntax;
            // The rewritten loop replaces the whole Using block, so the enumerator declaration and
            // its disposal both disappear.
            ChangeManager.RegisterReplacement(usingBlock, RemoveRedundantContinue(forEachStatement, forEachStatement.Statements), true);
            return true;
        }

        public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
            return node is UsingBlockSyntax;
        }

        public override bool CheckRecursive {
            get { return true; }
        }

        class Rewriter : VisualBasicSyntaxRewriter {
            public override SyntaxNode VisitContinueStatement(ContinueStatementSyntax node) {
                if(node.IsKind(SyntaxKind.ContinueWhileStatement))
                    return SyntaxFactory.ContinueForStatement();
                // Other Continue and Exit kinds go to the base visitor, so statements such as
                // Continue Do or Exit Sub stay as they are.
                return base.VisitContinueStatement(node);
            }

            public override SyntaxNode VisitExitStatement(ExitStatementSyntax node) {
                if(node.IsKind(SyntaxKind.ExitWhileStatement))
                    return SyntaxFactory.ExitForStatement();
                return base.VisitExitStatement(node);
            }

            /// <summary>
            /// Returning a nested While loop without visiting its children keeps the two overrides
            /// above out of inner loops, whose Continue While and Exit While still target that
            /// inner loop.
            /// </summary>
            public override SyntaxNode VisitWhileBlock(WhileBlockSyntax node) {
                return node;
            }
        }

        /// <summary>
        /// Each access builds a new Rewriter instance.
        /// </summary>
        Rewriter ContinueRewriter { get { return new Rewriter(); } }
    }
}
