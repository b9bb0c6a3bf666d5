/*
 * Exposes a node-visiting entry point plus a read-write NeedAddLinks flag.
 */
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Refactorings.AddParameter {
	public interface ISyntaxRewriter {
		SyntaxNode Visit(SyntaxNode node);
		bool NeedAddLinks { get; set; }
	}
}
