using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.TargetPicker {
	/// <summary>A language's view of where code may go: the target's siblings, the positions in their leading trivia, and the locals code uses.</summary>
	public interface ITargetPickerLanguageHelper {
		bool IsTypeDeclaration(SyntaxNode node);
		IEnumerable<ILocalSymbol> GetUsedLocalSymbols(SyntaxNode node, SemanticModel semantic);
		IEnumerable<SyntaxNode> GetChildNodes(SyntaxNode node, SemanticModel semantic, IEnumerable<ILocalSymbol> usedSymbols);
		IEnumerable<IInsertionPositionInfo> GetTriviaInsertionInfos(SyntaxTriviaList trivias);
		bool IsDocComment(SyntaxTrivia trivia);
		IInsertionPositionInfo CreateInsertionInfo(int position, bool lineBreakBefore, bool lineBreakAfter);
	}

	public abstract class TargetPickerLanguageHelper : ITargetPickerLanguageHelper {
		readonly IInsertionPositionInfoProvider provider;
		protected TargetPickerLanguageHelper(IInsertionPositionInfoProvider provider) {
			this.provider = provider;
		}
		public abstract bool IsTypeDeclaration(SyntaxNode node);
		public abstract IEnumerable<ILocalSymbol> GetUsedLocalSymbols(SyntaxNode node, SemanticModel semantic);
		public abstract IEnumerable<SyntaxNode> GetChildNodes(SyntaxNode node, SemanticModel semantic, IEnumerable<ILocalSymbol> usedSymbols);
		public abstract IEnumerable<IInsertionPositionInfo> GetTriviaInsertionInfos(SyntaxTriviaList trivias);
		public abstract bool IsDocComment(SyntaxTrivia trivia);
		public IInsertionPositionInfo CreateInsertionInfo(int position, bool lineBreakBefore, bool lineBreakAfter) {
			return provider.CreateInsertionInfo(position, lineBreakBefore, lineBreakAfter);
		}
	}
}
