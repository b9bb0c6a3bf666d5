/*
 * A syntax rewrite rule: CanApply tests a node, Apply returns a new root, and CheckRecursive is a
 * flag; both calls take a cancellation token.
 */
using System.Threading;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Syntax {
    public interface INormalizeRule {
        bool CanApply(SyntaxNode node, CancellationToken cancelationToken);
        SyntaxNode Apply(SyntaxNode root, CancellationToken cancelationToken);
        bool CheckRecursive { get; }
    }
}
