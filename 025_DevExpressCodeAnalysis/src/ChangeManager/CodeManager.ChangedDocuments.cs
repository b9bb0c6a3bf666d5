using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.ChangeManager {
	public partial class CodeManager {
		/// <summary>
		/// The solution with each document that it changed or added against the old one completed as the code manager
		/// completes its own changes (imports, simplification and formatting where annotated).
		/// </summary>
		public static async Task<Solution> CompleteChangedDocuments(Solution solution, Solution oldSolution, CancellationToken cancellationToken = default(CancellationToken)) {
			var ids = solution.GetChanges(oldSolution).GetProjectChanges()
				.SelectMany(p => p.GetChangedDocuments(true).Concat(p.GetAddedDocuments())).ToList();
			foreach(var id in ids) {
				var document = await CompleteDocument(solution.GetDocument(id), cancellationToken).ConfigureAwait(false);
				solution = document.Project.Solution;
			}
			return solution;
		}
	}
}
