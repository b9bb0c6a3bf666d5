using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Intellisense {
	/// <summary>
	/// The searcher is the completion repository too: the symbols a completion at the caret may name (the members of the
	/// expression left of the dot, else the symbols in scope), looked up once and kept until cleared.
	/// </summary>
	[Export(typeof(ICompletionRepository))]
	public partial class OverloadSearcher : ICompletionRepository {
		ISymbol[] completions;

		public IEnumerable<ISymbol> Completions {
			get {
				if (completions == null)
					completions = GetCandidates().ToArray();
				return completions;
			}
		}
		public void Clear() {
			completions = null;
		}
	}
}
