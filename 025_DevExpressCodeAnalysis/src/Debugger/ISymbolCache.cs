using System.Collections.Concurrent;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Debugger {
	/// <summary>
	/// The symbols of a scope's nodes, read once from its semantic model (the debug visualizer keeps one per scope, made
	/// again when the document's semantic model changes).
	/// </summary>
	public interface ISymbolCache {
		SemanticModel SemanticModel { get; }
		/// <summary>The symbol the node binds to (the best candidate where binding is ambiguous), or null.</summary>
		ISymbol GetSymbol(SyntaxNode node);
	}

	class SymbolCache : ISymbolCache {
		readonly ConcurrentDictionary<SyntaxNode, ISymbol> symbols = new ConcurrentDictionary<SyntaxNode, ISymbol>();

		public SymbolCache(SemanticModel semanticModel) {
			SemanticModel = semanticModel;
		}

		public SemanticModel SemanticModel { get; }

		public ISymbol GetSymbol(SyntaxNode node) {
			if(node == null || SemanticModel == null || node.SyntaxTree != SemanticModel.SyntaxTree)
				return null;
			return symbols.GetOrAdd(node, n => {
				SymbolInfo info = SemanticModel.GetSymbolInfo(n);
				return info.Symbol ?? (info.CandidateSymbols.Length > 0 ? info.CandidateSymbols[0] : null);
			});
		}
	}
}
