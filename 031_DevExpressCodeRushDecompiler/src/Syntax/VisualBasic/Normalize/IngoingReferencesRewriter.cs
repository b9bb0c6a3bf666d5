/*
 * Rewrites uses of members of the anonymous type described by an AnonymousDelegateInfo, replacing
 * each use with the expression that was assigned to that member. Only simple `x.Name` accesses
 * qualify. The navigation annotation on the name must start with "<type full name>.<Name>". An
 * ingoing assignment must also target a member of the same name.
 */
using DevExpress.CodeRush.Helpers;
using Microsoft.CodeAnalysis;
using DevExpress.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System;
using System.Linq;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    class IngoingReferencesRewriter : VisualBasicSyntaxRewriter {
        AnonymousDelegateInfo info;
        /// <summary>
        /// Passing false means structured trivia is not visited.
        /// </summary>
        public IngoingReferencesRewriter(AnonymousDelegateInfo info) : base(false) {
            this.info = info;
        }
        public override SyntaxNode VisitMemberAccessExpression(MemberAccessExpressionSyntax node) {
            // Chained accesses such as `a.b.c` are skipped at this level, but the base visit still
            // rewrites their inner parts.
            var uperName = node.Expression as MemberAccessExpressionSyntax;
            if(uperName != null)
                return base.VisitMemberAccessExpression(node);
            var name = node.Name as IdentifierNameSyntax;
            if(name == null)
                return base.VisitMemberAccessExpression(node);
            string nameText = name.Identifier.Text;
            SyntaxAnnotation navAnnotation = name.GetNavAnnotation();
            if(navAnnotation == null || !navAnnotation.GetMetadataFullName().StartsWith(string.Format("{0}.{1}", info.AnonymousTypeFullName, nameText)))
                return base.VisitMemberAccessExpression(node);
            // Entries whose value is not an assignment, such as a recorded declaration, are
            // ignored. The left side is cast to a member access to read the assigned member's
            // name.
            var result = info.IngoingReferences.FirstOrDefault(p => {
                AssignmentStatementSyntax assignment = p.Value as AssignmentStatementSyntax;
                if(assignment == null)
                    return false;
                return ((MemberAccessExpressionSyntax)assignment.Left).Name.Identifier.Text == node.Name.Identifier.Text;
            });
            if(result.Key == null)
                return base.VisitMemberAccessExpression(node);
            // The stored right-hand node is returned in place of the access, and it is not visited
            // further.
            return result.Key;
        }
    }
}
