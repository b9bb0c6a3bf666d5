/*
 * Holds an immutable snapshot of the active editor for one naming request: the document, its
 * semantic model and syntax root, the node found at the caret, and a zero-length span at the
 * caret.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Diagnostics;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions {
    [DebuggerStepThrough]
    public class NamingSuggestionsContext {
        public NamingSuggestionsContext(Document document, SemanticModel semantic, SyntaxNode root, SyntaxNode node, TextSpan span) {
            Document = document;
            Semantic = semantic;
            Root = root;
            Node = node;
            Span = span;
        }
        public Document Document { get; }
        public SemanticModel Semantic { get; }
        public SyntaxNode Root { get; }
        public SyntaxNode Node { get; }
        public TextSpan Span { get; }
    }
}
