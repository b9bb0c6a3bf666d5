/*
 * Deletes bare Return statements that are the last thing a method body runs, so the method simply
 * falls off its end instead. CanApply accepts only method blocks, and CollectChanges hands their
 * statement list to RemoveReturn. RemoveReturn looks only at the final statement of a list. It
 * then recurses into the tail of a multi-line If block or of a Try block and its catches. Each
 * deletion is only registered with ChangeManager; the tree itself is not edited here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.CodeRush.Decompiler.VisualBasic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    class RemoveRedundantReturnRule : VisualBasicNormalizeRule {
        /// <summary>
        /// Returns true if at least one deletion was registered; an empty list yields false.
        /// </summary>
        bool RemoveReturn(IEnumerable<StatementSyntax> statements) {
            int count = statements.Count();
            if(count==0)
                return false;
            var statement = statements.Last();
            var returnStatement = statement as ReturnStatementSyntax;
            // Only a Return without a value is removed, since a Function's "Return x" carries a
            // result.
            if(returnStatement != null && returnStatement.Expression == null) {
                ChangeManager.RegisterDeletion(returnStatement, false);
                // Recursing on the list minus its last statement removes runs of trailing returns
                // and also reaches an If or Try block that ended just before the Return. The
                // result is ignored because a deletion already happened, for example "If c Then …
                // Return End If" followed by "Return" loses both returns.
                RemoveReturn(statements.Take(count - 1));
                return true;
            }
            var ifBlock = statement as MultiLineIfBlockSyntax;
            if(ifBlock != null) {
                // Only the Then branch's statements are searched; ElseIf and Else blocks are not
                // visited.
                return RemoveReturn(ifBlock.Statements);
            }
            var tryBlock = statement as TryBlockSyntax;
            if(tryBlock != null) {
                bool result = RemoveReturn(tryBlock.Statements);
                // Every catch block is checked even after an earlier one succeeds, so |= combines
                // results without short-circuiting; a Finally block is not examined.
                foreach(var catchBlock in tryBlock.CatchBlocks) {
                    result |= RemoveReturn(catchBlock.Statements);
                }
                return result;
            }
            return false;
        }
        protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
            var block = node as MethodBlockBaseSyntax;
            if(block == null)
                return false;
            return RemoveReturn(block.Statements);
        }
        public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
            return node is MethodBlockBaseSyntax;
        }
    }
}
