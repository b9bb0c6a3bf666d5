using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>
	/// An operation over a list of items, shared out among up to MaxThreadCount tasks that fill one result
	/// (ProcessTaskItem adds to it under SyncObj); the progress runs from 0 to the number of items.
	/// </summary>
	public abstract class MultiThreadCancellableOperation<TItem, TResult> : AsyncCancellableOperation<TResult> {
		readonly object syncObj = new object();
		IList<TItem> items = new TItem[0];

		public int MaxThreadCount { get; set; } = 1;
		protected abstract TResult CreateEmptyResult();
		protected abstract void ProcessTaskItem(ProcessTaskItemArgs args);

		public void Execute(IEnumerable<TItem> items) {
			this.items = (items ?? Enumerable.Empty<TItem>()).ToList();
			Execute();
		}
		protected override TResult Action(AsyncSession session) {
			IList<TItem> all = items;
			TResult result = CreateEmptyResult();
			session.ProgressInfo = new AsyncProgressInfo(0, all.Count);
			int threads = System.Math.Max(1, System.Math.Min(MaxThreadCount, all.Count));
			var tasks = new List<Task>();
			for (int i = 0; i < threads; i++) {
				int part = i;
				var args = new ProcessTaskItemArgs(this, all.Where((item, index) => index % threads == part).ToList(), result, session, syncObj);
				tasks.Add(Task.Run(() => ProcessTaskItem(args), session.Token));
			}
			Task.WaitAll(tasks.ToArray());
			session.Token.ThrowIfCancellationRequested();
			return result;
		}

		/// <summary>A task's share of the items, the result it fills, and its run's session.</summary>
		public class ProcessTaskItemArgs {
			public ProcessTaskItemArgs(MultiThreadCancellableOperation<TItem, TResult> operation, IList<TItem> items, TResult result, AsyncSession session, object syncObj) {
				Operation = operation;
				Items = items;
				Result = result;
				Session = session;
				SyncObj = syncObj;
			}
			public MultiThreadCancellableOperation<TItem, TResult> Operation { get; }
			public IList<TItem> Items { get; }
			public TResult Result { get; }
			public AsyncSession Session { get; }
			public object SyncObj { get; }
			public CancellationToken Token => Session.Token;
		}
	}
}
