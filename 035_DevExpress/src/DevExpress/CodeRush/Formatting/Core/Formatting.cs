/*
 * Turns a list of trivia into a text edit that replaces whatever lies between two tokens.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using Microsoft.FSharp.Collections;

namespace DevExpress.CodeRush.Formatting.Core {
    public static class Formatting {
        public static TextChange toTextChange(SyntaxToken token1, SyntaxToken token2, FSharpList<SyntaxTrivia> trivia) {
            var span1 = token1.Span;
            // Runs from token1's end to token2's start; if token2 precedes token1, FromBounds
            // throws.
            var span2 = TextSpan.FromBounds(span1.End, token2.SpanStart);
            var trivias = SyntaxFactory.TriviaList(trivia);

            return new TextChange(span2, trivias.ToFullString());
        }
    }
}
