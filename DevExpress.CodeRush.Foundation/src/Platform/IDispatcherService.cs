using System;
using System.Windows.Threading;

namespace DevExpress.CodeRush.Platform {
	/// <summary>Runs work on the IDE's UI thread.</summary>
	public interface IDispatcherService {
		TResult Invoke<TResult>(Func<TResult> callback);
		void Invoke(Action action);
		void BeginInvoke(Action action);
		void InvokeInMainThreadIfNeeded(Action action);
		void BeginInvokeInMainThreadIfNeeded(Action action);
		DispatcherOperation InvokeAsync(Action action, DispatcherPriority priority);
	}
}
