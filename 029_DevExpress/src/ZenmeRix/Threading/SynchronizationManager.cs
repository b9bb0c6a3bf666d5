using System;
using System.Threading;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Threading {
	/// <summary>
	/// Marshals calls to the IDE's UI thread. Start runs on that thread (the loader calls it while
	/// the IDE loads the package) and keeps a window handle and a synchronization context there;
	/// Invoke and BeginInvoke then run delegates on it from any thread.
	/// </summary>
	public static class SynchronizationManager {
		static Control _UIControl;
		static SynchronizationContext _UIThreadContext;

		/// <summary>
		/// Binds the manager to the calling (UI) thread. dte is the IDE's automation object the
		/// loader starts with; only the thread matters here.
		/// </summary>
		public static void Start(object dte) {
			if (_UIControl != null)
				return;
			Control control = new Control();
			// Reading Handle creates the window on this thread; Invoke marshals calls to it.
			if (control.Handle == IntPtr.Zero)
				return;
			_UIControl = control;
			_UIThreadContext = SynchronizationContext.Current as WindowsFormsSynchronizationContext ?? new WindowsFormsSynchronizationContext();
		}
		public static void Stop() {
			Control control = _UIControl;
			_UIControl = null;
			_UIThreadContext = null;
			if (control != null)
				control.Dispose();
		}

		/// <summary>
		/// The UI thread's context; before Start, the calling thread's context (or a plain one).
		/// </summary>
		public static SynchronizationContext UIThreadContext {
			get { return _UIThreadContext ?? SynchronizationContext.Current ?? new SynchronizationContext(); }
		}
		/// <summary>
		/// True on any thread other than the UI thread once started; before Start, calls run where
		/// they are made.
		/// </summary>
		public static bool InvokeRequired {
			get {
				Control control = _UIControl;
				return control != null && control.InvokeRequired;
			}
		}
		public static object Invoke(Delegate method, params object[] args) {
			if (method == null)
				throw new ArgumentNullException("method");
			if (!InvokeRequired)
				return method.DynamicInvoke(args);
			return _UIControl.Invoke(method, args);
		}
		/// <summary>
		/// Queues method on the UI thread. Before Start it runs at once, and the result is already
		/// complete.
		/// </summary>
		public static IAsyncResult BeginInvoke(Delegate method, params object[] args) {
			if (method == null)
				throw new ArgumentNullException("method");
			Control control = _UIControl;
			if (control == null)
				return new CompletedResult(method.DynamicInvoke(args));
			return control.BeginInvoke(method, args);
		}
		public static object EndInvoke(IAsyncResult result) {
			CompletedResult completed = result as CompletedResult;
			if (completed != null)
				return completed.Value;
			return _UIControl.EndInvoke(result);
		}

		sealed class CompletedResult : IAsyncResult {
			readonly ManualResetEvent _Done = new ManualResetEvent(true);
			public CompletedResult(object value) {
				Value = value;
			}
			public object Value { get; private set; }
			public object AsyncState { get { return null; } }
			public WaitHandle AsyncWaitHandle { get { return _Done; } }
			public bool CompletedSynchronously { get { return true; } }
			public bool IsCompleted { get { return true; } }
		}
	}
}
