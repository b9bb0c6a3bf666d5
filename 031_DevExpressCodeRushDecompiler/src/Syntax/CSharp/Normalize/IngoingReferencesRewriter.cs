/*
 * Rewrites a tree by replacing reads of the fields of the type described by an
 * AnonymousDelegateInfo with the values assigned to those fields. A member access a.m that is not
 * chained on another member access qualifies when m's navigation annotation names a member
 * starting with the type's full name followed by ".m". It is then replaced by the right side of
 * the IngoingReferences assignment whose target is also named m. Everything else is visited
 * normally, and base(false) skips structured trivia.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using DevExpress.CodeAnalysis.CSharp;
namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
    class IngoingReferencesRewriter : CSharpSyntaxRewriter {
        AnonymousDelegateInfo info;
        public IngoingReferencesRewriter(AnonymousDelegateInfo info)
            : base(false) {
            this.info = info;
        }
        public override SyntaxNode VisitMemberAccessExpression(MemberAccessExpressionSyntax node) {
            if(node.Expression is MemberAccessExpressionSyntax) {
                return base.VisitMemberAccessExpression(node);
            }
            IdentifierNameSyntax nameNode = node.Name as IdentifierNameSyntax;
            if(nameNode == null) {
                return base.VisitMemberAccessExpression(node);
            }
            string identifierName = nameNode.Identifier.Text;
            SyntaxAnnotation navAnnotation = nameNode.GetNavAnnotation();
            if(navAnnotation == null || !navAnnotation.GetMetadataFullName().StartsWith(String.Format("{0}.{1}", info.AnonymousTypeFullName, identifierName))) {
                return base.VisitMemberAccessExpression(node);
            }
            KeyValuePair<SyntaxNode, SyntaxNode> assignPair = info.IngoingReferences.FirstOrDefault(p => {
                AssignmentExpressionSyntax assignment = p.Value as AssignmentExpressionSyntax;
                return assignment != null && ((MemberAccessExpressionSyntax)assignment.Left).Name.Identifier.Text == node.Name.Identifier.Text;
            });
            // A default KeyValuePair has a null key, meaning no assignment to this member was
            // found.
            if(assignPair.Key == null) {
                return base.VisitMemberAccessExpression(node);
            }
            // The assigned expression is returned as is, without being visited by this rewriter.
            return assignPair.Key;
        }
    }
}
