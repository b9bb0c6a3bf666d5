using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.Wpf.TreeView.DataModel {
	/// <summary>
	/// A tree row whose children are collected in the background, over each item of its scope in turn (for the
	/// decompiler: every loaded assembly); the rows found go into the list that CreateInternalList makes, as they
	/// come. Collecting starts at construction when asked for, else with the first StartCollecting.
	/// </summary>
	public abstract class AsyncChildrenCollectorBase<TScope> : ITreeListRow {
		readonly object syncObj = new object();
		IList<ITreeListRow> children;
		Task collecting;

		protected AsyncChildrenCollectorBase(bool startCollecting) {
			if (startCollecting)
				StartCollecting();
		}
		public abstract string DisplayName { get; }
		public abstract IEnumerable<TScope> Scope { get; }
		/// <summary>Whether the row shows an expander before its children are collected.</summary>
		public virtual bool HasChildren => true;
		/// <summary>The operation of the running collection; null before the first.</summary>
		public AsyncRowCollectorOperation Operation { get; private set; }
		/// <summary>The rows collected so far (a copy).</summary>
		public IEnumerable<ITreeListRow> Children {
			get {
				lock (syncObj)
					return children == null ? Enumerable.Empty<ITreeListRow>() : children.ToList();
			}
		}
		protected virtual IList<ITreeListRow> CreateInternalList() => new List<ITreeListRow>();
		protected abstract IEnumerable<ITreeListRow> CollectChildren(IEnumerable<TScope> scope, AsyncRowCollectorOperation operation);

		/// <summary>Starts collecting the children once; later calls return the same task.</summary>
		public Task StartCollecting() {
			lock (syncObj) {
				if (collecting != null)
					return collecting;
				children = CreateInternalList();
				List<TScope> scope = (Scope ?? Enumerable.Empty<TScope>()).ToList();
				Operation = new AsyncRowCollectorOperation(syncObj, new AsyncProgressInfo(0, scope.Count));
				AsyncRowCollectorOperation operation = Operation;
				collecting = Task.Run(() => {
					foreach (ITreeListRow row in CollectChildren(scope, operation)) {
						operation.Token.ThrowIfCancellationRequested();
						lock (syncObj)
							children.Add(row);
					}
					lock (syncObj)
						operation.ProgressInfo = operation.ProgressInfo.SetToEnd();
				}, operation.Token);
				return collecting;
			}
		}
		/// <summary>Stops a running collection and forgets its rows, so that the next start collects again.</summary>
		public void Reset() {
			lock (syncObj) {
				Operation?.Cancel();
				collecting = null;
				children = null;
			}
		}

		/// <summary>A running collection: its progress (one step an item of the scope) and its cancellation.</summary>
		public class AsyncRowCollectorOperation {
			readonly CancellationTokenSource cancellation = new CancellationTokenSource();
			public AsyncRowCollectorOperation(object syncObj, AsyncProgressInfo progressInfo) {
				SyncObj = syncObj;
				ProgressInfo = progressInfo;
			}
			public object SyncObj { get; }
			public AsyncProgressInfo ProgressInfo { get; set; }
			public CancellationToken Token => cancellation.Token;
			public void Cancel() => cancellation.Cancel();
		}
	}

	/// <summary>Orders rows by their display names (ordinal, ignoring case), rows without one first.</summary>
	public class DefaultTreeListRowComparer : IComparer<ITreeListRow> {
		public int Compare(ITreeListRow x, ITreeListRow y) {
			return StringComparer.OrdinalIgnoreCase.Compare(x?.DisplayName, y?.DisplayName);
		}
	}
}
