using System;
using System.Threading;

namespace DevExpress.CodeRush.Platform.Threading {
	/// <summary>
	/// The synchronization context of the thread that made it (the IDE's main thread): work sent to it runs there and
	/// is waited for; where that thread had none, or the caller is already on it, the work runs at once.
	/// </summary>
	public class SafeSynchronizationContext {
		readonly SynchronizationContext context;
		readonly Thread thread;

		SafeSynchronizationContext(SynchronizationContext context) {
			this.context = context;
			thread = Thread.CurrentThread;
		}

		public static SafeSynchronizationContext Current {
			get { return new SafeSynchronizationContext(SynchronizationContext.Current); }
		}

		public void Send(Action action) {
			if (action == null)
				return;
			if (context == null || Thread.CurrentThread == thread) {
				action();
				return;
			}
			Exception error = null;
			context.Send(_ => {
				try {
					action();
				}
				catch (Exception ex) {
					error = ex;
				}
			}, null);
			if (error != null)
				throw new InvalidOperationException("The work sent to the main thread failed.", error);
		}
	}
}
