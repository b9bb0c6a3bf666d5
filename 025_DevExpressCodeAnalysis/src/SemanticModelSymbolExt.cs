using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	public static class SemanticModelSymbolExt {
		/// <summary>The symbol a node declares, else the one it refers to (the first candidate when binding was ambiguous), else null.</summary>
		public static ISymbol GetSymbolExt(this SemanticModel semantic, SyntaxNode node) {
			if (semantic == null || node == null)
				return null;
			ISymbol declared = semantic.GetDeclaredSymbol(node);
			if (declared != null)
				return declared;
			SymbolInfo info = semantic.GetSymbolInfo(node);
			return info.Symbol ?? (info.CandidateSymbols.Length > 0 ? info.CandidateSymbols[0] : null);
		}
	}
}
