using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>Shows what an operation would change: a view of the changes from one solution to the other.</summary>
	public interface IPreviewOperationService {
		Task<object> GetViewAsync(Solution oldSolution, Solution newSolution, CancellationToken cancellationToken);
	}
}
