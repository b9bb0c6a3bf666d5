/*
 * Models the items found in a method body for one parameter, each tied to its original syntax
 * node: Argument holds just that node, while Expression also carries the accessed member's symbol,
 * access path and conditional-access flags.
 */
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.DecomposeParameter {
    abstract class Entry {
        public Entry(SyntaxNode originalNode) {
            this.OriginalNode = originalNode;
        }
        public SyntaxNode OriginalNode { get; }
    }
    class Argument : Entry {
        public Argument(SyntaxNode originalNode) : base(originalNode) { }
    }
    class Expression : Entry {
        public Expression(SyntaxNode originalNode) : base(originalNode) { }
        public SyntaxNode Node { get; set; }
        public SyntaxNode Full { get; set; }
        public ISymbol Symbol { get; set; }
        public string Tail { get; set; }
        public bool IsConditional { get; set; }
        public System.Collections.Generic.IEnumerable<string> Path { get; set; }
        public bool FirstIsConditionalAccess { get; set; }
    }
}
