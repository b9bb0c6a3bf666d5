using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Foundation.References {
	/// <summary>Finds the references of the symbol at a view's caret over the solution.</summary>
	public interface IReferencesServices {
		/// <summary>
		/// The source locations that refer to the symbol at the caret of the view of the document (with its
		/// declarations when asked); null when no symbol is there.
		/// </summary>
		Task<IEnumerable<Location>> GetReferencesAtCaret(ITextDocument textDocument, ITextView textView, bool includeDeclarations, CancellationToken cancellationToken);
	}
}
