/*
 * Pairs a text span with a navigation annotation, taken from a node or token or passed in
 * directly.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax {
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.Text;

    public struct NavLinkInfo {
        public readonly TextSpan Span;
        public readonly SyntaxAnnotation Annotation;

        public NavLinkInfo(TextSpan span, SyntaxAnnotation annotation) {
            Span = span;
            Annotation = annotation;
        }

        public NavLinkInfo(SyntaxNode node) {
            Span = node.Span;
            Annotation = node.GetNavAnnotation();
        }

        public NavLinkInfo(SyntaxToken token) {
            Span = token.Span;
            Annotation = token.GetNavAnnotation();
        }

        /// <summary>
        /// False when the node or token had no navigation annotation or a null annotation was
        /// passed in.
        /// </summary>
        public bool HasAnnotation => Annotation != null;
    }
}
