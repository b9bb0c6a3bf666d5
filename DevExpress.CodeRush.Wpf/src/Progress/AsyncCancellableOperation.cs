using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>Where an operation stands: not started, running, finished or canceled.</summary>
	public enum AsyncCancellableOperationStatus { None, Running, Finished, Canceled }

	/// <summary>
	/// The session of one run of an operation: its cancellation, its progress (reported to the operation) and the
	/// work it hands to the thread that started the run.
	/// </summary>
	public class AsyncSession : IAsyncSession {
		readonly CancellationTokenSource source = new CancellationTokenSource();
		readonly SynchronizationContext context;
		readonly Action<AsyncProgressInfo> progressChanged;
		AsyncProgressInfo progressInfo;

		public AsyncSession(SynchronizationContext context, Action<AsyncProgressInfo> progressChanged) {
			this.context = context;
			this.progressChanged = progressChanged;
		}
		public CancellationToken Token => source.Token;
		public bool IsCanceled => source.IsCancellationRequested;
		public AsyncProgressInfo ProgressInfo {
			get { return progressInfo; }
			set {
				progressInfo = value;
				progressChanged?.Invoke(value);
			}
		}
		public void Cancel() => source.Cancel();
		public T Invoke<T>(Func<T> func) {
			if (context == null || context == SynchronizationContext.Current)
				return func();
			T result = default(T);
			context.Send(_ => result = func(), null);
			return result;
		}
	}

	/// <summary>A background operation as its progress view sees it.</summary>
	public interface IAsyncCancellableOperation : INotifyPropertyChanged {
		AsyncCancellableOperationStatus Status { get; }
		AsyncProgressInfo ProgressInfo { get; }
		bool WaitForFinished(int milliseconds);
	}

	/// <summary>
	/// An operation run on a background task: a new run cancels the one before it; the result is handed to
	/// ProcessResult on the thread that started the run (when it has a synchronization context), a canceled run
	/// calls Canceled instead. Its progress is the running session's.
	/// </summary>
	public abstract class AsyncCancellableOperation<T> : IAsyncCancellableOperation {
		readonly object sync = new object();
		AsyncSession session;
		Task task;
		AsyncProgressInfo progressInfo;
		AsyncCancellableOperationStatus status;

		public event PropertyChangedEventHandler PropertyChanged;

		protected abstract T Action(AsyncSession session);
		protected abstract void ProcessResult(T result);
		protected virtual void Canceled() { }
		/// <summary>Called before a run starts; a run starts only when it returns true.</summary>
		protected virtual bool BeforeExecute() => true;

		public AsyncCancellableOperationStatus Status {
			get { return status; }
			private set { status = value; RaisePropertyChanged(nameof(Status)); }
		}
		public bool IsRunning => Status == AsyncCancellableOperationStatus.Running;
		public AsyncProgressInfo ProgressInfo {
			get { return progressInfo; }
			set { progressInfo = value; RaisePropertyChanged(nameof(ProgressInfo)); }
		}

		public void Execute() {
			Cancel();
			if (!BeforeExecute())
				return;
			Start();
		}
		
		void Start() {
			SynchronizationContext context = SynchronizationContext.Current;
			var current = new AsyncSession(context, p => ProgressInfo = p);
			lock (sync)
				session = current;
			ProgressInfo = new AsyncProgressInfo(0, 0);
			Status = AsyncCancellableOperationStatus.Running;
			Task<T> work = Task.Run(() => Action(current), current.Token);
			task = work.ContinueWith(t => {
				Action finish = () => Finish(current, t);
				if (context != null)
					context.Send(_ => finish(), null);
				else
					finish();
			}, TaskContinuationOptions.ExecuteSynchronously);
		}
		void Finish(AsyncSession finished, Task<T> work) {
			lock (sync) {
				if (session != finished)
					return;
				session = null;
			}
			if (finished.IsCanceled || work.IsCanceled || work.IsFaulted) {
				Status = AsyncCancellableOperationStatus.Canceled;
				Canceled();
				return;
			}
			ProcessResult(work.Result);
			Status = AsyncCancellableOperationStatus.Finished;
		}
		public void Cancel() {
			AsyncSession running;
			lock (sync) {
				running = session;
				session = null;
			}
			if (running == null)
				return;
			running.Cancel();
			Status = AsyncCancellableOperationStatus.Canceled;
			Canceled();
		}
		/// <summary>Waits up to the given time for the last run (its result handed on); true when it has finished.</summary>
		public bool WaitForFinished(int milliseconds) {
			Task last = task;
			if (last == null)
				return true;
			try {
				return last.Wait(milliseconds);
			} catch (AggregateException) {
				return true;
			}
		}
		protected void RaisePropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}
}
