/*
 * Attaches a set of annotations to exactly one element of a C# or Visual Basic tree: a name
 * spelling TargetName, or a token whose kind number equals SyntaxKind. Visit picks the rewriter
 * for the tree's language. That rewriter sends each match to Accept, which adds the annotations
 * and counts the hit. The shared count is reset at each Visit, and the call throws unless exactly
 * one element was annotated.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax {
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.CSharp;
    using Microsoft.CodeAnalysis.CSharp.Syntax;
    using Microsoft.CodeAnalysis.Text;
    using Microsoft.CodeAnalysis.VisualBasic;
    using Microsoft.CodeAnalysis.VisualBasic.Syntax;
    using System;

    public class AnnotationBinder {
        SyntaxAnnotation[] Annotations { get; }
        internal class CSBinder : CSharpSyntaxRewriter {
            public AnnotationBinder Owner { get; set; }
            public override SyntaxNode VisitIdentifierName(Microsoft.CodeAnalysis.CSharp.Syntax.IdentifierNameSyntax node) {
                // Returning the node without visiting its children keeps its identifier token away
                // from VisitToken, so a name used in an expression is annotated once, as a node.
                if(node.Identifier.Text == Owner.TargetName)
                    return Owner.Accept(node);
                return node;
            }
            public override SyntaxToken VisitToken(SyntaxToken token) {
                // && binds before ||: either an identifier spelling TargetName, or any token whose
                // kind equals SyntaxKind.
                if(token.IsKind(Microsoft.CodeAnalysis.CSharp.SyntaxKind.IdentifierToken) && token.Text == Owner.TargetName || token.IsKind((Microsoft.CodeAnalysis.CSharp.SyntaxKind)Owner.SyntaxKind))
                    return Owner.Accept(token);
                return base.VisitToken(token);
            }
        }
        internal class VBBinder : VisualBasicSyntaxRewriter {
            /// <summary>
            /// A Visual Basic name written in brackets, [Name], also counts as a match.
            /// </summary>
            bool CheckName(string node, string target) => node == target || node == string.Format("[{0}]", target);
            public AnnotationBinder Owner { get; set; }
            public override SyntaxNode VisitIdentifierName(Microsoft.CodeAnalysis.VisualBasic.Syntax.IdentifierNameSyntax node) {
                if(CheckName(node.Identifier.Text, Owner.TargetName))
                    return Owner.Accept(node);
                return node;
            }
            public override SyntaxToken VisitToken(SyntaxToken token) {
                if(token.IsKind(Microsoft.CodeAnalysis.VisualBasic.SyntaxKind.IdentifierToken) && CheckName( token.Text, Owner.TargetName))
                    return Owner.Accept(token);
                // Tokens of an End statement are skipped, so a keyword kind that also closes the
                // block is matched only on the opening statement and the count stays at one.
                if(!(token.Parent is EndBlockStatementSyntax) && token.IsKind((Microsoft.CodeAnalysis.VisualBasic.SyntaxKind)Owner.SyntaxKind))
                    return Owner.Accept(token);
                return base.VisitToken(token);
            }
        }
        public AnnotationBinder(params SyntaxAnnotation[] annotations) {
            this.Annotations = annotations;
        }
        public int SyntaxKind { get; set; } = -1;
        public string TargetName { get; set; }
        int count;
        /// <summary>
        /// An element that already carries an annotation of any of the same kinds is returned
        /// unchanged and not counted, so visiting an already annotated tree counts zero and throws.
        /// </summary>
        protected SyntaxNode Accept(SyntaxNode node) {
            foreach(var item in Annotations) {
                if(node.HasAnnotations(item.Kind))
                    return node;
            }
            ++count;
            return node.WithAdditionalAnnotations(Annotations);
        }
        protected SyntaxToken Accept(SyntaxToken token) {
            foreach(var item in Annotations) {
                if(token.HasAnnotations(item.Kind))
                    return token;
            }
            ++count;
            return token.WithAdditionalAnnotations(Annotations);
        }
        public SyntaxNode Visit(SyntaxNode node) {
            count = 0;
            try {
                if(node is CSharpSyntaxNode)
                    return new CSBinder { Owner = this }.Visit(node);
                if(node is VisualBasicSyntaxNode)
                    return new VBBinder { Owner = this }.Visit(node);
                throw new Exception();
            }
            finally {
                if(count != 1)
                    throw new Exception();
            }
        }
    }
}
