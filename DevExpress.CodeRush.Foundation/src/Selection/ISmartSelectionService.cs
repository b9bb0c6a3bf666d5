using System.Collections.Generic;
using DevExpress.CodeRush.Foundation.Embeddings;

namespace DevExpress.CodeRush.Foundation.Selection {
	/// <summary>
	/// Embeds the active editor's selection in a named code block (try/catch, region, ...).
	/// </summary>
	public partial interface ISmartSelectionService {
		/// <summary>True when the active editor has a selection to embed.</summary>
		bool CanEmbedSelection();
		/// <summary>The embeddings the active document's language offers.</summary>
		IEnumerable<Embedding> GetAvailableEmbeddings();
		/// <summary>The embedding of that name that the active document's language offers, or null.</summary>
		Embedding FindAvailableEmbedding(string name);
		/// <summary>Wraps the selected lines in the named embedding; false when there is nothing to embed.</summary>
		bool EmbedSelection(string name);
	}
}
