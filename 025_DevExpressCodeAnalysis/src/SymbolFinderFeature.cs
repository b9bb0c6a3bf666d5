using System.Threading.Tasks;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>
	/// A language's way to find the symbol at a position of a document that has no Roslyn semantic model (XAML and
	/// the like); registered in <see cref="LanguageFeatures"/> under the language's name.
	/// </summary>
	public abstract class SymbolFinderFeature {
		public abstract Task<ISymbol> FindSymbolAtPositionAsync(ITextDocument document, int position);
	}
}
