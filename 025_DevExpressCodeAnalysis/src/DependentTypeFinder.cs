using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.FindSymbols;

namespace DevExpress.CodeAnalysis {
	/// <summary>The types of a solution that depend on a type (Roslyn's symbol finder does the search).</summary>
	public class DependentTypeFinder {
		readonly Solution solution;
		readonly bool transitive;
		public DependentTypeFinder(Solution solution, bool transitive) {
			this.solution = solution;
			this.transitive = transitive;
		}
		/// <summary>The classes derived from the class: its direct subclasses, and theirs when transitive.</summary>
		public async Task<IEnumerable<INamedTypeSymbol>> FindDerivedClassesAsync(INamedTypeSymbol type, CancellationToken cancellationToken = default(CancellationToken)) {
			if(type == null || solution == null)
				return null;
			return await SymbolFinder.FindDerivedClassesAsync(type, solution, transitive, null, cancellationToken).ConfigureAwait(false);
		}
	}
}
