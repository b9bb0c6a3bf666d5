using System;
using System.Collections.Generic;
using System.Threading;

namespace DevExpress.ZenmeRix.Threading {
	/// <summary>
	/// A unit of work run on a background task thread. Completed is raised after Execute, also when
	/// Execute throws.
	/// </summary>
	public abstract class BackgroundTaskBase {
		public event EventHandler Completed;

		protected abstract void Execute();

		public void Run() {
			try {
				Execute();
			}
			finally {
				EventHandler handler = Completed;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Runs a delegate with its argument as a task.
	/// </summary>
	class ActionTask<T> : BackgroundTaskBase {
		readonly Action<T> _Action;
		readonly T _Argument;

		public ActionTask(Action<T> action, T argument) {
			_Action = action;
			_Argument = argument;
		}
		protected override void Execute() {
			if (_Action != null)
				_Action(_Argument);
		}
	}

	/// <summary>
	/// Lets a caller wait until the background thread reaches a point in its queue.
	/// </summary>
	public interface ITaskSyncObject {
		bool WaitOne();
		bool WaitOne(int millisecondsTimeout);
	}

	/// <summary>
	/// A task that does nothing but signal: queued after other tasks, WaitOne returns once they
	/// have all run.
	/// </summary>
	public class ThreadSyncTaskObject : BackgroundTaskBase, ITaskSyncObject {
		readonly ManualResetEvent _Signal = new ManualResetEvent(false);

		protected override void Execute() {
			_Signal.Set();
		}
		public void Set() {
			_Signal.Set();
		}
		public bool WaitOne() {
			return _Signal.WaitOne();
		}
		public bool WaitOne(int millisecondsTimeout) {
			return _Signal.WaitOne(millisecondsTimeout);
		}
	}

	/// <summary>
	/// The queue of tasks and the thread that runs them one at a time in the order queued. A task
	/// that throws is dropped and the next one runs.
	/// </summary>
	public class BackgroundTaskWorker : IDisposable {
		readonly List<BackgroundTaskBase> _Queue = new List<BackgroundTaskBase>();
		readonly object _QueueLock = new object();
		readonly string _Name;
		Thread _Thread;
		volatile bool _Stopping;

		public BackgroundTaskWorker(string name) {
			_Name = name;
		}

		void Loop() {
			while (!_Stopping) {
				BackgroundTaskBase task = null;
				lock (_QueueLock) {
					while (!_Stopping && _Queue.Count == 0)
						Monitor.Wait(_QueueLock);
					if (_Stopping)
						return;
					task = _Queue[0];
					_Queue.RemoveAt(0);
				}
				try {
					task.Run();
				}
				catch (ThreadAbortException) {
					throw;
				}
				catch (Exception ex) {
					DevExpress.CodeRush.Diagnostics.Internal.Log.SendException(ex);
				}
			}
		}

		public void Start() {
			if (_Thread != null)
				return;
			_Stopping = false;
			_Thread = new Thread(Loop);
			_Thread.Name = _Name;
			_Thread.IsBackground = true;
			_Thread.Start();
		}
		/// <summary>
		/// Stops after the running task; tasks still queued are dropped.
		/// </summary>
		public void Stop() {
			Thread thread = _Thread;
			if (thread == null)
				return;
			lock (_QueueLock) {
				_Stopping = true;
				_Queue.Clear();
				Monitor.PulseAll(_QueueLock);
			}
			if (thread != Thread.CurrentThread)
				thread.Join();
			_Thread = null;
		}
		public void Enqueue(BackgroundTaskBase task) {
			if (task == null)
				return;
			lock (_QueueLock) {
				_Queue.Add(task);
				Monitor.PulseAll(_QueueLock);
			}
		}
		public void Remove(BackgroundTaskBase task) {
			lock (_QueueLock)
				_Queue.Remove(task);
		}
		public void Dispose() {
			Stop();
		}

		protected object QueueLock { get { return _QueueLock; } }
		/// <summary>
		/// The tasks still waiting, in order; read it under QueueLock.
		/// </summary>
		protected List<BackgroundTaskBase> Queue { get { return _Queue; } }
		public string Name { get { return _Name; } }
	}

	/// <summary>
	/// A named background thread; its worker is made by CreateBackgroundTaskWorker when it starts.
	/// </summary>
	public class BackgroundTaskThread {
		readonly string _Name;
		BackgroundTaskWorker _Worker;

		public BackgroundTaskThread(string name) {
			_Name = name;
		}

		public virtual BackgroundTaskWorker CreateBackgroundTaskWorker(string name) {
			return new BackgroundTaskWorker(name);
		}
		public void Start() {
			if (_Worker != null)
				return;
			_Worker = CreateBackgroundTaskWorker(_Name);
			_Worker.Start();
		}
		public void Stop() {
			BackgroundTaskWorker worker = _Worker;
			_Worker = null;
			if (worker != null)
				worker.Dispose();
		}
		public void Enqueue(BackgroundTaskBase task) {
			BackgroundTaskWorker worker = _Worker;
			if (worker != null)
				worker.Enqueue(task);
		}

		public BackgroundTaskWorker Worker { get { return _Worker; } }
		public string Name { get { return _Name; } }
	}

	/// <summary>
	/// A service with its own background thread: Start creates and starts the thread, tasks are
	/// queued to it, Stop ends it.
	/// </summary>
	public class BackgroundTaskService : IDisposable {
		readonly object _SyncRoot = new object();
		BackgroundTaskThread _Thread;

		protected virtual BackgroundTaskThread CreateBackgroundTaskThread() {
			return new BackgroundTaskThread(GetType().Name);
		}
		protected virtual void OnStart() {
		}
		protected virtual void OnStop() {
		}

		public void Start() {
			lock (_SyncRoot) {
				if (_Thread != null)
					return;
				_Thread = CreateBackgroundTaskThread();
				_Thread.Start();
				OnStart();
			}
		}
		public void Stop() {
			lock (_SyncRoot) {
				if (_Thread == null)
					return;
				OnStop();
				_Thread.Stop();
				_Thread = null;
			}
		}
		public void EnqueueTask(BackgroundTaskBase task) {
			BackgroundTaskThread thread = _Thread;
			if (thread != null)
				thread.Enqueue(task);
		}
		public void EnqueueTasks(IEnumerable<BackgroundTaskBase> tasks) {
			if (tasks == null)
				return;
			foreach (BackgroundTaskBase task in tasks)
				EnqueueTask(task);
		}
		public void EnqueueTask(Action action) {
			EnqueueTask(new ActionTask<Action>(a => a(), action));
		}
		public void EnqueueTask<T>(Action<T> action, T argument) {
			EnqueueTask(new ActionTask<T>(action, argument));
		}
		public void Dispose() {
			Stop();
		}

		protected object SyncRoot { get { return _SyncRoot; } }
		protected BackgroundTaskThread Thread { get { return _Thread; } }
		public bool IsActive { get { return _Thread != null; } }
	}

	public class ProcessingStartedEventArgs : EventArgs {
		public ProcessingStartedEventArgs(int itemsRemaining) {
			ItemsRemaining = itemsRemaining;
		}
		public int ItemsRemaining { get; private set; }
	}

	public class ProcessingFinishedEventArgs : EventArgs {
	}

	public class ItemProcessedEventArgs<T> : EventArgs {
		public ItemProcessedEventArgs(T item, int itemsRemaining) {
			Item = item;
			ItemsRemaining = itemsRemaining;
		}
		public T Item { get; private set; }
		public int ItemsRemaining { get; private set; }
	}

	/// <summary>
	/// Processes queued items one at a time on its own thread. ProcessingStarted is raised when the
	/// thread takes the first item of a run, ItemProcessed after each item, ProcessingFinished when
	/// the queue runs empty. A suspended worker keeps its queue and waits.
	/// </summary>
	public abstract class BackgroundQueueWorker<T> : IDisposable {
		readonly Queue<T> _Queue = new Queue<T>();
		readonly object _Lock = new object();
		Thread _Thread;
		bool _Suspended;
		bool _Disposed;
		bool _Working;

		public event EventHandler<ProcessingStartedEventArgs> ProcessingStarted;
		public event EventHandler<ProcessingFinishedEventArgs> ProcessingFinished;
		public event EventHandler<ItemProcessedEventArgs<T>> ItemProcessed;

		protected abstract void ProcessItemAsync(T item);
		protected virtual string ThreadName { get { return GetType().Name; } }

		void EnsureThread() {
			if (_Thread != null)
				return;
			_Thread = new Thread(Loop);
			_Thread.Name = ThreadName;
			_Thread.IsBackground = true;
			_Thread.Start();
		}
		void Loop() {
			while (true) {
				T item;
				bool started = false;
				int remaining;
				lock (_Lock) {
					while (!_Disposed && (_Suspended || _Queue.Count == 0))
						Monitor.Wait(_Lock);
					if (_Disposed)
						return;
					item = _Queue.Dequeue();
					if (!_Working) {
						_Working = true;
						started = true;
					}
					remaining = _Queue.Count;
				}
				if (started) {
					EventHandler<ProcessingStartedEventArgs> startedHandler = ProcessingStarted;
					if (startedHandler != null)
						startedHandler(this, new ProcessingStartedEventArgs(remaining + 1));
				}
				try {
					ProcessItemAsync(item);
				}
				catch (ThreadAbortException) {
					throw;
				}
				catch (Exception ex) {
					DevExpress.CodeRush.Diagnostics.Internal.Log.SendException(ex);
				}
				bool finished;
				lock (_Lock) {
					remaining = _Queue.Count;
					finished = remaining == 0;
					if (finished)
						_Working = false;
				}
				EventHandler<ItemProcessedEventArgs<T>> itemHandler = ItemProcessed;
				if (itemHandler != null)
					itemHandler(this, new ItemProcessedEventArgs<T>(item, remaining));
				if (finished) {
					EventHandler<ProcessingFinishedEventArgs> finishedHandler = ProcessingFinished;
					if (finishedHandler != null)
						finishedHandler(this, new ProcessingFinishedEventArgs());
				}
			}
		}

		public void Enqueue(T item) {
			lock (_Lock) {
				if (_Disposed)
					return;
				_Queue.Enqueue(item);
				EnsureThread();
				Monitor.PulseAll(_Lock);
			}
		}
		public void Enqueue(IEnumerable<T> items) {
			if (items == null)
				return;
			lock (_Lock) {
				if (_Disposed)
					return;
				foreach (T item in items)
					_Queue.Enqueue(item);
				EnsureThread();
				Monitor.PulseAll(_Lock);
			}
		}
		public void Clear() {
			lock (_Lock)
				_Queue.Clear();
		}
		public void Suspend() {
			lock (_Lock)
				_Suspended = true;
		}
		public void Resume() {
			lock (_Lock) {
				_Suspended = false;
				Monitor.PulseAll(_Lock);
			}
		}
		public void Dispose() {
			lock (_Lock) {
				_Disposed = true;
				_Queue.Clear();
				Monitor.PulseAll(_Lock);
			}
		}

		public int RemainingItems {
			get {
				lock (_Lock)
					return _Queue.Count;
			}
		}
		public bool IsWorking {
			get {
				lock (_Lock)
					return _Working;
			}
		}
	}
}
