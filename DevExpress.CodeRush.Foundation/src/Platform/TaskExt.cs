using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.Platform {
	public static class TaskExt {
		/// <summary>
		/// Blocks until the task ends and returns its result (its exception, not an aggregate, when it failed); a
		/// cancelled wait or task throws <see cref="System.OperationCanceledException"/>.
		/// </summary>
		public static T WaitForResult<T>(this Task<T> task, CancellationToken cancellationToken = default(CancellationToken)) {
			if(task == null)
				return default(T);
			if(cancellationToken.CanBeCanceled) {
				try {
					task.Wait(cancellationToken);
				}
				catch(System.AggregateException) {
				}
			}
			return task.GetAwaiter().GetResult();
		}
	}
}
