using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.References;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.FindSymbols;

namespace DevExpress.CodeAnalysis.References {
	/// <summary>
	/// The references search over Roslyn: the symbol at the caret (or just before it, at the end of a name) of the
	/// document's Roslyn document, found by <see cref="SymbolFinder"/> in the solution of that document.
	/// </summary>
	[Export(typeof(IReferencesServices))]
	public class ReferencesServices : IReferencesServices {
		[Import(AllowDefault = true)]
		public ISolutionServices Solutions { get; set; }

		Document GetDocument(ITextDocument textDocument) {
			Document document = textDocument.GetCodeAnalysisDocument();
			if (document == null && Solutions?.ActiveSolution != null)
				document = Solutions.ActiveSolution.GetDocument(textDocument.FilePath);
			return document;
		}

		public async Task<IEnumerable<Location>> GetReferencesAtCaret(ITextDocument textDocument, ITextView textView, bool includeDeclarations, CancellationToken cancellationToken) {
			if (textDocument == null || textView == null)
				return null;
			Document document = GetDocument(textDocument);
			if (document == null)
				return null;
			int position = textView.Caret.CaretPosition;
			ISymbol symbol = await SymbolFinder.FindSymbolAtPositionAsync(document, position, cancellationToken).ConfigureAwait(false);
			if (symbol == null && position > 0)
				symbol = await SymbolFinder.FindSymbolAtPositionAsync(document, position - 1, cancellationToken).ConfigureAwait(false);
			if (symbol == null)
				return null;
			IEnumerable<ReferencedSymbol> found = await SymbolFinder.FindReferencesAsync(symbol, document.Project.Solution, cancellationToken).ConfigureAwait(false);
			var result = new List<Location>();
			foreach (ReferencedSymbol referenced in found) {
				if (includeDeclarations)
					result.AddRange(referenced.Definition.Locations.Where(l => l.IsInSource));
				result.AddRange(referenced.Locations.Where(l => !l.IsImplicit).Select(l => l.Location));
			}
			return result.Distinct().ToList();
		}
	}
}
